namespace DalraDor
{
	/// <summary>
	/// An object that knows the key it is registered under (KeyManager sets it).
	/// </summary>
	public interface IKeyName
	{
		string KeyName { get; }

		void UpdateKeyName(string keyName);
	}
}
