using System.Collections.Generic;

namespace DalraDor.Module
{
	/// <summary>
	/// セーブデータの木: 名前付きのデータと子フォルダ.
	/// </summary>
	public class StreamFolder
	{
		public Dictionary<string, StreamFolder> Folders { get; } = new Dictionary<string, StreamFolder>();
		public Dictionary<string, byte[]> Streams { get; } = new Dictionary<string, byte[]>();

		/// <summary>
		/// 子フォルダを加える. 同じ名前は置き換える.
		/// </summary>
		public void AddFolder( string name, StreamFolder folder )
		{
			Folders[name] = folder;
		}
	}
}
