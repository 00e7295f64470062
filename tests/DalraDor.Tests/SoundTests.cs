/*
 * Tests how script commands drive sounds through SoundController and AudioManager. Play clears all
 * sounds and opens one file under a key. Db reads a mixer group's volume in decibels, 20 * log10
 * of the linear volume, with -80 meaning muted. Live finds the first engine object that has a
 * given component. Later tests run the Player on a copy of the sample game and read the sound
 * lines from its printed scene.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using DalraDor.Config;
using DalraDor.Controller;
using DalraDor.File;
using DalraDor.Module.FeScript;
using DalraDor.Sound;
using E7.Introloop;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class SoundTests
	{
		static SoundController Sound => SoundController.Instance;
		static AudioManager Audio => AudioManager.Instance;

		// Clears every sound, then opens and plays file under key, as the scene player does
		static CsSound Play( string key, string file, bool loop )
		{
			Game.Run( 1 );
			Sound.CommandClearAll();
			Game.Run( 1 );
			Sound.CommandCreate( key );
			Sound.CommandLoad( key, file, loop );
			Sound.CommandPlay( key );
			return Sound.GetSoundFromKey( key );
		}

		static float Db( string mixer )
		{
			// GetFloat returns false if the mixer has no such exposed value, which would fail the
			// test here.
			Assert.True( Audio.audioMixer.GetFloat( mixer, out float db ) );
			return db;
		}

		static T Live<T>() where T : Component
		{
			// Null when no live object has the component, which lets tests check that a sound's
			// player is gone.
			return Engine.Objects.Select( o => o.GetComponent<T>() ).FirstOrDefault( c => c != null );
		}

		[Fact]
		public void BgmWithALoopPointPlaysThroughIntroloopAndLoopsUntilTurnedOff()
		{
			var bgm = Play( "bgm 0", "bgm01", true );
			var player = Live<IntroloopPlayerWrapper>();
			// bgm01's loop runs from 0.5 s to 1.5 s.
			Assert.Equal( 0.5f, player.playing.introBoundary );
			Assert.Equal( 1.5f, player.playing.loopingBoundary );
			Assert.Equal( 0.5, Audio.GetIntroTime( bgm.soundID ) );
			AudioClip intro = player.playing.audioClip[0], loop = player.playing.audioClip[1];
			Assert.NotSame( intro, loop );
			// The loop clip is 22050 samples of one channel at 11025 Hz, which is 2 seconds.
			Assert.Equal( (22050, 1, 11025), (loop.samples, loop.channels, loop.frequency) );
			// -1.94 dB is 20 * log10( 0.8 ), the bgm volume from the config.
			Assert.Contains( "IntroloopPlayerLapper (0, 0, 0) [introloop bgm01 volume 1 mixer bgm -1.94 dB]", DalraDorPlayer.Program.DescribeScene() );

			// After 180 frames the looping sound is still playing. With looping turned off, it
			// ends within 120 frames and its player object is removed.
			Game.Run( 180 );
			Assert.True( Audio.IsPlay( bgm.soundID ) );
			Audio.Loop( bgm.soundID, false );
			Game.Run( 120 );
			Assert.False( bgm.IsPlay() );
			Assert.Null( Live<IntroloopPlayerWrapper>() );
		}

		[Fact]
		public void OneShotSoundEndsAndClosesAndAFailedOpenTakesNoId()
		{
			var se = Play( "se 0", "se01", false );
			Assert.Contains( "AudioSource (0, 0, 0) [audio se01 volume 1 mixer se 0 dB]", DalraDorPlayer.Program.DescribeScene() );
			int id = se.soundID;
			// An open that fails returns 0. The next open that works gets id + 1, so the failed
			// open used no id.
			Assert.Equal( 0, Audio.Open( "nosuch", null, false ) );
			Game.Run( 40 );
			Assert.False( se.IsPlay() );
			Assert.False( Audio.IsPlay( id ) );
			Assert.Null( Live<AudioSource>() );
			Assert.Equal( id + 1, Audio.Open( "se01", null, false ) );
			Audio.Close( id + 1 );
		}

		[Fact]
		public void VolumesFollowTheSettingsTreeAndTheMixerInDecibels()
		{
			var config = ConfigData.Instance.Sound;
			Audio.ApplyConfigVolume();
			// The config's bgm volume of 0.8 gives about -1.94 dB.
			Assert.Equal( 20f * Mathf.Log10( 0.8f ), Db( "bgm" ), 3 );
			config.SetMute( "se", true );
			Audio.ApplyConfigVolume();
			// Mute is cleared again before the read, so the -80 read is the value applied while
			// muted.
			config.SetMute( "se", false );
			Assert.Equal( -80f, Db( "se" ) );

			var bgm = Play( "bgm 0", "bgm01", true );
			Sound.CommandVol( "bgm 0", 0.5f );
			// The sound's 0.5 multiplies the category's 0.8. The mixer gets 0.4, about -7.96 dB.
			Assert.Equal( 20f * Mathf.Log10( 0.5f * 0.8f ), Db( "bgm" ), 3 );

			// Voice play is off only while the play command runs, so the voice never starts.
			config.SetPlay( "voice", false );
			Sound.CommandCreate( "pcm 0" );
			Sound.CommandLoad( "pcm 0", "v01", false );
			Sound.CommandPlay( "pcm 0" );
			config.SetPlay( "voice", true );
			Game.Run( 2 );
			Assert.False( Sound.CommandIsPlay( "pcm 0" ) );
			Assert.True( bgm.IsPlay() );
		}

		[Fact]
		public void VoiceLowersTheOtherSoundsWhilePlaying()
		{
			Play( "bgm 0", "bgm01", true );
			Sound.CommandCreate( "pcm 0" );
			Sound.CommandLoad( "pcm 0", "v01", false );
			Sound.CommandPlay( "pcm 0" );
			Game.Run( 20 );
			Assert.True( Sound.CommandIsPlay( SoundType.Pcm ) );
			// While the voice plays, bgm drops to 1 * 0.8 * 0.5 = 0.4, about -7.96 dB. It returns
			// to 0.8 once the voice ends.
			Assert.Equal( 20f * Mathf.Log10( 1f * 0.8f * 0.5f ), Db( "bgm" ), 3 );
			Game.Run( 60 );
			Assert.False( Sound.CommandIsPlay( SoundType.Pcm ) );
			Assert.Equal( 20f * Mathf.Log10( 0.8f ), Db( "bgm" ), 3 );
		}

		[Fact]
		public void FadeAndEndMotionsRunOverTimeAndEndClosesTheSound()
		{
			var bgm = Play( "bgm 0", "bgm01", true );
			// Fades from 100 to 20 over 60 frames. Halfway, at frame 30, the volume is about 0.6.
			Sound.CommandMotion( "bgm 0", "fade 60 100 20" );
			Game.Run( 30 );
			Assert.InRange( bgm.Status.Volume, 0.55f, 0.65f );
			Assert.Equal( 20f * Mathf.Log10( bgm.Status.Volume * 0.8f ), Db( "bgm" ), 3 );
			Game.Run( 40 );
			Assert.Equal( 0.2f, bgm.Status.Volume, 3 );

			// Cut short, a fade still reaches the audio at its end value
			Sound.CommandMotion( "bgm 0", "fade 60 20 70" );
			Game.Run( 10 );
			Sound.TerminateOneshotMotion();
			// The fade was cut after 10 of its 60 frames, yet the mixer has its end value: 0.7 *
			// 0.8 = 0.56, about -5.04 dB.
			Assert.Equal( 20f * Mathf.Log10( 0.7f * 0.8f ), Db( "bgm" ), 3 );

			Sound.CommandMotion( "bgm 0", "end 30" );
			Game.Run( 32 );
			Assert.False( bgm.IsPlay() );
			Assert.Null( Live<IntroloopPlayerWrapper>() );
		}

		/// <summary>
		/// NoInlining keeps the SoundFile inside this call, so nothing in the test still refers to
		/// it once the call returns.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		static AudioClip LoadAndDropSoundFile()
		{
			var file = new SoundFile();
			Assert.True( file.Load( "se01" ) );
			return file.audioClip;
		}

		[Fact]
		public void ADroppedSoundFileFreesItsClipOnTheMainLoop()
		{
			Game.Run( 1 );
			AudioClip clip = LoadAndDropSoundFile();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			// The engine's == null is true only once the clip is destroyed. After finalizers run,
			// the clip still exists until the next frame.
			Assert.False( clip == null );
			Game.Run( 1 );
			Assert.True( clip == null );
		}

		[Fact]
		public void SoundTagsComeFromTheSoundtagFileOfTheSound()
		{
			var tag = new SoundTag();
			tag.LoadTag( "bgm 0", "bgm01" );
			Assert.Equal( 0.5f, tag.FindTag( "beat", 0f ) );
			Assert.Equal( 1.25f, tag.FindTag( "chorus", 0f ), 3 );
			// No "none" tag, so the default 120 comes back as 2.
			Assert.Equal( 2f, tag.FindTag( "none", 120 ) );

			Play( "bgm 0", "bgm01", true );
			Sound.SetTag( "bgm 0", tag );
			Game.Run( 60 );
			// Elapsed time after 60 frames is about 1 second.
			Assert.InRange( Sound.GetElapsedTime(), 0.95f, 1.05f );
		}

		[Fact]
		public void OpenLoopingSoundsAreSavedAndComeBackOnLoadWithTheirMotions()
		{
			var bgm = Play( "bgm 0", "bgm01", true );
			Sound.CommandVol( "bgm 0", 0.5f );
			Sound.CommandCreate( "se 0" );
			Sound.CommandLoad( "se 0", "se01", false );
			Sound.CommandPlay( "se 0" );
			Sound.CommandMotion( "bgm 0", "end 60" );
			Game.Run( 30 );
			var save = new SaveBuffer();
			SoundManager.Instance.OnSaveData( save );
			// Only the looping bgm is saved, not the one-shot se.
			Assert.Equal( new[] { "bgm 0" }, save.Keys.ToArray() );

			Sound.CommandClearAll();
			Game.Run( 1 );
			Assert.True( SoundManager.Instance.OnLoadData( SaveBuffer.FromByteArray( save.ToByteArray() ) ) );
			Assert.True( Audio.IsPlay( bgm.soundID ) );
			Assert.Equal( "bgm01", bgm.soundFile );
			// The bgm volume was 0.5, with an "end 60" motion 30 frames in, so about 0.25 comes
			// back.
			Assert.InRange( bgm.Status.Volume, 0.2f, 0.3f );
			// The restored motion finishes its remaining frames, and the sound ends.
			Game.Run( 35 );
			Assert.False( bgm.IsPlay() );
		}

		[Fact]
		public void AFadeRunsAtItsOwnSpeedWhileTheSceneShowsTheSaveScreen()
		{
			// The save screen's flow moves the sounds itself: the start must not move them a second time
			string game = Game.CopySampleWithScene( "*start\nbgm 0 bgm01\nframeon\nbgm 0 fade 240 100 0\n@1\n>Fading.\n\n" );
			// Runs 120 frames and returns the single bgm line of the printed scene.
			string Bgm( params string[] input )
			{
				var (_, output) = Game.Player( game, 120, System.IO.Path.Combine( game, "save" ), input.Prepend( "1 click 640 320" ).ToArray() );
				return output.Split( '\n' ).Single( l => l.Contains( "[introloop bgm01" ) );
			}
			// A click at 950 700 on frame 60 leaves the bgm line the same as with no click.
			Assert.Equal( Bgm(), Bgm( "60 click 950 700" ) );
		}

		// A copy of sample/ whose scene is the given lines, run through the Player from the title (at frame 30)
		static string Scene( int frames, string lines, string config = null )
		{
			// The closing wait keeps the scene running past the frames asked for.
			string game = Game.CopySampleWithScene( "*start\n" + lines + "\nwait 1000\n" );
			if( config != null ) System.IO.File.WriteAllText( System.IO.Path.Combine( game, "config/SoundConfig.json" ), config );
			return Game.Player( game, frames, System.IO.Path.Combine( game, "save" ), "30 click 640 320" ).output;
		}

		[Fact]
		public void APlayingSoundKeepsItsCategorysVolumeAndMute()
		{
			// bgm 0.25 (as the config screen saves it), se muted
			string config = System.IO.File.ReadAllText( System.IO.Path.Combine( Game.Sample, "config/SoundConfig.json" ) )
				.Replace( "0.8", "0.25" ).Replace( "2, \"volume\": 1.0, \"mute\": false", "2, \"volume\": 1.0, \"mute\": true" );
			string output = Scene( 40, "bgm 0 bgm01\nse 0 loop se01", config );
			// 20 * log10( 0.25 ) is about -12.04 dB.
			Assert.Contains( "[introloop bgm01 volume 1 mixer bgm -12.04 dB]", output );
			Assert.Contains( "[audio se01 volume 1 mixer se -80 dB]", output );
		}

		[Fact]
		public void WaitTagEndsWhenTheTaggedSoundReachesTheTag()
		{
			// bgm01 starts at frame 33; its tag chorus is at 1.25 s
			const string lines = "bgm 0 bgm01\nwait 30\nwait tag chorus\ndbgstr chorus-reached";
			// 1.25 s is 75 frames after the start at frame 33, so the tag is reached near frame
			// 108: not yet at 106, but by 110.
			Assert.DoesNotContain( "chorus-reached", Scene( 106, lines ) );
			Assert.Contains( "chorus-reached", Scene( 110, lines ) );
		}

		[Fact]
		public void BgmAloneAndAKeyAloneClearTheirSounds()
		{
			// "bgm" alone removes the bgm, and "se 1" alone removes only se 1, leaving se 0 as the
			// one se01 line.
			string output = Scene( 40, "bgm 0 bgm01\nse 0 loop se01\nse 1 loop se01\nwait 5\nbgm\nse 1" );
			Assert.DoesNotContain( "[introloop bgm01", output );
			Assert.Single( output.Split( '\n' ), l => l.Contains( "[audio se01" ) );
		}

		[Fact]
		public void ASoundTableWithNothingToPlayPlaysNothing()
		{
			var fes = FeScriptTests.Start( "t_sndtable", "SNDTABLE empty[1] SIZE\n=empty[0] 0,0\nSNDTABLE off[1] SIZE\n=off[0] 2,0\nwait 100000\n" );
			// The "off" table gets a row for each sound and picks id 0 before play.
			foreach( var line in new[] { "empty play", "empty getid p$339", "off sndtbl 0 bgm01 0", "off sndtbl 1 se01 0", "off setid 0", "off play" } ) fes.PlayCommand( line );
			Assert.False( ( (FeScriptObjectSound)fes.FindObjects( "off" )[0] ).isPlay );
			// Ends the script task so it does not keep running after this test.
			fes.scriptTask.EndTask();
		}
	}
}
