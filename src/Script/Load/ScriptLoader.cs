namespace DalraDor.Script.Load
{
	/// <summary>
	/// スクリプトファイルを一つのタグから読む.
	/// </summary>
	public class ScriptLoader
	{
		/// <summary>
		/// フォルダ情報テーブルのタグ.
		/// </summary>
		public string TagName { get; private set; }

		public ScriptLoader( string tagName )
		{
			TagName = tagName;
		}

		/// <summary>
		/// ファイルのテキスト. 読めなければ null.
		/// </summary>
		public string Load( string fileName )
		{
			return TextLoader.Current?.Load( TagName, fileName );
		}
	}
}
