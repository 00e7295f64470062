using DalraDor.Value;

namespace DalraDor
{
	/// <summary>
	/// ゲーム全体の変数.
	/// </summary>
	public class GlobalData : SingletonClass<GlobalData>
	{
		/// <summary>
		/// 文字列変数 (StringVariable.Instance と同じもの).
		/// </summary>
		public StringVariable stringVariable => StringVariable.Instance;

		/// <summary>
		/// グローバル整数変数.
		/// </summary>
		public VariableSet globalVariableSet { get; } = new VariableSet();
	}
}
