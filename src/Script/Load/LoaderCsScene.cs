using DalraDor.File;

namespace DalraDor.Script.Load
{
	/// <summary>
	/// シーンスクリプトの読み込み (SCENE タグ).
	/// </summary>
	public class LoaderCsScene : ScriptLoader
	{
		public LoaderCsScene() : base( FileTag.Scene )
		{
		}
	}
}
