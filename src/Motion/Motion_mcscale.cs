using System;
using System.IO;
using ProtoBuf;
using UnityEngine;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// The "mcscale" line: the scale pulse of Motion_mcscalecos, with its parameters, at
	/// constant speed: from min to max in the first half of each axis's period, back in the
	/// second.
	/// </summary>
	[ProtoContract]
	public class Motion_mcscale : Motion_mcscalecos
	{
		public Motion_mcscale()
		{
		}

		public Motion_mcscale(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override void Lerp(float nowTime)
		{
			nowTime = Modulo(nowTime, loopTime);

			var siz = EndScale;
			for (var i = 0; i < 3; i++)
			{
				if (0 != Param[i].time)
				{
					var per = Modulo(nowTime, Param[i].time) / Param[i].time;
					siz[i] = (Param[i].max - Param[i].min) * (1f - Math.Abs(1f - per * 2f)) + Param[i].min;
				}
			}

			var diff = siz - EndScale;
			TargetStatus.Scale += diff;
			EndScale += diff;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_mcscale>(stream);
		}
	}
}
