/*
 * Caches images by ATX base name: Close and ReadInfo expand an image name through
 * FileManager.GetAtxBaseNames and act on those candidates, while Open opens the names it is
 * handed.
 */
using System.Collections.Generic;
using DalraDor.File;

namespace DalraDor
{
	/// <summary>
	/// 画像 (IMAGE) のキャッシュ. 一つの画像名は ATX の元の名前の候補になり (FileManager.GetAtxBaseNames)、
	/// あるものだけを開く. 閉じるときと読むときも画像名を候補にして引く.
	/// </summary>
	public class AtxFileCache : FileCache
	{
		public AtxFileCache(string tagName) : base(tagName)
		{
		}

		/// <summary>
		/// 候補のうち読めたものを開く. 一つも無ければ null.
		/// </summary>
		public override object Open(string[] fileNames)
		{
			var opened = new List<CacheFileInfo>();
			foreach (string name in fileNames)
			{
				CacheFileInfo info = OpenFile(name);
				if (info != null)
				{
					opened.Add(info);
				}
			}
			// Every name that opened, in the given order; null when none did, including for an
			// empty array.
			return opened.Count > 0 ? opened : null;
		}

		public override void Close(string fileName)
		{
			foreach (string name in FileManager.Instance.GetAtxBaseNames(fileName))
			{
				base.Close(name);
			}
		}

		public override CacheFileInfo ReadInfo(string fileName)
		{
			foreach (string name in FileManager.Instance.GetAtxBaseNames(fileName))
			{
				// The first candidate that has info wins.
				CacheFileInfo info = base.ReadInfo(name);
				if (info != null)
				{
					return info;
				}
			}
			return null;
		}
	}
}
