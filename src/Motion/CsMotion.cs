using System;
using System.Globalization;
using System.IO;
using System.Text;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// Base of the motions: a change of a status over time, made from a motion line's
	/// parameters. Times in the parameters are frames (1/60 s); NowTime and EndTime are seconds.
	/// A motion is saved either as a protobuf message or field by field in a SerializeBuffer.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(100, typeof(CsMotionOneShot))]
	[ProtoInclude(101, typeof(CsMotionLoop))]
	public abstract class CsMotion : IDisposable
	{
		/// <summary>
		/// A one-shot motion is a fixed one: it ends at its end time.
		/// </summary>
		public enum MotionType
		{
			Fix,
			Replace,
			Continue,
			Loop,
			OneShot = Fix,
		}

		public const float FrameRate = 60f;

		/// <summary>
		/// Distance of the eye from the picture, in pixels, for depth scaling.
		/// </summary>
		protected const float ProjectionDistance = 1000f;

		protected const string strStartPosition = "StartPosition";
		protected const string strEndPosition = "EndPosition";
		protected const string strDeltaPosition = "DeltaPosition";
		protected const string strStartAnchor = "StartAnchor";
		protected const string strEndAnchor = "EndAnchor";
		protected const string strDeltaAnchor = "DeltaAnchor";
		protected const string strStartColor = "StartColor";
		protected const string strEndColor = "EndColor";
		protected const string strStartRotate = "StartRotate";
		protected const string strEndRotate = "EndRotate";
		protected const string strDeltaRotate = "DeltaRotate";
		protected const string strStartScale = "StartScale";
		protected const string strEndScale = "EndScale";
		protected const string strDeltaScale = "DeltaScale";
		protected const string strEndPoint = "TerminateOnEndPoint";
		protected const string strRadius = "Radius";
		protected const string strStartAngle = "StartAngle";
		protected const string strEndAngle = "EndAngle";
		protected const string strRepeat = "Repeat";
		protected const string strRotate = "Rotate";
		protected const string strStartVolume = "StartVolume";
		protected const string strEndVolume = "EndVolume";
		protected const string strVolume = "Volume";
		protected const string strDelay = "Delay";
		protected const string strLoopTime = "LoopTime";
		protected const string strRotTime = "RotTime";
		protected const string strStep = "Step";

		static CsMotion()
		{
			// Vector3 fields of the motions are written as x, y, z. TerminateOnEndPoint starts
			// true, so it is written even when false.
			RuntimeTypeModel.Default.Add(typeof(Vector3), false).Add("x", "y", "z");
			RuntimeTypeModel.Default[typeof(CsMotionOneShot)][1].IsRequired = true;
		}

		[ProtoMember(1)]
		public MotionType Type { get; protected set; }

		[ProtoMember(2)]
		protected float NowTime;

		[ProtoMember(3)]
		protected float EndTime;

		[ProtoMember(4)]
		public bool IsTerminate { get; protected set; }

		[ProtoMember(5)]
		protected bool IsStart;

		protected CommonVisualStatusSet TargetStatusSet;
		protected SoundStatusSet TargetSoundStatusSet;

		protected CommonVisualStatus TargetStatus
		{
			get { return TargetStatusSet?.Now; }
		}

		protected SoundStatus TargetSoundStatus
		{
			get { return TargetSoundStatusSet?.newSoundStatus; }
		}

		protected float ToRadian
		{
			get { return Mathf.PI / 180f; }
		}

		/// <summary>
		/// Advances by timeSecond (terminate ends the motion). False once it has ended.
		/// </summary>
		public abstract bool Update(float timeSecond, bool terminate = false);

		/// <summary>
		/// Lets go of the status.
		/// </summary>
		public abstract void Dispose();

		public void ChangeTargetStatus(CommonVisualStatusSet status)
		{
			TargetStatusSet = status;
		}

		public void ClearTerminateFlag()
		{
			IsTerminate = false;
		}

		#region save

		/// <summary>
		/// Type name, then the fields (Serialize).
		/// </summary>
		public void Save(SerializeBuffer buffer)
		{
			buffer.Write(GetType().FullName);
			Serialize(buffer);
		}

		/// <summary>
		/// A motion as Save wrote it, without its status (see ChangeTargetStatus); null for an
		/// unknown type.
		/// </summary>
		public static CsMotion Load(SerializeBuffer buffer)
		{
			var motion = Create(buffer.Read<string>());
			motion?.Deserialize(buffer);
			return motion;
		}

		public static void DebugLoad(SerializeBuffer buffer, SaveDebugText text)
		{
			string name = buffer.Read<string>();
			text.Add("[" + name + "]");
			Create(name)?.DebugDeserialize(buffer, text);
		}

		/// <summary>
		/// Type name, then the motion as one protobuf message up to the end of the stream.
		/// </summary>
		public void Save(Stream stream)
		{
			using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				writer.Write(GetType().FullName);
			}
			Serialize(stream);
		}

		public static CsMotion Load(Stream stream)
		{
			string name;
			using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
			{
				name = reader.ReadString();
			}
			return Create(name)?.Deserialize(stream);
		}

		private static CsMotion Create(string name)
		{
			var type = name == null ? null : typeof(CsMotion).Assembly.GetType(name);
			if (type == null || type.IsAbstract || !typeof(CsMotion).IsAssignableFrom(type))
			{
				return null;
			}
			return (CsMotion)Activator.CreateInstance(type);
		}

		protected virtual void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected virtual CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<CsMotion>(stream);
		}

		/// <summary>
		/// Deserialize and DebugDeserialize read these values back in this order.
		/// </summary>
		protected virtual void Serialize(SerializeBuffer buffer)
		{
			buffer.Write((int)Type);
			buffer.Write(NowTime);
			buffer.Write(EndTime);
			buffer.Write(IsTerminate);
			buffer.Write(IsStart);
		}

		protected virtual void Deserialize(SerializeBuffer buffer)
		{
			Type = (MotionType)buffer.Read<int>();
			NowTime = buffer.Read<float>();
			EndTime = buffer.Read<float>();
			IsTerminate = buffer.Read<bool>();
			IsStart = buffer.Read<bool>();
		}

		protected virtual void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			text.Add($"Type : {(MotionType)buffer.Read<int>()}");
			text.Add($"NowTime : {buffer.Read<float>()}");
			text.Add($"EndTime : {buffer.Read<float>()}");
			text.Add($"IsTerminate : {buffer.Read<bool>()}");
			text.Add($"IsStart : {buffer.Read<bool>()}");
		}

		#endregion

		#region parameters

		/// <summary>
		/// Frames to seconds.
		/// </summary>
		protected float ConvertTime(float frames)
		{
			return frames / FrameRate;
		}

		/// <summary>
		/// A time in frames, as seconds. False when param is not a number.
		/// </summary>
		protected bool CalculateParamTime(string param, out float time)
		{
			float frames;
			bool ok = TryParse(param, out frames);
			time = ok ? ConvertTime(frames) : 0f;
			return ok;
		}

		/// <summary>
		/// def when param is empty or not a number.
		/// </summary>
		protected float CalculateParamFloatAt(float def, string param)
		{
			float value;
			return TryParse(param, out value) ? value : def;
		}

		/// <summary>
		/// A number truncated to int; def when param is empty or not a number.
		/// </summary>
		protected int CalculateParamIntAt(int def, string param)
		{
			float value;
			return TryParse(param, out value) ? (int)value : def;
		}

		/// <summary>
		/// A percentage as a ratio (100 gives 1); def, as it is, when param is empty or not a
		/// number.
		/// </summary>
		protected float CalculateParamPercentAt(float def, string param)
		{
			float value;
			return TryParse(param, out value) ? value * 0.01f : def;
		}

		/// <summary>
		/// x, y, z from count parameters at start; a missing one keeps the component of def.
		/// </summary>
		protected Vector3 GetParamVector3(Vector3 def, string[] param, int start, int count)
		{
			for (int i = 0; i < count && i < 3 && start + i < param.Length; i++)
			{
				def[i] = CalculateParamFloatAt(def[i], param[start + i]);
			}
			return def;
		}

		/// <summary>
		/// As GetParamVector3, with the parameters in percent.
		/// </summary>
		protected Vector3 GetParamPercent3(Vector3 def, string[] param, int start, int count)
		{
			for (int i = 0; i < count && i < 3 && start + i < param.Length; i++)
			{
				def[i] = CalculateParamPercentAt(def[i], param[start + i]);
			}
			return def;
		}

		private static bool TryParse(string param, out float value)
		{
			value = 0f;
			return param != null && float.TryParse(param, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// Scale of a point moved z pixels away from the eye (1 at z = 0).
		/// </summary>
		protected float GetProjectionScale(float z)
		{
			return ProjectionDistance / Math.Max(ProjectionDistance + z, 1f);
		}

		/// <summary>
		/// Keys of a spline: key 0 at time 0 with no offset, then one key per parameter
		/// "time,x,y,z" (time in frames after the previous key; a missing value keeps the
		/// previous key's, start for the first).
		/// </summary>
		protected ParamSpline[] GetSplineDataForOneshot(string[] param, Vector3 start)
		{
			var data = new ParamSpline[param.Length + 1];
			data[0] = new ParamSpline(0f, Vector3.zero);
			float time = 0f;
			var point = start;
			for (int i = 0; i < param.Length; i++)
			{
				var prm = param[i].Split(',');
				float step;
				CalculateParamTime(prm[0], out step);
				time += Math.Max(step, 0f);
				point = GetParamVector3(point, prm, 1, 3);
				data[i + 1] = new ParamSpline(time, point);
			}
			return data;
		}

		/// <summary>
		/// Keys of a looping spline: as for a one-shot, with the parameters' keys twice. The
		/// middle key ends the first pass, and the second pass is the one that repeats.
		/// </summary>
		protected ParamSpline[] GetSplineDataForLoop(string[] param, Vector3 start)
		{
			var twice = new string[param.Length * 2];
			param.CopyTo(twice, 0);
			param.CopyTo(twice, param.Length);
			return GetSplineDataForOneshot(twice, start);
		}

		#endregion

		#region helpers

		/// <summary>
		/// a modulo b, from 0 up to b (0 when b is 0).
		/// </summary>
		public static float Modulo(float a, float b)
		{
			if (b == 0f)
			{
				return 0f;
			}
			float r = a % b;
			return r < 0f ? r + b : r;
		}

		/// <summary>
		/// Least common multiple; a 0 is left out (GetLcm(4, 0) is 4).
		/// </summary>
		public static int GetLcm(int a, int b)
		{
			a = Math.Abs(a);
			b = Math.Abs(b);
			if (a == 0 || b == 0)
			{
				return a + b;
			}
			int x = a, y = b;
			while (y != 0)
			{
				int t = x % y;
				x = y;
				y = t;
			}
			return a / x * b;
		}

		/// <summary>
		/// Triangle wave of the given period: 0 at t = 0, 1 at a quarter, -1 at three quarters.
		/// </summary>
		public static float TriWave(float t, float period)
		{
			if (period == 0f)
			{
				return 0f;
			}
			float x = Modulo(t, period) / period;
			if (x < 0.25f)
			{
				return x * 4f;
			}
			if (x < 0.75f)
			{
				return 2f - x * 4f;
			}
			return x * 4f - 4f;
		}

		/// <summary>
		/// Natural cubic spline through the keys: fills b, c, d of each key so that, d seconds
		/// after key i, the value is y + b·d + c·d² + d·d³.
		/// </summary>
		public static void Spline(ref ParamSpline[] data)
		{
			int n = data.Length;
			for (int k = 0; k < 3; k++)
			{
				var h = new float[n];
				var l = new float[n];
				var mu = new float[n];
				var z = new float[n];
				for (int i = 0; i < n - 1; i++)
				{
					h[i] = Math.Max(data[i + 1].x[0] - data[i].x[0], 1e-6f);
				}
				for (int i = 1; i < n - 1; i++)
				{
					float alpha = 3f / h[i] * (data[i + 1].y[k] - data[i].y[k]) - 3f / h[i - 1] * (data[i].y[k] - data[i - 1].y[k]);
					l[i] = 2f * (h[i] + h[i - 1]) - h[i - 1] * mu[i - 1];
					mu[i] = h[i] / l[i];
					z[i] = (alpha - h[i - 1] * z[i - 1]) / l[i];
				}
				for (int i = 0; i < n; i++)
				{
					data[i].b[k] = 0f;
					data[i].c[k] = 0f;
					data[i].d[k] = 0f;
				}
				for (int j = n - 2; j >= 0; j--)
				{
					data[j].c[k] = z[j] - mu[j] * data[j + 1].c[k];
					data[j].b[k] = (data[j + 1].y[k] - data[j].y[k]) / h[j] - h[j] * (data[j + 1].c[k] + 2f * data[j].c[k]) / 3f;
					data[j].d[k] = (data[j + 1].c[k] - data[j].c[k]) / (3f * h[j]);
				}
			}
		}

		#endregion
	}
}
