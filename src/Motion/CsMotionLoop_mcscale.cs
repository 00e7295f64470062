using ProtoBuf;
using UnityEngine;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// Base of the looping scale pulses: per axis a period and the offsets it swings between.
	/// loopTime is the common multiple of the periods; EndScale is the offset applied so far.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(11, typeof(Motion_mcscalecos))]
	[ProtoInclude(12, typeof(Motion_mcscalesin))]
	public abstract class CsMotionLoop_mcscale : CsMotionLoop
	{
		/// <summary>
		/// Allocated before the base constructor runs Initialize, which fills it.
		/// </summary>
		[ProtoMember(1, OverwriteList = true)]
		protected ParamTimeMinMax[] Param = new ParamTimeMinMax[3];

		[ProtoMember(2)]
		protected float loopTime;

		[ProtoMember(3)]
		protected Vector3 StartScale;

		[ProtoMember(4)]
		protected Vector3 EndScale;

		public CsMotionLoop_mcscale()
		{
		}

		public CsMotionLoop_mcscale(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		/// <summary>
		/// Deserialize and DebugDeserialize read these values back in this order.
		/// </summary>
		protected override void Serialize(SerializeBuffer buffer)
		{
			base.Serialize(buffer);
			buffer.Write(Param);
			buffer.Write(loopTime);
			buffer.Write(StartScale.ToArray());
			buffer.Write(EndScale.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			Param = buffer.Read<ParamTimeMinMax[]>();
			loopTime = buffer.Read<float>();
			StartScale = new Vector3().FromArray(buffer.Read<float[]>());
			EndScale = new Vector3().FromArray(buffer.Read<float[]>());
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			base.DebugDeserialize(buffer, text);
			buffer.Read<ParamTimeMinMax[]>();
			text.Add("scale params");
			text.Add($"{strLoopTime} : {buffer.Read<float>()}");
			text.Add($"{strStartScale} : {new Vector3().FromArray(buffer.Read<float[]>())}");
			text.Add($"{strEndScale} : {new Vector3().FromArray(buffer.Read<float[]>())}");
		}
	}
}
