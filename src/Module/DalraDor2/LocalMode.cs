namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// シーンの中の表示の状態. Cs2Data が現在のモードと次のモードを持つ.
	/// </summary>
	public class LocalMode
	{
		public enum StatusType
		{
			Normal,		//!< 通常の表示
		}

		public StatusType Status { get; private set; }

		//! 値を持っているか
		public bool IsValid { get; private set; }

		/// <summary>
		/// src があればその状態を写す.
		/// </summary>
		public LocalMode(LocalMode src, bool valid)
		{
			Status = src == null ? StatusType.Normal : src.Status;
			IsValid = valid;
		}
	}
}
