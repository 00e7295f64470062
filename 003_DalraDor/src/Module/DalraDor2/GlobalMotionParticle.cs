using UnityEngine;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// パーティクル一つ (particle3): 効果名、スクリプト、フレーム数 (0 以下は止めるまで)、数、
	/// 出す点、効果の値. 透明度は SetAlpha と FadeAlpha で変える.
	/// </summary>
	public class GlobalMotionParticle : GlobalMotion
	{
		public string Effect { get; private set; }
		public string Script { get; private set; }
		public int MaxParticle { get; private set; }
		public int EmitPoints { get; private set; }
		public float[] Param { get; private set; }
		public byte Alpha { get; private set; } = 255;

		private bool endless;
		private float fadeTime, fadePass;
		private byte fadeFrom, fadeTo;

		public GlobalMotionParticle(Cs2Data data) : base(data)
		{
		}

		public bool Start(string effect, string script, int frame, int maxParticle, int emitPoints, float[] param)
		{
			Effect = effect;
			Script = script;
			MaxParticle = maxParticle;
			EmitPoints = emitPoints;
			Param = param;
			endless = frame <= 0;
			StartFrames(frame);
			return !string.IsNullOrEmpty(effect);
		}

		public void SetAlpha(byte alpha)
		{
			Alpha = alpha;
			fadeTime = 0f;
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
			Alpha = from;
		}

		public override bool Update(float deltaTime)
		{
			if (active && fadeTime > 0f)
			{
				fadePass += deltaTime;
				Alpha = (byte)Mathf.Lerp(fadeFrom, fadeTo, fadePass / fadeTime);
			}
			return base.Update(deltaTime) || endless;
		}
	}
}
