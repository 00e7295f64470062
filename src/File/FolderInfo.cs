/*
 * Holds the JSON folder table: data types, each with a tag, an extension and sub entries that map
 * a file name prefix to a directory. After Unity deserializes it, each type's sub entries are
 * sorted by prefix length, longest first, and the types are indexed by tag, so name lookups take
 * the longest matching prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// フォルダ情報格納

namespace DalraDor.File
{
	// フォルダ情報管理
	[Serializable()]
	public class FolderInfo : ISerializationCallbackReceiver
	{
		[SerializeField]
		public List<DataType> dataTypes;
		[NonSerialized]
		public System.Collections.Generic.Dictionary<string, DataType> dataTypesMap;

		//	タグでの検索
		public DataType this[string key]
		{
			get
			{
				DataType type;
				if( dataTypesMap.TryGetValue( key, out type ))
				{
					return type;
				}
				return null;
			}
		}

		//	タグ名を返す
		public IList<string> GetDataTypeList()
		{
			return dataTypesMap.Keys.ToArray();
		}

		//	文字列で読み込む
		public static FolderInfo ReadJson( string text )
		{
			return JsonUtility.FromJson<FolderInfo>( text );
		}

		//	ソート不要
		public void OnBeforeSerialize()
		{
		}

		//	ソートする
		public void OnAfterDeserialize()
		{
			// The map is built only in this callback, which the indexer and GetDataTypeList depend
			// on.
			dataTypesMap = new System.Collections.Generic.Dictionary<string, DataType>();
			//	ソートしたものを入れ直す
			foreach (var dataType in dataTypes)
			{
				dataType.SortSubList(); //	最初に検索対象プレフィクスをソートしておく
				// Add throws on a duplicate tag, so each tag must appear once in the table.
				dataTypesMap.Add( dataType.tag, dataType );
			}
		}

		//	ディレクトリ情報
		[Serializable()]
		public class SubInfo
		{
			[SerializeField]
			public string comment;		//	コメント（参考用）
			public string prefix;		//	プレフィクス
			public string path;			//	ディレクトリ以下のパス
		}

		[Serializable()]
		public class DataType
		{
			[SerializeField]
			public string tag;		//	データタイプ
			public string ext;      //	拡張子
			public List<SubInfo> sub;

			//	プレフィクスの実行の
			public void SortSubList()
			{
				//	文字数の多い順にソートする
				sub.Sort( (SubInfo a, SubInfo b) => b.prefix.Length - a.prefix.Length );
			}

			public SubInfo FindSubInfo( ref string fileName )
			{
				//	最も長くマッチするプレフィクスを探す
				foreach (var info in sub)
				{
					// Relies on the sort: with prefixes "bgm" and "bg", "bgm01" meets "bgm" first;
					// an empty prefix matches every name and so acts as a catch-all.
					if (fileName.StartsWith( info.prefix ))
					{
						AppendExtension( ref fileName );
						return info;
					}
				}
				//	見つからなかったらヌル
				return null;
			}

			//	拡張子をつける
			public void AppendExtension( ref string fileName )
			{
				if( !string.IsNullOrEmpty( ext ) )
				{
					string getExt = System.IO.Path.GetExtension( fileName );
					// "bg01" with ext "png" becomes "bg01.png", while "bg01.jpg" is kept as it is.
					if (string.IsNullOrEmpty(getExt))
					{
						fileName = fileName + "." + ext;
					}
				}
			}

			//	プレフィクスリストを探す
			public SubInfo FindPrefix( string prefix )
			{
				foreach( var sub in sub )
				{
					if( sub.prefix == prefix )
					{
						return sub;
					}
				}
				return null;
			}

			//	プレフィクスのリストを返す
			public IList<string> GetPrefixList()
			{
				var prefixList = new List<string>();
				foreach( var sub in sub )
				{
					prefixList.Add( sub.prefix );
				}
				return prefixList;
			}
		}
	}
}
