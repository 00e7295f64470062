using System.IO;
using ProtoBuf;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// time flag: shows (flag not 0) or hides the object once the time has passed. A missing
	/// flag keeps the current one; the "disp flag" line sets it at once.
	/// </summary>
	[ProtoContract]
	public class Motion_disp : CsMotionOneShot
	{
		[ProtoMember(1)]
		bool Display;

		public Motion_disp()
		{
		}

		public Motion_disp(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			if (EndTime <= nowTime)
				TargetStatus.IsDisplay = Display;
		}

		protected override bool Initialize(string[] param)
		{
			// end time
			// flag
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			Display = CalculateParamIntAt(TargetStatus.IsDisplay ? 1 : 0, param[1]) != 0;

			return true;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_disp>(stream);
		}

		/// <summary>
		/// Deserialize and DebugDeserialize read this value back.
		/// </summary>
		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(Display);
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			Display = buffer.Read<bool>();
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);
			text.Add($"Display : {buffer.Read<bool>()}");
		}
	}
}
