using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;
using DalraDor.Motion;
using DalraDor.Status;

namespace DalraDor
{
	/// <summary>
	/// Relative coordinates, like a camera: what is linked to it moves, turns and scales with
	/// it. Its status starts neutral (no offset, scale 1) and is changed by plane motions.
	/// </summary>
	public class RelativeStatus : CsObject
	{
		private const string strStatus = "status";

		public CommonVisualStatusSet VisualStatusSet { get; } = new CommonVisualStatusSet();

		private readonly List<CommonVisualStatusSet> links = new List<CommonVisualStatusSet>();

		/// <summary>
		/// The offset already given to the linked statuses.
		/// </summary>
		private readonly CommonVisualStatus applied = new CommonVisualStatus();

		public override bool SetMotion(string[] param)
		{
			return MotionPlayer.SetPlaneMotion(VisualStatusSet, param);
		}

		/// <summary>
		/// Runs before the motions already held.
		/// </summary>
		public bool InsertTopMotion(string[] param)
		{
			return MotionPlayer.InsertTopPlaneMotion(VisualStatusSet, param);
		}

		public override void InsertMotionList(List<CsMotion> list)
		{
			foreach (var motion in list)
			{
				motion.ChangeTargetStatus(VisualStatusSet);
			}
			base.InsertMotionList(list);
		}

		/// <summary>
		/// status follows this one from its next change on.
		/// </summary>
		public void Link(CommonVisualStatusSet status)
		{
			if (!links.Contains(status))
			{
				links.Add(status);
			}
		}

		public void Unlink(CommonVisualStatusSet status)
		{
			links.Remove(status);
		}

		/// <summary>
		/// Gives the linked statuses the change of this status since the last call.
		/// </summary>
		public void UpdateStatus()
		{
			var now = VisualStatusSet.Now;
			Vector3 position = now.Position - applied.Position;
			Vector3 rotate = now.Rotate - applied.Rotate;
			Vector3 scale = now.Scale - applied.Scale;
			foreach (var link in links)
			{
				link.Now.Position += position;
				link.Now.Rotate += rotate;
				link.Now.Scale += scale;
			}
			applied.Copy(now);
		}

		/// <summary>
		/// The motions and the status (position, rotation, scale).
		/// </summary>
		public override void OnSaveData(SaveBuffer saveBuffer)
		{
			base.OnSaveData(saveBuffer);

			var status = VisualStatusSet.Now;
			var buffer = new SerializeBuffer();
			buffer.Write(status.Position.ToArray());
			buffer.Write(status.Rotate.ToArray());
			buffer.Write(status.Scale.ToArray());
			saveBuffer[strStatus] = buffer.ToArray();
		}

		/// <summary>
		/// The loaded status counts as given: the linked statuses are loaded with it in them.
		/// </summary>
		public override bool OnLoadData(SaveBuffer saveBuffer)
		{
			bool result = base.OnLoadData(saveBuffer);

			var data = saveBuffer[strStatus];
			if (data != null)
			{
				var status = VisualStatusSet.Now;
				var buffer = new SerializeBuffer(data);
				status.Position = status.Position.FromArray(buffer.Read<float[]>());
				status.Rotate = status.Rotate.FromArray(buffer.Read<float[]>());
				status.Scale = status.Scale.FromArray(buffer.Read<float[]>());
				applied.Copy(status);
			}
			return result;
		}

		public override void Dispose()
		{
			links.Clear();
			base.Dispose();
		}
	}
}
