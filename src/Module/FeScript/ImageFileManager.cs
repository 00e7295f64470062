/*
 * Caches images by lower-cased file name so each file is loaded once through the FeScript module
 * and released together by ReleaseAll.
 */
using System;
using System.Collections.Generic;

namespace DalraDor.Module.FeScript
{
    internal class ImageFileManager
    {
        private Dictionary<string, AtxImage> imageMap = new Dictionary<string, AtxImage>();

        /// <summary>
        /// 画像ファイルを属性付きで読み込み
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public AtxImage ReadAtxImage(string filename)
        {
            if (filename == null) return null;
            // Lower-casing makes "Title" and "title" one entry; GetAtxImage does not lower-case,
            // so it finds entries only by the lower-cased name.
            filename = filename.ToLower();

            // 登録済み確認
            if (imageMap.ContainsKey(filename)) return imageMap[filename];

            // 新規読み込み
            AtxImage atx = Module.ModuleFeScript.FeScript.LoadImage(filename);
            // A failed load is not cached and is tried again on the next call.
            if (atx == null) return null;

            // 登録
            imageMap.Add(filename, atx);
            return atx;
        }

        public AtxImage GetAtxImage(string filename)
        {
            if (!imageMap.ContainsKey(filename)) return null;
            return imageMap[filename];
        }

        public void ReleaseAll()
        {
            foreach (var filename in imageMap.Keys)
            {
                Module.ModuleFeScript.FeScript.ReleaseImage(filename);
            }
            // The cache is emptied after every name is released, so later reads load again.
            imageMap.Clear();
        }
    }
}
