/*
 * Runs Motion_ascalefs's scaling unchanged under its own type. Motion_ascalefs lists it with
 * ProtoInclude 361, which protobuf-net needs to read it through that base.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2ascale1" line: scales as Motion_ascalefs does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2ascalefs : Motion_ascalefs
	{
		public Motion_m2ascalefs()
		{
		}

		public Motion_m2ascalefs(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			// Naming the concrete type keeps a restored motion from becoming its base.
			return Serializer.Deserialize<Motion_m2ascalefs>(stream);
		}
	}
}
