/*
 * A Motion_spline_r subclass adding no behaviour; it only gives protobuf a separate type, so both
 * stream overrides name Motion_m2spline_r.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2spline_r" line: moves as Motion_spline_r does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2spline_r : Motion_spline_r
	{
		public Motion_m2spline_r()
		{
		}

		public Motion_m2spline_r(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			// Reading as the subclass keeps the restored motion's type.
			return Serializer.Deserialize<Motion_m2spline_r>(stream);
		}
	}
}
