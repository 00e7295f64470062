using System.IO;
using DalraDor.Config;
using DalraDor.File;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class StartTests
	{
		[Fact]
		public void PlayerStartsOnSampleRunsItsFramesAndPrintsTheScene()
		{
			var (code, output) = Game.Player( Game.Sample, 5, Game.SaveFolder );
			Assert.Equal( 0, code );
			Assert.Contains( "DalraDor (0, 0, 0)", output );
			Assert.Contains( "  Main Camera", output );
		}

		[Fact]
		public void StartReadsPackagesFolderTableAndSettings()
		{
			Game.Run( 3 );
			Assert.True( DalraDorMain.Instance.FrameCount >= 3 );
			Assert.Same( SystemData.Instance, DalraDorMain.Instance.SystemData );
			Assert.True( FileManager.Instance.IsEnable );
			Assert.Equal( "SampleGame", ConfigData.Instance.gameInformation.Title );
			Assert.Equal( new Vector2( 1280, 720 ), SystemData.Instance.ScreenResolution );
			Assert.Equal( 5000, ConfigData.Instance.SaveInfo.QuickSaveNo );
			Assert.Equal( Game.SaveFolder, ConfigData.Instance.SaveFolder );
		}

		[Fact]
		public void MissingOptionalConfigFilesLeaveTheDefaults()
		{
			string game = Game.CopySample( "config/GraphicConfig.json", "config/TextConfig.json", "config/EffectConfig.json", "config/GameInfo.json" );
			var (code, output) = Game.Player( game, 2, Path.Combine( game, "save" ) );
			Assert.Equal( 0, code );
			Assert.Contains( "DalraDor (0, 0, 0)", output );
		}

		[Fact]
		public void FullScreenChosenOnTheConfigScreenIsFullScreenAtTheNextStart()
		{
			string game = Game.CopySample(), save = Path.Combine( game, "save" );
			Game.Edit( game, "fescript/config.fes", "*speed\n", "*speed\nwndmenu 10\n" );
			Game.Edit( game, "fescript/title.fes", "caption draw\n", "caption draw\ngetconf p$30 screen\ndebug 500+$30\n" );
			Game.Player( game, 120, save, "1 click 640 320", "60 click 1190 700", "110 click 600 320" );
			Assert.Contains( "\n501\n", Game.Player( game, 5, save ).output );
		}
	}
}
