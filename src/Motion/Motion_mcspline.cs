/*
 * Moves the target's position along a looping cubic spline through knots built from the
 * parameters. Initialize builds the knots, shifts them to offsets from the start position and runs
 * CsMotion.Spline on them. Lerp finds the segment for the current time, evaluates its cubic and
 * adds the change since the last frame to TargetStatus.Position, with EndPosition holding the
 * offset applied so far. Each knot's x[0] is its time and its y holds one value per axis.
 */
namespace DalraDor.Motion
{
	using ProtoBuf;
	using DalraDor.File;
	using DalraDor.Status;
	using UnityEngine;
	using System.IO;

	[ProtoContract]
	public class Motion_mcspline : CsMotionLoop
	{
		[ProtoMember(1)]
		ParamSpline[] splineData;
		/// <summary>開始位置</summary>
		[ProtoMember(2)]
		Vector3 StartPosition;
		[ProtoMember(3)]
		Vector3 EndPosition;


		public Motion_mcspline() {}

		/// <summary>状態操作モーションに必要なパラメータで初期化するコンストラクタ</summary>
		/// <param name="status">操作対象の状態</param>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		public Motion_mcspline(CommonVisualStatusSet status, string[] param) : base(status, param) {}

		/// <summary>モーション状態を更新する.</summary>
		/// <remarks>1 frameに1度on updateから呼び出される.</remarks>
		protected override void Lerp(float nowTime)
		{
			var knotCount = this.splineData.Length;
			// After the first pass, time is held in [m, 2m), where m is the time of the middle
			// knot (knotCount - 1) / 2. For example, 5 knots use knot 2.
			if (this.EndTime <= nowTime)
			{
				nowTime = CsMotion.Modulo(nowTime, this.splineData[(knotCount - 1) / 2].x[0]);
				nowTime += this.splineData[(knotCount - 1) / 2].x[0];
			}

			// Finds the first knot whose time is later than the current time; the segment used
			// starts at the knot before it.
			var index = 0;
			for (; index < this.splineData.Length; index++)
			{
				if (nowTime < this.splineData[index].x[0])
				{
					break;
				}
			}

			// Past the last knot, the time is clamped to that knot's time. The index becomes
			// Length here and Length - 1 below, so t is 0 and the result is the last knot's y.
			if (this.splineData.Length <= index)
			{
				index = this.splineData.Length;
				nowTime = this.splineData[this.splineData.Length - 1].x[0];
			}

			// A time before the first knot leaves the index at 0 and gives a negative t on the
			// first segment.
			if (0 < index)
			{
				--index;
			}

			var t = nowTime - this.splineData[index].x[0];
			var t2 = t * t;
			var t3 = t * t * t;

			var pos = new Vector3();
			// Each axis is evaluated as y + b·t + c·t² + d·t³, with t measured from the segment's
			// start knot.
			pos.x = this.splineData[index].y[0] + this.splineData[index].b[0] * t + this.splineData[index].c[0] * t2 + this.splineData[index].d[0] * t3;
			pos.y = this.splineData[index].y[1] + this.splineData[index].b[1] * t + this.splineData[index].c[1] * t2 + this.splineData[index].d[1] * t3;
			pos.z = this.splineData[index].y[2] + this.splineData[index].b[2] * t + this.splineData[index].c[2] * t2 + this.splineData[index].d[2] * t3;

			var diff = pos - this.EndPosition;
			this.TargetStatus.Position += diff;
			this.EndPosition = this.EndPosition + diff;
		}

		/// <summary>モーション開始に必要な情報を初期化する</summary>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		protected override bool Initialize(string[] param)
		{
			if (param.Length == 0)
			{
				return false;
			}

			this.StartPosition = this.TargetStatus.Position;

			// GetSplineDataForLoop builds the knots from param and the current position.
			this.splineData = this.GetSplineDataForLoop(param, this.TargetStatus.Position);
			// Starting the loop at 1 leaves knot 0 unshifted; the remaining knots become offsets
			// from the start position. This shift happens before CsMotion.Spline runs on the
			// knots.
			for (var i = 1; i < this.splineData.Length; i++)
			{
				this.splineData[i].y[0] -= this.StartPosition.x;
				this.splineData[i].y[1] -= this.StartPosition.y;
				this.splineData[i].y[2] -= this.StartPosition.z;
			}

			// EndTime is the time of the second-to-last knot, and Lerp wraps the time only once it
			// reaches this value.
			this.EndTime = this.splineData[this.splineData.Length - 2].x[0];

			CsMotion.Spline(ref this.splineData);

			this.EndPosition = Vector3.zero;

			return true;
		}

		/// <summary>
		/// 現在のモーションパラメータをstreamに保存する
		/// </summary>
		/// <param name="stream">Stream.</param>
		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize<Motion_mcspline>(stream, this);
		}


		/// <summary>
		/// モーションパラメータをstreamから生成する
		/// </summary>
		/// <returns>生成されたモーションクラスのインスタンス</returns>
		/// <param name="stream">Stream.</param>
		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mcspline>(stream);
		}


		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(StartPosition.ToArray());
			buffer.Write(EndPosition.ToArray());
			// The knot array follows the two positions, so Deserialize and DebugDeserialize read
			// it in the same place.
			buffer.Write(splineData);
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartPosition = new Vector3().FromArray(buffer.Read<float[]>());
			EndPosition = new Vector3().FromArray(buffer.Read<float[]>());
			splineData = buffer.Read<ParamSpline[]>();
		}


		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);

			text.Add(string.Format("{0} : {1}", strStartPosition, new Vector3().FromArray(buffer.Read<float[]>())));
			text.Add(string.Format("{0} : {1}", strEndPosition, new Vector3().FromArray(buffer.Read<float[]>())));
			// The knots are read only to move past them in the buffer; a fixed label is printed in
			// their place.
			buffer.Read<ParamSpline[]>();
			text.Add("spline params");
		}
	}
}
