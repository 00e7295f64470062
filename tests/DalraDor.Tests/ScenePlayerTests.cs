/*
 * Runs the sample game in the Player process and checks the scene description it prints after a
 * given number of frames. Input lines are "frame click x y" or "frame key name", and Play always
 * puts a title click at frame 1 before them. Several tests reuse one save folder across runs, so a
 * later run starts from what an earlier one stored, such as read pages. Other tests give every run
 * a new folder so that nothing is carried over.
 */
using System;
using System.IO;
using System.Linq;
using DalraDor.File;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	// The scene player runs from the title on sample/ (scene/start.txt) in the Player's process; clicks
	// on the page, the window's buttons (meswnd.xml) and the choices drive it.
	public class ScenePlayerTests
	{
		/// <summary>
		/// A click on the page area that moves the text on by one page.
		/// </summary>
		const string Page = "click 100 600";
		const string Title = "1 click 640 320";   // the title's start button
		/// <summary>
		/// Page clicks at frames 50, 100 and 160 bring the sample scene to its choice.
		/// </summary>
		static readonly string[] ToChoice = { "50 " + Page, "100 " + Page, "160 " + Page };

		/// <summary>
		/// Maps a window button to its place in a row 60 pixels apart from x 590. For example, LOG
		/// is index 2 and gives 2 * 60 + 590 = 710, clicked at y 700. An unknown id gives index -1
		/// and x 530.
		/// </summary>
		static string Button( int frame, string id )
		{
			int x = Array.IndexOf( new[] { "SKIP", "AUTO", "LOG", "JUMP", "BACK", "VOICE" }, id ) * 60 + 590;
			return frame + " click " + x + " 700";
		}

		static string NewSave()
		{
			// A GUID in "N" form gives a new folder name under the save folder, so the run finds
			// no earlier global save.
			return Path.Combine( Game.SaveFolder, Guid.NewGuid().ToString( "N" ) );
		}

		static string Play( int frames, string save, params string[] input )
		{
			// Every run starts from the title, so the input given here follows the start click.
			var (code, output) = Game.Player( Game.Sample, frames, save, input.Prepend( Title ).ToArray() );
			Assert.Equal( 0, code );
			Assert.DoesNotContain( "Exception", output );
			return output;
		}

		static string Text( string text )
		{
			// Builds the form the description gives shown text, with each newline written as a
			// backslash and n, so multi-line pages can be matched.
			return "[text \"" + text.Replace( "\n", "\\n" ) + "\"]";
		}

		[Fact]
		public void AScenePlaysItsPagesPicturesAndSoundsAndItsWindowFadesInAndOut()
		{
			string save = NewSave();
			// At frame 15 the window is still moving in and no page text is shown.
			string fading = Play( 15, save );
			Assert.Contains( "MessageWindow (0, -520, 0)", fading );
			Assert.DoesNotContain( "Good morning", fading );
			string first = Play( 45, save );
			Assert.Contains( "Name (60, -10, 0) " + Text( "Alice" ), first );   // @1 in nametable.csv
			Assert.Contains( Text( "Good morning.\nClick to go on." ), first );
			Assert.Contains( "bgroom", first );
			Assert.Contains( "[introloop bgm01", first );
			string second = Play( 90, save, "50 " + Page );
			Assert.Contains( Text( "Bob" ), second );
			Assert.Contains( Text( "Hello, Alice." ), second );
			Assert.Contains( "cg01", second );
			Assert.Contains( "[audio v01", second );
			// Takes the choice at y 260, then one more page click. By frame 300 the window is
			// gone, but cg01 is still shown.
			string off = Play( 300, save, ToChoice.Append( "200 click 400 260" ).Append( "260 " + Page ).ToArray() );
			Assert.DoesNotContain( "MessageWindow", off );   // frameoff fade, then wait 30
			Assert.Contains( "cg01", off );
		}

		[Fact]
		public void GraphicPlaneAndSoundCommandsRunAndTheScriptWaitsForThem()
		{
			string save = NewSave();
			// At frame 70 the motions started by the page click are still running, so the script
			// waits on the first page.
			string moving = Play( 70, save, "50 " + Page );
			Assert.Contains( Text( "Good morning.\nClick to go on." ), moving );   // "wait" for the motions
			Assert.DoesNotContain( "Graphic : cg 0 (300, -50, 400)", moving );
			string moved = Play( 90, save, "50 " + Page );
			Assert.Contains( "Graphic : cg 0 (300, -50, 400)", moved );
			Assert.Contains( "PlaneBase : pl 1 (-540, 360, 0)", moved );
			// A second page click at frame 100 reaches the line that plays se01.
			string se = Play( 120, save, "50 " + Page, "100 " + Page );
			Assert.Contains( "[audio se01", se );
			Assert.Contains( Text( "Hello, Alice." ), se );   // wait se 0
			Assert.Contains( Text( "Alice, this line comes from a call." ), Play( 140, save, "50 " + Page, "100 " + Page ) );
		}

		[Fact]
		public void AValueSetAtOnceStandsForAMotionOnTheNextLine()
		{
			// The graphic ends at the last of its two pos lines, 50 60, printed with y negated as
			// -60. The plane's x of -440 is 100 more than the -540 the sample scene shows for
			// plane 1.
			string game = Game.CopySampleWithScene( "*start\npl 1 pos 100 0\npl 1 amove1 30 200 0\ncg 0 cg01\ncg 0 pos 200 200\ncg 0 pos 50 60\n@1\n>hold\n" );
			var (_, output) = Game.Player( game, 60, NewSave(), Title );
			Assert.Contains( "PlaneBase : pl 1 (-440, 360, 0)", output );
			Assert.Contains( "Graphic : cg 0 (50, -60, 400)", output );
		}

		[Fact]
		public void AFlipAfterThePositionLeavesThePositionAndThePlaneAsWithoutIt()
		{
			string game = Game.CopySampleWithScene( "*start\ncg 1 cg01 300 50 3 \\v\n@1\n>hold\n" );
			var (_, output) = Game.Player( game, 60, NewSave(), Title );
			Assert.Contains( "PlaneVramMask : pl 3 (640, -360, 0)\n        Graphic : cg 1 (300, -50, 370)", output.Replace( "\r", "" ) );   // on plane 3
		}

		[Fact]
		public void AutoModeReadSkipKeySkipAndJumpGoOnByThemselves()
		{
			// The AUTO button at frame 40 is the only input, yet by frame 300 the scene has
			// reached a later page without page clicks.
			string auto = Play( 300, NewSave(), Button( 40, "AUTO" ) );
			Assert.Contains( Text( "Hello, Alice." ), auto );
			Assert.Contains( "Mode (1180, 0, 0) " + Text( "AUTO" ), auto );

			// Holds LeftControl on each of frames 40 to 69.
			var ctrl = Enumerable.Range( 40, 30 ).Select( f => f + " key LeftControl" ).ToArray();
			Assert.Contains( Text( "Right" ), Play( 72, NewSave(), ctrl ) );   // unread pages too

			string save = NewSave();
			// This run plays through the left branch to the end, so its pages are stored as read
			// in the shared save for the SKIP run that follows.
			Play( 400, save, ToChoice.Concat( new[] { "200 click 400 220", "260 " + Page, "340 " + Page } ).ToArray() );
			string skip = Play( 60, save, Button( 40, "SKIP" ) );   // pages read in the run before
			Assert.Contains( Text( "Right" ), skip );
			Assert.Contains( Text( "SKIP" ), skip );

			// Back to the first page through the log, then JUMP stops at the first unread page
			string jump = Play( 115, NewSave(), "50 " + Page, "70 key UpArrow", "80 key UpArrow", "90 " + Page, Button( 110, "JUMP" ) );
			Assert.Contains( Text( "Hello, Alice." ), jump );
			Assert.Contains( "cg01", jump );
		}

		[Fact]
		public void ChoicesCallsStringsAndNextLeadToTheirScenes()
		{
			string save = NewSave();
			// At frame 190 the choice is on screen.
			string choice = Play( 190, save, ToChoice );
			Assert.Contains( Text( "Left" ), choice );   // the select FeScript
			Assert.Contains( Text( "Right" ), choice );
			Assert.DoesNotContain( "Never", choice );   // "if $20!=0" choice left out
			Assert.Contains( "Alice\nsame\n0\n", choice.Replace( "\r", "" ) );   // str, if, strcmp
			// The click at y 220 takes the upper choice, which leads into scene02.
			string left = Play( 300, save, ToChoice.Concat( new[] { "200 click 400 220", "260 " + Page } ).ToArray() );
			Assert.Contains( Text( "This is scene02." ), left );
			Assert.DoesNotContain( "sel[0]", left );
		}

		[Fact]
		public void TheBacklogShowsEarlierPagesReturnsToThemAndReplaysTheirVoices()
		{
			string save = NewSave();
			// Two UpArrow presses open the log and step back to the first page.
			string log = Play( 85, save, "50 " + Page, "70 key UpArrow", "80 key UpArrow" );
			Assert.Contains( "Mode (1180, 0, 0) " + Text( "LOG" ), log );
			Assert.Contains( Text( "Good morning.\nClick to go on." ), log );
			// A page click in the log returns the scene to the page the log shows.
			string back = Play( 100, save, "50 " + Page, "70 key UpArrow", "80 key UpArrow", "90 " + Page );
			Assert.Contains( Text( "Good morning.\nClick to go on." ), back );
			Assert.DoesNotContain( "cg01", back );   // the scene as it was on that page
			Assert.Contains( "bgroom", back );
			// UpArrow at frame 130 shows the page with voice v01, and VOICE plays it again.
			string voice = Play( 150, save, "50 " + Page, "130 key UpArrow", Button( 140, "VOICE" ) );
			Assert.Contains( "[audio v01", voice );
		}

		[Fact]
		public void AReturnThroughTheLogTakesTheValuesOfThePassItShowed()
		{
			// The second page sets string 1 from $str1 with an x appended, so each pass over
			// start.1 adds one more x.
			string game = Game.CopySampleWithScene( "*start\nframeon\n@1\n>one\n\n*start.1\ninitialize_header\nstr 1 $str1x\n@1\n>two $str1\n\n" );
			// Back to "one" before the initialize point, on to "two xx", then back to "two" through the log
			var (_, output) = Game.Player( game, 190, NewSave(), Title, "50 " + Page, "70 key UpArrow", "80 key UpArrow", "90 " + Page, "120 " + Page, "140 key UpArrow", "150 " + Page );
			// After the return through the log, the text is still from the second pass.
			Assert.Contains( Text( "two xx" ), output );
		}

		[Fact]
		public void ShownPicturesAndReadPagesAreKeptInTheGlobalSave()
		{
			string save = NewSave();
			string end = Play( 400, save, ToChoice.Concat( new[] { "200 click 400 220", "260 " + Page, "340 " + Page } ).ToArray() );
			Assert.Contains( "nothing scene: scene02.end", end );   // "next" alone ends the story
			// The global save is a SaveBuffer written as global.sav in the run's save folder.
			var global = SaveBuffer.FromByteArray( System.IO.File.ReadAllBytes( Path.Combine( save, "global.sav" ) ) );
			Assert.Equal( "cg01", global.GetString( "viewed" ) );   // only names with a RegistImagePrifix
			// Read entries are followed by a tab, so the match needs the full label name "start.1"
			// before it.
			Assert.Contains( "start.1\t", global.GetString( "read" ) );
		}

		[Fact]
		public void AMissingSceneEndsThePlayerThroughItsErrorPath()
		{
			// The choice at y 260 leads to start.right, which names a scene file that does not
			// exist.
			string end = Play( 330, NewSave(), ToChoice.Append( "200 click 400 260" ).Append( "260 " + Page ).ToArray() );
			Assert.Contains( "can not read SCENE nothing", end );
			Assert.Contains( "nothing scene: start.right", end );
			Assert.DoesNotContain( "MessageWindow", end );
			Assert.DoesNotContain( "bgroom", end );
		}

		[Fact]
		public void TonesComeFromTheToneTableByPictureOrByName()
		{
			// One frame starts the game so the tone table file can be read.
			Game.Run( 1 );
			var table = new BGToneTable();
			table.LoadTable( "bgtone.tbl" );
			// The picture name and diff are given together as "bgroom,1".
			Assert.True( table.GetFromFile( "bgroom,1", out Color32 tone ) );   // picture → "evening"; the diff is left out
			Assert.Equal( (100, 80, 60, 100), (tone.r, tone.g, tone.b, tone.a) );
			// A name not in the table returns false and leaves the tone at 100 for each channel.
			Assert.False( table.GetFromTable( "none", out tone ) );
			Assert.Equal( (100, 100, 100, 100), (tone.r, tone.g, tone.b, tone.a) );
		}

		[Fact]
		public void CachedFilesStayUntilClosedAsOftenAsOpened()
		{
			// One frame starts the game so the cache can open files.
			Game.Run( 1 );
			var cache = FileCacheManager.Instance;
			// Opens are counted, so two opens need two closes before the entry goes.
			Assert.True( cache.CacheOpen( "SCENE:start" ) );
			Assert.True( cache.CacheOpen( "SCENE:start" ) );
			cache.CacheClose( "SCENE:start" );
			Assert.NotNull( cache.CacheRead( "SCENE", "start" ) );
			cache.CacheClose( "SCENE:start" );
			Assert.Null( cache.CacheRead( "SCENE", "start" ) );
			Assert.False( cache.CacheOpen( "SCENE:nothing" ) );
			Assert.False( cache.CacheOpen( "start" ) );   // no tag
			Assert.True( cache.CacheOpen( "IMAGE:cg01" ) );   // pictures by their ATX base names
			Assert.NotNull( cache.CacheReadInfo( "IMAGE", "cg01" ) );
			cache.CacheClose( "IMAGE:cg01" );
			Assert.Null( cache.CacheReadInfo( "IMAGE", "cg01" ) );
		}
	}
}
