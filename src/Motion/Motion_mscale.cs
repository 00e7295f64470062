using System.IO;
using ProtoBuf;
using UnityEngine;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// mscale time x [y [z]]: scales to (x, y, z) percent at constant speed. A missing value
	/// keeps the current one; a time of 0 sets the scale at once (the "scale" line).
	/// </summary>
	[ProtoContract]
	[ProtoInclude(303, typeof(Motion_m2scale))]
	public class Motion_mscale : CsMotionOneShot
	{
		[ProtoMember(1)]
		Vector3 StartScale;
		[ProtoMember(2)]
		Vector3 DeltaScale;
		/// <summary>
		/// The change applied so far.
		/// </summary>
		[ProtoMember(3)]
		Vector3 EndScale;

		public Motion_mscale()
		{
		}

		public Motion_mscale(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;
			var delta = DeltaScale * per - EndScale;
			TargetStatus.Scale += delta;
			EndScale += delta;
		}

		protected override bool Initialize(string[] param)
		{
			// end time
			// xyz-1
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartScale = TargetStatus.Scale;
			DeltaScale = GetParamPercent3(StartScale, param, 1, 3) - StartScale;
			EndScale = Vector3.zero;

			return true;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mscale>(stream);
		}

		/// <summary>
		/// Deserialize and DebugDeserialize read these values back in this order.
		/// </summary>
		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(StartScale.ToArray());
			buffer.Write(EndScale.ToArray());
			buffer.Write(DeltaScale.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartScale = new Vector3().FromArray(buffer.Read<float[]>());
			EndScale = new Vector3().FromArray(buffer.Read<float[]>());
			DeltaScale = new Vector3().FromArray(buffer.Read<float[]>());
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);
			text.Add($"{strStartScale} : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"{strEndScale} : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"{strDeltaScale} : {new Vector3().FromArray(buffer.Read<float[]>())}");
		}
	}
}
