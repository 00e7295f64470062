/*
 * Keeps the files of one FileManager tag in memory, with a count of opens for each name, and
 * matches names without regard to case. Open loads a set of files as a whole. Close lowers a
 * file's count and drops the file when the count reaches zero. Read and ReadInfo only look up
 * files that are already open and give null for any other name.
 */
using System;
using System.Collections.Generic;
using DalraDor.File;

namespace DalraDor
{
	/// <summary>
	/// 一つのタグのファイルを先に読んで持つ. 開いた数だけ閉じると放す.
	/// </summary>
	public class FileCache
	{
		protected string tagName;
		private Dictionary<string, CacheFileInfo> files = new Dictionary<string, CacheFileInfo>(StringComparer.OrdinalIgnoreCase);

		public FileCache(string tagName)
		{
			this.tagName = tagName;
		}

		/// <summary>
		/// 全部を開く. 一つでも読めなければ開いた分を閉じて null.
		/// </summary>
		public virtual object Open(string[] fileNames)
		{
			var opened = new List<CacheFileInfo>();
			foreach (string name in fileNames)
			{
				CacheFileInfo info = OpenFile(name);
				if (info == null)
				{
					// The rollback closes only what this call opened: with names a and b where b
					// cannot be read, a is closed again, and a file cached before this call just
					// loses the count added here.
					opened.ForEach(o => Close(o.Name));
					return null;
				}
				opened.Add(info);
			}
			// The opened entries are returned as a list typed as object.
			return opened;
		}

		/// <summary>
		/// 一つ開く (開いていれば数を増やす). 読めなければ null.
		/// </summary>
		protected CacheFileInfo OpenFile(string name)
		{
			if (files.TryGetValue(name, out CacheFileInfo info))
			{
				// A name that is already cached is not read again; its count goes up instead.
				info.OpenCount++;
				return info;
			}
			// A failed read is not cached, so a later Open tries the file again.
			byte[] data = FileManager.Instance.ReadBytes(tagName, name);
			if (data == null)
			{
				return null;
			}
			info = new CacheFileInfo(name, data);
			files[name] = info;
			return info;
		}

		public virtual void Close(string fileName)
		{
			// A name that is not open is ignored, and an entry is removed once its count falls to
			// zero or below.
			if (files.TryGetValue(fileName, out CacheFileInfo info) && --info.OpenCount <= 0)
			{
				files.Remove(fileName);
			}
		}

		public virtual FileMem Read(string fileName)
		{
			return ReadInfo(fileName)?.File;
		}

		public virtual CacheFileInfo ReadInfo(string fileName)
		{
			files.TryGetValue(fileName, out CacheFileInfo info);
			return info;
		}
	}
}
