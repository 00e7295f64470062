/*
 * Runs Motion_move's motion unchanged under its own type. The Stream overrides name Motion_m2move,
 * so a saved instance comes back as this type.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2move" line: moves as Motion_move does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2move : Motion_move
	{
		/// <summary>
		/// protobuf-net can build instances through this constructor when reading.
		/// </summary>
		public Motion_m2move()
		{
		}

		public Motion_m2move(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_m2move>(stream);
		}
	}
}
