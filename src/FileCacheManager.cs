/*
 * Keeps one file cache per tag, such as IMAGE, and opens or closes files named in the tag-prefixed
 * form that CommandModel.SplitFileName parses. LookAhead opens the files of the next script label
 * blocks ahead of time and marks each block. ClearLookAhead walks the remaining blocks and closes
 * what those marks show was opened.
 */
using DalraDor.Command;
using DalraDor.File;
using DalraDor.Script;
using System.Collections.Generic;

namespace DalraDor
{
	public class FileCacheManager : SingletonClass<FileCacheManager>
	{
		private Dictionary<string, FileCache> Caches = new Dictionary<string, FileCache>();
		private int LookAheadCount = 5;

		/// <summary>
		/// IMAGE gets the Atx-specific cache; every other tag gets the generic one.
		/// </summary>
		private FileCache CreateFileCache(string tagName)
		{
			switch (tagName) {
			case "IMAGE":
				return new AtxFileCache(tagName);
			default:
				return new FileCache(tagName);
			}
		}

		public bool CacheOpen(string cacheName)
		{
			(string Tag, string FileName) cacheNameInfo = CommandModel.SplitFileName(cacheName);
			if (cacheNameInfo.Tag == null) {
				return false;
			}

			// Caches are created lazily and stay registered even if the open below fails.
			if (!Caches.TryGetValue(cacheNameInfo.Tag, out FileCache cache)) {
				cache = CreateFileCache(cacheNameInfo.Tag);
				Caches[cacheNameInfo.Tag] = cache;
			}
			string[] fileNames;
			switch (cacheNameInfo.Tag) {
			case "IMAGE":
				// One image name may expand to several Atx base files, all opened together.
				fileNames = FileManager.Instance.GetAtxBaseNames(cacheNameInfo.FileName);
				break;
			default:
				fileNames = new string[] { cacheNameInfo.FileName };
				break;
			}

			if (cache.Open(fileNames) == null) {
				return false;
			}

			return true;
		}

		public void CacheClose(string cacheName)
		{
			(string Tag, string FileName) cacheNameInfo = CommandModel.SplitFileName(cacheName);
			if (cacheNameInfo.Tag != null) {
				CacheClose(cacheNameInfo.Tag, cacheNameInfo.FileName);
			}
		}

		public void CacheClose(string tagName, string fileName)
		{
			if (!Caches.TryGetValue(tagName, out FileCache cache)) {
				return;
			}

			cache.Close(fileName);
		}

		public FileMem CacheRead(string tagName, string fileName)
		{
			if (!Caches.TryGetValue(tagName, out FileCache cache)) {
				return null;
			}

			return cache.Read(fileName);
		}

		public CacheFileInfo CacheReadInfo(string tagName, string fileName)
		{
			if (!Caches.TryGetValue(tagName, out FileCache cache)) {
				return null;
			}

			return cache.ReadInfo(fileName);
		}

		public void LookAhead(LabelBlocks labelBlock)
		{
			List<string> labels;
			// The bound is inclusive, so up to six blocks (offsets 0 to 5) are visited, stopping
			// at the first missing one.
			for (int i = 0; i <= LookAheadCount; ++i) {
				labels = labelBlock.GetLabel(i);
				LabelBlocks.Block block = labelBlock[labelBlock.JoinName(labels)];
				if (block == null) {
					break;
				}
				// CacheFlag stops a block's files from being opened twice when LookAhead runs
				// again.
				if (!block.CacheFlag) {
					if (block.Files != null) {
						foreach (string cacheName in block.Files) {
							CacheOpen(cacheName);
						}
					}

					block.CacheFlag = true;
				}
			}
		}

		public void ClearLookAhead(LabelBlocks labelBlock)
		{
			// Steps forward until StepLabel fails, closing the files only of blocks that LookAhead
			// flagged.
			while (labelBlock.StepLabel(1)) {
				LabelBlocks.Block block = labelBlock.CurrentBlock;
				if (block.CacheFlag) {
					if (block.Files != null) {
						foreach (string cacheName in block.Files) {
							CacheClose(cacheName);
						}
					}

					block.CacheFlag = false;
				}
			}
		}
	}
}
