/*
 * Models image difference definitions. StviewDiff is a JSON-loaded record of a base name, named
 * patterns and part lists; StviewDiffParts maps usage names to file names and keeps one selected
 * key. StviewDiffName parses a comma-separated name such as "ab,1,x" into "ab" with keys "1" and
 * "x", lets keys be set or merged from another name, and rebuilds the full name lazily after keys
 * change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace DalraDor.File
{
	//	差分定義（スレビュー立ち絵）
	[JsonObject( "StviewDiff" )]
	public class StviewDiff
	{
		//	差分名
		[JsonProperty( "Name" )]
		public string BaseName { get; private set; }
		//	差分定義
		[JsonProperty( "Patterns" )]
		public Dictionary<string, string> DiffPatterns { get; private set; } = new Dictionary<string, string>();
		//	差分内のパーツ
		[JsonProperty( "Parts" )]
		public List<StviewDiffParts> DiffParts { get; private set; } = new List<StviewDiffParts>();
		//	現在の差分名
		[NonSerialized]
		public string CurrentDiff;
		//	有効
		public bool IsEnable => !string.IsNullOrEmpty( BaseName );	//	基本名がなければ無効


		public StviewDiff()
		{
		}

		public StviewDiff( string baseFilename )
		{
			BaseName = baseFilename;
			// CurrentDiff starts at the base name here and again after JSON loading, since it is
			// not serialized.
			CurrentDiff = BaseName;
		}

		//	取得、セット(key = 差分名)
		public string this[ string diffName ]
		{
			get
			{
				if( DiffPatterns.TryGetValue( diffName, out string key ) )
				{
					return key;
				}
				//	見つからず
				return null;
			}
			set
			{
				if( value != null )
				{
					// Assigning null removes the pattern, so the getter's null covers both a
					// missing and a removed name.
					DiffPatterns[diffName] = value;
				}
				else
				{
					//	nullなら削除
					DiffPatterns.Remove( diffName );
				}
			}
		}

		//	パーツをセットする
		public void AddParts( StviewDiffParts parts )
		{
			DiffParts.Add( parts );
		}

		//	情報を取得する
		public StviewDiffParts GetParts( int index )
		{
			if( index.InRange( 0, DiffParts.Count ) )
			{
				return DiffParts[index];
			}
			return null;
		}

		// JSONでデシリアライズした直後の処理
		[System.Runtime.Serialization.OnDeserialized]
		internal void OnDeserialized( System.Runtime.Serialization.StreamingContext context )
		{
			CurrentDiff = BaseName;
		}
	}

	// スレビューの差分名を解析する
	public class StviewDiffName
	{
		//	有効
		public bool IsEnable => BaseName != null;
		//	基本名
		public string BaseName { get; private set; }
		//	差分を含む名前
		string diffName;
		public string DiffName
		{
			get
			{
				if( IsEnable )
				{
					//	差分内容に変化があれば再計算する
					if( isChangePattern )
					{
						// Rebuilt only when a key changed since the last build; a disabled name
						// gives "" rather than null.
						MakeDiffName();
					}
					return diffName;
				}
				return "";
			}
		}
		//	基本名＋キーを繋げたもの
		string diffBaseName;
		/// <summary>
		/// Set only when a name is parsed, so later key edits change DiffName but not this
		/// base-plus-first-key form.
		/// </summary>
		public string BaseDiffName { get; private set; }

		//	差分KEYの数
		public int KeyCount => diffKeys.Count;
		//	差分KEYのリスト
		List<string> diffKeys = new List<string>();
		public IReadOnlyList<string> DiffKeys => diffKeys;

		//	差分の検索
		public string this[int index]
		{
			get
			{
				if( index >= 0 && index < diffKeys.Count )
				{
					return diffKeys[index];
				}
				return null;
			}
			set
			{
				// Negative indexes are ignored; a gap is padded with empty keys, so keys ["1"]
				// with [3] = "y" become ["1","","","y"] and DiffName "ab,1,,,y".
				if( index >= 0 )
				{
					//	足りなければ空きを詰める
					while( diffKeys.Count <= index )
					{
						diffKeys.Add( "" );
					}
					diffKeys[index] = value;
					isChangePattern = true;
				}
			}
		}

		//	パターンが変わった
		bool isChangePattern = false;

		//	ベースキー
		string baseKey;

		//	基本名を取得
		string GetBaseName( string name )
		{
			// Joins the first two comma fields, so "ab,1,2" gives "ab1". A name without a comma is
			// its own base name, as in SetBaseName.
			var work = name.Split( ',' );
			if( work.Length < 2 )
			{
				return name;
			}
			return work[0] + work[1];
		}

		//	差分名からベースネームを切り出す
		( string, string ) GetDiffBaseName( string name )
		{
			//	文字数をもらう
			var index = name.Length - 1;
			//	最後の一文字を取る
			baseKey = name.Substring( index );
			//	最後の一文字以外を取る
			diffBaseName = name.Substring( 0, index );
			// Also stores both parts in fields; the name must have at least one character, which
			// SetName ensures.
			return (diffBaseName, baseKey);
		}

		//	既にある名前と同じならtrueで応答
		public bool IsEqualBaseName( string name )
		{
			// A null BaseName never equals a parsed name.
			return GetBaseName( name ).ToLower() == BaseName?.ToLower();
		}

		//	パターン解析コンストラクタ
		public StviewDiffName()
		{
			Clear();
		}
		public StviewDiffName( string name )
		{
			SetName( name );
		}
		
		//	パターン解析セット
		public void SetName( string name )
		{
			//	最低文字数は二文字(+パターンが無ければ差分とはしない）
			if( string.IsNullOrEmpty( name ) || name.Length < 2 || name.IndexOf( ' ' ) >= 0 )
			{
				//	空白は見つかったら差分定義に非対応
				Clear();
				// Such a name counts as having no difference, so IsEnable becomes false.
				return;
			}

			//	カンマがあるなら差分チェック
			if( name.IndexOf( ',' ) >= 0 )
			{
				SetDiffName( name );
			}
			else
			{
				//	2文字でカンマが無いのは差分と見なさない
				SetBaseName( name );
			}
			isChangePattern = false;
		}

		//	設定されているパターンに加える（ベースが異なるなら false で応答する）
		public bool AddName( string name )
		{
			var adder = new StviewDiffName( name );
			//	ベースネームが同じならパターン再編成
			if( !adder.IsEnable || BaseName?.ToLower() != adder.BaseName.ToLower() )
			{
				// Rejects a name that does not parse or whose base name differs ignoring case,
				// which includes every call while this name is disabled.
				return false;
			}

			var count = KeyCount;
			//	足していく
			for( var i = 1 ; i < adder.KeyCount ; i++ )
			{
				// Index 0 is skipped because it is part of the base name. Past the current end a
				// key is appended, "@" as an empty key; within range "@" keeps the existing key
				// and anything else replaces it. Keys ["1","x","y"] plus "ab,1,@,z,w" give
				// ["1","x","z","w"].
				var key = adder[i];	//	差分情報
				bool keyEnable = key != "@";
				if( i >= count )
				{
					//	足りない場合はそのまま追加
					if( keyEnable )
					{
						diffKeys.Add( key );
					}
					else
					{
						diffKeys.Add( "" );
					}
					isChangePattern = true;
				}
				else 
				{
					//	差し替え判定を行う
					if( keyEnable )
					{
						diffKeys[i] = key;
						isChangePattern = true;
					}
				}
			}

			return true;
		}

		//	パターンを空にする
		void Clear()
		{
			BaseName = null;
			diffName = null;
			diffKeys.Clear();
		}

		//	名前解析
		void SetBaseName( string name )
		{
			// A comma-free name such as "ab1" splits off its last character as the key, giving
			// diffBaseName "ab", keys ["1"] and diffName "ab,1".
			BaseName = name;
			(diffBaseName, baseKey) = GetDiffBaseName( name );
			diffKeys.Clear();
			diffKeys.Add( baseKey );
			diffName = diffBaseName + "," + baseKey;
			BaseDiffName = diffName;
		}

		//	名前解析
		void SetDiffName( string name )
		{
			// For example, "ab,1,x" gives BaseName "ab1", diffBaseName "ab", key list ["1","x"] and
			// BaseDiffName "ab,1".
			var names = name.Split( ',' );
			BaseName = GetBaseName( name );
			diffBaseName = names[0];
			baseKey = names[1];
			diffName = name;
			BaseDiffName = names[0] + "," + names[1];
			diffKeys.Clear();
			for( int i = 1 ; i < names.Length ; i++ )
			{
				diffKeys.Add( names[i] );
			}
		}

		//	差分名を作成する
		void MakeDiffName()
		{
			// Keys ["1","x"] after "ab" give "ab,1,x"; empty keys still leave their commas.
			var sb = new StringBuilder( diffBaseName );
			foreach( var key in diffKeys )
			{
				sb.Append( ',' ).Append( key );
			}
			diffName = sb.ToString();
			isChangePattern = false;
		}
	}

	//	差分情報パーツ
	[JsonObject( "DiffParts" )]
	public class StviewDiffParts
	{
		//	選択している地方の名称
		[JsonProperty( "Name" )]
		public string Name { get; private set; } = "";
		//	登録している差分パーツ(キー＝使用名、値＝ファイル名)
		[JsonProperty( "PartsNames" )]
		public Dictionary<string, string> PartsNames { get; private set; } = new Dictionary<string, string>();
		//	選択している名称のKEY
		[JsonProperty( "Selected" )]
		public string SelectedKey { get; private set; } = "0";

		//	取得、セット(key = 差分名)
		public string this[ string partsKey ]
		{
			get
			{
				if( PartsNames.TryGetValue( partsKey, out string key ) )
				{
					return key;
				}
				//	見つからず
				return null;
			}
			// Unlike StviewDiff's indexer, a null value is stored under the key instead of
			// removing it.
			set
			{
				//	セット
				PartsNames[partsKey] = value;
			}
		}

		//	名前を設定する
		public void SetName( string name )
		{
			Name = name;
		}

		//	選択名を取得する
		public bool SetSelectedKey( string key )
		{
			// Only keys already in PartsNames can be selected; otherwise SelectedKey keeps its
			// value, "0" by default.
			if( PartsNames.ContainsKey( key ) )
			{
				SelectedKey = key;
				return true;
			}
			return false;
		}
	}
}
