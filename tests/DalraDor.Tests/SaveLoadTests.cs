using System;
using System.IO;
using System.Linq;
using DalraDor.File;
using Xunit;

namespace DalraDor.Tests
{
	// Saves and loads run from the title on sample/ in the Player's process: the save and load screen
	// (fescript/saveload.fes, its rows' save panels), the window's QSAVE and QLOAD buttons (meswnd.xml),
	// the auto save at a choice, and the save folder from run to run.
	public class SaveLoadTests
	{
		const string Page = "click 100 600";
		const string Left = "click 400 220";
		const string Title = "1 click 640 320";   // the title's start button
		const string TitleLoad = "1 click 640 500";   // the title's load screen
		static readonly string[] ToChoice = { "50 " + Page, "100 " + Page, "160 " + Page };

		static string QSave( int frame ) { return frame + " click 1070 700"; }
		static string QLoad( int frame ) { return frame + " click 1130 700"; }
		static string Save( int frame ) { return frame + " click 950 700"; }
		static string Load( int frame ) { return frame + " click 1010 700"; }
		static string Row( int frame, int row ) { return frame + " click 480 " + ( 120 + row * 120 ); }
		static string Op( int frame, int op ) { return frame + " click " + ( 480 + op * 160 ) + " 500"; }   // DEL, COPY, SWAP

		static string NewSave()
		{
			return Path.Combine( Game.SaveFolder, Guid.NewGuid().ToString( "N" ) );
		}

		static string Slot( string save, int no )
		{
			return Path.Combine( save, "save" + no.ToString( "0000" ) + ".sav" );
		}

		static string Play( int frames, string save, params string[] input )
		{
			var (code, output) = Game.Player( Game.Sample, frames, save, input.FirstOrDefault() == TitleLoad ? input : input.Prepend( Title ).ToArray() );
			Assert.Equal( 0, code );
			Assert.DoesNotContain( "Exception", output );
			return output;
		}

		static string Text( string text )
		{
			return "[text \"" + text.Replace( "\n", "\\n" ) + "\"]";
		}

		// The text of a row's panel cell (2 message, 3 scene name, 4 year)
		static void AssertCell( string output, int row, int cell, string text )
		{
			Assert.Matches( "pn\\[" + row + "\\]:" + cell + "\\[0\\][^\n]*\n[^\n]*" + System.Text.RegularExpressions.Regex.Escape( Text( text ) ), output );
		}

		[Fact]
		public void TheSaveScreenSavesASlotAndTheLoadScreenBringsItBack()
		{
			string save = NewSave();
			// Saved on the first page; the story goes on to scene02, which ends the music, and loads it
			string output = Play( 420, save, Save( 40 ), Row( 70, 0 ), "100 " + Page, "150 " + Page, "210 " + Page, "250 " + Left, "310 " + Page, Load( 330 ), Row( 350, 0 ) );
			Assert.Contains( Text( "Good morning.\nClick to go on." ), output );
			Assert.Contains( "[introloop bgm01 volume 1", output );
			Assert.DoesNotContain( "cg01", output );
			Assert.DoesNotContain( "This is scene02.", output );
		}

		[Fact]
		public void TheSavePanelsShowTheSlotsNewestFirstAndDeleteCopyAndSwapThem()
		{
			string save = NewSave();
			Play( 230, save, Save( 40 ), Row( 70, 0 ), "100 " + Page, Save( 170 ), Row( 200, 2 ) );
			string list = Play( 40, save, TitleLoad );
			AssertCell( list, 0, 2, "Hello, Alice." );   // slot 2, the newest
			AssertCell( list, 1, 2, "Good morning." );
			AssertCell( list, 0, 3, "start" );
			AssertCell( list, 0, 4, DateTime.Now.Year.ToString() );
			Assert.Equal( 2, list.Split( "Graphic : thumbnail" ).Length - 1 );
			// On the save screen: copy row 0 to 1, swap 1 and 2, delete 0
			string rows = Play( 120, save, Save( 40 ), Op( 60, 1 ), Row( 65, 0 ), Row( 70, 1 ), Op( 80, 2 ), Row( 85, 1 ), Row( 90, 2 ), Op( 100, 0 ), Row( 105, 0 ) );
			Assert.False( System.IO.File.Exists( Slot( save, 0 ) ) );
			AssertCell( rows, 1, 2, "Hello, Alice." );
			AssertCell( rows, 2, 2, "Good morning." );
		}

		[Fact]
		public void ALoadBringsBackTheSceneItsPicturesSoundsAndVariables()
		{
			string save = NewSave();
			// Saved at the choice; scene02 ends the music, and the load comes back to the choice
			string back = Play( 380, save, ToChoice.Concat( new[] { QSave( 190 ), "200 " + Left, "260 " + Page, QLoad( 300 ) } ).ToArray() );
			Assert.Contains( Text( "Left" ), back );   // the select FeScript
			Assert.Contains( "[introloop bgm01", back );
			// A new start loads it before its scene has set anything
			string fresh = Play( 150, save, QLoad( 40 ), "110 " + Left );
			Assert.Contains( "cg01", fresh );
			Assert.Contains( Text( "You went left, Alice." ), fresh );   // $str10
			Assert.Contains( "compared", fresh );   // if $21<0
		}

		[Fact]
		public void ASavedBackgroundFeScriptStartsAgainWithItsValuesAtALoad()
		{
			string game = Game.CopySampleWithScene( "*start\nframeon\n>One.\n\nfesds 1 1 0 bgfes 3\n>Two.\n\n" ), save = Path.Combine( game, "save" );
			System.IO.File.WriteAllText( Path.Combine( game, "fescript/bgfes.fes" ), "debug 4000+$0\nwait 100000\n" );
			Game.Player( game, 80, save, Title, "40 " + Page, QSave( 70 ) );
			var (_, loaded) = Game.Player( game, 100, save, Title, QLoad( 40 ) );   // before the scene's own fesds line
			Assert.Contains( "4003", loaded );
		}

		[Fact]
		public void APictureOnAPlaneMadeAColourPlaneIsOnItAgainAfterALoad()
		{
			string save = NewSave(), game = Game.CopySampleWithScene( "*start\nbg 0 bgroom\nframeon\n@1\n>One.\n\npl 0 0xFF102030\n>Two.\n\n" );
			Game.Player( game, 80, save, Title, "40 " + Page, QSave( 70 ) );
			string loaded = Game.Player( game, 80, save, Title, QLoad( 40 ) ).output;   // before the scene's own colour plane
			Assert.Matches( "\n    PlaneBase : pl 0 [^\n]*\n(      [^\n]*\n)*      Graphic : bg 0 [^\n]*\n        bgroom", loaded );
		}

		[Fact]
		public void QuickSavesGoRoundTheirRingQuickLoadTakesTheNewestAndMotionsGoOn()
		{
			string save = NewSave();
			Play( 170, save, "50 " + Page, QSave( 62 ), "100 " + Page, QSave( 150 ) );   // 5000 while cg 0 and pl 1 move
			string newest = Play( 130, save, QLoad( 40 ), QSave( 120 ) );
			Assert.Contains( Text( "Alice, this line comes from a call." ), newest );   // 5001
			Assert.True( System.IO.File.Exists( Slot( save, 5002 ) ) );   // the ring goes on at the next start
			System.IO.File.Delete( Slot( save, 5001 ) );
			System.IO.File.Delete( Slot( save, 5002 ) );
			string moved = Play( 140, save, QLoad( 40 ) );
			Assert.Contains( "Graphic : cg 0 (300, -50, 400)", moved );
			Assert.Contains( "PlaneBase : pl 1 (-540, 360, 0)", moved );
			Assert.Contains( Text( "Hello, Alice." ), moved );
		}

		[Fact]
		public void WaitWaitsForTheCameraAndALoadBringsBackItsMotion()
		{
			string save = NewSave(), game = Game.CopySampleWithScene( "*start\nframeon\ncam 0 move 120 120 -60\nwait\ndbgstr after-wait\n@1\n>hold\n" );
			Assert.DoesNotContain( "after-wait", Game.Player( game, 62, save, Title, QSave( 60 ) ).output );   // camera at 57
			string loaded = Game.Player( game, 200, save, Title, QLoad( 40 ) ).output;
			Assert.Contains( "after-wait", loaded );
			Assert.Contains( "PlaneBase : pl 0 (-520, 420, 0)", loaded );   // (120, -60)
		}

		[Fact]
		public void AChoiceIsAutoSavedOnItsRingAndLoadsBackToTheChoice()
		{
			string save = NewSave();
			Play( 200, save, ToChoice );
			System.IO.File.Copy( Slot( save, 6000 ), Slot( save, 5000 ) );
			string choice = Play( 130, save, QLoad( 40 ) );
			Assert.Contains( Text( "Left" ), choice );   // the select FeScript
			Assert.True( System.IO.File.Exists( Slot( save, 6001 ) ) );   // the choice shown again
		}

		[Fact]
		public void GlobalDataIsReadAtTheNextStart()
		{
			string save = NewSave();
			Play( 400, save, ToChoice.Concat( new[] { "200 " + Left, "260 " + Page, "340 " + Page } ).ToArray() );
			var global = SaveBuffer.FromByteArray( System.IO.File.ReadAllBytes( Path.Combine( save, "global.sav" ) ) );
			Assert.Contains( "1001\t1", global.GetString( "variable" ) );   // scene02's end_of_kaisou 1
			Assert.Contains( "scene02-seen", Play( 10, save ) );
		}

		[Fact]
		public void LoadingAnEmptyOrABrokenSlotIsRefusedWithoutHarm()
		{
			string save = NewSave();
			string empty = Play( 40, save, TitleLoad, Row( 20, 2 ) );
			Assert.Contains( "empty-slot", empty );
			Assert.Contains( Text( "Load" ), empty );   // the load screen stays
			Assert.DoesNotContain( "Start load scene", empty );
			System.IO.File.WriteAllBytes( Slot( save, 5000 ), new byte[] { 1, 2, 3 } );
			string broken = Play( 160, save, QLoad( 40 ), "120 " + Page );
			Assert.Contains( "load : no data 5000", broken );
			Assert.Contains( Text( "Hello, Alice." ), broken );   // the scene goes on from its page
			Assert.Contains( "cg01", broken );
		}
	}
}
