/*
 * Changes TargetStatus.Scale toward a target over EndTime, starting at zero speed and ending at
 * full speed. Initialize stores the total change in DeltaScale, and each Lerp maps elapsed time
 * onto a quarter wave and adds only the change since its last call.
 */
using DalraDor.Status;
using UnityEngine;

namespace DalraDor.Motion
{
	/// <summary>
	/// start -> end : zero speed -> constant speed
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(363, typeof(Motion_m2ascalesf))]
	[ProtoBuf.ProtoInclude(364, typeof(Motion_m2ascalesfp))]
	public class Motion_ascalesf : CsMotionOneShot_ascale
	{
		public Motion_ascalesf()
		{
		}

		public Motion_ascalesf(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			// An EndTime of 0 gives per 1, so the whole change lands at once; past EndTime,
			// Mathf.Lerp clamps per, which holds value at end.
			var per = EndTime == 0f ? 1f : nowTime / EndTime;

			var start = Mathf.PI;
			var end = Mathf.PI / 2f;
			var value = Mathf.Lerp(start, end, per);
			var pos = new Vector3();
			// This uses the same slow-start curve as the move and arot versions. At half time x ≈ 0.293 of
			// DeltaScale.x.
			pos.x = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaScale.x;

			start = Mathf.PI / 2f;
			end = Mathf.PI;
			value = Mathf.Lerp(start, end, per);
			pos.y = -(Mathf.Sin(value) - Mathf.Sin(start)) * DeltaScale.y;

			start = Mathf.PI;
			end = Mathf.PI / 2f;
			value = Mathf.Lerp(start, end, per);
			pos.z = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaScale.z;

			// With DeltaScale.x 1, pos.x going to 0.293 and then 1 adds 0.293 and then 0.707 to
			// Scale.x.
			var delta = pos - EndScale;
			TargetStatus.Scale += delta;
			EndScale += delta;
		}

		protected override bool Initialize(string[] param)
		{
			// Needs the time plus at least one scale value; fewer entries, or an unreadable time,
			// returns false.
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
			return ProtoBuf.Serializer.Deserialize<Motion_ascalesf>(stream);
		}
	}
}
