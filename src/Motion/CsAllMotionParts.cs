/*
 * Time-bounded motions that drive a visual status set's position, rotation or scale from a start
 * value toward a target over EndTime seconds, plus an arc motion and eased move and rotate
 * variants. Each motion is built from script parameters: the constructor stores the status set,
 * then Initialize reads param[0] as the duration and the rest as targets, and a parse failure
 * marks the motion terminated. Each Update advances NowTime and calls Lerp. Lerp computes the
 * offset from the start for the current time and adds only its difference from the offset already
 * applied, kept in EndPosition, EndRotate or EndScale. State is saved two ways: through
 * protobuf-net streams, and through a hand-ordered SerializeBuffer whose write and read orders
 * must match.
 */
using DalraDor.Develop;
using DalraDor.File;
using DalraDor.Script;
using DalraDor.Status;
using UnityEngine;

namespace DalraDor.Motion
{
	/// <summary>
	/// Base of the one-shot motions. The ProtoInclude tags let protobuf-net restore the right
	/// subclass from a base-typed stream, so each tag must stay unique under this class and
	/// unchanged once data has been saved.
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(201, typeof(Motion_move))]
	[ProtoBuf.ProtoInclude(202, typeof(Motion_arc))]
	[ProtoBuf.ProtoInclude(203, typeof(Motion_mscale))]
	[ProtoBuf.ProtoInclude(204, typeof(Motion_mrot))]
	[ProtoBuf.ProtoInclude(205, typeof(Motion_pend))]
	[ProtoBuf.ProtoInclude(206, typeof(Motion_cfade))]
	[ProtoBuf.ProtoInclude(207, typeof(Motion_fade))]
	[ProtoBuf.ProtoInclude(209, typeof(Motion_mbase))]
	[ProtoBuf.ProtoInclude(210, typeof(Motion_quake))]
	[ProtoBuf.ProtoInclude(211, typeof(Motion_shake))]
	[ProtoBuf.ProtoInclude(212, typeof(Motion_spline))]
	[ProtoBuf.ProtoInclude(213, typeof(Motion_spline_r))]
	[ProtoBuf.ProtoInclude(214, typeof(Motion_spline_s))]
	[ProtoBuf.ProtoInclude(215, typeof(Motion_disp))]
	[ProtoBuf.ProtoInclude(216, typeof(Motion_shift))]
	[ProtoBuf.ProtoInclude(250, typeof(CsMotionOneShot_amove))]
	[ProtoBuf.ProtoInclude(260, typeof(CsMotionOneShot_ascale))]
	[ProtoBuf.ProtoInclude(270, typeof(CsMotionOneShot_arot))]
	public class CsMotionOneShot : CsMotion
	{
		/// <summary>
		/// 終了座標に到着したらモーションを終了するか
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		protected bool TerminateOnEndPoint = true;

		/// <summary>
		/// Parameterless form, which protobuf-net can use to create the instance before filling its
		/// members; only the motion type is set here.
		/// </summary>
		public CsMotionOneShot()
		{
			Type = MotionType.OneShot;
		}

		public CsMotionOneShot(CommonVisualStatusSet status, string[] param)
		{
			Type = MotionType.OneShot;

			// The status set must be in place before Initialize, because subclasses read the
			// target's current position or rotation there as their start value. A false result
			// marks the motion terminated, so its first Update returns false.
			TargetStatusSet = status;
			if (!Initialize(param))
				IsTerminate = true;
		}

		public override bool Update(float timeSecond, bool terminate = false)
		{
			// Start runs once, on the first Update, and not in the constructor.
			if (!IsStart)
			{
				Start();
				IsStart = true;
			}

			NowTime += timeSecond;
			// Termination is sticky: once set by an earlier call, by the terminate argument or by
			// NowTime passing EndTime, it stays set. The test is strict. With EndTime 2 and steps
			// of 0.5, the call reaching NowTime 2.0 still runs Lerp(2.0) and returns true; the
			// next call, at 2.5, terminates.
			IsTerminate = IsTerminate || terminate || (EndTime < NowTime);
			if (IsTerminate)
			{
				// In snapping mode the time is clamped and End applies the final pose, even when
				// termination came early from the terminate flag.
				if (TerminateOnEndPoint)
				{
					NowTime = EndTime;
					End();
				}
				else
				{
					// Without snapping, an early stop keeps the pose reached at the current time;
					// only an overshoot is clamped to EndTime.
					if (EndTime < NowTime)
						NowTime = EndTime;
					Lerp(NowTime);
				}
			}
			else
			{
				Lerp(NowTime);
			}

			// True while the motion should keep being updated.
			return !IsTerminate;
		}

		/// <summary>
		/// Update of the looping (mc) form of a one-shot motion: the time wraps at EndTime, so
		/// the motion starts over from its start each period until it is terminated.
		/// </summary>
		protected bool UpdateLoop(float timeSecond, bool terminate)
		{
			// Looping update for subclasses. NowTime is never compared with EndTime, so the motion
			// runs until it is terminated from outside, and neither Start nor End is called. With
			// EndTime 2 and NowTime 5, Lerp gets 1. Because Lerp applies differences from the
			// offset already applied, wrapping back to a small time moves the target back toward
			// its start.
			IsStart = true;
			NowTime += timeSecond;
			IsTerminate = IsTerminate || terminate;
			Lerp(Modulo(NowTime, EndTime));
			return !IsTerminate;
		}

		/// <summary>
		/// Applies the pose for a time in 0..EndTime; the default does nothing.
		/// </summary>
		protected virtual void Lerp(float nowTime)
		{
		}

		protected virtual void Start()
		{
		}

		/// <summary>
		/// Applies the pose at EndTime and marks the motion finished.
		/// </summary>
		protected virtual void End()
		{
			Lerp(EndTime);
			IsTerminate = true;
		}

		/// <summary>
		/// Parses script parameters into the motion's fields; returning false makes the constructor
		/// mark the motion terminated. The default accepts any input.
		/// </summary>
		protected virtual bool Initialize(string[] param)
		{
			return true;
		}

		public override void Dispose()
		{
			// End needs the target to apply the final pose, so it runs before the status set is
			// cleared; with no target, nothing is done.
			if (TargetStatus != null)
			{
				End();
				TargetStatusSet = null;
			}
		}

		protected override void Serialize(SerializeBuffer buffer)
		{
			// Base fields are written first and TerminateOnEndPoint last. Deserialize and
			// DebugDeserialize read in this same order, and subclasses append their own values
			// after it.
			base.Serialize(buffer);

			buffer.Write(TerminateOnEndPoint);
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);

			TerminateOnEndPoint = buffer.Read<bool>();
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);

			// Reads the value only to format it as text; no field is assigned.
			text.Add($"{strEndPoint} : {buffer.Read<bool>()}");
		}
	}

	/// <summary>
	/// one shot by position
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(251, typeof(Motion_amovefs))]
	[ProtoBuf.ProtoInclude(253, typeof(Motion_amovesf))]
	[ProtoBuf.ProtoInclude(255, typeof(Motion_amovess))]
	public class CsMotionOneShot_amove : CsMotionOneShot
	{
		/// <summary>
		/// 開始座標
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		protected Vector3 StartPosition;

		/// <summary>
		/// 移動量
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		protected Vector3 DeltaPosition;

		/// <summary>
		/// 終了座標
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		protected Vector3 EndPosition;

		public CsMotionOneShot_amove()
		{
		}

		public CsMotionOneShot_amove(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);

			// Written as start, end, delta, which differs from the ProtoMember numbering; both
			// readers below follow this write order.
			buffer.Write(StartPosition.ToArray());
			buffer.Write(EndPosition.ToArray());
			buffer.Write(DeltaPosition.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);

			// VectorExtention.FromArray with a default Vector3 rebuilds each vector from the float
			// array written by ToArray.
			StartPosition = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
			EndPosition = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
			DeltaPosition = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);

			text.Add($"{strStartPosition} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
			text.Add($"{strEndPosition} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
			text.Add($"{strDeltaPosition} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
		}
	}

	/// <summary>
	/// One-shot rotation base. In Motion_arotfs, Motion_arotsf and Motion_arotss, StartRotate is
	/// the rotation at set-up, DeltaRotate the full change to apply, and EndRotate the part of it
	/// applied so far. Values are saved in start, end, delta order.
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(271, typeof(Motion_arotfs))]
	[ProtoBuf.ProtoInclude(273, typeof(Motion_arotsf))]
	[ProtoBuf.ProtoInclude(275, typeof(Motion_arotss))]
	public class CsMotionOneShot_arot : CsMotionOneShot
	{
		/// <summary>
		/// 開始角度
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		protected Vector3 StartRotate;

		/// <summary>
		/// 時間あたりの回転量
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		protected Vector3 DeltaRotate;

		/// <summary>
		/// 終了角度
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		protected Vector3 EndRotate;

		public CsMotionOneShot_arot()
		{
		}

		public CsMotionOneShot_arot(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);

			buffer.Write(StartRotate.ToArray());
			buffer.Write(EndRotate.ToArray());
			buffer.Write(DeltaRotate.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);

			StartRotate = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
			EndRotate = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
			DeltaRotate = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);

			text.Add($"{strStartRotate} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
			text.Add($"{strEndRotate} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
			text.Add($"{strDeltaRotate} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
		}
	}

	/// <summary>
	/// One-shot scale base holding start, delta and end scale vectors; it keeps the same start,
	/// end, delta save order as the move and rotate bases.
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(261, typeof(Motion_ascalefs))]
	[ProtoBuf.ProtoInclude(263, typeof(Motion_ascalesf))]
	[ProtoBuf.ProtoInclude(265, typeof(Motion_ascaless))]
	public class CsMotionOneShot_ascale : CsMotionOneShot
	{
		/// <summary>
		/// 開始倍率
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		protected Vector3 StartScale;

		/// <summary>
		/// 時間あたりの倍率変化量
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		protected Vector3 DeltaScale;

		/// <summary>
		/// 終了倍率
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		protected Vector3 EndScale;

		public CsMotionOneShot_ascale()
		{
		}

		public CsMotionOneShot_ascale(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);

			buffer.Write(StartScale.ToArray());
			buffer.Write(EndScale.ToArray());
			buffer.Write(DeltaScale.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);

			StartScale = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
			EndScale = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
			DeltaScale = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);

			text.Add($"{strStartScale} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
			text.Add($"{strEndScale} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
			text.Add($"{strDeltaScale} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
		}
	}

	/// <summary>
	/// start -> end : constant speed -> zero speed
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(252, typeof(Motion_amovefsp))]
	[ProtoBuf.ProtoInclude(351, typeof(Motion_m2amovefs))]
	public class Motion_amovefs : CsMotionOneShot_amove
	{
		public Motion_amovefs()
		{
		}

		public Motion_amovefs(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		/// <summary>
		/// Ease-out: on each axis the offset from the start is DeltaPosition times sin(per·π/2),
		/// fast at first and flat at the end. The x and z terms write this as the cosine of an
		/// angle going from π/2 to 0; the y term writes it as minus the sine of an angle going from
		/// π to 3π/2. Both give 0 at per 0 and 1 at per 1. With DeltaPosition.x 100 and per 0.5,
		/// the x offset is about 70.7.
		/// </summary>
		protected override void Lerp(float nowTime)
		{
			// A zero duration jumps straight to the end pose.
			var per = EndTime == 0f ? 1f : nowTime / EndTime;

			// 1.5707964f = ToRadian(90)
			var start = Mathf.PI / 2f;
			var end = 0f;
			var value = Mathf.Lerp(start, end, per);
			var pos = new Vector3();
			pos.x = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaPosition.x;

			// 4.712389f = ToRadian(270)
			start = Mathf.PI;
			end = Mathf.PI * 3f / 2f;
			value = Mathf.Lerp(start, end, per);
			pos.y = -(Mathf.Sin(value) - Mathf.Sin(start)) * DeltaPosition.y;

			// 1.5707964f = ToRadian(90)
			start = Mathf.PI / 2f;
			end = 0f;
			value = Mathf.Lerp(start, end, per);
			pos.z = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaPosition.z;

			// EndPosition holds the offset applied so far, so only the change since the last call
			// is added to the target; changes other motions make to the same position in between
			// are kept.
			var delta = pos - EndPosition;
			TargetStatus.Position += delta;
			EndPosition += delta;
		}

		/// <summary>
		/// Needs the time and at least one coordinate. param[0] becomes EndTime through
		/// CalculateParamTime, and GetParamVector3, given the current position as StartPosition,
		/// builds the target from param[1] onward. DeltaPosition is target minus start, and the
		/// applied offset starts at zero.
		/// </summary>
		protected override bool Initialize(string[] param)
		{
			// end time
			// xyz-1
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartPosition = TargetStatus.Position;

			var pos = GetParamVector3(StartPosition, param, 1, 3);
			DeltaPosition = pos - StartPosition;
			EndPosition = Vector3.zero;

			return true;
		}

		protected override void End()
		{
			base.End();
		}

		/// <summary>
		/// protobuf-net stream form; the matching Deserialize names this concrete type, so the
		/// stream is read back as it.
		/// </summary>
		protected override void Serialize(System.IO.Stream stream)
		{
			ProtoBuf.Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(System.IO.Stream stream)
		{
			return ProtoBuf.Serializer.Deserialize<Motion_amovefs>(stream);
		}
	}

	/// <summary>
	/// start -> end + p : constant speed -> zero speed : end = start + p
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(352, typeof(Motion_m2amovefsp))]
	public class Motion_amovefsp : Motion_amovefs
	{
		public Motion_amovefsp()
		{
		}

		public Motion_amovefsp(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
			// Set after the base constructor has already run Initialize. With it off, Update does
			// not call End on termination: an early stop leaves the target where it was at that
			// time, and an overshoot is clamped to EndTime and lerped.
			TerminateOnEndPoint = false;
		}

		/// <summary>
		/// Overridden again so the stream is read back as Motion_amovefsp rather than the parent
		/// type.
		/// </summary>
		protected override void Serialize(System.IO.Stream stream)
		{
			ProtoBuf.Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(System.IO.Stream stream)
		{
			return ProtoBuf.Serializer.Deserialize<Motion_amovefsp>(stream);
		}
	}

	/// <summary>
	/// start -> end : zero speed -> constant speed
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(254, typeof(Motion_amovesfp))]
	[ProtoBuf.ProtoInclude(353, typeof(Motion_m2amovesf))]
	public class Motion_amovesf : CsMotionOneShot_amove
	{
		public Motion_amovesf()
		{
		}

		public Motion_amovesf(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		/// <summary>
		/// Ease-in: each axis offset is Delta times 1 − cos(per·π/2), starting flat and ending at
		/// full speed; at per 0.5 that is about 0.293 of the delta. The x and z terms write it as
		/// the cosine of an angle going from π to π/2, plus one. The y term writes it as one minus
		/// the sine of an angle going from π/2 to π.
		/// </summary>
		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;

			var start = Mathf.PI;
			var end = Mathf.PI / 2f;
			var value = Mathf.Lerp(start, end, per);
			var pos = new Vector3();
			pos.x = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaPosition.x;

			start = Mathf.PI / 2f;
			end = Mathf.PI;
			value = Mathf.Lerp(start, end, per);
			pos.y = -(Mathf.Sin(value) - Mathf.Sin(start)) * DeltaPosition.y;

			start = Mathf.PI;
			end = Mathf.PI / 2f;
			value = Mathf.Lerp(start, end, per);
			pos.z = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaPosition.z;

			var delta = pos - EndPosition;
			TargetStatus.Position += delta;
			EndPosition += delta;
		}

		/// <summary>
		/// Same parameter rules as Motion_amovefs: duration in param[0], target coordinates from
		/// param[1] onward.
		/// </summary>
		protected override bool Initialize(string[] param)
		{
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartPosition = TargetStatus.Position;

			var pos = GetParamVector3(StartPosition, param, 1, 3);
			DeltaPosition = pos - StartPosition;
			EndPosition = Vector3.zero;

			return true;
		}

		protected override void Serialize(System.IO.Stream stream)
		{
			ProtoBuf.Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(System.IO.Stream stream)
		{
			return ProtoBuf.Serializer.Deserialize<Motion_amovesf>(stream);
		}
	}

	/// <summary>
	/// start -> end + p : zero speed -> constant speed : end = start + p
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(354, typeof(Motion_m2amovesfp))]
	public class Motion_amovesfp : Motion_amovesf
	{
		public Motion_amovesfp()
		{
		}

		public Motion_amovesfp(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
			// As in Motion_amovefsp, this turns off snapping to the end pose on termination, after
			// Initialize has run.
			TerminateOnEndPoint = false;
		}

		protected override void Serialize(System.IO.Stream stream)
		{
			ProtoBuf.Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(System.IO.Stream stream)
		{
			return ProtoBuf.Serializer.Deserialize<Motion_amovesfp>(stream);
		}
	}

	/// <summary>
	/// start -> end : zero speed -> constant speed -> zero speed
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(256, typeof(Motion_amovessp))]
	[ProtoBuf.ProtoInclude(355, typeof(Motion_m2amovess))]
	public class Motion_amovess : CsMotionOneShot_amove
	{
		public Motion_amovess()
		{
		}

		public Motion_amovess(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		/// <summary>
		/// Ease in and out: each axis offset is Delta times (1 − cos(per·π))/2, flat at both ends
		/// and fastest midway. The 0.5 factor halves the 0..2 range of the cosine term. At per 0.5
		/// the offset is exactly half the delta; at per 0.25 it is about 0.146 of it.
		/// </summary>
		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;

			var start = Mathf.PI;
			var end = 0f;
			var value = Mathf.Lerp(start, end, per);
			var pos = new Vector3();
			pos.x = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaPosition.x * 0.5f;

			start = Mathf.PI / 2f;
			end = Mathf.PI * 3f / 2f;
			value = Mathf.Lerp(start, end, per);
			pos.y = -(Mathf.Sin(value) - Mathf.Sin(start)) * DeltaPosition.y * 0.5f;

			start = Mathf.PI;
			end = 0f;
			value = Mathf.Lerp(start, end, per);
			pos.z = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaPosition.z * 0.5f;

			var delta = pos - EndPosition;
			TargetStatus.Position += delta;
			EndPosition += delta;
		}

		/// <summary>
		/// Same parameter rules as the other move variants.
		/// </summary>
		protected override bool Initialize(string[] param)
		{
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartPosition = TargetStatus.Position;

			var pos = GetParamVector3(StartPosition, param, 1, 3);
			DeltaPosition = pos - StartPosition;
			EndPosition = Vector3.zero;

			return true;
		}

		protected override void Serialize(System.IO.Stream stream)
		{
			ProtoBuf.Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(System.IO.Stream stream)
		{
			return ProtoBuf.Serializer.Deserialize<Motion_amovess>(stream);
		}
	}

	/// <summary>
	/// start -> end + p : zero speed -> constant speed -> zero speed  : end = start + p
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(356, typeof(Motion_m2amovessp))]
	public class Motion_amovessp : Motion_amovess
	{
		public Motion_amovessp()
		{
		}

		public Motion_amovessp(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
			// As in Motion_amovefsp, this turns off snapping to the end pose on termination.
			TerminateOnEndPoint = false;
		}

		protected override void Serialize(System.IO.Stream stream)
		{
			ProtoBuf.Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(System.IO.Stream stream)
		{
			return ProtoBuf.Serializer.Deserialize<Motion_amovessp>(stream);
		}
	}

	/// <summary>
	/// motion arc
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(302, typeof(Motion_m2arc))]
	[ProtoBuf.ProtoInclude(413, typeof(Motion_mcarc))]
	public class Motion_arc : CsMotionOneShot
	{
		/// <summary>
		/// 移動開始座標
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		private Vector3 StartPosition;

		/// <summary>
		/// 移動終了座標（相対）
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		private Vector3 EndPosition;

		/// <summary>
		/// 移動半径
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		private Vector3 Radius;

		/// <summary>
		/// 開始角度（度数）
		/// </summary>
		[ProtoBuf.ProtoMember(4)]
		private float StartAngle;

		/// <summary>
		/// 終了角度（度数）
		/// </summary>
		[ProtoBuf.ProtoMember(5)]
		private float EndAngle;

		/// <summary>
		/// 最終倍率
		/// </summary>
		[ProtoBuf.ProtoMember(6)]
		private float EndScale;

		public Motion_arc()
		{
		}

		public Motion_arc(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}


		/// <summary>
		/// Moves along an ellipse: radR goes linearly from StartAngle to EndAngle in radians. The x
		/// offset is radius times cos(radR), and the y offset is radius times minus sin(radR), each
		/// measured from its value at StartAngle. With angles 0° to 180° and both radii 50, per 0.5
		/// gives offset (−50, −50) and per 1 gives (−100, 0).
		/// </summary>
		protected override void Lerp(float nowTime)
		{
			// Equal to nowTime apart from rounding.
			var elapsed = EndTime - (EndTime - nowTime);

			var per = EndTime == 0f ? 1f : elapsed / EndTime;

			var radR = (EndAngle - StartAngle) * per + StartAngle;

			var delta = Radius;
			delta.x *= Mathf.Cos(radR) - Mathf.Cos(StartAngle);
			delta.y *= -(Mathf.Sin(radR) - Mathf.Sin(StartAngle));
			delta.z *= Mathf.Cos(radR) - Mathf.Cos(StartAngle);

			// The z offset is not applied to position; GetProjectionScale turns it into a scale
			// instead. EndScale starts at 1 and holds the scale last produced, so only the change
			// is added. EndPosition.z stays 0, because delta.z is cleared before being
			// accumulated, so the argument is the current z offset.
			var scaleDelta = GetProjectionScale(delta.z - EndPosition.z) - EndScale;

			delta.z = 0f;
			var pos = delta - EndPosition;
			TargetStatus.Position += pos;
			EndPosition += pos;

			// Only the x and y scale change; the z scale is left alone.
			var scale = new Vector3(scaleDelta, scaleDelta, 0f);
			TargetStatus.Scale += scale;
			EndScale += scaleDelta;
		}

		/// <summary>
		/// Needs at least four parameters: duration, start angle and end angle in degrees, and
		/// radius x. Radius y and z are optional and stay 0 when missing, so a four-parameter call
		/// moves along x only. Angles are stored in radians, so the saved and debug values are
		/// radians.
		/// </summary>
		protected override bool Initialize(string[] param)
		{
			var length = param.Length;

			// end time
			// deg start
			// deg end
			// radius x
			// radius y
			// radius z
			if (length < 1 + 3)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			// Cleared first so that absent optional radii are 0.
			Radius.y = 0f;
			Radius.z = 0f;

			StartPosition = TargetStatus.Position;
			StartAngle = CalculateParamFloatAt(0f, param[1]) * ToRadian;
			EndAngle = CalculateParamFloatAt(0f, param[2]) * ToRadian;

			Radius.x = CalculateParamFloatAt(0f, param[3]);

			if (length >= 1 + 4)
				Radius.y = CalculateParamFloatAt(0f, param[4]);

			if (length >= 1 + 5)
				Radius.z = CalculateParamFloatAt(0f, param[5]);

			EndPosition = Vector3.zero;
			EndScale = 1f;

			return true;
		}

		protected override void Serialize(System.IO.Stream stream)
		{
			ProtoBuf.Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(System.IO.Stream stream)
		{
			return ProtoBuf.Serializer.Deserialize<Motion_arc>(stream);
		}

		/// <summary>
		/// Appends after the base fields: start position, applied offset, radius, both angles, then
		/// scale. The two readers below follow this order.
		/// </summary>
		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);

			buffer.Write(StartPosition.ToArray());
			buffer.Write(EndPosition.ToArray());
			buffer.Write(Radius.ToArray());
			buffer.Write(StartAngle);
			buffer.Write(EndAngle);
			buffer.Write(EndScale);
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);

			StartPosition = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
			EndPosition = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
			Radius = VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>());
			StartAngle = buffer.Read<float>();
			EndAngle = buffer.Read<float>();
			EndScale = buffer.Read<float>();
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);

			text.Add($"{strStartPosition} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
			text.Add($"{strEndPosition} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
			text.Add($"{strRadius} : {VectorExtention.FromArray(default(Vector3), buffer.Read<float[]>())}");
			text.Add($"{strStartAngle} : {buffer.Read<float>()}");
			text.Add($"{strEndAngle} : {buffer.Read<float>()}");
			text.Add($"{strEndScale} : {buffer.Read<float>()}");
		}
	}

	/// <summary>
	/// start -> end : constant speed -> zero speed
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(371, typeof(Motion_m2arotfs))]
	public class Motion_arotfs : CsMotionOneShot_arot
	{
		public Motion_arotfs()
		{
		}

		public Motion_arotfs(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		/// <summary>
		/// Same ease-out curve as Motion_amovefs, applied to TargetStatus.Rotate through EndRotate.
		/// With DeltaRotate.z 90 and per 0.5, about 63.6 has been applied.
		/// </summary>
		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;

			// 1.5707964f = ToRadian(90)
			var start = Mathf.PI / 2f;
			var end = 0f;
			var value = Mathf.Lerp(start, end, per);
			var pos = new Vector3();
			pos.x = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaRotate.x;

			// 4.712389f = ToRadian(270)
			start = Mathf.PI;
			end = Mathf.PI * 3f / 2f;
			value = Mathf.Lerp(start, end, per);
			pos.y = -(Mathf.Sin(value) - Mathf.Sin(start)) * DeltaRotate.y;

			// 1.5707964f = ToRadian(90)
			start = Mathf.PI / 2f;
			end = 0f;
			value = Mathf.Lerp(start, end, per);
			pos.z = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaRotate.z;

			var delta = pos - EndRotate;
			TargetStatus.Rotate += delta;
			EndRotate += delta;
		}

		/// <summary>
		/// As for the move, but GetParamPercent3 builds the target from param[1] onward, with the
		/// current rotation as StartRotate.
		/// </summary>
		protected override bool Initialize(string[] param)
		{
			// end time
			// xyz-1
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartRotate = TargetStatus.Rotate;

			var pos = GetParamPercent3(StartRotate, param, 1, 3);
			DeltaRotate = pos - StartRotate;
			EndRotate = Vector3.zero;

			return true;
		}

		protected override void Serialize(System.IO.Stream stream)
		{
			ProtoBuf.Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(System.IO.Stream stream)
		{
			return ProtoBuf.Serializer.Deserialize<Motion_arotfs>(stream);
		}
	}

	/// <summary>
	/// start -> end : zero speed -> constant speed
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(373, typeof(Motion_m2arotsf))]
	public class Motion_arotsf : CsMotionOneShot_arot
	{
		public Motion_arotsf()
		{
		}

		public Motion_arotsf(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		/// <summary>
		/// Same ease-in curve as Motion_amovesf, applied to rotation; at per 0.5 about 0.293 of
		/// DeltaRotate has been applied.
		/// </summary>
		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;

			var start = Mathf.PI;
			var end = Mathf.PI / 2f;
			var value = Mathf.Lerp(start, end, per);
			var pos = new Vector3();
			pos.x = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaRotate.x;

			start = Mathf.PI / 2f;
			end = Mathf.PI;
			value = Mathf.Lerp(start, end, per);
			pos.y = -(Mathf.Sin(value) - Mathf.Sin(start)) * DeltaRotate.y;

			start = Mathf.PI;
			end = Mathf.PI / 2f;
			value = Mathf.Lerp(start, end, per);
			pos.z = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaRotate.z;

			var delta = pos - EndRotate;
			TargetStatus.Rotate += delta;
			EndRotate += delta;
		}

		protected override bool Initialize(string[] param)
		{
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartRotate = TargetStatus.Rotate;

			var pos = GetParamPercent3(StartRotate, param, 1, 3);
			DeltaRotate = pos - StartRotate;
			EndRotate = Vector3.zero;

			return true;
		}

		protected override void Serialize(System.IO.Stream stream)
		{
			ProtoBuf.Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(System.IO.Stream stream)
		{
			return ProtoBuf.Serializer.Deserialize<Motion_arotsf>(stream);
		}
	}

	/// <summary>
	/// start -> end : zero speed -> constant speed -> zero speed
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(375, typeof(Motion_m2arotss))]
	public class Motion_arotss : CsMotionOneShot_arot
	{
		public Motion_arotss()
		{
		}

		public Motion_arotss(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		/// <summary>
		/// Same ease-in-out curve as Motion_amovess, applied to rotation; at per 0.5 half of
		/// DeltaRotate has been applied.
		/// </summary>
		protected override void Lerp(float nowTime)
		{
			var per = EndTime == 0f ? 1f : nowTime / EndTime;

			var start = Mathf.PI;
			var end = 0f;
			var value = Mathf.Lerp(start, end, per);
			var pos = new Vector3();
			pos.x = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaRotate.x * 0.5f;

			start = Mathf.PI / 2f;
			end = Mathf.PI * 3f / 2f;
			value = Mathf.Lerp(start, end, per);
			pos.y = -(Mathf.Sin(value) - Mathf.Sin(start)) * DeltaRotate.y * 0.5f;

			start = Mathf.PI;
			end = 0f;
			value = Mathf.Lerp(start, end, per);
			pos.z = (Mathf.Cos(value) - Mathf.Cos(start)) * DeltaRotate.z * 0.5f;

			var delta = pos - EndRotate;
			TargetStatus.Rotate += delta;
			EndRotate += delta;
		}

		protected override bool Initialize(string[] param)
		{
			if (param.Length < 1 + 1)
				return false;

			if (!CalculateParamTime(param[0], out EndTime))
				return false;

			StartRotate = TargetStatus.Rotate;

			var pos = GetParamPercent3(StartRotate, param, 1, 3);
			DeltaRotate = pos - StartRotate;
			EndRotate = Vector3.zero;

			return true;
		}

		protected override void Serialize(System.IO.Stream stream)
		{
			ProtoBuf.Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(System.IO.Stream stream)
		{
			return ProtoBuf.Serializer.Deserialize<Motion_arotss>(stream);
		}
	}
}
