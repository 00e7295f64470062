using DalraDor.Module;
using Xunit;

namespace DalraDor.Tests
{
	public class ModuleTests
	{
		class SaveModule : ModuleBase, IModuleSave, IModuleGlobalSave
		{
			public StreamFolder Loaded, GlobalLoaded;
			public int Updates;
			public override void Update( float deltaTime ) { Updates++; }
			public void OnModuleSave( StreamFolder save ) { save.Streams["flag"] = new byte[] { 1 }; }
			public void OnModuleLoad( StreamFolder load ) { Loaded = load; }
			public void OnModuleGlobalSave( StreamFolder save ) { save.Streams["seen"] = new byte[] { 2 }; }
			public void OnModuleGlobalLoad( StreamFolder load ) { GlobalLoaded = load; }
		}

		[Fact]
		public void ModuleSaveDataIsCollectedIntoAFolderTreeAndHandedBackOnLoad()
		{
			Game.Run( 1 );
			var module = new SaveModule();
			ModuleManager.Instance.Add( module );
			Game.Run( 2 );
			Assert.Equal( 2, module.Updates );
			var save = ModuleManager.Instance.OnModuleSave();
			Assert.Equal( new byte[] { 1 }, save.Folders["module"].Streams["flag"] );
			ModuleManager.Instance.OnModuleLoad( save );
			Assert.Same( save.Folders["module"], module.Loaded );
			ModuleManager.Instance.OnModuleGlobalLoad( ModuleManager.Instance.OnModuleGlobalSave() );
			Assert.Equal( new byte[] { 2 }, module.GlobalLoaded.Streams["seen"] );
		}
	}
}
