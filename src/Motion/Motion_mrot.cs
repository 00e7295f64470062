using System.IO;
using ProtoBuf;
using UnityEngine;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// mrot time x [y [z]]: turns Rotate to (x, y, z), read as arot reads them, at constant
	/// speed. A time of 0 sets the angles at once (the "rot" line).
	/// </summary>
	[ProtoContract]
	[ProtoInclude(304, typeof(Motion_m2rot))]
	public class Motion_mrot : CsMotionOneShot
	{
		[ProtoMember(1)]
		Vector3 StartRotate;
		[ProtoMember(2)]
		Vector3 DeltaRotate;
		/// <summary>
		/// The change applied so far.
		/// </summary>
		[ProtoMember(3)]
		Vector3 EndRotate;

		public Motion_mrot()
		{
		}

		public Motion_mrot(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;
			var delta = DeltaRotate * per - EndRotate;
			TargetStatus.Rotate += delta;
			EndRotate += delta;
		}

		protected override bool Initialize(string[] param)
		{
			// end time
			// xyz-1
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartRotate = TargetStatus.Rotate;
			DeltaRotate = GetParamPercent3(StartRotate, param, 1, 3) - StartRotate;
			EndRotate = Vector3.zero;

			return true;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mrot>(stream);
		}

		/// <summary>
		/// Deserialize and DebugDeserialize read these values back in this order.
		/// </summary>
		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(StartRotate.ToArray());
			buffer.Write(EndRotate.ToArray());
			buffer.Write(DeltaRotate.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartRotate = new Vector3().FromArray(buffer.Read<float[]>());
			EndRotate = new Vector3().FromArray(buffer.Read<float[]>());
			DeltaRotate = new Vector3().FromArray(buffer.Read<float[]>());
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);
			text.Add($"{strStartRotate} : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"{strEndRotate} : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"{strDeltaRotate} : {new Vector3().FromArray(buffer.Read<float[]>())}");
		}
	}
}
