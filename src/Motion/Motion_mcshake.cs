/*
 * Shakes the target's position back and forth along a given vector for a time span, then can hold
 * still for a delay before the next cycle. Initialize reads the span, a repeat count, the vector
 * and an optional delay. Each frame, Lerp computes the offset from a triangle wave and adds only
 * the change since the last frame to TargetStatus.Position, with EndPosition holding the offset
 * applied so far.
 */
namespace DalraDor.Motion
{
	using ProtoBuf;
	using DalraDor.File;
	using DalraDor.Status;
	using UnityEngine;
	using System.IO;

	[ProtoContract]
	public class Motion_mcshake : CsMotionLoop
	{
		/// <summary>繰り返しを行う数</summary>
		[ProtoMember(1)]
		float Repeat;
		/// <summary>目標までの移動量</summary>
		[ProtoMember(2)]
		Vector3 DeltaPosition;
		/// <summary>開始位置</summary>
		[ProtoMember(3)]
		Vector3 StartPosition;
		[ProtoMember(4)]
		Vector3 EndPosition = default(Vector3);
		[ProtoMember(5)]
		float Delay = 0f;


		public Motion_mcshake() {}

		/// <summary>状態操作モーションに必要なパラメータで初期化するコンストラクタ</summary>
		/// <param name="status">操作対象の状態</param>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		public Motion_mcshake(CommonVisualStatusSet status, string[] param) : base(status, param) {}

		/// <summary>モーション状態を更新する.</summary>
		/// <remarks>1 frameに1度on updateから呼び出される.</remarks>
		protected override void Lerp(float nowTime)
		{
			// A cycle is the shake span plus Delay. For example, with EndTime 1, Delay 0.5 and
			// Repeat 2, the cycle is 1.5 and the wave period is 2 × 1 / 2 = 1.
			var reptime = this.EndTime * 2f;
			var time = this.EndTime;

			time += this.Delay;

			// This wraps with the % operator rather than with CsMotion.Modulo.
			nowTime = nowTime % time;
			// During the delay part nothing is written, so the offset from the last shaking frame
			// stays in place until the next cycle.
			if (nowTime < this.EndTime)
			{
				var rate = CsMotion.TriWave(nowTime, reptime / this.Repeat);
				var diff = this.DeltaPosition * rate - this.EndPosition;

				this.TargetStatus.Position += diff;
				this.EndPosition = this.EndPosition + diff;
			}
		}

		/// <summary>モーション開始に必要な情報を初期化する</summary>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		protected override bool Initialize(string[] param)
		{
			var cnt = param.Length;
			if (cnt < 2)
			{
				return false;
			}

			if (!this.CalculateParamTime(param[0], out this.EndTime))
			{
				return false;
			}

			// Repeat is read with 0 as the default, and the vector is read from index 2 with zero
			// as the default, so the vector is an offset rather than a target point.
			this.Repeat = this.CalculateParamFloatAt(0f, param[1]);
			this.DeltaPosition = this.GetParamVector3(Vector3.zero, param, 2, 3);

			// Delay is param[5], read as a plain float without CalculateParamTime or ConvertTime.
			// Without it, Delay stays 0 and cycles run back to back.
			if (6 <= cnt)
			{
				this.Delay = this.CalculateParamFloatAt(0f, param[5]);
			}

			this.StartPosition = this.TargetStatus.Position;
			this.EndPosition = Vector3.zero;

			return true;
		}

		/// <summary>
		/// 現在のモーションパラメータをstreamに保存する
		/// </summary>
		/// <param name="stream">Stream.</param>
		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize<Motion_mcshake>(stream, this);
		}


		/// <summary>
		/// モーションパラメータをstreamから生成する
		/// </summary>
		/// <returns>生成されたモーションクラスのインスタンス</returns>
		/// <param name="stream">Stream.</param>
		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mcshake>(stream);
		}


		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			// Delay is written last; Deserialize and DebugDeserialize read the fields back in this
			// same order.
			buffer.Write(StartPosition.ToArray());
			buffer.Write(EndPosition.ToArray());
			buffer.Write(DeltaPosition.ToArray());
			buffer.Write(Repeat);
			buffer.Write(Delay);
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartPosition = new Vector3().FromArray(buffer.Read<float[]>());
			EndPosition = new Vector3().FromArray(buffer.Read<float[]>());
			DeltaPosition = new Vector3().FromArray(buffer.Read<float[]>());
			Repeat = buffer.Read<float>();
			Delay = buffer.Read<float>();
		}


		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);

			text.Add(string.Format("{0} : {1}", strStartPosition, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strEndPosition, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strDeltaPosition, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strRepeat, buffer.Read<float>()));
			text.Add(string.Format("{0} : {1}", strDelay, buffer.Read<float>()));
		}
	}
}
