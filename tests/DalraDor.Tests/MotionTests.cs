/*
 * Drives MotionPlayer directly with space-split motion lines, stepping a fixed 1/60 s per update,
 * and reads the CommonVisualStatusSet or SoundStatusSet it changes in place. The tests cover
 * one-shot end values, curves at the halfway frame, loops that run until Terminate, inserted
 * motions, copies and sound volume, then two whole scenes run in the Player. The last test checks
 * that a motion saved part way, either as one CsMotion stream or through SaveBuffer, ends where
 * the same motion played straight through ends.
 */
using System.IO;
using DalraDor.File;
using DalraDor.Motion;
using DalraDor.Status;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class MotionTests
	{
		/// <summary>
		/// One frame at 60 per second; the frame counts inside the motion lines are in these
		/// frames, so 60 of them take one second.
		/// </summary>
		const float Frame = 1f / 60f;

		/// <summary>
		/// Fails with the line as its message if SetPlaneMotion refuses it, then runs the given
		/// number of frames; callers read the status they passed in.
		/// </summary>
		static MotionPlayer Play( CommonVisualStatusSet status, string line, int frames )
		{
			var player = new MotionPlayer();
			Assert.True( player.SetPlaneMotion( status, line.Split( ' ' ) ), line );
			for( int i = 0; i < frames; i++ ) player.Update( Frame );
			return player;
		}

		/// <summary>
		/// Color is spelled as its four channels because the inline data gives them as 0 to 255;
		/// other fields go through reflection and their own ToString, such as Vector3's one-decimal
		/// form.
		/// </summary>
		static string Of( CommonVisualStatus s, string field )
		{
			if( field == "Color" ) return $"{s.Color.r} {s.Color.g} {s.Color.b} {s.Color.a}";
			return typeof( CommonVisualStatus ).GetField( field ).GetValue( s ).ToString();
		}

		[Theory]
		[InlineData( "amove1 60 100 50", "Position", "(100.0, 50.0, 0.0)" )]
		[InlineData( "arot3 60 314", "Rotate", "(3.1, 0.0, 0.0)" )]
		[InlineData( "ascale2 60 200 50", "Scale", "(2.0, 0.5, 1.0)" )]
		[InlineData( "arc 60 0 90 100", "Position", "(-100.0, 0.0, 0.0)" )]
		[InlineData( "spline 30,100,0 30,100,100", "Position", "(100.0, 100.0, 0.0)" )]
		[InlineData( "spline_s 30,2,2,1", "Scale", "(2.0, 2.0, 1.0)" )]
		[InlineData( "quake 10,5,0 10,-5,0", "Position", "(0.0, 0.0, 0.0)" )]
		[InlineData( "shake 60 2 10 0", "Position", "(0.0, 0.0, 0.0)" )]
		[InlineData( "pend 60 2 0 0 30", "Rotate", "(0.0, 0.0, 0.0)" )]
		[InlineData( "move 30 40 60", "Position", "(40.0, 60.0, 0.0)" )]
		[InlineData( "mscale 30 50", "Scale", "(0.5, 1.0, 1.0)" )]
		[InlineData( "mrot 30 0 0 100", "Rotate", "(0.0, 0.0, 1.0)" )]
		[InlineData( "fade 30 0", "Color", "255 255 255 0" )]
		[InlineData( "cfade 30 0 128", "Color", "0 128 255 255" )]
		[InlineData( "pos 10 20", "Position", "(10.0, 20.0, 0.0)" )]
		[InlineData( "pri 7", "Anchor", "(0.0, 0.0, 7.0)" )]
		[InlineData( "blend 128", "Color", "255 255 255 128" )]
		[InlineData( "arot2 0 314", "Rotate", "(3.1, 0.0, 0.0)" )]
		[InlineData( "ascale3 0 200 50", "Scale", "(2.0, 0.5, 1.0)" )]
		public void OneShotMotionsReachTheirEndAndStop( string line, string field, string expected )
		{
			var status = new CommonVisualStatusSet();
			// None of these lines runs longer than 60 frames, so after 90 frames each must have
			// ended; lines with 0 frames, such as arot2 0, must reach their end value at once.
			var player = Play( status, line, 90 );
			Assert.True( player.IsTerminate );
			Assert.False( player.Update( Frame ) );
			Assert.Equal( expected, Of( status.Now, field ) );
		}

		/// <summary>
		/// At frame 30 of 60, a plain move toward 100 is at 50, amove1 is ahead at 70.7, amove2 is
		/// behind at 29.3 and amove3 is level at 50; the quake line's two 20-frame nodes put frame
		/// 30 in the second node, at -5.
		/// </summary>
		[Theory]
		[InlineData( "amove1 60 100", "70.7" )]
		[InlineData( "amove2 60 100", "29.3" )]
		[InlineData( "amove3 60 100", "50.0" )]
		[InlineData( "move 60 100", "50.0" )]
		[InlineData( "quake 20,5 20,-5", "-5.0" )]
		public void MotionsFollowTheirCurveOverTime( string line, string halfway )
		{
			var status = new CommonVisualStatusSet();
			Assert.False( Play( status, line, 30 ).IsTerminate );
			Assert.Equal( halfway, status.Now.Position.x.ToString( "F1", System.Globalization.CultureInfo.InvariantCulture ) );
		}

		[Fact]
		public void LoopMotionsRepeatUntilTerminated()
		{
			var status = new CommonVisualStatusSet();
			var player = Play( status, "mcmovest 60 100 0 0 10", 45 );
			Assert.Equal( 70f, status.Now.Position.x );
			// The rotation loop is added beside the running move loop: after 30 more frames x has
			// gone on to 20 while the rotation has reached PI.
			Assert.True( player.SetPlaneMotion( status, "mcrot 60 0".Split( ' ' ) ) );
			for( int i = 0; i < 30; i++ ) player.Update( Frame );
			Assert.Equal( 20f, status.Now.Position.x );
			Assert.Equal( Mathf.PI, status.Now.Rotate.x, 3 );
			Assert.True( player.IsIncludeContinuation );
			Assert.True( player.IsTerminateOneshot );
			Assert.False( player.IsTerminate );

			player.Terminate();
			Assert.False( player.Update( 0f ) );
			Assert.True( player.IsTerminate );
		}

		[Fact]
		public void ScalePulseSwingsBetweenMinAndMaxOnItsAxesOnly()
		{
			var status = new CommonVisualStatusSet();
			// Only axes whose two values differ are moved: x swings from 100 to 200 percent and is
			// at 2.0 at frame 30, and the sin pulse later moves only y, to 3, leaving x at 2.0.
			Play( status, "mcscalecos 60 0 0 100 100 100 200 100 100", 30 );
			Assert.Equal( "(2.0, 1.0, 1.0)", status.Now.Scale.ToString() );
			Play( status, "mcscalesin 0 60 0 1 1 1 1 3 1", 45 );
			Assert.Equal( "(2.0, 3.0, 1.0)", status.Now.Scale.ToString() );
		}

		[Fact]
		public void LoopQuakeHoldsEachNodeForItsFrames()
		{
			var status = new CommonVisualStatusSet();
			// Each node holds for 7 frames: x is 5 at frame 3, -5 seven frames later and 5 again
			// after seven more; after Terminate, a zero-time update puts x back at 0.
			var player = Play( status, "mcquake 7,5 7,-5", 3 );
			Assert.Equal( 5f, status.Now.Position.x );
			for( int i = 0; i < 7; i++ ) player.Update( Frame );
			Assert.Equal( -5f, status.Now.Position.x );
			for( int i = 0; i < 7; i++ ) player.Update( Frame );
			Assert.Equal( 5f, status.Now.Position.x );
			player.Terminate();
			player.Update( 0f );
			Assert.Equal( 0f, status.Now.Position.x );
		}

		[Fact]
		public void SoundMotionsFadeSetAndEndTheVolume()
		{
			var sound = new SoundStatusSet();
			var player = new MotionPlayer();
			// fade 60 100 20 takes the volume from 1.0 to 0.2 over 60 frames, so frame 30 gives
			// 0.6; Clear then sets the end volume at once.
			Assert.True( player.SetSoundMotion( sound, "fade 60 100 20".Split( ' ' ) ) );
			for( int i = 0; i < 30; i++ ) player.Update( Frame );
			Assert.Equal( 0.6f, sound.newSoundStatus.Volume, 3 );
			player.Clear();
			Assert.Equal( 0.2f, sound.newSoundStatus.Volume, 3 );

			player.SetSoundMotion( sound, new[] { "vol", "50" } );
			player.Update( Frame );
			Assert.Equal( 0.5f, sound.newSoundStatus.Volume );
			player.SetSoundMotion( sound, "end 30".Split( ' ' ) );
			// end 30 takes the volume to 0 over 30 frames and sets autoClose; move is not a sound
			// motion and is refused.
			for( int i = 0; i < 31; i++ ) player.Update( Frame );
			Assert.Equal( 0f, sound.newSoundStatus.Volume );
			Assert.True( sound.newSoundStatus.autoClose );
			Assert.False( player.SetSoundMotion( sound, new[] { "move", "30" } ) );
		}

		[Fact]
		public void PlayerRunsInsertedMotionsFirstAndEndsThemOnTerminate()
		{
			var status = new CommonVisualStatusSet();
			var player = Play( status, "m2amove1 60 100", 30 );
			// The inserted motion goes to index 0, ahead of the running m2amove1, and its empty x
			// argument leaves x to that motion; once Terminate has ended both, x is 100 from one
			// and y is 80 from the other.
			Assert.True( player.InsertTopPlaneMotion( status, new[] { "amove1", "60", "", "80" } ) );
			Assert.IsType<Motion_amovefs>( player.MotionList[0] );
			Assert.False( player.SetPlaneMotion( status, new[] { "nosuchmotion" } ) );
			Assert.True( player.SetPlaneMotion( status, new[] { "amove1", "60" } ) );
			Assert.True( player.MotionList[2].IsTerminate );

			player.Terminate();
			Assert.False( player.Update( 0f ) );
			Assert.Equal( "(100.0, 80.0, 0.0)", status.Now.Position.ToString() );

			var copy = new MotionPlayer();
			copy.Copy( player );
			Assert.Equal( 3, copy.MotionCount );
			player.Clear();
			Assert.Equal( 0, player.MotionCount );
			Assert.True( copy.IsTerminate );
		}

		[Fact]
		public void DispShiftMcAndM2LinesMoveTheirObjectsInAScene()
		{
			// disp 0 hides bg 0, shift places cg 0 at once and m2move moves cg 1, with y printed
			// negated; pl 1's loop is stopped at frame 30 of its 60.
			string game = Game.CopySampleWithScene( "*start\nbg 0 bgroom\ncg 0 cg01\ncg 1 cg01\nwait 1\n"
				+ "bg 0 disp 0\ncg 0 shift 100 200\ncg 1 m2move 30 300 60\npl 1 mcmove 60 120 0\nwait 30\npl 1 stop\nwait 600\n" );
			var (code, output) = Game.Player( game, 90, Path.Combine( game, "save" ), "1 click 640 320" );
			Assert.Equal( 0, code );
			Assert.DoesNotContain( "Graphic : bg 0", output );
			Assert.Contains( "Graphic : cg 0 (100, -200, 400)", output );
			Assert.Contains( "Graphic : cg 1 (300, -60, 370)", output );
			Assert.Contains( "PlaneBase : pl 1 (-580, 360, 0)", output );   // half of the loop's 120
		}

		[Fact]
		public void MotionsOfNoTimeEndAtTheirEndInAScene()
		{
			// Each motion here takes 0 frames, so each must land on its end at once, and ending
			// the music at once leaves no introloop line in the output.
			string game = Game.CopySampleWithScene( "*start\nbg 0 bgroom\nbgm 0 bgm01\ncg 0 cg01\nwait 1\n"
				+ "cg 0 pos 50 50\ncg 0 amove1 0 300 60\npl 1 mcmovest 0 100\nbgm 0 end 0\nwait 600\n" );
			var (code, output) = Game.Player( game, 30, Path.Combine( game, "save" ), "1 click 640 320" );
			Assert.Equal( 0, code );
			Assert.Contains( "Graphic : cg 0 (300, -60, 400)", output );
			Assert.Contains( "PlaneBase : pl 1 (-540, 360, 0)", output );
			Assert.DoesNotContain( "introloop bgm01", output );
		}

		[Theory]
		[InlineData( "amove1 60 100 50", true )]
		[InlineData( "amove1 60 100 50", false )]
		[InlineData( "mcscalecos 40 40 0 50 50 100 150 150 100", true )]
		[InlineData( "mcscalecos 40 40 0 50 50 100 150 150 100", false )]
		[InlineData( "spline 20,100,0 20,100,100 20,0,0", false )]
		[InlineData( "mcquake 10,5 10,-5", true )]
		public void PlayingMotionIsSavedAndGoesOnFromWhereItWas( string line, bool protobuf )
		{
			var whole = new CommonVisualStatusSet();
			// The reference plays 50 frames straight through; the saved motion plays 20 frames
			// before the save and 30 after, so both should end alike. The visual status is copied
			// first so that the restored motion starts from the same values.
			Play( whole, line, 50 );

			var camera = new RelativeStatus();
			Assert.True( camera.SetMotion( line ) );
			for( int i = 0; i < 20; i++ ) camera.UpdateMotion( Frame );
			var restored = new RelativeStatus();
			restored.VisualStatusSet.Copy( camera.VisualStatusSet );
			if( protobuf )
			{
				var stream = new MemoryStream();
				camera.MotionPlayer.MotionList[0].Save( stream );
				// The stream is rewound so that Load reads from the start of what Save wrote.
				stream.Position = 0;
				restored.InsertMotionList( new System.Collections.Generic.List<CsMotion> { CsMotion.Load( stream ) } );
			}
			else
			{
				var save = new SaveBuffer();
				save.OnSaveDataProcess( camera );
				var loaded = SaveBuffer.FromByteArray( save.ToByteArray() );
				Assert.True( loaded.OnLoadDataProcess( restored ) );
				var text = new SaveDebugText();
				loaded.OnDebugDataProcess( camera, text );
				Assert.Contains( "IsStart : True", text.ToString() );
			}
			for( int i = 0; i < 30; i++ ) restored.UpdateMotion( Frame );
			Assert.Equal( whole.Now.Position.ToString(), restored.VisualStatusSet.Now.Position.ToString() );
			Assert.Equal( whole.Now.Scale.ToString(), restored.VisualStatusSet.Now.Scale.ToString() );
		}
	}
}
