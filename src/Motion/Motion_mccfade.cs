using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "mccfade" line (time r [g [b]]): changes the colour as Motion_cfade does, over and
	/// over from its start, until it is stopped.
	/// </summary>
	[ProtoContract]
	public class Motion_mccfade : Motion_cfade
	{
		public Motion_mccfade()
		{
		}

		public Motion_mccfade(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
			Type = MotionType.Loop;
		}

		public override bool Update(float timeSecond, bool terminate = false)
		{
			return UpdateLoop(timeSecond, terminate);
		}

		/// <summary>
		/// As the other loops, it leaves the status where the last frame put it.
		/// </summary>
		public override void Dispose()
		{
			TargetStatusSet = null;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mccfade>(stream);
		}
	}
}
