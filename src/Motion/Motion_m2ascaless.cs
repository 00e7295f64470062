/*
 * Runs Motion_ascaless's scaling unchanged under its own type. Motion_ascaless lists it with
 * ProtoInclude 365, which protobuf-net needs to read it through that base.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2ascale3" line: scales as Motion_ascaless does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2ascaless : Motion_ascaless
	{
		public Motion_m2ascaless()
		{
		}

		public Motion_m2ascaless(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			// Naming the concrete type keeps a restored motion from becoming its base.
			return Serializer.Deserialize<Motion_m2ascaless>(stream);
		}
	}
}
