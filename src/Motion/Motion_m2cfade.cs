using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2cfade" line: changes the colour as Motion_cfade does.
	/// </summary>
	[ProtoContract]
	public class Motion_m2cfade : Motion_cfade
	{
		public Motion_m2cfade()
		{
		}

		public Motion_m2cfade(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_m2cfade>(stream);
		}
	}
}
