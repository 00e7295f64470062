/*
 * Decides whether waits and motions are skipped. On always skips and None never does. Ctrl, the
 * default that Reset restores, skips while either Control key is held, reading Unity's Input on
 * each call.
 */
using UnityEngine;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// FeScript のキースキップ: 待ちとモーションを飛ばすか. 既定は Ctrl キーを押している間.
	/// </summary>
	public class KeySkipStatus
	{
		public enum SkipMode
		{
			None,
			On,
			Ctrl,
		}

		public SkipMode Mode { get; private set; } = SkipMode.Ctrl;

		public void Set(SkipMode mode)
		{
			Mode = mode;
		}

		public void Reset()
		{
			Mode = SkipMode.Ctrl;
		}

		/// <summary>
		/// 今飛ばすか.
		/// </summary>
		public bool IsSkip()
		{
			switch (Mode)
			{
				case SkipMode.On:
					return true;
				case SkipMode.Ctrl:
					return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
			}
			return false;
		}
	}
}
