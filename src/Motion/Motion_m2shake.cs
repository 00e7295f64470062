/*
 * Runs Motion_shake's motion unchanged under its own type. The Stream overrides name
 * Motion_m2shake, so a saved instance comes back as this type.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2shake" line: moves as Motion_shake does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2shake : Motion_shake
	{
		/// <summary>
		/// protobuf-net can build instances through this constructor when reading.
		/// </summary>
		public Motion_m2shake()
		{
		}

		public Motion_m2shake(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_m2shake>(stream);
		}
	}
}
