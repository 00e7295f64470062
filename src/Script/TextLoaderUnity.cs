using System.IO;
using DalraDor.File;
using DalraDor.Script.PreProcess;
using DalraDor.Script.Load;


namespace DalraDor.Script
{
	/// <summary>
	/// スクリプトファイル読み込み.
	/// </summary>
	class TextLoaderUnity : TextLoader
	{
		private FileManager fileManager;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public TextLoaderUnity()
		{
			// The FileManager instance is cached once, when the loader is constructed.
			fileManager = FileManager.Instance;
		}

		/// <summary>
		/// ファイルを読み込んでスクリプトに変換.
		/// </summary>
		/// <returns>The load.</returns>
		/// <param name="tagName">Tag name.</param>
		/// <param name="fileName">File name.</param>
		public override string Load( string tagName, string fileName )
		{
			// tagName is the file category and is passed through unchanged. The text comes back
			// without conversion.
			return fileManager.ReadString( tagName, fileName );
		}
	}
}
