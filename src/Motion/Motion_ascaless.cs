/*
 * Changes TargetStatus.Scale toward a target over EndTime, with zero speed at both ends and the
 * fastest change at half time. Initialize stores the total change in DeltaScale, and each Lerp
 * maps elapsed time onto a half wave and adds only the change since its last call.
 */
using DalraDor.Status;
using UnityEngine;

namespace DalraDor.Motion
{
	/// <summary>
	/// start -> end : zero speed -> constant speed -> zero speed
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(365, typeof(Motion_m2ascaless))]
	[ProtoBuf.ProtoInclude(366, typeof(Motion_m2ascalessp))]
	public class Motion_ascaless : CsMotionOneShot_ascale
	{
		public Motion_ascaless()
		{
		}

		public Motion_ascaless(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;

			// cos(value) + 1 runs from 0 to 2 as value goes from π to 0, so the 0.5 factor makes
			// the end equal DeltaScale.x.
			var start = Mathf.PI;
			var end = 0f;
			var value = Mathf.Lerp(start, end, per);
			var pos = new Vector3();
			// This uses the same slow-start, slow-end curve as the move and arot versions. At half time x =
			// 0.5 of DeltaScale.x.
			pos.x = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaScale.x * 0.5f;

			start = Mathf.PI / 2f;
			end = Mathf.PI * 3f / 2f;
			value = Mathf.Lerp(start, end, per);
			// 1 - sin(value) over π/2 to 3π/2 also runs from 0 to 2 and is halved the same way.
			pos.y = -(Mathf.Sin(value) - Mathf.Sin(start)) * DeltaScale.y * 0.5f;

			start = Mathf.PI;
			end = 0f;
			value = Mathf.Lerp(start, end, per);
			pos.z = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaScale.z * 0.5f;

			var delta = pos - EndScale;
			TargetStatus.Scale += delta;
			EndScale += delta;
		}

		protected override bool Initialize(string[] param)
		{
			// Fewer than two entries, or an unreadable time, returns false before StartScale is
			// read.
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartScale = TargetStatus.Scale;

			var pos = GetParamPercent3(StartScale, param, 1, 3);
			DeltaScale = pos - StartScale;
			EndScale = Vector3.zero;

			return true;
		}

		protected override void Serialize(System.IO.Stream stream)
		{
			ProtoBuf.Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(System.IO.Stream stream)
		{
			return ProtoBuf.Serializer.Deserialize<Motion_ascaless>(stream);
		}
	}
}
