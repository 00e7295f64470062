using System.Collections.Generic;

namespace DalraDor.Command
{
	/// <summary>
	/// 読み込んだコマンド一つ. 使うファイルを "タグ:ファイル名" (キャッシュ名) で持つ.
	/// </summary>
	public class CommandModel
	{
		public const char TagSeparator = ':';

		private List<string> files;

		/// <summary>
		/// 使うファイルのキャッシュ名. 無ければ null.
		/// </summary>
		public IEnumerable<string> Files => files;

		public void AddFile( string tag, string fileName )
		{
			files ??= new List<string>();
			files.Add( tag + TagSeparator + fileName );
		}

		/// <summary>
		/// キャッシュ名をタグとファイル名に分ける. タグが無ければ Tag は null.
		/// </summary>
		public static (string Tag, string FileName) SplitFileName( string cacheName )
		{
			int index = cacheName.IndexOf( TagSeparator );
			if( index < 0 )
			{
				return (null, cacheName);
			}
			return (cacheName.Substring( 0, index ), cacheName.Substring( index + 1 ));
		}
	}
}
