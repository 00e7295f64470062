/*
 * Swings the target's rotation back and forth around its current value, repeating within a looped
 * time span. Initialize reads the span, a repeat count and a per-axis amplitude, then multiplies
 * the amplitude by ToRadian. Lerp computes the swing offset each frame and adds only its change to
 * TargetStatus.Rotate, with EndRotate tracking the offset applied so far. Buffer serialization
 * writes and reads start, end, amplitude and repeat in one fixed order.
 */
namespace DalraDor.Motion
{
	using ProtoBuf;
	using DalraDor.File;
	using DalraDor.Status;
	using UnityEngine;
	using System.IO;

	[ProtoContract]
	public class Motion_mcpend : CsMotionLoop
	{
		/// <summary>繰り返しを行う数</summary>
		[ProtoMember(1)]
		float Repeat;
		/// <summary>移動回転角</summary>
		[ProtoMember(2)]
		Vector3 Rotate;
		[ProtoMember(3)]
		Vector3 StartRotate;
		[ProtoMember(4)]
		Vector3 EndRotate = default(Vector3);


		public Motion_mcpend() {}

		/// <summary>状態操作モーションに必要なパラメータで初期化するコンストラクタ</summary>
		/// <param name="status">操作対象の状態</param>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		public Motion_mcpend(CommonVisualStatusSet status, string[] param) : base(status, param) {}

		/// <summary>モーション状態を更新する.</summary>
		/// <remarks>1 frameに1度on updateから呼び出される.</remarks>
		protected override void Lerp(float nowTime)
		{
			nowTime = CsMotion.Modulo(nowTime, this.EndTime);

			// One wave period is twice the span divided by Repeat; for example, a 2 second span
			// with Repeat 4 gives a 1 second period.
			var reptime = this.EndTime * 2f / this.Repeat;
			var angle = CsMotion.TriWave(nowTime, reptime) * (Mathf.PI / 2f);
			// The triangle-wave value is scaled by π/2 and passed through Sin before scaling the
			// amplitude. Subtracting EndRotate leaves only this frame's change.
			var diff = this.Rotate * Mathf.Sin(angle) - this.EndRotate;

			this.TargetStatus.Rotate += diff;
			this.EndRotate = this.EndRotate + diff;
		}

		/// <summary>モーション開始に必要な情報を初期化する</summary>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		protected override bool Initialize(string[] param)
		{
			if (param.Length < 3)
			{
				return false;
			}

			if (!this.CalculateParamTime(param[0], out this.EndTime))
			{
				return false;
			}

			this.StartRotate = this.TargetStatus.Rotate;

			// Repeat is read with 1 as the default. The amplitude is read from param index 2 with
			// zero as the default, so it is an offset rather than a target rotation.
			this.Repeat = this.CalculateParamFloatAt(1f, param[1]);
			this.Rotate = this.GetParamVector3(Vector3.zero, param, 2, 3);

			// Each axis is multiplied by ToRadian so the amplitude is in the same units that Lerp
			// adds into Rotate.
			this.Rotate.x *= this.ToRadian;
			this.Rotate.y *= this.ToRadian;
			this.Rotate.z *= this.ToRadian;

			this.EndRotate = Vector3.zero;

			return true;
		}

		/// <summary>
		/// 現在のモーションパラメータをstreamに保存する
		/// </summary>
		/// <param name="stream">Stream.</param>
		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize<Motion_mcpend>(stream, this);
		}


		/// <summary>
		/// モーションパラメータをstreamから生成する
		/// </summary>
		/// <returns>生成されたモーションクラスのインスタンス</returns>
		/// <param name="stream">Stream.</param>
		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mcpend>(stream);
		}


		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(StartRotate.ToArray());
			buffer.Write(EndRotate.ToArray());
			buffer.Write(Rotate.ToArray());
			buffer.Write(Repeat);
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartRotate = new Vector3().FromArray(buffer.Read<float[]>());
			EndRotate = new Vector3().FromArray(buffer.Read<float[]>());
			Rotate = new Vector3().FromArray(buffer.Read<float[]>());
			Repeat = buffer.Read<float>();
		}


		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);

			text.Add(string.Format("{0} : {1}", strStartRotate, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strEndRotate, new Vector3().FromArray(buffer.Read<float[]>())));
			// The amplitude field is printed under the strDeltaRotate label.
			text.Add(string.Format("{0} : {1}", strDeltaRotate, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strRepeat, buffer.Read<float>()));
		}
	}
}
