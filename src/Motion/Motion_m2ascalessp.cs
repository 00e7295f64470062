using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2ascale3p" line: scales as Motion_ascaless does, with TerminateOnEndPoint off
	/// (as "m2amove1p").
	/// </summary>
	[ProtoContract]
	public class Motion_m2ascalessp : Motion_ascaless
	{
		public Motion_m2ascalessp()
		{
		}

		public Motion_m2ascalessp(CommonVisualStatusSet status, string[] param) : base(status, param)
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
			return Serializer.Deserialize<Motion_m2ascalessp>(stream);
		}
	}
}
