/*
 * Keeps at most one full-screen motion per pair of type and index. CreateMotion makes the matching
 * subclass and first disposes any motion already under that pair. Update steps every motion each
 * frame and disposes the ones whose Update returns false. Active pauses or resumes all of them,
 * and motions created later take the same setting.
 */
using System.Collections.Generic;
using System.Linq;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 画面全体の演出 (切り替えとパーティクル). 種類と番号ごとに一つ持ち、毎フレーム動かして
	/// 終わったものを外す.
	/// </summary>
	public class GlobalMotionManager
	{
		public enum MotionType
		{
			PARTICLE,
			RDRAW,
			RWIPE,
			RWMOS,
			RFMOS,
		}

		private Cs2Data cs2Data;
		/// <summary>
		/// Keyed by type and index together, so particle 0 and RDRAW 0 are separate entries.
		/// </summary>
		private Dictionary<KeyValuePair<MotionType, int>, GlobalMotion> motions = new Dictionary<KeyValuePair<MotionType, int>, GlobalMotion>();
		private bool active = true;

		public GlobalMotionManager(Cs2Data data)
		{
			cs2Data = data;
		}

		/// <summary>
		/// 種類と番号の演出を作る. 前のものは終える.
		/// </summary>
		public GlobalMotion CreateMotion(MotionType type, int index)
		{
			Terminate(type, index);
			GlobalMotion motion;
			switch (type)
			{
				case MotionType.PARTICLE:	motion = new GlobalMotionParticle(cs2Data); break;
				case MotionType.RDRAW:		motion = new GlobalMotionRdraw(cs2Data); break;
				case MotionType.RWIPE:		motion = new GlobalMotionRwipe(cs2Data); break;
				case MotionType.RWMOS:		motion = new GlobalMotionWMosaic(cs2Data); break;
				// RFMOS and any value not listed above get the full-screen mosaic.
				default:					motion = new GlobalMotionFMosaic(cs2Data); break;
			}
			// Takes the manager's current pause state, so a motion created while paused starts
			// paused.
			motion.Active(active);
			motions[new KeyValuePair<MotionType, int>(type, index)] = motion;
			return motion;
		}

		public GlobalMotion GetMotion(MotionType type, int index)
		{
			motions.TryGetValue(new KeyValuePair<MotionType, int>(type, index), out GlobalMotion motion);
			return motion;
		}

		public void Update(float deltaTime)
		{
			// Loops over a copy because Terminate removes entries from the dictionary during the
			// loop.
			foreach (var pair in motions.ToArray())
			{
				if (!pair.Value.Update(deltaTime))
				{
					Terminate(pair.Key.Key, pair.Key.Value);
				}
			}
		}

		/// <summary>
		/// パーティクル以外 (画面の切り替え) が動いているか. wait (演出待ち) が見る.
		/// </summary>
		public bool IsPlaying()
		{
			// Any entry counts as playing, because Update removes finished motions.
			return motions.Keys.Any(key => key.Key != MotionType.PARTICLE);
		}

		/// <summary>
		/// パーティクルが動いているか. wait pt が見る.
		/// </summary>
		public bool IsPlayingParticle()
		{
			return motions.Keys.Any(key => key.Key == MotionType.PARTICLE);
		}

		public void Active(bool active)
		{
			this.active = active;
			foreach (var motion in motions.Values)
			{
				motion.Active(active);
			}
		}

		public void TerminateParticle()
		{
			foreach (var key in motions.Keys.Where(k => k.Key == MotionType.PARTICLE).ToArray())
			{
				Terminate(key.Key, key.Value);
			}
		}

		public void TerminateParticle(int index)
		{
			Terminate(MotionType.PARTICLE, index);
		}

		void Terminate(MotionType type, int index)
		{
			var key = new KeyValuePair<MotionType, int>(type, index);
			if (motions.TryGetValue(key, out GlobalMotion motion))
			{
				motion.Dispose();
				motions.Remove(key);
			}
		}

		public void Dispose()
		{
			foreach (var motion in motions.Values)
			{
				motion.Dispose();
			}
			// Emptied only after every motion is disposed, so nothing stays registered with
			// released textures.
			motions.Clear();
		}
	}
}
