using System.IO;
using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "mcfade" line (time alpha): fades as Motion_fade does, over and over from its start,
	/// until it is stopped.
	/// </summary>
	[ProtoContract]
	public class Motion_mcfade : Motion_fade
	{
		public Motion_mcfade()
		{
		}

		public Motion_mcfade(CommonVisualStatusSet status, string[] param) : base(status, param)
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
			return Serializer.Deserialize<Motion_mcfade>(stream);
		}
	}
}
