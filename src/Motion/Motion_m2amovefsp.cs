/*
 * Runs Motion_amovefsp's motion unchanged under its own type. Both constructors pass straight
 * through, and the Stream overrides name Motion_m2amovefsp so restoring keeps this type.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2amove1p" line: moves as Motion_amovefsp does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2amovefsp : Motion_amovefsp
	{
		public Motion_m2amovefsp()
		{
		}

		public Motion_m2amovefsp(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			// Naming the concrete type here keeps a restored motion from becoming its base.
			return Serializer.Deserialize<Motion_m2amovefsp>(stream);
		}
	}
}
