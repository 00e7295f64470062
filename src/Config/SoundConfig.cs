/*
 * Keeps the working sound settings as a tree of tagged nodes and answers lookups on it, either by
 * tag or by a path of ids. The tree starts from a default JSON in the package, and a user JSON in
 * the save folder is laid over it. Two SoundConfigInfo trees are held: the defaults, which are
 * only read, and a working copy that the setters change in place and Save writes back. The Final
 * methods combine a node's value with the values of all its ancestors. Unknown tags give neutral
 * values, but the working copy must exist first, and it only does if the package defaults loaded.
 */
using DalraDor.File;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Config
{
    /// <summary>
    /// サウンド設定
    /// </summary>
    public class SoundConfig
    {
        /// <summary>
        /// サウンド設定データ
        /// </summary>
        private SoundConfigInfo soundConfigInfo = null;

        /// <summary>
        /// デフォルトサウンド設定データ
        /// </summary>
        private SoundConfigInfo defaultSoundConfigInfo = null;

        /// <summary>
        /// タグ一覧
        /// </summary>
        private List<string> Tags = null;


        /// <summary>
        /// The order of steps matters here. Defaults are parsed first, then copied into the working
        /// tree by Reset, and only then are saved user values merged on top. If the package file is
        /// missing or unreadable, the defaults stay null and so does the working copy.
        /// </summary>
        public SoundConfig()
        {
            
            //パッケージ内の情報を取得
            using(var f = PackageManager.Instance.SearchFile("config/" + "SoundConfig.json", true))
            {
                if (f != null)
                {
                    //テキストを取得
                    string Str = f.ReadString();

                    if (Str != null)
                    {
                        //サウンドの環境変数を作成
                        defaultSoundConfigInfo = JsonUtility.FromJson<SoundConfigInfo>(Str);
                    }
                }
            }


            // The working tree is a deep copy, so later edits never touch the defaults.
            Reset();

            // The user file is read from the same path that Save writes to.
            var path = ConfigData.Instance.SaveFolder + "/SoundConfig.json";
            if (System.IO.File.Exists(path))
            {
                var mg = JsonUtility.FromJson<SoundConfigInfo>(System.IO.File.ReadAllText(path));
                // The merge only copies values into nodes that already exist. Tags found only in
                // the saved file are ignored, and the tree shape and mixer names always come from
                // the defaults.
                MargeInfo(soundConfigInfo, mg);
            }
        }


        /// <summary>
        /// Replaces the whole working tree with a fresh deep copy of the defaults. If no defaults
        /// were loaded, it does nothing.
        /// </summary>
        public void Reset()
        {
            if(defaultSoundConfigInfo != null)
            {
                soundConfigInfo = new SoundConfigInfo();
                soundConfigInfo.Copy(defaultSoundConfigInfo);
            }
        }

        /// <summary>
        /// Restores play, volume, mute and vpratio for one tag. It leaves voice and mixer alone,
        /// and it is a no-op if either tree lacks the tag.
        /// </summary>
        public void Reset(string tag)
        {
            var node = soundConfigInfo.SearchFromTag(tag);
            var df = defaultSoundConfigInfo.SearchFromTag(tag);
            if (node != null && df != null)
            {
                node.node.play = df.node.play;
                node.node.volume = df.node.volume;
                node.node.mute = df.node.mute;
                node.node.vpratio = df.node.vpratio;
            }
        }

        /// <summary>
        /// Restores the same four values as the tag overload, for the node reached by an id path
        /// below the first root.
        /// </summary>
        public void Reset(int[] ids)
        {
            var node = soundConfigInfo.SearchFromIds(ids);
            var df = defaultSoundConfigInfo.SearchFromIds(ids);
            if (node != null && df != null)
            {
                node.node.play = df.node.play;
                node.node.volume = df.node.volume;
                node.node.mute = df.node.mute;
                node.node.vpratio = df.node.vpratio;
            }
        }

        /// <summary>
        /// Takes mixer names from the defaults, matched by tag. Every other value in the working
        /// tree is kept.
        /// </summary>
        private void ResetAttachMixer()
        {
            if (defaultSoundConfigInfo != null && soundConfigInfo != null)
            {
                soundConfigInfo.CopyMixer(defaultSoundConfigInfo);
            }
        }


        /// <summary>
        /// Only InfoList is written out, because InfoMap is not serialized. That is enough, since
        /// loading rebuilds the map from the list.
        /// </summary>
        public void Save()
        {
            if (soundConfigInfo == null)
                return;

            var path = ConfigData.Instance.SaveFolder + "/SoundConfig.json";
            var Str = JsonUtility.ToJson(soundConfigInfo);

            System.IO.File.WriteAllText(path, Str, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Returns the tag of the node whose prefix best matches the file name, or an empty string
        /// if no defaults were loaded.
        /// </summary>
        public string SearchTagFromFilename(string name)
        {
            if (defaultSoundConfigInfo == null)
                return "";

            // If the working copy is missing, it is rebuilt from the defaults before the search.
            if (soundConfigInfo == null)
                Reset();

            var node = soundConfigInfo.SearchFromFilename(name);
            // With a non-empty tree the filename search falls back to the first root node, so this
            // empty-string result only comes back for an empty tree.
            if(node == null)
            {
                return "";
            }
            return node.node.tag;
        }

        /// <summary>
        /// Works the same way as SearchTagFromFilename but returns the matched node's mixer name.
        /// </summary>
        public string SearchMixerFromFilename(string name)
        {
            if (defaultSoundConfigInfo == null)
                return "";

            if (soundConfigInfo == null)
                Reset();

            var node = soundConfigInfo.SearchFromFilename(name);
            if (node == null)
            {
                return "";
            }
            return node.node.mixer;
        }

        /// <summary>
        /// タグ一覧を取得
        /// </summary>
        /// <returns></returns>
        public List<string> GetTagArray()
        {
            // The list is built once and cached. Later calls return the same list object even
            // after Reset replaces the working tree, and the result is null while no tree exists.
            if (Tags == null && soundConfigInfo != null && soundConfigInfo.InfoList != null)
            {
                Tags = new List<string>();
                _GetTagArray(soundConfigInfo.InfoList, Tags);
            }
            return Tags;
        }

        /// <summary>
        /// Walks the tree depth-first, adding each parent before its children.
        /// </summary>
        private void _GetTagArray(List<SoundConfigInfo.ListInfoNode> node, List<string> tags)
        {
            foreach (var val in node)
            {
                // A node with an empty tag is skipped together with its whole subtree, because the
                // continue comes before the recursion.
                if (string.IsNullOrEmpty(val.tag))
                {
                    continue;
                }
                tags.Add(val.tag);
                if (val.childs != null)
                    _GetTagArray(val.childs, tags);
            }
        }

        /// <summary>
        /// 音量を取得
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public float GetVolume(string tag)
        {
            // An unknown tag reads as full volume, 1.0.
            var node = soundConfigInfo.SearchFromTag(tag);
            if(node == null)
            {
                return 1.0f;
            }
            return node.node.volume;
        }

        /// <summary>
        /// 音量を設定
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="vol"></param>
        public void SetVolume(string tag, float vol)
        {
            var node = soundConfigInfo.SearchFromTag(tag);
            if (node != null)
            {
                node.node.volume = vol;
            }
        }
        
        public float GetVolume(int[] ids)
        {
            var node = soundConfigInfo.SearchFromIds(ids);
            if(node == null)
            {
                return 1.0f;
            }
            return node.node.volume;
        }

        public void SetVolume(int[] ids, float vol)
        {
            var node = soundConfigInfo.SearchFromIds(ids);
            if (node != null)
            {
                node.node.volume = vol;
            }
        }

        /// <summary>
        /// 指定した音量の最終値を取得
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public float GetFinalVolume(string tag)
        {
            // Multiplies volumes from the node up to the root, and a mute anywhere on that chain
            // gives 0. For example, a node at 0.5 under a parent at 0.8 gives 0.4. An unknown tag
            // gives 1.0.
            var vol = 1.0f;
            var node = soundConfigInfo.SearchFromTag(tag);
            while (node != null)
            {
                if (node.node.mute)
                {
                    vol = 0.0f;
                    break;
                }
                vol = vol * node.node.volume;
                node = node.parent;
            }
            return vol;
        }

        /// <summary>
        /// ミュート状態を取得
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool GetMute(string tag)
        {
            var node = soundConfigInfo.SearchFromTag(tag);
            if (node == null)
            {
                return false;
            }
            return node.node.mute;
        }

        /// <summary>
        /// ミュートを設定
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="mute"></param>
        public void SetMute(string tag, bool mute)
        {
            var node = soundConfigInfo.SearchFromTag(tag);
            if (node != null)
            {
                node.node.mute = mute;
            }
        }

        public bool GetMute(int[] ids)
        {
            var node = soundConfigInfo.SearchFromIds(ids);
            if (node == null)
            {
                return false;
            }
            return node.node.mute;
        }

        public void SetMute(int[] ids, bool mute)
        {
            var node = soundConfigInfo.SearchFromIds(ids);
            if (node != null)
            {
                node.node.mute = mute;
            }
        }

        /// <summary>
        /// 再生を取得
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool GetPlay(string tag)
        {
            var node = soundConfigInfo.SearchFromTag(tag);
            if (node == null)
            {
                return false;
            }
            return node.node.play;
        }

        /// <summary>
        /// 再生を設定
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="play"></param>
        public void SetPlay(string tag, bool play)
        {
            var node = soundConfigInfo.SearchFromTag(tag);
            if (node != null)
            {
                node.node.play = play;
            }
        }

        public bool GetPlay(int[] ids)
        {
            var node = soundConfigInfo.SearchFromIds(ids);
            if (node == null)
            {
                return false;
            }
            return node.node.play;
        }

        public void SetPlay(int[] ids, bool play)
        {
            var node = soundConfigInfo.SearchFromIds(ids);
            if (node != null)
            {
                node.node.play = play;
            }
        }

        /// <summary>
        /// リアルタイム音声再生を取得
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool GetFinalPlay(string tag)
        {
            // Returns false as soon as the node or any ancestor has play off. An unknown tag skips
            // the loop and returns true.
            var node = soundConfigInfo.SearchFromTag(tag);
            while (node != null)
            {
                if (node.node.play == false)
                {
                    return false;
                }
                node = node.parent;
            }
            return true;
        }

        /// <summary>
        /// リアルタイム音声再生比率を取得
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public float GetVoicePlayingRatio(string tag)
        {
            var node = soundConfigInfo.SearchFromTag(tag);
            if (node == null)
            {
                return 1.0f;
            }

            return node.node.vpratio;
        }

        /// <summary>
        /// リアルタイム音声再生比率を設定
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="ratio"></param>
        public void SetVoicePlayingRatio(string tag, float ratio)
        {
            var node = soundConfigInfo.SearchFromTag(tag);
            if (node != null)
            {
                node.node.vpratio = ratio;
            }
        }

        /// <summary>
        /// リアルタイム音声再生比率の最終値を取得
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public float GetFinalVoicePlayingRatio(string tag)
        {
            // Works as a product up the parent chain, with no mute check. For example, 0.5 under
            // 0.5 gives 0.25, and an unknown tag gives 1.0.
            var ratio = 1.0f;
            var node = soundConfigInfo.SearchFromTag(tag);
            while (node != null)
            {
                ratio *= node.node.vpratio;
                node = node.parent;
            }

            return ratio;
        }

        /// <summary>
        /// 音声情報確認
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool IsVoice(string tag)
        {
            var node = soundConfigInfo.SearchFromTag(tag);
            if (node == null)
            {
                return false;
            }
            return node.node.voice;
        }
        
        /// <summary>
        /// Returns the live map node, so changes made through it change the working settings and
        /// what Save writes.
        /// </summary>
        public SoundConfigInfo.MapInfoNode SearchNode(string tag)
        {
            return soundConfigInfo.SearchFromTag(tag);
        }
        
        /// <summary>
        /// Walks every node in src by tag. Where mg has the same tag, its volume, mute, play, voice
        /// and vpratio overwrite src's values in place.
        /// </summary>
        private void MargeInfo(SoundConfigInfo src, SoundConfigInfo mg)
        {
            foreach (var kv in src.InfoMap)
            {
                var sch = mg.SearchFromTag(kv.Value.node.tag);
                if (sch != null)
                {
                    kv.Value.node.volume = sch.node.volume;
                    kv.Value.node.mute = sch.node.mute;
                    kv.Value.node.play = sch.node.play;
                    kv.Value.node.voice = sch.node.voice;
                    kv.Value.node.vpratio = sch.node.vpratio;
                }
            }
        }
    }
}
