/*
 * Spins the target's rotation continuously, with each axis completing a full turn in its own
 * period. Initialize converts the integer periods into times and sets loopTime from their least
 * common multiple, so all axes restart together. Lerp computes each axis angle from the wrapped
 * time and adds the change since the last frame to TargetStatus.Rotate, with EndRotate holding the
 * angle applied so far.
 */
namespace DalraDor.Motion
{
	using ProtoBuf;
	using DalraDor.File;
	using DalraDor.Status;
	using UnityEngine;
	using System.IO;

	[ProtoContract]
	public class Motion_mcrot : CsMotionLoop
	{
		/// <summary>各軸回転までに掛かる時間</summary>
		[ProtoMember(1)]
		Vector3 RotTime;
		/// <summary>ループ時間</summary>
		[ProtoMember(2)]
		float loopTime;
		[ProtoMember(3)]
		Vector3 StartRotate;
		[ProtoMember(4)]
		Vector3 EndRotate = default(Vector3);


		public Motion_mcrot() {}

		/// <summary>状態操作モーションに必要なパラメータで初期化するコンストラクタ</summary>
		/// <param name="status">操作対象の状態</param>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		public Motion_mcrot(CommonVisualStatusSet status, string[] param) : base(status, param) {}

		/// <summary>モーション状態を更新する.</summary>
		/// <remarks>1 frameに1度on updateから呼び出される.</remarks>
		protected override void Lerp(float nowTime)
		{
			nowTime = CsMotion.Modulo(nowTime, this.loopTime);

			var rot = Vector3.zero;
			// Each axis angle is the fraction of its period that has elapsed, multiplied by 2π. An
			// axis whose period time is not positive stays at 0.
			for (var i = 0; i < 3; i++)
			{
				var ps = 0f;
				if (0 < this.RotTime[i])
				{
					ps = CsMotion.Modulo(nowTime, this.RotTime[i]) / this.RotTime[i];
				}
				rot[i] = (Mathf.PI * 2f * ps);
			}

			// When an axis's fraction falls back from near 1 to 0, its angle drops from near 2π to
			// 0. On that frame the diff for that axis is close to -2π, which is one full turn
			// back.
			var diff = rot - this.EndRotate;
			this.TargetStatus.Rotate += diff;
			this.EndRotate = this.EndRotate + diff;
		}


		/// <summary>モーション開始に必要な情報を初期化する</summary>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		protected override bool Initialize(string[] param)
		{
			var argc = param.Length;
			if (argc < 2)
			{
				return false;
			}

			var periodX = 0;
			var periodY = 0;
			var periodZ = 0;
			if (1 <= argc) { periodX = this.CalculateParamIntAt(0, param[0]); }
			if (2 <= argc) { periodY = this.CalculateParamIntAt(0, param[1]); }
			if (3 <= argc) { periodZ = this.CalculateParamIntAt(0, param[2]); }

			// The least common multiple is taken on the integer periods. For example, periods of
			// 30 and 20 give a loop of 60, after which both axes are back at angle 0 together.
			var loopFrames = CsMotion.GetLcm(periodX, periodY);
			loopFrames = CsMotion.GetLcm(loopFrames, periodZ);
			// The loop length and each axis period are converted with ConvertTime in the same way,
			// so they stay in one unit.
			this.loopTime = this.ConvertTime(loopFrames);
			this.RotTime.x = this.ConvertTime(periodX);
			this.RotTime.y = this.ConvertTime(periodY);
			this.RotTime.z = this.ConvertTime(periodZ);

			// Lerp applies only the change from EndRotate, so starting it at zero keeps the
			// current rotation as the base.
			this.StartRotate = this.TargetStatus.Rotate;
			this.EndRotate = Vector3.zero;
			return true;
		}

		/// <summary>
		/// 現在のモーションパラメータをstreamに保存する
		/// </summary>
		/// <param name="stream">Stream.</param>
		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize<Motion_mcrot>(stream, this);
		}


		/// <summary>
		/// モーションパラメータをstreamから生成する
		/// </summary>
		/// <returns>生成されたモーションクラスのインスタンス</returns>
		/// <param name="stream">Stream.</param>
		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mcrot>(stream);
		}


		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			// The order is start, end, period times, loop time; Deserialize and DebugDeserialize
			// read the fields back in this order.
			buffer.Write(StartRotate.ToArray());
			buffer.Write(EndRotate.ToArray());
			buffer.Write(RotTime.ToArray());
			buffer.Write(loopTime);
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartRotate = new Vector3().FromArray(buffer.Read<float[]>());
			EndRotate = new Vector3().FromArray(buffer.Read<float[]>());
			RotTime = new Vector3().FromArray(buffer.Read<float[]>());
			loopTime = buffer.Read<float>();
		}


		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);

			text.Add(string.Format("{0} : {1}", strStartRotate, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strEndRotate, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strRotTime, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strLoopTime, buffer.Read<float>()));
		}
	}
}
