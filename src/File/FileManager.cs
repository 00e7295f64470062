/*
 * Resolves a data type tag and a file name to a package path, then loads that file as a texture,
 * audio clip, video, string, bytes, stream, JSON object or Atx image, or reports its path, time,
 * size or comment. ReadInfoTable must succeed first: it fills folderInfo from a JSON table read
 * through PackageManager. Lookups then go through FindDataType and FindSubInfo, which pick the
 * tag's entry (or the default one) and the longest matching prefix, and may append the type's
 * extension to the name. The readers open subInfo.path + '/' + filename through
 * PackageManager.Instance.SearchFile and give null, false, 0 or another empty value on a miss.
 */
namespace DalraDor.File
{
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Video;
using DalraDor;

//	ファイルマネージャ
public class FileManager : SingletonClass<FileManager>
{
	// ログファイル
	const string ErrorLogFile = "cs_error.log";

	//	データタイプディレクトリ情報
	public FolderInfo FolderInfo => folderInfo;

	// 使用しているデータパス
	public static string CurrentDataPath { get; private set; }

	// 有効かどうか
	public bool IsEnable => folderInfo != null;

	// データ情報
	FolderInfo folderInfo = null;
	/// <summary>
	/// Fallback entry that FindDataType returns when a tag is not in the table; ReadInfoTable sets
	/// it after each successful load to the entry looked up with an empty tag.
	/// </summary>
	FolderInfo.DataType defaultDataType = null;

	// コンストラクタ
	public FileManager()
	{
		// 現在のデータパスを取得
		CurrentDataPath = PackageManager.CurrentDataPath;
	}

	// ログ書き出し
	public void Log( string str )
	{
	}

	// データ情報読み込み
	public bool ReadInfoTable( string path )
	{
		// 情報ファイルを読み込む
		using( var file = PackageManager.Instance.SearchFile( path ) )
		{
			// Returns false before any parsing, so folderInfo keeps whatever an earlier load left.
			if( file == null )
			{
				Log( "ReadInfoTable : file [" + path + "] can not read." );
				return false;
			}

			//	JSON読み込み
			var text = file.ReadString();
			if( text == null )
			{
				Log( "ReadInfoTable : read string is null" );
				return false;
			}

			// Unity
			if( Platform.IsRunningOnUnity() )
			{
				// JsonUtility fills a FolderInfo and calls its OnAfterDeserialize, which builds
				// the tag map that the lookups here rely on.
				folderInfo = JsonUtility.FromJson<FolderInfo>( text );
			}
			// Unity 以外
			else
			{
				folderInfo = Json.Deserialize<FolderInfo>( text );
			}

			// A failed parse leaves folderInfo null, so IsEnable becomes false.
			if( folderInfo == null )
			{
				Log( "ReadInfoTable : json read error" );
				return false;
			}

			// Done after folderInfo is assigned because FindDataType reads it; if no entry has an
			// empty tag, the fallback in FindDataType yields the defaultDataType already held,
			// which is null on the first load.
			defaultDataType = FindDataType( "" );
		}

		return true;
	}

	// Texture を取得
	public Texture2D ReadTexture2D( string dataType, string filename, bool texreadonly = true )
	{
		//	失敗時は null
		Texture2D tex = null;

		// FindSubInfo may add the data type's extension to filename through ref, so the path built
		// below uses the completed name; with ext "png" and a sub entry of prefix "bg" and path
		// "image/bg", "bg01" becomes "image/bg/bg01.png".
		var subInfo = FindSubInfo( dataType, ref filename );
		if( subInfo == null ) return null;

		using( var file = PackageManager.Instance.SearchFile( subInfo.path + '/' + filename ) )
		{
			if( file == null ) return null;
			// The File types shown pass texreadonly to Texture2D.LoadImage as markNonReadable, so
			// the default gives a texture that is not readable from script.
			tex = file.ReadTexture2D( texreadonly );
		}

		return tex;
	}

	// Audio の取得
	public AudioClip ReadAudio( string dataType, string filename )
	{
		//	失敗時は null
		AudioClip audio = null;

		//	Audio データベースからないか検索
		var subInfo = FindSubInfo( dataType, ref filename );
		if( subInfo == null ) return null;

		using( var file = PackageManager.Instance.SearchFile( subInfo.path + '/' + filename ) )
		{
			if( file == null ) return null;
			// For a disk file this waits until Unity's request finishes; an in-memory file gives
			// null.
			audio = file.ReadAudio();
		}

		return audio;
	}

	// Video の取得
	public bool ReadVideo( string dataType, string filename, VideoPlayer videoPlayer )
	{
		var subInfo = FindSubInfo( dataType, ref filename );
		if( subInfo == null ) return false;

		using( var file = PackageManager.Instance.SearchFile( subInfo.path + '/' + filename ) )
		{
			if( file == null ) return false;
			// The return sits inside the using block, so the File is disposed only after ReadVideo
			// has set up the player.
			return file.ReadVideo( videoPlayer );
		}
	}

	//	文字列を取得
	public string ReadString( string dataType, string filename )
	{
		//	失敗時は null
		string str = null;

		var subInfo = FindSubInfo( dataType, ref filename );
		if( subInfo == null )
		{
			return null;
		}

		var filepath = subInfo.path + '/' + filename ;
		using( var file = PackageManager.Instance.SearchFile( filepath ) )
		{
			if( file == null )
			{
				return null;
			}
			str = file.ReadString();
		}

		return str;
	}

	//	バイトデータを取得
	public byte[] ReadBytes( string dataType, string filename )
	{
		//	失敗時は null
		byte[] bytes = null;

		var subInfo = FindSubInfo( dataType, ref filename );
		if( subInfo == null ) return null;

		using( var file = PackageManager.Instance.SearchFile( subInfo.path + '/' + filename ) )
		{
			if( file == null ) return null;
			bytes = file.ReadBytes();
		}

		return bytes;
	}

	//	stream を作る
	public Stream GetStream( string dataType, string filename )
	{
		//	失敗時は null
		System.IO.Stream stream = null;

		var subInfo = FindSubInfo( dataType, ref filename );
		if( subInfo == null ) return null;

		using( var file = PackageManager.Instance.SearchFile( subInfo.path + '/' + filename ) )
		{
			if( file == null ) return null;
			// Nothing here closes the returned stream, so closing it is left to the caller.
			stream = file.GetStream();
		}

		return stream;
	}

	// JSON データを読み込む
	public T ReadJson<T>( string dataType, string filename )
	{
		//	失敗時は default
		var subInfo = FindSubInfo( dataType, ref filename );
		if( subInfo == null ) return default;

		// Any exception while opening, reading or deserializing yields default(T), so a missing
		// file and malformed JSON look the same to the caller.
		try
		{
			T result;
			using( var file = PackageManager.Instance.SearchFile( subInfo.path + '/' + filename ) )
			{
				if( file == null ) return default;
				string str = file.ReadString();
				result = Newtonsoft.Json.JsonConvert.DeserializeObject<T>( str );
			}
			return result;
		}
		catch
		{
			return default;
		}
	}

	// Atxイメージを読み込む
	public AtxImage ReadAtxImage( string dataType, string filename, bool texreadonly = true )
	{
		Stream stream = GetStream( dataType, filename );
		if( stream == null ) return null;

		var image = new AtxImage();
		// The sense is inverted here: the default texreadonly true makes IsTextureReadable false.
		image.IsTextureReadable = !texreadonly;
		if( !image.Load( stream, filename ) )
		{
			return null;
		}
		return image;
	}

	/// <summary>
	/// Reads the whole file into memory first and returns default when the file is missing or Load
	/// rejects the data.
	/// </summary>
	public T ReadAtxImage<T>( string dataType, string filename ) where T : AtxImageBase, new()
	{
		byte[] data = ReadBytes( dataType, filename );
		if( data == null ) return default;

		var image = new T();
		if( !image.Load( data, filename ) )
		{
			return default;
		}
		return image;
	}

	//	Atxイメージを読み込む
	public AtxImage ReadAtxImage( byte[] data, string filename )
	{
		if( data == null ) return null;

		var image = new AtxImage();
		if( !image.Load( data, filename ) )
		{
			return null;
		}
		return image;
	}

	/// <summary>
	/// Parses data already in memory; filename is only passed on to Load and is not looked up.
	/// </summary>
	public T ReadAtxImage<T>( byte[] data, string filename ) where T : AtxImageBase, new()
	{
		if( data == null ) return default;

		var image = new T();
		if( !image.Load( data, filename ) )
		{
			return default;
		}
		return image;
	}

	//	Atx画像のファイル部分だけの文字列を取り出す
	public string GetAtxBaseName( string fileName )
	{
		// Only the name part counts, so "dir/ab,1,2.png" gives "ab1", the first two comma fields
		// joined; a name with no comma is returned whole, extension included.
		var name = Path.GetFileName( fileName );		//	ディレクトリを除く
		//	,は無くても良い & アンダーバー区切りもある
		var work = name.Split( ',' );
		if( work.Length == 0 ) return null;
		if( work.Length == 1 ) return work[0];
		return work[0] + work[1];
	}

	public string[] GetAtxBaseNames( string fileName )
	{
		// Used as a set, so when the comma and underscore readings give the same name it appears
		// once.
		var nameList = new Dictionary<string, bool>();

		var name = GetAtxBaseName( fileName );
		if (!string.IsNullOrWhiteSpace( name ))
		{
			nameList[name] = true;
		}

		// Underscores are also read as separators, so "ab_1_2" adds "ab1" beside the literal
		// "ab_1_2".
		if (fileName.Contains("_"))
		{
			fileName = fileName.Replace( '_', ',' );	//	アンダーバー区切りも対応
			name = GetAtxBaseName( fileName );
			if (!string.IsNullOrWhiteSpace( name ))
			{
				nameList[name] = true;
			}
		}

		return nameList.Keys.ToArray();
	}

	//	ファイルパスを探す
	public string GetFilePath( string dataType, string filename )
	{
		//	失敗時は null
		var subInfo = FindSubInfo( dataType, ref filename );
		if( subInfo == null )
		{
			return null;
		}
		// Returns the file name with any appended extension, not a directory; subInfo only
		// confirms that the name matches a prefix.
		return filename;
	}

	//	フルパスを探す
	public string GetFileFullPath( string dataType, string filename )
	{
		var type = FindDataType( dataType );
		var subInfo = type?.FindSubInfo( ref filename );
		if( subInfo == null )
		{
			return null;
		}
		var path = Path.Combine( PackageManager.CurrentDataPath, subInfo.path, filename );
		// ChangeExtension replaces any extension the name had with the type's ext, unlike
		// FindSubInfo, which only adds one when it is missing; "bg01.jpg" under ext "png" ends in
		// "bg01.png".
		return Path.ChangeExtension( path, type.ext );
	}

	public DateTime GetFileTime( string dataType, string filename )
	{
		var subInfo = FindSubInfo( dataType, ref filename );
		if( subInfo == null )
		{
			// DateTime.MinValue marks a name that matches no prefix.
			return DateTime.MinValue;
		}

		var path = subInfo.path + '/' + filename;
		return PackageManager.Instance.GetFileTime( path );
	}

	//	DataType を探す
	public FolderInfo.DataType FindDataType( string dataType )
	{
		//	指定が見つからない場合はデフォルトを返す
		return folderInfo[dataType] ?? defaultDataType;
	}

	//	SubInfo を探す
	public FolderInfo.SubInfo FindSubInfo( string dataType, ref string filename )
	{
		//	指定に見つからない場合はデフォルトを返す
		var type = FindDataType( dataType );

		return type?.FindSubInfo( ref filename );
	}

	public string GetPath( string tagName, string fileName = "" )
	{
		// Unlike FindDataType there is no fallback to the default entry, so an unknown tag gives
		// null.
		var dataType = folderInfo[tagName];
		if( dataType != null )
		{
			var subInfo = dataType.FindSubInfo( ref fileName );
			if( subInfo != null )
			{
				// An empty name matches only an empty prefix, and FindSubInfo has already turned
				// it into "." plus the extension when the type has one, so this directory-only
				// branch is reached only for types without ext.
				if( string.IsNullOrEmpty( fileName ) )
				{
					return CombinePath( CurrentDataPath, subInfo.path );
				}
				return CombinePath( CurrentDataPath, subInfo.path, fileName );
			}
		}
		return null;
	}

	public static string CombinePath( params string[] paths )
	{
		for( int i = 0 ; i < paths.Length ; i++ )
		{
			// Each element is rewritten in the params array itself, backslashes to forward
			// slashes, before Path.Combine joins them.
			paths[i] = paths[i].Replace( '\\', '/' );
		}
		return System.IO.Path.Combine( paths );
	}

	// ファイルサイズを取得
	public int GetFileSize( string dataType, string filename )
	{
		//	失敗時は 0
		int size = 0;

		var subInfo = FindSubInfo( dataType, ref filename );
		if( subInfo == null ) return 0;

		using( var file = PackageManager.Instance.SearchFile( subInfo.path + '/' + filename ) )
		{
			if( file == null ) return 0;
			// A zero-length file also gives 0, so 0 alone does not mean failure.
			size = file.GetSize();
		}

		return size;
	}

	//	整理用コメントを参照する
	public string GetFileComment( string dataType, string filename )
	{
		//	見つからなければ空
		var subInfo = FindSubInfo( dataType, ref filename );
		if( subInfo == null ) return "";
		// Gives the stored comment, which may itself be null; only an unmatched name gives the
		// empty string.
		return subInfo.comment;
	}
}

}
