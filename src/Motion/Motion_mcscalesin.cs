/*
 * Pulses the target's scale on a sine curve between a minimum and a maximum offset per axis, with
 * each axis on its own period. Initialize reads the periods and the bounds relative to the current
 * scale, then sets loopTime from the least common multiple of the periods. Lerp maps each axis
 * phase to a value between the bounds and adds the change since the last frame to
 * TargetStatus.Scale, tracked in EndScale.
 */
namespace DalraDor.Motion
{
	using ProtoBuf;
	using DalraDor.File;
	using DalraDor.Status;
	using UnityEngine;
	using System.IO;

	[ProtoContract]
	public class Motion_mcscalesin : CsMotionLoop_mcscale
	{
		public Motion_mcscalesin() {}

		/// <summary>状態操作モーションに必要なパラメータで初期化するコンストラクタ</summary>
		/// <param name="status">操作対象の状態</param>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		public Motion_mcscalesin(CommonVisualStatusSet status, string[] param) :
		base(status, param)
		{
		}

		/// <summary>モーション状態を更新する.</summary>
		/// <remarks>1 frameに1度on updateから呼び出される.</remarks>
		protected override void Lerp(float nowTime)
		{
			nowTime = CsMotion.Modulo(nowTime, this.loopTime);

			// Starting from EndScale means an axis whose period time is 0 keeps its current
			// offset, so its diff is zero.
			var siz = this.EndScale;
			for (var i = 0; i < 3; i++)
			{
				if (0 != this.Param[i].time)
				{
					var time = CsMotion.Modulo(nowTime, this.Param[i].time);
					// With the π shift the curve starts at the midpoint. Fraction 0 gives sin(π) =
					// 0, so the value is halfway; 0.25 gives sin(1.5π) = -1, so the value is min;
					// 0.75 gives sin(2.5π) = 1, so the value is max.
					siz[i] = Mathf.Lerp(0f, Mathf.PI * 2f, time / Param[i].time) + Mathf.PI;
					siz[i] = (Mathf.Sin(siz[i]) + 1f) * 0.5f;
					siz[i] = (this.Param[i].max - this.Param[i].min) * siz[i] + this.Param[i].min;
				}
			}

			var diff = siz - this.EndScale;
			this.TargetStatus.Scale += diff;
			this.EndScale = this.EndScale + diff;
		}


		/// <summary>モーション開始に必要な情報を初期化する</summary>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		protected override bool Initialize(string[] param)
		{
			var org = this.TargetStatus.Scale;
			for (var i = 0; i < 3; i++)
			{
				// Axes with no period keep time 0 and are skipped in Lerp. Bounds not given by
				// parameters stay at 1.0.
				this.Param[i].time = 0f;
				this.Param[i].min = this.Param[i].max = 1.0f;
			}

			var periods = new int[3];
			for (var i = 0; i < 3; i++)
			{
				periods[i] = 0;
				if (i < param.Length)
				{
					periods[i] = this.CalculateParamIntAt(0, param[i]);
				}
			}

			// Periods 0 to 2 are integers. Their least common multiple, after conversion, is the
			// loop time after which all axes are back in phase.
			var loopFrames = CsMotion.GetLcm(periods[0], periods[1]);
			loopFrames = CsMotion.GetLcm(loopFrames, periods[2]);
			this.loopTime = this.ConvertTime(loopFrames);
			this.Param[0].time = this.ConvertTime(periods[0]);
			this.Param[1].time = this.ConvertTime(periods[1]);
			this.Param[2].time = this.ConvertTime(periods[2]);
			for (var i = 0; i < 3; i++)
			{
				if (3 + i < param.Length)
				{
					// Parameters 3 to 5 give minimums and 6 to 8 give maximums. Each is read with
					// CalculateParamFloatAt using the original scale as the default, then stored
					// minus that scale as an offset. Every path returns true.
					this.Param[i].min = this.CalculateParamFloatAt(org[i], param[3 + i]) - org[i];
				}
			}
			for (var i = 0; i < 3; i++)
			{
				if (6 + i < param.Length)
				{
					this.Param[i].max = this.CalculateParamFloatAt(org[i], param[6 + i]) - org[i];
				}
			}

			this.StartScale = this.TargetStatus.Scale;
			this.EndScale = Vector3.zero;

			return true;
		}

		/// <summary>
		/// 現在のモーションパラメータをstreamに保存する
		/// </summary>
		/// <param name="stream">Stream.</param>
		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize<Motion_mcscalesin>(stream, this);
		}


		/// <summary>
		/// モーションパラメータをstreamから生成する
		/// </summary>
		/// <returns>生成されたモーションクラスのインスタンス</returns>
		/// <param name="stream">Stream.</param>
		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mcscalesin>(stream);
		}
	}
}
