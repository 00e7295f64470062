using DalraDor.Script;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// シーンスクリプトのモデル. ScriptSetup が登録した既定のシーンの設定 (読み込み、前処理、
	/// マクロ、ブロック分け) を使い、同じ名前で登録し直す.
	/// </summary>
	public class ScriptModelCs2Scene : ScriptModel
	{
		public ScriptModelCs2Scene() : base(GetModel(ScriptModelName.DalraDorDefaultScene).Setting)
		{
		}
	}
}
