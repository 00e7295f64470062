/*
 * Moves the target's position toward a point given in the parameters over a time span, snaps the
 * applied offset to multiples of a step, and repeats this in a loop. Initialize stores the start
 * position and the delta. Lerp runs each frame and adds only the change since the last frame to
 * TargetStatus.Position, with EndPosition holding the offset applied so far. The SerializeBuffer
 * methods and DebugDeserialize must keep the same field order.
 */
namespace DalraDor.Motion
{
	using ProtoBuf;
	using DalraDor.File;
	using DalraDor.Status;
	using UnityEngine;
	using System.IO;

	[ProtoContract]
	public class Motion_mcmovest : CsMotionLoop
	{
		/// <summary>開始位置</summary>
		[ProtoMember(1)]
		Vector3 StartPosition;
		/// <summary>目標までの移動量</summary>
		[ProtoMember(2)]
		Vector3 DeltaPosition;
		/// <summary>終了時位置</summary>
		[ProtoMember(3)]
		Vector3 EndPosition = default(Vector3);
		/// <summary>全体ステップ</summary>
		[ProtoMember(4)]
		int Step;


		public Motion_mcmovest() {}

		/// <summary>状態操作モーションに必要なパラメータで初期化するコンストラクタ</summary>
		/// <param name="status">操作対象の状態</param>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		public Motion_mcmovest(CommonVisualStatusSet status, string[] param) : base(status, param) {}

		/// <summary>モーション状態を更新する.</summary>
		/// <remarks>1 frameに1度on updateから呼び出される.</remarks>
		protected override void Lerp(float nowTime)
		{
			// Time is wrapped into the span so the move begins again from zero offset on each
			// loop. When EndTime is 0, the guard below the wrap applies the full delta at once
			// instead of dividing by zero.
			nowTime = CsMotion.Modulo(nowTime, EndTime);

			var pos = Vector3.Lerp(Vector3.zero, this.DeltaPosition, this.EndTime == 0f ? 1f : nowTime / this.EndTime);

			// Each axis is rounded to a whole number, then integer division truncates toward zero
			// to a multiple of Step. With Step 4, 9.6 becomes 10 and then 8, and -9.6 becomes -10
			// and then -8.
			var stepX = ((int)Mathf.Round(pos.x) / this.Step) * this.Step;
			var stepY = ((int)Mathf.Round(pos.y) / this.Step) * this.Step;
			var stepZ = ((int)Mathf.Round(pos.z) / this.Step) * this.Step;

			pos.x = stepX;
			pos.y = stepY;
			pos.z = stepZ;

			// Only the change since the last frame is added, so other motions writing the same
			// Position keep their effect; EndPosition afterwards equals the snapped offset.
			var diff = pos - this.EndPosition;
			this.TargetStatus.Position += diff;
			this.EndPosition = this.EndPosition + diff;
		}

		/// <summary>モーション開始に必要な情報を初期化する</summary>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		protected override bool Initialize(string[] param)
		{
			int argc = param.Length;
			if (argc < 2)
			{
				return false;
			}

			if (!this.CalculateParamTime(param[0], out this.EndTime))
			{
				return false;
			}

			this.StartPosition = this.TargetStatus.Position;

			// The delta is the target point minus the start position, so Lerp works purely in
			// offsets. The target point is read from param starting at index 1, with the start
			// position passed as the default.
			this.DeltaPosition = this.GetParamVector3(this.StartPosition, param, 1, 3) - this.StartPosition;
			this.EndPosition = Vector3.zero;

			// Step stays 1 unless a fifth parameter is given, and a step of 1 leaves each axis
			// only rounded.
			this.Step = 1;
			if (4 < argc)
			{
				this.Step = this.CalculateParamIntAt(1, param[4]);
			}

			return true;
		}

		/// <summary>
		/// 現在のモーションパラメータをstreamに保存する
		/// </summary>
		/// <param name="stream">Stream.</param>
		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize<Motion_mcmovest>(stream, this);
		}


		/// <summary>
		/// モーションパラメータをstreamから生成する
		/// </summary>
		/// <returns>生成されたモーションクラスのインスタンス</returns>
		/// <param name="stream">Stream.</param>
		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mcmovest>(stream);
		}


		protected override void Serialize(SerializeBuffer buffer)
		{
			// The order is start, end, delta, step; Deserialize and DebugDeserialize read the
			// fields back in exactly this order.
			base.Serialize(buffer);
			buffer.Write(StartPosition.ToArray());
			buffer.Write(EndPosition.ToArray());
			buffer.Write(DeltaPosition.ToArray());
			buffer.Write(Step);
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartPosition = new Vector3().FromArray(buffer.Read<float[]>());
			EndPosition = new Vector3().FromArray(buffer.Read<float[]>());
			DeltaPosition = new Vector3().FromArray(buffer.Read<float[]>());
			Step = buffer.Read<int>();
		}


		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);

			// Reads the fields in the same order as Deserialize, but only to print them; the
			// motion itself is left unchanged.
			text.Add(string.Format("{0} : {1}", strStartPosition, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strEndPosition, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strDeltaPosition, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strStep, buffer.Read<int>()));
		}
	}
}
