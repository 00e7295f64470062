/*
 * Runs Motion_amovefs's motion unchanged under its own type. The Stream overrides name
 * Motion_m2amovefs, so a saved instance comes back as this type.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2amove1" line: moves as Motion_amovefs does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2amovefs : Motion_amovefs
	{
		/// <summary>
		/// protobuf-net can build instances through this constructor when reading.
		/// </summary>
		public Motion_m2amovefs()
		{
		}

		public Motion_m2amovefs(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_m2amovefs>(stream);
		}
	}
}
