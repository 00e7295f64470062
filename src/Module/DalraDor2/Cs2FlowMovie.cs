/*
 * Plays a movie with a VideoPlayer on a new GameObject under the main object. The first Exec
 * creates and starts it and returns. Later frames pop the flow when playback has ended, or on
 * decide or cancel when the cancel flag allows it. Dispose destroys the object.
 */
using UnityEngine;
using UnityEngine.Video;
using DalraDor.File;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// ムービー (movie コマンド): Cs2Data.playMovieFileName (MOVIE タグ) を流し、終わるか、
	/// playMovieCancelFlag が 0 でなければ決定かキャンセルで止めて外れる.
	/// </summary>
	internal class Cs2FlowMovie : Cs2FlowBase
	{
		private GameObject movie;
		private bool end;

		public Cs2FlowMovie(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
		}

		public override void Dispose()
		{
			if (movie != null)
			{
				Object.Destroy(movie);
				movie = null;
			}
		}

		public override void Exec(float deltaTime)
		{
			if (movie == null)
			{
				movie = new GameObject("Movie");
				movie.transform.SetParent(DalraDorMain.Instance.transform, false);
				var player = movie.AddComponent<VideoPlayer>();
				// loopPointReached fires when playback reaches the end of the clip.
				player.loopPointReached += source => end = true;
				if (FileManager.Instance.ReadVideo("MOVIE", cs2Data.playMovieFileName, player))
				{
					player.Play();
				}
				// If the file could not be read, the player is not playing, so end is set and the
				// next Exec pops the flow.
				end |= !player.isPlaying;
				return;
			}
			// Input skips the movie only when playMovieCancelFlag is non-zero.
			if (cs2Data.playMovieCancelFlag != 0 && (cs2Player.InputIsDecide() || cs2Player.InputIsCancel()))
			{
				end = true;
			}
			if (end)
			{
				flowManager.PopFlow();
			}
		}
	}
}
