/*
 * Runs Motion_amovess's motion unchanged under its own type. The Stream overrides name
 * Motion_m2amovess, so a saved instance comes back as this type.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2amove3" line: moves as Motion_amovess does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2amovess : Motion_amovess
	{
		/// <summary>
		/// protobuf-net can build instances through this constructor when reading.
		/// </summary>
		public Motion_m2amovess()
		{
		}

		public Motion_m2amovess(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_m2amovess>(stream);
		}
	}
}
