/*
 * Runs Motion_amovesfp's motion unchanged under its own type. Both constructors pass straight
 * through, and the Stream overrides name Motion_m2amovesfp so restoring keeps this type.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2amove2p" line: moves as Motion_amovesfp does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2amovesfp : Motion_amovesfp
	{
		public Motion_m2amovesfp()
		{
		}

		public Motion_m2amovesfp(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			// Naming the concrete type here keeps a restored motion from becoming its base.
			return Serializer.Deserialize<Motion_m2amovesfp>(stream);
		}
	}
}
