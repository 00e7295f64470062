namespace DalraDor.Value
{
	/// <summary>
	/// 変数の組 (整数変数).
	/// </summary>
	public class VariableSet
	{
		public Variable<int> intVariable { get; } = new Variable<int>();
	}
}
