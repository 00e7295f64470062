namespace DalraDor.Develop
{
	/// <summary>
	/// 開発ログの種類.
	/// </summary>
	public enum LogMessageType
	{
		Normal,
		Warning,
		Error,
	}
}
