/*
 * Runs Motion_mrot's turning unchanged under its own type. The Stream overrides name Motion_m2rot,
 * so a saved instance comes back as this type.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2rot" line: turns as Motion_mrot does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2rot : Motion_mrot
	{
		/// <summary>
		/// protobuf-net can build instances through this constructor when reading.
		/// </summary>
		public Motion_m2rot()
		{
		}

		public Motion_m2rot(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_m2rot>(stream);
		}
	}
}
