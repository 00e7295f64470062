/*
 * Checks that ModuleManager collects each module's save and global save data into a StreamFolder
 * tree keyed by the module type's full name, and hands each module its own folder back on load.
 * The test module counts its Update calls and keeps whatever folders it is given, so the test can
 * compare them by reference. An older tree that holds the data under "module" must still reach the
 * module.
 */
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
			// Two frames run after Add give exactly two Update calls, so the frame run before the
			// module was added does not reach it.
			Game.Run( 2 );
			Assert.Equal( 2, module.Updates );
			// Each module's data is kept under its type's name, beside the scene module's
			var save = ModuleManager.Instance.OnModuleSave();
			var own = save.Folders[typeof( SaveModule ).FullName];
			Assert.Equal( new byte[] { 1 }, own.Streams["flag"] );
			ModuleManager.Instance.OnModuleLoad( save );
			Assert.Same( own, module.Loaded );
			var global = ModuleManager.Instance.OnModuleGlobalSave();
			Assert.True( global.Folders[typeof( ModuleDalraDor2 ).FullName].Streams.ContainsKey( "quick" ) );
			ModuleManager.Instance.OnModuleGlobalLoad( global );
			Assert.Equal( new byte[] { 2 }, module.GlobalLoaded.Streams["seen"] );
			// A save from when every module wrote the folder "module" is still handed over
			var old = new StreamFolder();
			old.AddFolder( "module", own );
			ModuleManager.Instance.OnModuleLoad( old );
			Assert.Same( own, module.Loaded );
		}
	}
}
