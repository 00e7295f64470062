using System.IO;
using ProtoBuf;
using UnityEngine;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// fade2 time from to: takes the colour's alpha from one value to another (0 to 255) at
	/// constant speed, as the sound's fade takes its volume; an empty from is the current alpha.
	/// </summary>
	[ProtoContract]
	public class Motion_fade2 : Motion_fade
	{
		public Motion_fade2()
		{
		}

		public Motion_fade2(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		protected override bool Initialize(string[] param)
		{
			// end time
			// start alpha
			// alpha
			if (param.Length < 1 + 2 || !base.Initialize(new[] { param[0], param[2] }))
				return false;

			StartAlpha = Mathf.Clamp(CalculateParamFloatAt(StartAlpha, param[1]), 0f, 255f);

			return true;
		}

		protected override void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected override CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<Motion_fade2>(stream);
		}
	}
}
