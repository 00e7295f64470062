/*
 * Runs FeScript text inside the running game and in played copies of the sample game. Start puts a
 * named script into a TextLoader that answers before the game folder, loads it as a task and
 * starts its player. The tests then step frames with Game.Run, send single commands with
 * PlayCommand, move and click the mouse with Point, and read global variables or objects back. The
 * tests from Play on run the sample, or a copy with scene and script files written for the test,
 * through Game.Player with timed input, and match its printed output.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalraDor.Module;
using DalraDor.Module.FeScript;
using DalraDor.Script.Load;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class FeScriptTests
	{
		//	Test FeScripts by name, ahead of the game folder
		class Texts : TextLoader
		{
			/// <summary>
			/// Static, so every test in the class shares it; each test uses its own script names,
			/// so entries never clash.
			/// </summary>
			public static readonly Dictionary<string, string> Scripts = new Dictionary<string, string>();
			public TextLoader Next;
			public override string Load( string tag, string name )
			{
				// A name not listed falls through to the loader that was current before, so the
				// game's own scripts still load.
				return Scripts.TryGetValue( name, out var text ) ? text : Next.Load( tag, name );
			}
		}

		internal static FeScriptPlayer Start( string name, string text )
		{
			Game.Run( 1 );
			// Wrapped only once: later calls find Texts already current and only add their script.
			if( !( TextLoader.Current is Texts ) ) TextLoader.Current = new Texts { Next = TextLoader.Current };
			Texts.Scripts[name] = text;
			var task = (TaskFeScript)ModuleFeScript.FeScript.LoadScript( name );
			task.fesPlayer.Initialize( SystemData.ReferenceVram.Game, 5000 );
			task.fesPlayer.Start();
			return task.fesPlayer;
		}

		static void Point( float x, float y, bool click = false )
		{
			// Input counts y from the bottom of the screen and the tests count from the top, so y
			// is flipped: on a screen 720 high, y 120 becomes 600.
			Input.mousePosition = new Vector3( x, Screen.height - y, 0 );
			// The button is down for this one frame only; it is released after the frame has run.
			Input.SetKey( KeyCode.Mouse0, click );
			Game.Run( 1 );
			Input.SetKey( KeyCode.Mouse0, false );
		}

		/// <summary>
		/// Declares one plane, pl[0], which the object lines of the tests name in their PL column.
		/// </summary>
		const string Plane = "PLANE pl[1] SIZE VRAM POS BASE PRI\n=pl[0] 400,200 2560,1440 100,100 0,0 60000\n";

		[Fact]
		public void ControlFlowRunsIfElseNextCallBreakWaitAndExit()
		{
			var fes = Start( "t_flow", "Command_to_number 300 0\nif $300==1\nCommand_to_number 301 1\nelse\nCommand_to_number 301 2\nendif\n"
				+ "if $300==0 next main\nCommand_to_number 301 9\n*main\nif $300==0\nif $300==1\nCommand_to_number 305 1\nendif\nelse\nCommand_to_number 305 2\nendif\n"
				+ "call sub\nCommand_to_number 303 $302+1\nwait 3\nCommand_to_number 304 1\nexit 7\n*sub\nCommand_to_number 302 5\nbreak\nCommand_to_number 302 6\n" );
			Game.Run( 1 );
			// Traced through the first frame. 301 is 2 from the else, and the next main skips 301
			// = 9. The nested if matches nothing, so 305 stays 0. call sub sets 302 to 5, and
			// break returns before the 6, so 303 is 6. wait 3 holds back 304 and the exit.
			Assert.Equal( new[] { 2, 5, 6, 0, 0 }, new[] { fes.GetGlobalVariable( 301 ), fes.GetGlobalVariable( 302 ), fes.GetGlobalVariable( 303 ), fes.GetGlobalVariable( 304 ), fes.GetGlobalVariable( 305 ) } );
			// -1 while the script still runs.
			Assert.Equal( -1, fes.scriptTask.ExitCode );
			// Three more frames end the wait: 304 becomes 1, and exit 7 sets the exit code.
			Game.Run( 3 );
			Assert.Equal( 1, fes.GetGlobalVariable( 304 ) );
			Assert.Equal( 7, fes.scriptTask.ExitCode );
			fes.scriptTask.EndTask();
		}

		[Fact]
		public void WaitsForObjectMotionsAndBlankLinesAndUnknownLinesAreSkipped()
		{
			var fes = Start( "t_wait", Plane + "IMAGE img[1] FILE PL POS PRI\n=img[0] sys.atx pl[0] 0,0 5\nCommand_to_number 310 0\nimg move 10 50 60\nwait img\n"
				+ "Command_to_number 310 1\nnosuchcommand 1\nimg move 5 0 0\n\nCommand_to_number 310 2\n" );
			var img = fes.FindObjects( "img" )[0];
			Game.Run( 5 );
			// Five frames in, wait img still holds the script at the first motion.
			Assert.Equal( 0, fes.GetGlobalVariable( 310 ) );
			Game.Run( 8 );
			Assert.Equal( 1, fes.GetGlobalVariable( 310 ) );   // the next motion runs; the blank line waits for it
			Assert.InRange( img.Status.Position.x, 1f, 49f );
			Game.Run( 8 );
			Assert.Equal( 2, fes.GetGlobalVariable( 310 ) );
			// Cast to Vector2, so only x and y are compared with zero.
			Assert.Equal( Vector2.zero, (Vector2)img.Status.Position );
			fes.scriptTask.EndTask();
		}

		[Fact]
		public void ButtonsFocusUnfocusAndPushByPriorityAndANextInAHandlerMovesTheMainFlow()
		{
			var fes = Start( "t_button", Plane + "BUTTON btn[2] FILE PL POS SIZE PRI\n=btn[0] sys.atx pl[0] 0,0 100,50 5\n=btn[1] sys.atx pl[0] 50,0 100,50 6\n"
				+ "wait 100000\n*btn.FOCUS\nCommand_to_number 320 $0+10\n*btn.UNFOCUS\nCommand_to_number 321 $0+10\n*btn.PUSH_L\nCommand_to_number 322 $0+10\nnext pushed\nCommand_to_number 322 0\n"
				+ "*pushed\nCommand_to_number 323 1\n" );
			Point( 120, 120 );
			// $0 holds the index of the button the handler runs for, so 10 means btn[0] took the
			// focus.
			Assert.Equal( 10, fes.GetGlobalVariable( 320 ) );
			Point( 170, 120, true );   // both under the cursor: the higher priority wins
			// btn[0] loses the focus (321 is 10), and btn[1] gains it and is pushed (320 and 322
			// are 11).
			Assert.Equal( new[] { 11, 10, 11 }, new[] { fes.GetGlobalVariable( 320 ), fes.GetGlobalVariable( 321 ), fes.GetGlobalVariable( 322 ) } );
			Game.Run( 1 );
			// One more frame lets the main flow leave its wait at the handler's next pushed.
			Assert.Equal( 1, fes.GetGlobalVariable( 323 ) );
			fes.PlayCommand( "btn[1] enable 0" );
			Point( 170, 120 );
			// With btn[1] disabled, the same point focuses btn[0] again.
			Assert.Equal( 10, fes.GetGlobalVariable( 320 ) );
			fes.PlayCommand( "lockactive 1" );
			// 321 last became 11 when btn[1] lost the focus; an unfocus of btn[0] would have set
			// it to 10.
			Point( 700, 600 );
			Assert.Equal( 11, fes.GetGlobalVariable( 321 ) );   // no unfocus while locked
			fes.scriptTask.EndTask();
		}

		[Fact]
		public void ObjectsHoldTextSoundTablesCharacterTablesAndRanges()
		{
			var fes = Start( "t_objects", Plane + "STRING s[1] POS SIZE PRI\n=s[0] 10,10 200,50 60000\nSNDTABLE snd[1] SIZE\n=snd[0] 3,0\n"
				+ "CHTABLE3 ch[1] TABLE PL\n=ch[0] chtable.txt pl[0]\nSLIDER sl[1] PL SIZE\n=sl[0] pl[0] 100,10\nSCROLL2 sc[1] PL SIZE\n=sc[0] pl[0] 10,100\n"
				+ "IMAGE im[1] FILE PL\n=im[0] sys.atx pl[0]\nSAVEPANEL pn[1] FILE PL\n=pn[0] sys.atx pl[0]\nwait 100000\n" );
			fes.PlayCommand( "s layout frame 2" );
			fes.PlayCommand( "s str Hello world" );
			fes.PlayCommand( "s draw" );
			fes.PlayCommand( "s isdraw" );
			// isdraw writes its answer to $0: 1 while the text is still being drawn, and 0 once 30
			// frames have passed.
			Assert.Equal( 1, fes.GetGlobalVariable( 0 ) );
			Game.Run( 30 );
			fes.PlayCommand( "s isdraw" );
			Assert.Equal( 0, fes.GetGlobalVariable( 0 ) );

			// A p$ argument names the global variable that getid, getpos and max write into.
			foreach( var line in new[] { "snd sndtbl 0 bgm01 1", "snd sndtbl 1 se01 0", "snd sndtbl 2 v01 1", "snd setid 1", "snd getid p$330", "snd next", "snd getid p$331",
				"snd repeat 1", "snd next", "snd getid p$332", "ch max p$333", "ch max p$334 0", "ch max p$335 5",
				"sl page 0 10", "sl pos 15", "sl getpos p$336", "sc page 0 100 30", "sc pos 90", "sc getpos p$337", "im setid 2", "im getid p$338",
				"pn ptype NORM 1", "pn ptype NORM 2", "pn dispid 1 1", "pn dispid 1 [2]", "pn setsave 0 0 0" } )
			{
				fes.PlayCommand( line );
			}
			// The slider's pos 15 reads back as 10, the top of its page 0 10. The scroll's 90
			// reads back as 70, which is 100 less the 30 from its page 0 100 30.
			Assert.Equal( new[] { 2, 2, 0, 1, 2, 0, 10, 70, 2 }, new[] { 330, 331, 332, 333, 334, 335, 336, 337, 338 }.Select( fes.GetGlobalVariable ) );
			Assert.True( fes.objectManager.GetObject( "pn[0]:1", 0 ).Status.IsDisplay );   // the panel's cell 1, shown
			Assert.True( fes.objectManager.GetObject( "pn[0]:2", 0 ).Status.IsDisplay );   // and cell 2, named as the range [2]
			fes.PlayCommand( "snd stop" );
			fes.scriptTask.EndTask();
		}

		[Fact]
		public void AColourBoxCloneTakesTheSizeAndTheBorrowedGraphicAndLeavesItsOwnBorrowedOneAlive()
		{
			var fes = Start( "t_clone", Plane + "CIMAGE c[3] PL SIZE\n=c[0] pl[0] 40,30\n=c[1] pl[0] 0,0\n=c[2] pl[0] 0,0\nwait 100000\n" );
			var c = fes.FindObjects( "c" ).Cast<FeScriptObjectCImage>().ToArray();
			// c[0]'s own graphic, which c[2] borrows below.
			var borrowed = c[0].csGraphic;
			c[1].Clone( c[0] );
			Assert.Equal( new Vector2( 40, 30 ), c[1].GetBoundingBox().size );   // the source's box, not its own 0,0
			c[2].ReferenceImage( borrowed );
			c[1].Clone( c[2] );   // c[1] shares the borrowed graphic and moves it
			c[1].Status.Position = new Vector3( 7, 9, 0 );
			c[1].ApplyStatus();
			Assert.Equal( new Vector3( 7, 9, 0 ), borrowed.Status.Position );
			c[2].Clone( c[0] );   // c[2] only unlinks the graphic it borrowed
			Assert.NotNull( borrowed.BaseGameObject );
			fes.scriptTask.EndTask();
		}

		[Fact]
		public void APanelHidesTheTextOfACellNotShownAndDisposesTheGraphicsHandedOverForIt()
		{
			var fes = Start( "t_panel", Plane + "SAVEPANEL tp[1] FILE PL\n=tp[0] savepanel.atx pl[0]\nwait 100000\n" );
			fes.PlayCommand( "tp ptype SSTR 4 DATE_Y 14 4 -1" );
			fes.PlayCommand( "tp setsave 0 0 0" );
			Game.Run( 1 );
			Assert.Null( GameObject.Find( "tp[0]:4[0]" ) );   // no dispid shows cell 4
			var tp = (FeScriptObjectPanel)fes.FindObjects( "tp" )[0];
			var thumbnail = new CsGraphicAtrasTexture();
			// true hands the thumbnail over to the panel, so deleting the panel disposes it and
			// clears its BaseGameObject.
			tp.SetProp_Image( 1, thumbnail, true );
			fes.objectManager.DeleteObject( tp );
			Assert.Null( thumbnail.BaseGameObject );
			fes.scriptTask.EndTask();
		}

		[Fact]
		public void TheVoiceDuckingOfAChannelAtVolumeZeroKeepsItsRatio()
		{
			var fes = Start( "t_sndconf", "wait 100000\n" );
			var sound = DalraDor.Config.ConfigData.Instance.Sound;
			float volume = sound.GetVolume( "se" ), ratio = sound.GetVoicePlayingRatio( "se" );
			// The settings are put back in finally, even when an assertion fails, since
			// ConfigData.Instance is also read by the other tests.
			try
			{
				fes.PlayCommand( "setsndconfex 0 volume se" );
				fes.PlayCommand( "setsndconfex 40 voicebgm se" );
				Assert.Equal( ratio, sound.GetVoicePlayingRatio( "se" ) );   // no ratio gives 40 at volume 0
			}
			finally
			{
				sound.SetVolume( "se", volume );
				sound.SetVoicePlayingRatio( "se", ratio );
				fes.scriptTask.EndTask();
			}
		}

		[Fact]
		public void ExecfesRunsAChildBesideItsParentUntilEndfesOrItsExit()
		{
			var fes = Start( "t_parent", "execfes t_child 4 5\nwait 3\nendfes\nwait 2\nexecfes t_quit\nwait 100000\n" );
			Texts.Scripts["t_child"] = "Command_to_number 350 $0+$1\nwait 100000\n";
			Texts.Scripts["t_quit"] = "exit -2\n";
			Game.Run( 2 );
			var child = fes.childScriptTask;
			// $0 and $1 are the arguments 4 and 5, so the child writes 9.
			Assert.Equal( 9, fes.GetGlobalVariable( 350 ) );
			Game.Run( 3 );
			// After five frames, the parent's wait 3 is over and its endfes has ended the child.
			Assert.True( child.IsEnd );
			Game.Run( 4 );
			Assert.Equal( -2, fes.scriptTask.ExitCode );   // a child's quit request reaches its parent
			Assert.Null( fes.childScriptTask );
			fes.scriptTask.EndTask();
		}

		/// <summary>
		/// Each input is a frame number, an action and its arguments.
		/// </summary>
		const string Title = "1 click 640 320";   // the title's start button
		const string Config = "60 click 1190 700";   // the scene's CONFIG button

		static string Play( int frames, string save, params string[] input )
		{
			// A null save gets a fresh folder under Game.SaveFolder, so no run sees settings saved
			// by another; every run must end with code 0 and print no exception.
			var (code, output) = Game.Player( Game.Sample, frames, save ?? Path.Combine( Game.SaveFolder, System.Guid.NewGuid().ToString( "N" ) ), input );
			Assert.Equal( 0, code );
			Assert.DoesNotContain( "Exception", output );
			return output;
		}

		[Fact]
		public void TheTitlesStartButtonStartsTheScene()
		{
			string output = Play( 50, null, Title );
			Assert.Contains( "Good morning.", output );
			Assert.DoesNotContain( "SampleGame", output );   // the title hides while the scene runs
		}

		[Fact]
		public void RettitleFromTheConfigScreenEndsTheSceneAndShowsTheTitle()
		{
			// The click at frame 100 is the config screen's rettitle.
			string output = Play( 160, null, Title, Config, "100 click 600 440" );
			Assert.Contains( "[text \"SampleGame\"]", output );
			Assert.DoesNotContain( "MessageWindow", output );
		}

		[Fact]
		public void AChoiceGoesThroughTheSelectScreen()
		{
			string output = Play( 300, null, Title, "50 click 100 600", "100 click 100 600", "160 click 100 600", "199 click 400 200", "200 click 400 220", "260 click 100 600" );
			Assert.Contains( "This is scene02.", output );
			Assert.DoesNotContain( "sel[0]", output );
		}

		[Fact]
		public void TheScenesConfigScreenChangesAndSavesSettingsAndItsQuitEndsTheProgram()
		{
			string save = Path.Combine( Game.SaveFolder, System.Guid.NewGuid().ToString( "N" ) );
			// slider at half, text speed, close
			string output = Play( 170, save, Title, Config, "100 click 640 108", "110 click 600 320", "120 click 600 380" );
			// The slider clicked at its middle saved volume 0.5.
			Assert.Contains( "\"volume\":0.5,\"id\":1", System.IO.File.ReadAllText( Path.Combine( save, "SoundConfig.json" ) ) );
			Assert.Contains( "\"MessageScrollSpeed\":12", System.IO.File.ReadAllText( Path.Combine( save, "TextConfig.json" ) ) );
			Assert.DoesNotContain( "vol[0]", output );
			// quit; the config opened again at 200 never comes
			Assert.DoesNotContain( "vol[0]", Play( 300, save, Title, Config, "100 click 600 500", "200 click 1190 700" ) );
		}

		[Fact]
		public void ScenesRunFeScriptsBesideThemAndLogStringsShowTheirPages()
		{
			string game = Game.CopySample();
			void Write( string file, string text ) => System.IO.File.WriteAllText( Path.Combine( game, file ), text );
			Write( "scene/start.txt", "*start\nfesds 1 0 0 t_bg 7\nfes t_menu 3\nfesds 2 0 0 t_after 1\n@1\n>Hello.\n\nfes t_log\n" );
			// t_bg starts its count at its argument 7 and prints 1000 plus the count every 20
			// frames: 1007, 1008 and on to 1010.
			Write( "fescript/t_bg.fes", "Command_to_number 360 $0\nnext loop\n*loop\ndebug 1000+$360\nCommand_to_number 360 $360+1\nwait 20\nnext loop\n" );
			Write( "fescript/t_menu.fes", "debug 2000+$0\nexit 0\n" );
			Write( "fescript/t_after.fes", "debug 3000+$0\nexit 0\n" );
			Write( "fescript/t_log.fes", "LOGSTRING log[1] POS2 SIZE2 COUNT PRI\n=log[0] sys.atx:1 sys.atx:1 2 60000\nwait 100000\n" );
			var (code, output) = Game.Player( game, 120, Path.Combine( game, "save" ), Title, "60 click 100 600", "80 click 100 600" );
			Assert.Equal( 0, code );
			Assert.Matches( "1007[^$]*2003[^$]*3001[^$]*1010", output );   // fes waits, fesds goes on beside the scene
			// Cut at the log's first row, so that the next [text found belongs to that row.
			string row = output.Substring( output.IndexOf( "log[0]:0 (" ) );
			Assert.StartsWith( "[text \"Hello.\"]", row.Substring( row.IndexOf( "[text" ) ) );   // its first row shows the page
		}

		[Fact]
		public void ALogStringOpensOnTheNewestPages()
		{
			string game = Game.CopySampleWithScene( "*start\nframeon\n>Page one.\n\n>Page two.\n\n>Page three.\n\n>Page four.\n\nfes t_log\n" );
			System.IO.File.WriteAllText( Path.Combine( game, "fescript/t_log.fes" ), "LOGSTRING log[1] POS2 SIZE2 COUNT PRI\n=log[0] sys.atx:1 sys.atx:1 2 60000\nwait 100000\n" );
			// The four clicks go through the four pages before fes t_log opens the log; the log is
			// declared with COUNT 2, so its two rows should hold pages three and four.
			var (_, output) = Game.Player( game, 150, Path.Combine( game, "save" ), Title, "40 click 100 600", "70 click 100 600", "100 click 100 600", "130 click 100 600" );
			Assert.Matches( "log\\[0\\]:0 .*\n.*\"Page three\\.\".*\n.*:1 .*\n.*\"Page four\\.\"", output );   // not "Page two." / "Page one."
		}
	}
}
