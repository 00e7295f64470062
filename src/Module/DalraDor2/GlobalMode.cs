namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// シーン全体の進み方. Cs2Data が現在のモードと次のモードを持つ.
	/// </summary>
	public class GlobalMode
	{
		public enum StatusType
		{
			Normal,		//!< 通常の再生
			Wait,		//!< 止まっている (次のシーンが無いなど)
			Jump,		//!< 未読までのジャンプ中
			LogReturn,	//!< ログの位置へ戻る途中
		}

		public StatusType Status { get; private set; }

		//! 値を持っているか (次のモードは Set されるまで持たない)
		public bool IsValid { get; private set; }

		/// <summary>
		/// src があればその状態を写す.
		/// </summary>
		public GlobalMode(GlobalMode src, bool valid)
		{
			Status = src == null ? StatusType.Normal : src.Status;
			IsValid = valid;
		}

		public void Set(StatusType type)
		{
			Status = type;
			IsValid = true;
		}

		/// <summary>
		/// モードがどれかであれば true.
		/// </summary>
		public bool CheckStatus(params StatusType[] types)
		{
			return System.Array.IndexOf(types, Status) >= 0;
		}
	}
}
