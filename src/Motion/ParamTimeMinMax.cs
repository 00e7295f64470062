using ProtoBuf;

namespace DalraDor.Motion
{
	/// <summary>
	/// One axis of a pulse: its period (seconds) and the offsets it swings between.
	/// </summary>
	[ProtoContract]
	public struct ParamTimeMinMax
	{
		[ProtoMember(1)] public float time;
		[ProtoMember(2)] public float min;
		[ProtoMember(3)] public float max;
	}
}
