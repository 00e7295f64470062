using UnityEngine;
using DalraDor.Particle.Cs2Particle;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// パーティクル一つ (particle3): 効果名、テクスチャ、生まれるフレーム数 (0 以下は効果の既定)、数、
	/// 1回に生まれる数 (0 以下は効果の既定)、効果の値. 透明度は SetAlpha と FadeAlpha で変える.
	/// It runs until its effect has ended (every particle dead and no more to be born) or is stopped.
	/// </summary>
	public class GlobalMotionParticle : GlobalMotion
	{
		//! 場面のパーティクルの優先度 (画面の切り替えと同じ手前)
		const int Priority = 45000;

		private Cs2Particle particle;
		private float fadeTime, fadePass;
		private byte fadeFrom, fadeTo;

		public GlobalMotionParticle(Cs2Data data) : base(data)
		{
		}

		/// <summary>
		/// 効果名が無ければ false.
		/// </summary>
		public bool Start(string effect, string texture, int frame, int maxParticle, int emitPoints, float[] param)
		{
			particle = Cs2Particle.Create();
			if (!particle.Initialize(effect, texture, maxParticle, Priority, 0, param))
			{
				Debug.LogWarning("particle3: unknown effect " + effect);
				return false;
			}
			particle.SetEmit(frame, emitPoints);
			particle.Active(active);
			particle.Play();
			return true;
		}

		public void SetAlpha(byte alpha)
		{
			fadeTime = 0f;
			particle?.SetAlpha(alpha);
		}

		/// <summary>
		/// seconds 秒で from から to へ.
		/// </summary>
		public void FadeAlpha(float seconds, byte from, byte to)
		{
			fadeTime = seconds;
			fadePass = 0f;
			fadeFrom = from;
			fadeTo = to;
			particle?.SetAlpha(from);
		}

		public override bool Update(float deltaTime)
		{
			if (active && fadeTime > 0f)
			{
				fadePass += deltaTime;
				particle?.SetAlpha((byte)Mathf.Lerp(fadeFrom, fadeTo, Mathf.Clamp(fadePass / fadeTime, 0f, 1f)));
			}
			return particle != null && !particle.IsEnd;
		}

		public override void Active(bool active)
		{
			base.Active(active);
			particle?.Active(active);
		}

		public override void Dispose()
		{
			particle?.Dispose();
			particle = null;
		}
	}
}
