using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2splinep" line: moves as Motion_m2spline does, with TerminateOnEndPoint off
	/// (as "m2amove1p").
	/// </summary>
	[ProtoContract]
	public class Motion_m2splinep : Motion_m2spline
	{
		public Motion_m2splinep()
		{
		}

		public Motion_m2splinep(CommonVisualStatusSet status, string[] param) : base(status, param)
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
			return Serializer.Deserialize<Motion_m2splinep>(stream);
		}
	}
}
