/*
 * Checks particle effects in two ways. In the Player, a game whose first scene jumps to
 * scene/effects.txt is run and its printed tree read at chosen frames. Directly, effect classes
 * are driven through Init and Exec over frame ranges and their live particles counted. The last
 * test makes Cs2Particle objects in the running engine.
 */
using System;
using System.IO;
using System.Linq;
using DalraDor.Particle.Cs2Particle;
using DalraDor.Particle.Cs2Particle.Detail;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class ParticleTests
	{
		// sample/ with a first scene that goes straight to scene/effects.txt, run in the Player from the
		// title's start button
		static readonly Lazy<string> EffectsGame = new Lazy<string>( () =>
		{
			string game = Game.CopySampleWithScene( "*start\nnext effects\n" );
			return game;
		} );

		public static string Effects( int frames )
		{
			// The game is copied only once, on first use, and each frame count gets its own save
			// folder inside it.
			var (code, output) = Game.Player( EffectsGame.Value, frames, Path.Combine( EffectsGame.Value, "save" + frames ), "1 click 640 320" );
			Assert.Equal( 0, code );
			Assert.DoesNotContain( "Exception", output );
			return output;
		}

		[Fact]
		public void Particle3StartsEffectsWaitPtWaitsForThemAndUnknownEffectsAreRefused()
		{
			string mark = Effects( 60 );
			Assert.Contains( "Cs2Particle : em_question", mark );
			Assert.DoesNotContain( "marks-done", mark );   // wait pt: the mark lives 90 frames
			Assert.Contains( "unknown effect snow", mark );
			Assert.DoesNotContain( "Cs2Particle : snow", mark );
			Assert.DoesNotContain( "\nNew Game Object (0, 0, 0)", mark.Replace( "\r", "" ) );   // its object went
			string petals = Effects( 100 );
			Assert.Contains( "marks-done", petals );
			Assert.DoesNotContain( "em_question", petals );
			Assert.Contains( "Cs2Particle : sakura", petals );
			Assert.DoesNotContain( "Cs2Particle", Effects( 270 ) );   // fade, wait pt 20, stop
		}

		[Fact]
		public void EmotesArePlacedByEmodefAtTheCharacter()
		{
			// em_question size 1 (0, -300) from (640, 400), then character 1 at position 1 shifts (20, 10)
			Assert.Contains( "660\n110\n", Effects( 10 ).Replace( "\r", "" ) );
		}

		// Runs an effect as Cs2Particle does: its particles, Init, then Exec frame by frame
		static Cs2ParticleBase.PARTICLE[] Start( Cs2ParticleBase fx, int count, params float[] param )
		{
			// The array returned is the one the effect works on, so callers read particle state
			// from it after each Exec.
			fx.lpParticle = Enumerable.Range( 0, count ).Select( i => new Cs2ParticleBase.PARTICLE() ).ToArray();
			fx.Init( new Cs2ParticleBase.INITPARAM { param = param, count = count, width = 16, height = 16, screen_width = 1280, screen_height = 720 } );
			return fx.lpParticle;
		}

		static void Exec( Cs2ParticleBase fx, float[] param, int from, int to )
		{
			// from and to are frame numbers, and consecutive calls continue from where the last
			// one stopped, as in 0 to 1 and then 1 to 11.
			fx.Exec( new Cs2ParticleBase.EXECPARAM { param = param, width = 16, height = 16, screen_width = 1280, screen_height = 720 }, from, to );
		}

		[Fact]
		public void BurstIsBornAtItsPlaceAndSizeMovesAwayAndDies()
		{
			var fx = new ohanaburst();
			float[] param = { 100, 200, 50 };
			// With place (100, 200) and size 50, after frame 0 all 8 particles sit at that place
			// at scale 0.5. By frame 11, each is more than 5 away in x plus y, and by frame 100
			// all have died and the effect has ended.
			var ps = Start( fx, 8, param );
			Exec( fx, param, 0, 1 );
			Assert.All( ps, p => Assert.True( p.bExist && p.vPos == new Vector3( 100, 200, 0 ) && p.fScale == 0.5f ) );
			Exec( fx, param, 1, 11 );
			Assert.All( ps, p => Assert.True( p.bExist && System.Math.Abs( p.vPos.x - 100 ) + System.Math.Abs( p.vPos.y - 200 ) > 5 ) );
			Assert.False( fx.IsEnd );
			Exec( fx, param, 11, 100 );
			Assert.All( ps, p => Assert.False( p.bExist ) );
			Assert.True( fx.IsEnd );
		}

		[Fact]
		public void EndlessEffectKeepsItsCountAliveUntilItsBirthTimeEnds()
		{
			var sakura = new Sakura();
			float[] param = { 640, 0 };
			var ps = Start( sakura, 5, param );
			// Sakura brings its particles in over time, 3 of 5 by frame 13 and all 5 by frame 37,
			// and does not end; kirakira with nEmitFrame 20 has 5 of its 10 alive at frame 20 and
			// has ended by frame 60.
			Exec( sakura, param, 0, 13 );
			Assert.Equal( 3, ps.Count( p => p.bExist ) );
			Exec( sakura, param, 13, 37 );
			Assert.Equal( 5, ps.Count( p => p.bExist ) );
			Assert.False( sakura.IsEnd );

			var kira = new kirakira { nEmitFrame = 20 };
			param = new float[] { 0, 0 };
			ps = Start( kira, 10, param );
			Exec( kira, param, 0, 20 );
			Assert.Equal( 5, ps.Count( p => p.bExist ) );
			Exec( kira, param, 20, 60 );
			Assert.True( kira.IsEnd );
		}

		[Fact]
		public void Cs2ParticleLoadsItsEffectAndRefusesAnUnknownName()
		{
			Game.Run( 1 );
			var unknown = Cs2Particle.Create();
			Assert.False( unknown.Initialize( "snow", "star", 4, 1000, 0, new float[32] ) );
			var fx = Cs2Particle.Create();
			// em_common is accepted; after Play, it is still running after 50 frames and has ended
			// after 100.
			Assert.True( fx.Initialize( "em_common", "star", 1, 1000, 0, new float[32] ) );
			fx.Play();
			Game.Run( 50 );
			Assert.False( fx.IsEnd );
			Game.Run( 50 );
			Assert.True( fx.IsEnd );
			Assert.Equal( "Cs2Particle : em_common", fx.gameObject.name );
			fx.Dispose();
			unknown.Dispose();
		}
	}
}
