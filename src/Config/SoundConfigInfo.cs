/*
 * Holds a sound settings tree in two forms. InfoList is the nested form that JSON reads and
 * writes, and InfoMap indexes every node by tag with a link to its parent; a private list also
 * holds the nodes that have a filename prefix, sorted longest first. OnAfterDeserialize rebuilds
 * both indexes from InfoList, so it must run after any change to the list's shape, and Copy and
 * CopyMixer call it themselves. Map nodes point at the same ListInfoNode objects as the list, so
 * edits made through a lookup change what gets serialized. Nodes can be looked up by tag, by the
 * longest matching filename prefix, or by a path of ids below the first root node.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;
using System;

namespace DalraDor.Config
{
    /// <summary>
    /// サウンド設定情報
    /// </summary>
    [Serializable]
    public class SoundConfigInfo : ISerializationCallbackReceiver
    {
        /// <summary>
        /// リスト管理情報
        /// </summary>
        [SerializeField]
        public List<ListInfoNode> InfoList;

        /// <summary>
        /// ツリー構造情報
        /// </summary>
        [NonSerialized]
        public Dictionary<string, MapInfoNode> InfoMap;

        /// <summary>
        /// 先頭検索用
        /// </summary>
        private List<MapInfoNode> PrefixSearchList;

        /// <summary>
        /// リスト管理情報のノードデータ
        /// </summary>
        [Serializable]
        public class ListInfoNode
        {
            /// <summary>
            /// タグ名
            /// </summary>
            [SerializeField]
            public string tag;

            /// <summary>
            /// ID
            /// </summary>
            public int id;

            /// <summary>
            /// ボリューム値
            /// </summary>
            public float volume;

            /// <summary>
            /// ミュートフラグ
            /// </summary>
            public bool mute;

            /// <summary>
            /// 再生フラグ
            /// </summary>
            public bool play;

            /// <summary>
            /// 音声情報
            /// </summary>
            public bool voice;

            /// <summary>
            /// リアルタイム音声再生比率
            /// </summary>
            public float vpratio;

            /// <summary>
            /// ミキサー設定名
            /// </summary>
            public string mixer;

            /// <summary>
            /// 接頭語設定
            /// </summary>
            public string prefix;

            /// <summary>
            /// 子ノード配列
            /// </summary>
            public List<ListInfoNode> childs;

            /// <summary>
            /// コピー
            /// </summary>
            public void Copy(ListInfoNode from)
            {
                // Scalar fields are copied as they are.
                tag = from.tag;
                id = from.id;
                volume = from.volume;
                mute = from.mute;
                play = from.play;
                voice = from.voice;
                vpratio = from.vpratio;
                mixer = from.mixer;
                prefix = from.prefix;
                // Children are rebuilt as new nodes, so the copy shares no child list with the
                // source.
                childs = null;
                if (from.childs != null)
                {
                    childs = new List<ListInfoNode>();
                    foreach (var c in from.childs)
                    {
                        var node = new ListInfoNode();
                        node.Copy(c);
                        childs.Add(node);
                    }
                }
            }

            /// <summary>
            /// コピー
            /// </summary>
            public void CopyMixer(ListInfoNode from)
            {
                // Children are matched by tag; one that from lacks keeps its own mixer.
                mixer = from.mixer;
                // Recursion only happens when both nodes have children. Find takes the first child
                // with a matching tag.
                if (from.childs != null && childs != null)
                {
                    foreach (var c in from.childs)
                    {
                        var node = childs.Find(n => n.tag == c.tag);
                        node?.CopyMixer(c);
                    }
                }
            }
        }

        /// <summary>
        /// ツリー構造情報
        /// </summary>
        public class MapInfoNode
        {
            /// <summary>
            /// 親ノードのポインタ
            /// </summary>
            public MapInfoNode parent;

            /// <summary>
            /// 自身の情報
            /// </summary>
            public ListInfoNode node;
        }

        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Unity's JsonUtility calls this after FromJson, which is how a freshly loaded tree gets
        /// its indexes.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if(PrefixSearchList == null)
            {
                PrefixSearchList = new List<MapInfoNode>();
            }

            if (InfoMap == null)
            {
                InfoMap = new Dictionary<string, MapInfoNode>();
            }

            // Both indexes are cleared before rebuilding, so repeated calls from Copy and
            // CopyMixer do not pile up entries.
            PrefixSearchList.Clear();
            InfoMap.Clear();
            ListToMap(InfoList, null);

            // Sorts by prefix length, longest first. The filename search still compares lengths
            // itself, so the order only matters for ties.
            PrefixSearchList.Sort((a, b) => {
                return b.node.prefix.Length - a.node.prefix.Length;
            });
        }

        /// <summary>
        /// Builds one map node per list node, linking it to the map node of its parent. Root nodes
        /// get a null parent.
        /// </summary>
        private void ListToMap(List<ListInfoNode> list, MapInfoNode parent)
        {
            foreach (var info in list)
            {
                var node = new MapInfoNode();
                node.parent = parent;
                // The map node refers to the list node itself, not to a copy of it.
                node.node = info;
                if(info.childs != null && info.childs.Count > 0)
                {
                    // Children are indexed before their parent is added to the map.
                    ListToMap(info.childs, node);
                }
                // Dictionary.Add throws ArgumentException on a repeated tag, so every tag in the
                // tree must be unique.
                InfoMap.Add(info.tag, node);
                // Only nodes with a non-empty prefix take part in the filename search.
                if(node.node.prefix.Length > 0)
                {
                    PrefixSearchList.Add(node);
                }
            }
        }

        /// <summary>
        /// 情報を取得
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public MapInfoNode SearchFromFilename(string name)
        {
            if(InfoList == null)
            {
                return null;
            }
            if (InfoList.Count == 0)
            {
                return null;
            }
            // Only the name is lowercased, so only prefixes written in lowercase can ever match.
            name = name.ToLower();

            // If no prefix matches, the first root node is returned.
            var tag = InfoList[0].tag;
            var node = InfoMap[tag];
            var depth = 0;

            // Keeps the longest prefix that the name starts with. For example, with prefixes "a"
            // and "ab", the name "abc" picks the "ab" node.
            foreach (var map in PrefixSearchList)
            {
                if(name.StartsWith(map.node.prefix) && map.node.prefix.Length > depth)
                {
                    node = map;
                    depth = map.node.prefix.Length;
                }
            }

            return node;
        }

        /// <summary>
        /// 情報を取得
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public MapInfoNode SearchFromTag(string name)
        {
            // Returns null if the indexes have not been built or the tag is unknown.
            if (InfoMap == null)
            {
                return null;
            }
            if (!InfoMap.ContainsKey(name))
            {
                return null;
            }
            return InfoMap[name];
        }

        /// <summary>
        /// IDから取得
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public MapInfoNode SearchFromIds(int[] ids)
        {
            if (InfoList == null)
            {
                return null;
            }
            if (InfoList.Count == 0)
            {
                return null;
            }

            // The id path starts at the children of the first root, so the root itself has no id
            // in the path. For example, {2,1} means the root's child with id 2, then that node's
            // child with id 1.
            return _SearchFromId(ids, 0, InfoList[0].childs);
        }

        private MapInfoNode _SearchFromId(int[] ids, int depth, List<ListInfoNode> list)
        {
            // An empty path, a path that runs past the leaves, or a level with no children all
            // give null.
            if (ids.Length <= depth || list == null)
            {
                return null;
            }

            foreach (var node in list)
            {
                // At each level the first child with a matching id is taken, and its siblings are
                // not tried.
                if(node.id == ids[depth])
                {
                    depth++;
                    if (ids.Length <= depth)
                    {
                        // Once every id has been matched, the node is returned through the tag
                        // index, so it comes back with its parent chain.
                        return SearchFromTag(node.tag);
                    }
                    return _SearchFromId(ids, depth, node.childs);
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces this tree with a deep copy of from's list. Rebuilding the indexes then makes
        /// them point at this instance's own nodes and not at from's.
        /// </summary>
        public void Copy(SoundConfigInfo from)
        {
            if (InfoList == null)
                InfoList = new List<ListInfoNode>();

            InfoList.Clear();
            foreach(var src in from.InfoList)
            {
                var node = new ListInfoNode();
                node.Copy(src);
                InfoList.Add(node);
            }
            OnAfterDeserialize();
        }

        /// <summary>
        /// Copies mixer names from another tree by tag, while keeping this tree's shape and other
        /// values. It does nothing if this tree has no list.
        /// </summary>
        public void CopyMixer(SoundConfigInfo from)
        {
            if (InfoList == null)
                return;

            _CopyMixer(InfoList, from);
            OnAfterDeserialize();
        }

        private void _CopyMixer(List<ListInfoNode> dst, SoundConfigInfo src)
        {
            foreach (var node in dst)
            {
                // Tags that the source lacks keep their current mixer.
                var sch = src.SearchFromTag(node.tag);
                if (sch != null)
                {
                    node.mixer = sch.node.mixer;
                }

                if (node.childs != null)
                {
                    _CopyMixer(node.childs, src);
                }
            }
            OnAfterDeserialize();
        }
    }
}
