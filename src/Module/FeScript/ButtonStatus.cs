namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// ボタンの状態: 通常、フォーカス (カーソルが乗っている)、押された.
	/// </summary>
	public enum ButtonStatus
	{
		Normal,
		Active,
		Push,
	}
}
