using System.IO;
using ProtoBuf;
using UnityEngine;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// cfade time r [g [b]]: takes the colour to (r, g, b), each 0 to 255, at constant speed;
	/// alpha is left alone. A missing value keeps the current one; a time of 0 sets the colour
	/// at once (the "color" line).
	/// </summary>
	[ProtoContract]
	[ProtoInclude(306, typeof(Motion_m2cfade))]
	[ProtoInclude(414, typeof(Motion_mccfade))]
	public class Motion_cfade : CsMotionOneShot
	{
		/// <summary>
		/// r, g, b as x, y, z.
		/// </summary>
		[ProtoMember(1)]
		Vector3 StartColor;
		[ProtoMember(2)]
		Vector3 EndColor;

		public Motion_cfade()
		{
		}

		public Motion_cfade(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;
			var rgb = Vector3.Lerp(StartColor, EndColor, per);
			TargetStatus.Color.r = (byte)Mathf.Round(Mathf.Clamp(rgb.x, 0f, 255f));
			TargetStatus.Color.g = (byte)Mathf.Round(Mathf.Clamp(rgb.y, 0f, 255f));
			TargetStatus.Color.b = (byte)Mathf.Round(Mathf.Clamp(rgb.z, 0f, 255f));
		}

		protected override bool Initialize(string[] param)
		{
			// end time
			// rgb-1
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			var color = TargetStatus.Color;
			StartColor = new Vector3(color.r, color.g, color.b);
			EndColor = GetParamVector3(StartColor, param, 1, 3);

			return true;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_cfade>(stream);
		}

		/// <summary>
		/// Deserialize and DebugDeserialize read these values back in this order.
		/// </summary>
		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(StartColor.ToArray());
			buffer.Write(EndColor.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			StartColor = new Vector3().FromArray(buffer.Read<float[]>());
			EndColor = new Vector3().FromArray(buffer.Read<float[]>());
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);
			text.Add($"{strStartColor} : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"{strEndColor} : {new Vector3().FromArray(buffer.Read<float[]>())}");
		}
	}
}
