/*
 * Runs Motion_ascalesf's scaling unchanged under its own type. Motion_ascalesf lists it with
 * ProtoInclude 363, which protobuf-net needs to read it through that base.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2ascale2" line: scales as Motion_ascalesf does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2ascalesf : Motion_ascalesf
	{
		public Motion_m2ascalesf()
		{
		}

		public Motion_m2ascalesf(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			// Naming the concrete type keeps a restored motion from becoming its base.
			return Serializer.Deserialize<Motion_m2ascalesf>(stream);
		}
	}
}
