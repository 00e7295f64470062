/*
 * Shakes the target's position by jumping between a list of fixed offsets, each held for its own
 * time, and loops over the list. Initialize parses each parameter into a node of time and offset
 * and sums the node times into EndTime. Lerp finds the node for the current time and moves
 * TargetStatus.Position by the change from the last applied offset, which is stored in
 * EndPosition. Once IsTerminate is set, Lerp removes the whole offset instead.
 */
namespace DalraDor.Motion
{
	using System;
	using ProtoBuf;
	using DalraDor.File;
	using DalraDor.Status;
	using UnityEngine;
	using System.IO;

	[ProtoContract]
	public class Motion_mcquake : CsMotionLoop
	{
		[ProtoMember(1)]
		ParamQuake[] ParamNode;
		/// <summary>開始位置</summary>
		[ProtoMember(2)]
		Vector3 StartPosition;
		[ProtoMember(3)]
		Vector3 EndPosition;


		public Motion_mcquake() {}

		/// <summary>状態操作モーションに必要なパラメータで初期化するコンストラクタ</summary>
		/// <param name="status">操作対象の状態</param>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		public Motion_mcquake(CommonVisualStatusSet status, string[] param) : base(status, param) {}

		/// <summary>モーション状態を更新する.</summary>
		/// <remarks>1 frameに1度on updateから呼び出される.</remarks>
		protected override void Lerp(float nowTime)
		{
			if (this.IsTerminate)
			{
				// Subtracting the accumulated offset returns the position to where it would be
				// without this motion. Resetting EndPosition to zero makes any further calls add
				// nothing.
				var temp = Vector3.zero - this.EndPosition;
				this.TargetStatus.Position += temp;
				this.EndPosition = Vector3.zero;
				return;
			}

			nowTime = CsMotion.Modulo(nowTime, this.EndTime);
			var index = 0;
			var t = 0f;
			// Walks the cumulative node end times to find the first node still running. With node
			// times 0.1 and 0.2, a time of 0.15 passes node 0 at 0.1 and stops at node 1 at 0.3.
			for (; index < this.ParamNode.Length; index++)
			{
				t += this.ParamNode[index].time;
				if (nowTime < t)
				{
					break;
				}
			}

			// When no cumulative end time exceeded the time, node 0 is used.
			if (index == this.ParamNode.Length)
			{
				index = 0;
			}

			// The offset jumps straight to the node's vector; there is no blending between nodes.
			var diff = this.ParamNode[index].vec - this.EndPosition;
			this.TargetStatus.Position += diff;
			this.EndPosition = this.EndPosition + diff;
		}


		/// <summary>モーション開始に必要な情報を初期化する</summary>
		/// <param name="param">コマンドで指定された動作パラメータ配列</param>
		protected override bool Initialize(string[] param)
		{
			var cnt = param.Length;
			if (cnt == 0)
			{
				return false;
			}

			this.ParamNode = new ParamQuake[cnt];
			this.EndTime = 0f;

			for (var i = 0; i < cnt; i++)
			{
				var node = new ParamQuake() { time = 0f, vec = Vector3.zero };
				// Each parameter is one node, written as comma-separated time, x, y and z. Any
				// fields left out stay zero.
				var pp = param[i].Split(new char[] { ',' });
				if (1 <= pp.Length)
				{
					node.time = this.CalculateParamFloatAt(0f, pp[0]);
					// A negative time, a fraction of a frame below 0 included, is clamped to 0.
					if (node.time < 0f)
					{
						node.time = 0;
					}
					// The clamped value goes through ConvertTime before it is added into EndTime.
					node.time = this.ConvertTime(node.time);
				}
				if (2 <= pp.Length)
				{
					node.vec.x = this.CalculateParamFloatAt(0f, pp[1]);
				}
				if (3 <= pp.Length)
				{
					node.vec.y = this.CalculateParamFloatAt(0f, pp[2]);
				}
				if (4 <= pp.Length)
				{
					node.vec.z = this.CalculateParamFloatAt(0f, pp[3]);
				}
				this.ParamNode[i] = node;
				this.EndTime += node.time;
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
			Serializer.Serialize<Motion_mcquake>(stream, this);
		}


		/// <summary>
		/// モーションパラメータをstreamから生成する
		/// </summary>
		/// <returns>生成されたモーションクラスのインスタンス</returns>
		/// <param name="stream">Stream.</param>
		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mcquake>(stream);
		}


		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(StartPosition.ToArray());
			// The nodes sit between the two positions, so Deserialize and DebugDeserialize must
			// read them in this same place.
			ParamQuake.SerializeArray(buffer, ParamNode);
			buffer.Write(EndPosition.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartPosition = new Vector3().FromArray(buffer.Read<float[]>());
			ParamNode = ParamQuake.DeserializeArray(buffer);
			EndPosition = new Vector3().FromArray(buffer.Read<float[]>());
		}


		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);

			text.Add(string.Format("{0} : {1}", strStartPosition, new Vector3().FromArray(buffer.Read<float[]>())));
			// The nodes are read only to move past them in the buffer; a fixed label is printed in
			// their place.
			ParamQuake.DeserializeArray(buffer);
			text.Add("quake params");
			text.Add(string.Format("{0} : {1}", strEndPosition, new Vector3().FromArray(buffer.Read<float[]>())));
		}
	}
}
