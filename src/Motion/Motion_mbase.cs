using System.IO;
using ProtoBuf;
using UnityEngine;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// Moves the Anchor to (x, y, z) at constant speed (time x [y [z]]). The "base x y" line
	/// sets it at once, and "pri p" sets only its z, the priority.
	/// </summary>
	[ProtoContract]
	public class Motion_mbase : CsMotionOneShot
	{
		[ProtoMember(1)]
		Vector3 StartAnchor;
		[ProtoMember(2)]
		Vector3 DeltaAnchor;
		/// <summary>
		/// The change applied so far.
		/// </summary>
		[ProtoMember(3)]
		Vector3 EndAnchor;

		public Motion_mbase()
		{
		}

		public Motion_mbase(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;
			var delta = DeltaAnchor * per - EndAnchor;
			TargetStatus.Anchor += delta;
			EndAnchor += delta;
		}

		protected override bool Initialize(string[] param)
		{
			// end time
			// xyz-1
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartAnchor = TargetStatus.Anchor;
			DeltaAnchor = GetParamVector3(StartAnchor, param, 1, 3) - StartAnchor;
			EndAnchor = Vector3.zero;

			return true;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mbase>(stream);
		}

		/// <summary>
		/// Deserialize and DebugDeserialize read these values back in this order.
		/// </summary>
		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(StartAnchor.ToArray());
			buffer.Write(EndAnchor.ToArray());
			buffer.Write(DeltaAnchor.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartAnchor = new Vector3().FromArray(buffer.Read<float[]>());
			EndAnchor = new Vector3().FromArray(buffer.Read<float[]>());
			DeltaAnchor = new Vector3().FromArray(buffer.Read<float[]>());
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);
			text.Add($"{strStartAnchor} : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"{strEndAnchor} : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"{strDeltaAnchor} : {new Vector3().FromArray(buffer.Read<float[]>())}");
		}
	}
}
