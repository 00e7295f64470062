namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// キースキップの設定 (keyskip コマンド). Off はスキップしない.
	/// </summary>
	public enum KeySkipStatus
	{
		Off,		//!< keyskip off
		On,			//!< keyskip (既定)
		Control,	//!< keyskip ctrl
	}
}
