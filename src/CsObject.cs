using System;
using System.Collections.Generic;
using DalraDor.File;
using DalraDor.Motion;

namespace DalraDor
{
	/// <summary>
	/// Base of the script objects (layers, sounds, relative statuses): each runs its motions on
	/// its own status through a MotionPlayer, and saves them with its state.
	/// </summary>
	public abstract class CsObject : ISaveData, IDisposable
	{
		private const string strMotion = "motion";

		public MotionPlayer MotionPlayer { get; } = new MotionPlayer();

		public bool IsTerminateMotion
		{
			get { return MotionPlayer.IsTerminate; }
		}

		public bool IsIncludeContinuation
		{
			get { return MotionPlayer.IsIncludeContinuation; }
		}

		/// <summary>
		/// param[0] names the motion, the rest are its parameters. False when no motion is made.
		/// </summary>
		public abstract bool SetMotion(string[] param);

		/// <summary>
		/// A motion line such as "move 30 100 200", split at spaces.
		/// </summary>
		public bool SetMotion(string param)
		{
			return SetMotion(param.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>
		/// True while a motion is still running.
		/// </summary>
		public bool UpdateMotion(float deltaTime)
		{
			return MotionPlayer.Update(deltaTime);
		}

		/// <summary>
		/// The next UpdateMotion ends every motion.
		/// </summary>
		public void TerminateMotion()
		{
			MotionPlayer.Terminate();
		}

		public void ClearMotion()
		{
			MotionPlayer.Clear();
		}

		/// <summary>
		/// The motions held, in a new list (the motions themselves are shared).
		/// </summary>
		public List<CsMotion> GetMotionList()
		{
			return new List<CsMotion>(MotionPlayer.MotionList);
		}

		/// <summary>
		/// Takes over motions, for example from a replaced object or a save. An owner that
		/// keeps a status points them at it first.
		/// </summary>
		public virtual void InsertMotionList(List<CsMotion> list)
		{
			MotionPlayer.AddRange(list);
		}

		/// <summary>
		/// Lets taken-over motions run again.
		/// </summary>
		public void ClearMotionTerminate()
		{
			MotionPlayer.ClearTerminateFlag();
		}

		public virtual void Dispose()
		{
			ClearMotion();
		}

		/// <summary>
		/// The running motions, saved so that they go on from where they are.
		/// </summary>
		public virtual void OnSaveData(SaveBuffer saveBuffer)
		{
			var buffer = new SerializeBuffer();
			var motions = MotionPlayer.MotionList.FindAll(m => !m.IsTerminate);
			buffer.Write(motions.Count);
			foreach (var motion in motions)
			{
				motion.Save(buffer);
			}
			saveBuffer[strMotion] = buffer.ToArray();
		}

		/// <summary>
		/// Replaces the motions by the saved ones. False when the saved data cannot be read.
		/// </summary>
		public virtual bool OnLoadData(SaveBuffer saveBuffer)
		{
			ClearMotion();
			var data = saveBuffer[strMotion];
			if (data == null)
			{
				return true;
			}
			var list = new List<CsMotion>();
			var buffer = new SerializeBuffer(data);
			int count = buffer.Read<int>();
			for (int i = 0; i < count; i++)
			{
				var motion = CsMotion.Load(buffer);
				if (motion == null)
				{
					return false;
				}
				list.Add(motion);
			}
			InsertMotionList(list);
			return true;
		}

		public virtual void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
		{
			var data = saveBuffer[strMotion];
			if (data == null)
			{
				return;
			}
			var buffer = new SerializeBuffer(data);
			int count = buffer.Read<int>();
			text.Add(string.Format("{0} : {1}", strMotion, count));
			for (int i = 0; i < count; i++)
			{
				CsMotion.DebugLoad(buffer, text);
			}
		}

		public virtual List<string> GetSavePackKeys()
		{
			return new List<string> { strMotion };
		}

		public virtual bool OnAfterLoad()
		{
			return true;
		}
	}
}
