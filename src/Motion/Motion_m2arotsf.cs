using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// m2 form of Motion_arotsf, kept for saved data: moves as it does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2arotsf : Motion_arotsf
	{
		public Motion_m2arotsf()
		{
		}

		public Motion_m2arotsf(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_m2arotsf>(stream);
		}
	}
}
