/*
 * Runs Motion_mscale's scaling unchanged under its own type. The Stream overrides name
 * Motion_m2scale, so a saved instance comes back as this type.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2scale" line: scales as Motion_mscale does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2scale : Motion_mscale
	{
		/// <summary>
		/// protobuf-net can build instances through this constructor when reading.
		/// </summary>
		public Motion_m2scale()
		{
		}

		public Motion_m2scale(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_m2scale>(stream);
		}
	}
}
