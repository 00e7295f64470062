using UnityEngine;

namespace DalraDor.Status
{
	/// <summary>
	/// The status a visual object should show (Now, which commands and motions change) and the
	/// one it shows (Old). GetUpdate* tell what to apply; Commit records it as shown.
	/// </summary>
	public class CommonVisualStatusSet
	{
		public string Name;

		public CommonVisualStatus Now { get; private set; }
		public CommonVisualStatus Old { get; private set; }

		/// <summary>
		/// Every GetUpdate* reports a change until the next Commit.
		/// </summary>
		public bool IsForcedUpdate { get; private set; }

		public CommonVisualStatusSet() : this(new CommonVisualStatus(), new CommonVisualStatus())
		{
		}

		protected CommonVisualStatusSet(CommonVisualStatus now, CommonVisualStatus old)
		{
			Now = now;
			Old = old;
		}

		public void ForcedUpdate()
		{
			IsForcedUpdate = true;
		}

		/// <summary>
		/// Both statuses back to new values; the next update applies them all.
		/// </summary>
		public void Clear()
		{
			Now.Clear();
			Old.Clear();
			ForcedUpdate();
		}

		public void Copy(CommonVisualStatusSet src)
		{
			Now.Copy(src.Now);
			Old.Copy(src.Old);
			IsForcedUpdate = src.IsForcedUpdate;
		}

		/// <summary>
		/// Records Now as shown: Old takes it and the change marks are cleared.
		/// </summary>
		public void Commit()
		{
			Now.IsUpdate = false;
			Old.Copy(Now);
			IsForcedUpdate = false;
		}

		private bool IsChanged
		{
			get { return IsForcedUpdate || Now.IsUpdate; }
		}

		public bool GetUpdatePosition(out Vector3 position)
		{
			position = Now.Position;
			return IsChanged || Now.Position != Old.Position;
		}

		public bool GetUpdateAnchor(out Vector3 anchor)
		{
			anchor = Now.Anchor;
			return IsChanged || Now.Anchor != Old.Anchor;
		}

		public bool GetUpdateShift(out Vector3 shift)
		{
			shift = Now.Shift;
			return IsChanged || Now.Shift != Old.Shift;
		}

		public bool GetUpdateScale(out Vector3 scale)
		{
			scale = Now.Scale;
			return IsChanged || Now.Scale != Old.Scale;
		}

		public bool GetUpdateColor(out Color32 color)
		{
			color = Now.Color;
			return IsChanged || !color.Equals(Old.Color);
		}

		public bool GetUpdateTone(out Color tone)
		{
			tone = Now.Tone;
			return IsChanged || !tone.Equals(Old.Tone);
		}

		public bool GetUpdateDisplay(out bool display)
		{
			display = Now.IsDisplay;
			return IsChanged || display != Old.IsDisplay;
		}
	}
}
