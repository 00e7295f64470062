using System.IO;
using ProtoBuf;
using UnityEngine;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// Moves the Shift, the offset drawn on top of the position, to (x, y, z) at constant speed
	/// (time x [y [z]]). The "shift x y" line sets it at once.
	/// </summary>
	[ProtoContract]
	public class Motion_shift : CsMotionOneShot
	{
		[ProtoMember(1)]
		Vector3 StartShift;
		[ProtoMember(2)]
		Vector3 DeltaShift;
		/// <summary>
		/// The change applied so far.
		/// </summary>
		[ProtoMember(3)]
		Vector3 EndShift;

		public Motion_shift()
		{
		}

		public Motion_shift(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;
			var delta = DeltaShift * per - EndShift;
			TargetStatus.Shift += delta;
			EndShift += delta;
		}

		protected override bool Initialize(string[] param)
		{
			// end time
			// xyz-1
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartShift = TargetStatus.Shift;
			DeltaShift = GetParamVector3(StartShift, param, 1, 3) - StartShift;
			EndShift = Vector3.zero;

			return true;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_shift>(stream);
		}

		/// <summary>
		/// Deserialize and DebugDeserialize read these values back in this order.
		/// </summary>
		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(StartShift.ToArray());
			buffer.Write(EndShift.ToArray());
			buffer.Write(DeltaShift.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartShift = new Vector3().FromArray(buffer.Read<float[]>());
			EndShift = new Vector3().FromArray(buffer.Read<float[]>());
			DeltaShift = new Vector3().FromArray(buffer.Read<float[]>());
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);
			text.Add($"StartShift : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"EndShift : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"DeltaShift : {new Vector3().FromArray(buffer.Read<float[]>())}");
		}
	}
}
