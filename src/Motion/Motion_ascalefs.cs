using DalraDor.Status;
using UnityEngine;

namespace DalraDor.Motion
{
	/// <summary>
	/// start -> end : constant speed -> zero speed
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(361, typeof(Motion_m2ascalefs))]
	[ProtoBuf.ProtoInclude(362, typeof(Motion_m2ascalefsp))]
	public class Motion_ascalefs : CsMotionOneShot_ascale
	{
		public Motion_ascalefs()
		{
		}

		public Motion_ascalefs(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;

			// 1.5707964f = ToRadian(90)
			var start = Mathf.PI / 2f;
			var end = 0f;
			var value = Mathf.Lerp(start, end, per);
			var pos = new Vector3();
			// This uses the same fast-start curve as the move and arot versions. At half time x ≈ 0.707 of
			// DeltaScale.x.
			pos.x = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaScale.x;

			// 4.712389f = ToRadian(270)
			start = Mathf.PI;
			end = Mathf.PI * 3f / 2f;
			value = Mathf.Lerp(start, end, per);
			pos.y = -(Mathf.Sin(value) - Mathf.Sin(start)) * DeltaScale.y;

			// 1.5707964f = ToRadian(90)
			start = Mathf.PI / 2f;
			end = 0f;
			value = Mathf.Lerp(start, end, per);
			pos.z = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaScale.z;

			// EndScale holds the scale this motion has already added, so each frame adds only
			// the change. This keeps other changes to Scale intact.
			var delta = pos - EndScale;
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

			// The parameters give a target scale, and DeltaScale is its difference from the
			// current scale.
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
			return ProtoBuf.Serializer.Deserialize<Motion_ascalefs>(stream);
		}
	}
}
