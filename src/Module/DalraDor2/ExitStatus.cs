/*
 * Holds how a scene ends after a command's model plays; NovelCommand ends the scene when Status is
 * anything but None, and Clear restores None.
 */
namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// モデルを再生したあとのシーンの終わり方. None なら続ける.
	/// </summary>
	public class ExitStatus
	{
		public enum StatusType
		{
			None,			//!< 続ける
			NothingScene,	//!< 次のシーンが無い: シーンの再生を終える
		}

		public StatusType Status { get; private set; }

		public bool IsNone { get { return Status == StatusType.None; } }

		public void Set(StatusType type)
		{
			Status = type;
		}

		public void Clear()
		{
			Status = StatusType.None;
		}
	}
}
