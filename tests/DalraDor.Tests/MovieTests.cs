/*
 * Plays the sample in the Player with the clicks that lead from the title to scene02, then reads
 * the printed object tree. By frame 340 the scene's movie is gone and its text has gone on, while
 * plane 2's movie still plays. Two one-line scenes check where a plane movie is placed and that
 * play and vol without a number are accepted.
 */
using System;
using System.IO;
using Xunit;

namespace DalraDor.Tests
{
	// From the title, sample/scene/scene02.txt (after the left choice) plays "movie op", then "op" on plane 2
	public class MovieTests
	{
		static readonly string[] ToScene02 = { "1 click 640 320", "50 click 100 600", "100 click 100 600", "160 click 100 600", "200 click 400 220", "260 click 100 600" };

		static string Play( int frames )
		{
			// Each run gets its own save folder named by a new GUID, so no run sees another run's
			// saves.
			var (code, output) = Game.Player( Game.Sample, frames, Path.Combine( Game.SaveFolder, Guid.NewGuid().ToString( "N" ) ), ToScene02 );
			Assert.Equal( 0, code );
			return output;
		}

		[Fact]
		public void TheSceneMovieEndsAndHandsBackAndThePlaneMovieGoesOn()
		{
			string playing = Play( 322 );
			Assert.Contains( "Movie (0, 0, 0) [video file:", playing );
			Assert.Contains( "[text \"This is scene02.\"]", playing );
			string after = Play( 340 );
			Assert.DoesNotContain( "Movie (", after );
			Assert.Contains( "[text \"This is scene02.\\nAfter the movie.\"]", after );
			Assert.Contains( "(video op) (-640, 360, -7000) [video file:", after );
		}

		[Fact]
		public void APlaneMoviesPositionFollowsItsName()
		{
			string game = Game.CopySampleWithScene( "*start\npl 2 video op 300 200\n>Movie.\n\n" );
			var (_, output) = Game.Player( game, 30, Path.Combine( game, "save" ), ToScene02[0] );
			Assert.Contains( "(video op) (-340, 160, ", output );   // 300, 200 from the screen's centre (640, 360), y up
		}

		[Fact]
		public void PlayAndVolWithoutANumberTakeZero()
		{
			string game = Game.CopySampleWithScene( "*start\npl 2 video op\npl 2 vcom play\npl 2 vcom vol\n>Movie.\n\n" );
			var (_, output) = Game.Player( game, 30, Path.Combine( game, "save" ), ToScene02[0] );
			Assert.DoesNotContain( "Exception", output );
			Assert.Contains( "(video op) (-640, 360, -7000) [video file:", output );   // play 0: for ever
		}
	}
}
