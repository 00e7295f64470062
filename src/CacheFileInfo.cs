/*
 * Holds one cached file: its name, its bytes wrapped in a FileMem, their length, and an open count
 * that starts at 1.
 */
using DalraDor.File;

namespace DalraDor
{
	/// <summary>
	/// キャッシュに読んだファイル一つ: 名前、中身、開いている数.
	/// </summary>
	public class CacheFileInfo
	{
		public string Name { get; private set; }
		public FileMem File { get; private set; }
		public int Size { get; private set; }
		public int OpenCount { get; set; }

		public CacheFileInfo(string name, byte[] data)
		{
			Name = name;
			File = new FileMem(name, data);
			Size = data.Length;
			OpenCount = 1;
		}
	}
}
