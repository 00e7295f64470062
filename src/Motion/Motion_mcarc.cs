using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "mcarc" line (time from to radius-x [y [z]]): moves as Motion_arc does, over and over
	/// from its start, until it is stopped.
	/// </summary>
	[ProtoContract]
	public class Motion_mcarc : Motion_arc
	{
		public Motion_mcarc()
		{
		}

		public Motion_mcarc(CommonVisualStatusSet status, string[] param) : base(status, param)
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
			return Serializer.Deserialize<Motion_mcarc>(stream);
		}
	}
}
