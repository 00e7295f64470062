namespace DalraDor.Script.Load
{
	/// <summary>
	/// スクリプトのテキストを読む先. プログラムが Current に差し込む.
	/// </summary>
	public abstract class TextLoader
	{
		/// <summary>
		/// 差し込まれたローダー.
		/// </summary>
		public static TextLoader Current { get; set; }

		/// <summary>
		/// tagName のファイル fileName のテキスト. 読めなければ null.
		/// </summary>
		public abstract string Load( string tagName, string fileName );
	}
}
