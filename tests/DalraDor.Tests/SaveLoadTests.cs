using System;
using System.IO;
using System.Linq;
using DalraDor.File;
using Xunit;

namespace DalraDor.Tests
{
	// Saves and loads run from the title on sample/ in the Player's process: the window's QSAVE and
	// QLOAD buttons (meswnd.xml), the auto save at a choice, and the save folder from run to run.
	public class SaveLoadTests
	{
		const string Page = "click 100 600";
		const string Left = "click 400 220";
		const string Title = "1 click 640 320";   // the title's start button
		static readonly string[] ToChoice = { "50 " + Page, "100 " + Page, "160 " + Page };

		static string QSave( int frame ) { return frame + " click 1070 700"; }
		static string QLoad( int frame ) { return frame + " click 1130 700"; }

		static string NewSave()
		{
			return Path.Combine( Game.SaveFolder, Guid.NewGuid().ToString( "N" ) );
		}

		static string Slot( string save, int no )
		{
			return Path.Combine( save, "save" + no + ".sav" );
		}

		static string Play( int frames, string save, params string[] input )
		{
			var (code, output) = Game.Player( Game.Sample, frames, save, input.Prepend( Title ).ToArray() );
			Assert.Equal( 0, code );
			Assert.DoesNotContain( "Exception", output );
			return output;
		}

		static string Text( string text )
		{
			return "[text \"" + text.Replace( "\n", "\\n" ) + "\"]";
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
			Assert.Contains( "Graphic : cg 0 (400, -100, 400)", moved );
			Assert.Contains( "PlaneBase : pl 1 (-540, 360, 0)", moved );
			Assert.Contains( Text( "Hello, Alice." ), moved );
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
		public void LoadingABrokenSlotIsRefusedWithoutHarm()
		{
			string save = NewSave();
			Directory.CreateDirectory( save );
			System.IO.File.WriteAllBytes( Slot( save, 5000 ), new byte[] { 1, 2, 3 } );
			string broken = Play( 160, save, QLoad( 40 ), "120 " + Page );
			Assert.Contains( "load : no data 5000", broken );
			Assert.Contains( Text( "Hello, Alice." ), broken );   // the scene goes on from its page
			Assert.Contains( "cg01", broken );
		}
	}
}
