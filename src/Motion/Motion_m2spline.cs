/*
 * Runs Motion_spline's motion unchanged under its own type. ProtoInclude tag 1 lets protobuf-net
 * read a Motion_m2splinep through this type, and that tag must stay fixed for saved data to load.
 */
using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "m2spline" line: moves as Motion_spline does.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(1, typeof(Motion_m2splinep))]
	public class Motion_m2spline : Motion_spline
	{
		public Motion_m2spline()
		{
		}

		public Motion_m2spline(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			// Naming the concrete type keeps a restored motion from becoming its base.
			return Serializer.Deserialize<Motion_m2spline>(stream);
		}
	}
}
