namespace DalraDor.Script
{
	/// <summary>
	/// スクリプトモデル名.
	/// </summary>
	public class ScriptModelName
	{
		/// <summary>
		/// 既定のシーンで利用するモデル名.
		/// </summary>
		public const string DalraDorDefaultScene = "DalraDorScene";
	}
}
