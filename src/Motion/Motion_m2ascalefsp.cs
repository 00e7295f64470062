using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2ascale1p" line: scales as Motion_ascalefs does, with TerminateOnEndPoint off
	/// (as "m2amove1p").
	/// </summary>
	[ProtoContract]
	public class Motion_m2ascalefsp : Motion_ascalefs
	{
		public Motion_m2ascalefsp()
		{
		}

		public Motion_m2ascalefsp(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
			// This is set after the base constructor has already run Initialize.
			TerminateOnEndPoint = false;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_m2ascalefsp>(stream);
		}
	}
}
