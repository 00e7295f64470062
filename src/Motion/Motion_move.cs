using System.IO;
using ProtoBuf;
using UnityEngine;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// move time x [y [z]]: moves Position to (x, y, z) at constant speed. A missing
	/// value keeps the current one; a time of 0 sets the position at once (the "pos" line).
	/// </summary>
	[ProtoContract]
	[ProtoInclude(301, typeof(Motion_m2move))]
	[ProtoInclude(411, typeof(Motion_mcmove))]
	public class Motion_move : CsMotionOneShot
	{
		[ProtoMember(1)]
		Vector3 StartPosition;
		[ProtoMember(2)]
		Vector3 DeltaPosition;
		/// <summary>
		/// The change applied so far.
		/// </summary>
		[ProtoMember(3)]
		Vector3 EndPosition;

		public Motion_move()
		{
		}

		public Motion_move(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;
			var delta = DeltaPosition * per - EndPosition;
			TargetStatus.Position += delta;
			EndPosition += delta;
		}

		protected override bool Initialize(string[] param)
		{
			// end time
			// xyz-1
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartPosition = TargetStatus.Position;
			DeltaPosition = GetParamVector3(StartPosition, param, 1, 3) - StartPosition;
			EndPosition = Vector3.zero;

			return true;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_move>(stream);
		}

		/// <summary>
		/// Deserialize and DebugDeserialize read these values back in this order.
		/// </summary>
		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(StartPosition.ToArray());
			buffer.Write(EndPosition.ToArray());
			buffer.Write(DeltaPosition.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartPosition = new Vector3().FromArray(buffer.Read<float[]>());
			EndPosition = new Vector3().FromArray(buffer.Read<float[]>());
			DeltaPosition = new Vector3().FromArray(buffer.Read<float[]>());
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);
			text.Add($"{strStartPosition} : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"{strEndPosition} : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"{strDeltaPosition} : {new Vector3().FromArray(buffer.Read<float[]>())}");
		}
	}
}
