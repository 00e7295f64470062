using ProtoBuf;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// Base of the looping motions (mc*): they run until they are terminated, each wrapping the
	/// time into its own loop in Lerp. The ProtoInclude tags identify the subtypes in saved data
	/// and must stay unchanged.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(401, typeof(Motion_mcquake))]
	[ProtoInclude(402, typeof(Motion_mcshake))]
	[ProtoInclude(403, typeof(Motion_mcspline))]
	[ProtoInclude(404, typeof(Motion_mcmovest))]
	[ProtoInclude(405, typeof(Motion_mcrot))]
	[ProtoInclude(406, typeof(Motion_mcspline_r))]
	[ProtoInclude(407, typeof(Motion_mcspline_s))]
	[ProtoInclude(408, typeof(Motion_mcpend))]
	[ProtoInclude(410, typeof(CsMotionLoop_mcscale))]
	public abstract class CsMotionLoop : CsMotion
	{
		public CsMotionLoop()
		{
			Type = MotionType.Loop;
		}

		/// <summary>
		/// As for a one-shot motion, Initialize reads the status, and a failed Initialize leaves
		/// the motion terminated.
		/// </summary>
		public CsMotionLoop(CommonVisualStatusSet status, string[] param)
		{
			Type = MotionType.Loop;

			TargetStatusSet = status;
			if (!Initialize(param))
				IsTerminate = true;
		}

		/// <summary>
		/// Runs until terminate; the terminating call still applies its frame.
		/// </summary>
		public override bool Update(float timeSecond, bool terminate = false)
		{
			IsStart = true;
			NowTime += timeSecond;
			IsTerminate = IsTerminate || terminate;
			Lerp(NowTime);
			return !IsTerminate;
		}

		/// <summary>
		/// Applies the frame at nowTime, the time since the start.
		/// </summary>
		protected abstract void Lerp(float nowTime);

		protected abstract bool Initialize(string[] param);

		/// <summary>
		/// A loop has no end state: the status keeps what the last frame gave it.
		/// </summary>
		public override void Dispose()
		{
			TargetStatusSet = null;
		}
	}
}
