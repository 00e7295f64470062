using System;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// セーブスロットの見出し (PreviewLoad): 書いた時刻、ページの名前と本文、シーン名、サムネイル (PNG).
	/// </summary>
	public class SaveDataCS2
	{
		public DateTime time;
		public string name;
		public string message;
		public string title;
		public byte[] thumbnail;
	}
}
