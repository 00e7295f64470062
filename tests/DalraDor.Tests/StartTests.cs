/*
 * Checks how the game starts from the sample folder: what the Player prints after a few frames,
 * the settings read at start, the defaults used when config files are missing, and a screen
 * setting kept in the save folder for the next start. Several tests run the Player on their own
 * copy of the sample and read its output.
 */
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
			Assert.Contains( "Load FeScript : title", output );   // fescript/ through the folder table
			Assert.Contains( "VRAM : game (0, -4096, 0)", output );   // table/vram.xml
			// The start button's graphic is listed with its picture, sys.atx frame 0, on the next
			// line.
			Assert.Contains( "Graphic : btn[0] (176, -300, 4.95)\n          sys.atx:0", output.Replace( "\r", "" ) );
			Assert.Contains( "[text \"SampleGame\"]", output );
		}

		[Fact]
		public void StartReadsPackagesFolderTableAndSettings()
		{
			Game.Run( 3 );
			// At least three frames, since the game keeps running across tests.
			Assert.True( DalraDorMain.Instance.FrameCount >= 3 );
			Assert.Same( SystemData.Instance, DalraDorMain.Instance.SystemData );
			Assert.True( FileManager.Instance.IsEnable );
			var config = ConfigData.Instance;
			Assert.Equal( "SampleGame", config.gameInformation.Title );
			Assert.Equal( new Vector2( 1280, 720 ), SystemData.Instance.ScreenResolution );
			Assert.Equal( 1000, config.systemSetting.flagSceneMode );
			Assert.Equal( 5000, config.SaveInfo.QuickSaveNo );
			Assert.Equal( "bgm", config.Sound.SearchMixerFromFilename( "bgm01" ) );
			Assert.True( config.DefaultEffect.EnableDramaticMode );
			Assert.Equal( 80, config.DefaultText.MessageWindowAlpha );
			Assert.Equal( 1280, config.DefaultGraphic.WindowWidth );
			Assert.Equal( Game.SaveFolder, ConfigData.Instance.SaveFolder );
		}

		[Fact]
		public void MissingOptionalConfigFilesLeaveTheDefaults()
		{
			// A copy of the sample without these four config files.
			string game = Game.CopySample( "config/GraphicConfig.json", "config/TextConfig.json", "config/EffectConfig.json", "config/GameInfo.json" );
			System.IO.File.WriteAllText( Path.Combine( game, "fescript/title.fes" ),
				"getconf p$20 dorama\ngetconf p$21 wndcolor\ngetconf p$22 screen\n" +
				"if $20==0&&$21==1342177280&&$22==0 dbgstr defaults\nexit\n" );   // wndcolor: alpha 80 << 24
			var (code, output) = Game.Player( game, 5, Path.Combine( game, "save" ) );
			Assert.Equal( 0, code );
			Assert.Contains( "defaults", output );
		}

		[Fact]
		public void FullScreenChosenOnTheConfigScreenIsFullScreenAtTheNextStart()
		{
			string game = Game.CopySample(), save = Path.Combine( game, "save" );
			// Adds "wndmenu 10" under the *speed label of the config script, and has the title
			// print 500 plus the screen setting.
			Game.Edit( game, "fescript/config.fes", "*speed\n", "*speed\nwndmenu 10\n" );
			Game.Edit( game, "fescript/title.fes", "caption draw\n", "caption draw\ngetconf p$30 screen\ndebug 500+$30\n" );
			// Start click, then the config screen, then the click that picks full screen.
			Game.Player( game, 120, save, "1 click 640 320", "60 click 1190 700", "110 click 600 320" );
			// 501 means the screen setting was 1 when the next run started.
			Assert.Contains( "\n501\n", Game.Player( game, 5, save ).output );
		}
	}
}
