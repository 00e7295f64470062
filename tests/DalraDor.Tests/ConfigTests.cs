/*
 * Checks how user settings are saved and found again. The first test changes settings in the
 * running game, saves them and reads them back through a fresh ConfigData, as a next start would.
 * Two tests copy the sample game, edit one of its config JSON files, play it with timed clicks and
 * read the JSON that was written. The last merges the mixer names of one sound node tree into
 * another.
 */
using System.Collections.Generic;
using System.IO;
using DalraDor.Config;
using Xunit;

namespace DalraDor.Tests
{
	public class ConfigTests
	{
		[Fact]
		public void UserSettingsAreSavedAndReadBackAtTheNextStart()
		{
			Game.Run( 1 );
			var config = ConfigData.Instance;
			config.Text.AutoModeSpeed = 7;
			config.Effect.SkipScreenEffect = true;
			config.Graphic.WindowWidth = 960;
			config.Graphic.WindowHeight = 540;
			config.Save();
			Assert.True( System.IO.File.Exists( Path.Combine( config.SaveFolder, "TextConfig.json" ) ) );

			// A second ConfigData, initialized from the saved files, stands for the next start: it
			// gets the user's 7 back, while DefaultText keeps its 3.
			var next = new ConfigData();
			next.Initialize();
			Assert.Equal( 7, next.Text.AutoModeSpeed );
			Assert.True( next.Effect.SkipScreenEffect );
			Assert.Equal( 3, next.DefaultText.AutoModeSpeed );
		}

		[Fact]
		public void ASavePathWithMacrosIsMadeBeforeTheFirstSettingsChange()
		{
			string game = Game.CopySample();
			Game.Edit( game, "config/SaveConfig.json", "\"SavePath\": \"\"", "\"SavePath\": \"%APPDATA%/%Brand%-%Title%\"" );
			// %APPDATA% is the parent of the save folder; the config screen's text speed saves the settings
			var (code, _) = Game.Player( game, 120, Path.Combine( game, "user", "save" ), "1 click 640 320", "60 click 1190 700", "110 click 600 320" );
			Assert.Equal( 0, code );
			// The macros expand to SampleBrand and SampleGame, so the settings land in
			// user/SampleBrand-SampleGame under the copied game.
			Assert.Contains( "\"MessageScrollSpeed\":12", System.IO.File.ReadAllText( Path.Combine( game, "user", "SampleBrand-SampleGame", "TextConfig.json" ) ) );
		}

		[Fact]
		public void AFirstStartTakesTheGamesFullScreenSetting()
		{
			string game = Game.CopySample();
			Game.Edit( game, "config/GraphicConfig.json", "\"FullScreen\": false", "\"FullScreen\": true" );
			// No user settings yet: the game's are taken; the config screen's text speed saves them
			string save = Path.Combine( game, "save" );
			Game.Player( game, 120, save, "1 click 640 320", "60 click 1190 700", "110 click 600 320" );
			Assert.Contains( "\"FullScreen\":true", System.IO.File.ReadAllText( Path.Combine( save, "GraphicConfig.json" ) ) );
		}

		[Fact]
		public void ACategoryTakesItsChildrensMixersFromTheSameTags()
		{
			SoundConfigInfo.ListInfoNode Node( string tag, string mixer, params SoundConfigInfo.ListInfoNode[] childs )
			{
				return new SoundConfigInfo.ListInfoNode { tag = tag, mixer = mixer, prefix = "", childs = new List<SoundConfigInfo.ListInfoNode>( childs ) };
			}
			var master = Node( "master", "master", Node( "bgm", "bgm", Node( "bgm2", "bgm" ) ), Node( "se", "se" ) );
			// Children are matched by tag, not by position. The source lists se before bgm, yet
			// master's first child bgm gets music and se gets effects. bgm2 takes music2 from
			// under the source's bgm.
			master.CopyMixer( Node( "master", "main", Node( "se", "effects" ), Node( "bgm", "music", Node( "bgm2", "music2" ) ) ) );
			Assert.Equal( new[] { "main", "music", "music2", "effects" },
				new[] { master.mixer, master.childs[0].mixer, master.childs[0].childs[0].mixer, master.childs[1].mixer } );
		}
	}
}
