/*
 * Least-recently-added cache of decoded Atx images, capped at 256 MiB in total. Names are
 * lowercased, so lookups ignore case. When a new image would pass the cap, the oldest entries are
 * disposed until it fits.
 */
using DalraDor.File;
using System.Collections.Generic;

namespace DalraDor
{
	internal class ImageCacheManager : SingletonClass<ImageCacheManager>
	{
		private class CacheData
		{
			public AtxImageBase Atx;
			public int dataSize;
		}

		// ランク順
		private List<string> Rank = new List<string>();
		private Dictionary<string, CacheData> Cache = new Dictionary<string, CacheData>();

		private int dataSizeCurrent = 0;

		private const int dataSizeMax = (256 * 1024 * 1024);

		public void Clear()
		{
			Rank.Clear();
			foreach (CacheData cacheData in Cache.Values) {
				if (cacheData.Atx != null) {
					cacheData.Atx.Dispose();
				}
			}
			Cache.Clear();
			dataSizeCurrent = 0;
		}

		public void Add(string filename, AtxImageBase atx)
		{
			int dataSize = atx.DataSize;
			// Empty images and any of 256 MiB or more are not cached.
			if (dataSize <= 0 || dataSize >= dataSizeMax) {
				return;
			}

			filename = filename.ToLower();
			// For a name already cached, the old entry is kept and only moved to newest; the
			// passed atx is not stored.
			if (IsExist(filename)) {
				MoveCacheTop(filename);
				return;
			}

			CacheData data = new CacheData();
			data.Atx = atx;
			data.dataSize = dataSize;

			// For example, with 200 MiB cached, an 80 MiB image evicts old entries until the total
			// is at most 176 MiB before it is added.
			while (dataSizeCurrent + dataSize > dataSizeMax) {
				// If nothing more can be evicted, the image is not cached.
				if (!EraseBottomCache()) {
					return;
				}
			}

			Rank.Add(filename);
			Cache.Add(filename, data);

			dataSizeCurrent += dataSize;
		}

		public AtxImageBase Get(string filename)
		{
			filename = filename.ToLower();
			// Reading does not refresh an entry's rank.
			if (Cache.ContainsKey(filename)) {
				return Cache[filename].Atx;
			}
			return null;
		}

		private bool IsExist(string filename)
		{
			foreach (string fname in Rank) {
				if (fname == filename) {
					return true;
				}
			}
			return false;
		}

		private void MoveCacheTop(string filename)
		{
			for (int i = 0; i < Rank.Count; i++) {
				if (filename == Rank[i]) {
					Rank.RemoveAt(i);
					Rank.Add(filename);
					break;
				}
			}
		}

		// Rankの一番古いキャッシュを削除
		private bool EraseBottomCache()
		{
			if (Rank.Count == 0) {
				return false;
			}

			// A name in Rank without a cache entry is dropped and false is returned, which ends
			// the eviction loop in Add.
			if (!Cache.ContainsKey(Rank[0])) {
				Rank.RemoveAt(0);
				return false;
			}

			string filename = Rank[0];
			CacheData data = Cache[filename];
			if (data.Atx != null) {
				data.Atx.Dispose();
			}

			dataSizeCurrent -= data.dataSize;

			Cache.Remove(filename);
			Rank.RemoveAt(0);

			return true;
		}
	}
}
