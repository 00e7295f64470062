using ProtoBuf;
using UnityEngine;

namespace DalraDor.Motion
{
	/// <summary>
	/// One key of a spline: its time x[0] (seconds) and, per axis, its value y and the cubic
	/// coefficients b, c, d up to the next key (see CsMotion.Spline).
	/// </summary>
	[ProtoContract]
	public struct ParamSpline
	{
		[ProtoMember(1)] public float[] x;
		[ProtoMember(2)] public float[] y;
		[ProtoMember(3)] public float[] b;
		[ProtoMember(4)] public float[] c;
		[ProtoMember(5)] public float[] d;

		public ParamSpline(float time, Vector3 value)
		{
			x = new[] { time };
			y = value.ToArray();
			b = new float[3];
			c = new float[3];
			d = new float[3];
		}
	}
}
