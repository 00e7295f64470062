using System.IO;
using ProtoBuf;
using UnityEngine;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// fade time alpha: takes the colour's alpha to alpha (0 to 255) at constant speed. A time
	/// of 0 sets it at once (the "blend" line).
	/// </summary>
	[ProtoContract]
	[ProtoInclude(217, typeof(Motion_fade2))]
	[ProtoInclude(307, typeof(Motion_m2fade))]
	[ProtoInclude(412, typeof(Motion_mcfade))]
	public class Motion_fade : CsMotionOneShot
	{
		[ProtoMember(1)]
		protected float StartAlpha;
		[ProtoMember(2)]
		protected float EndAlpha;

		public Motion_fade()
		{
		}

		public Motion_fade(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;
			TargetStatus.Color.a = (byte)Mathf.Round(Mathf.Lerp(StartAlpha, EndAlpha, per));
		}

		protected override bool Initialize(string[] param)
		{
			// end time
			// alpha
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartAlpha = TargetStatus.Color.a;
			EndAlpha = Mathf.Clamp(CalculateParamFloatAt(StartAlpha, param[1]), 0f, 255f);

			return true;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_fade>(stream);
		}

		/// <summary>
		/// Deserialize and DebugDeserialize read these values back in this order.
		/// </summary>
		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(StartAlpha);
			buffer.Write(EndAlpha);
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartAlpha = buffer.Read<float>();
			EndAlpha = buffer.Read<float>();
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);
			text.Add($"StartAlpha : {buffer.Read<float>()}");
			text.Add($"EndAlpha : {buffer.Read<float>()}");
		}
	}
}
