/*
 * Runs Motion_fade's alpha change unchanged under its own type. Motion_fade lists it with
 * ProtoInclude 307, so protobuf-net can read it through that base.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2fade" line: fades as Motion_fade does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2fade : Motion_fade
	{
		public Motion_m2fade()
		{
		}

		public Motion_m2fade(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			// Naming the concrete type keeps a restored fade from becoming its base.
			return Serializer.Deserialize<Motion_m2fade>(stream);
		}
	}
}
