/*
 * Binds a tag name (such as one of the constants below) and an optional prefix to a FolderInfo
 * data type, and forwards file reads and path queries to FileManager under that tag. It also lists
 * the files or directories of the sub entries through PackageManager, caching the last list along
 * with the flags that built it. Names are looked up in that list ignoring case and extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace DalraDor.File
{
	//	ファイルの探し方
	public class FileTag
	{
		public const string Image = "IMAGE";
		public const string Scene = "SCENE";
		public const string Config = "CONFIG";
		public const string Sound = "SOUND";
		public const string SoundTag = "SOUNDTAG";
		public const string Movie = "MOVIE";
		public const string FeScript = "FESCRIPT";
		public const string WipeMask = "WIPE";
		public const string ParticleTex = "PARTICLETEX";
		public const string EmotionTable = "EMOTIONTABLE";
		public const string Table = "TABLE";
		public const string Python = "PYTHON";
		public const string CSharp = "CSHARP";


		public string TagName { get; private set; }
		public string PrefixName { get; private set; }
		public string Extension => dataType.ext;

		//	探し方のフラグ
		[Flags]
		public enum Search
		{
			/// <summary>
			/// ChildFolder searches child folders, Directory lists directories instead of files,
			/// and DontSort keeps PackageManager's order.
			/// </summary>
			ChildFolder = 1,
			Directory = 2,
			DontSort = 4,
		}

		//	探し方
		Search currentSearchState = default;
		//	ファイルリスト
		List<string> fileList = null;
		//	カテゴリ内格納ディレクトリ情報
		FolderInfo.DataType dataType;

		public FileTag( string tagName, string prefixName = "" )
		{
			TagName = tagName;
			PrefixName = prefixName;
			// Captured once, so FileManager's table must be loaded before construction; an unknown
			// tag falls back to the default entry.
			dataType = FileManager.Instance.FindDataType( tagName );
		}

		//	ファイルの読み込み
		public string ReadFile( string fileName )
		{
			return FileManager.Instance.ReadString( TagName, fileName );
		}

		//	ファイルパスを作成
		public string GetFilePath( string fileName )
		{
			return FileManager.Instance.GetFilePath( TagName, fileName );
		}

		//	フルパスを作成
		public string GetFileFullPath( string fileName )
		{
			return FileManager.Instance.GetFileFullPath( TagName, fileName );
		}

		//	ファイルの時間情報
		public DateTime GetFileTime( string fileName )
		{
			return FileManager.Instance.GetFileTime( TagName, fileName );
		}

		public string GetReferenceDirectory()
		{
			if( dataType == null ) return null;
			var prefix = PrefixName;
			// A copy is passed because FindSubInfo may append the extension, which must not change
			// PrefixName.
			var info = dataType.FindSubInfo( ref prefix );
			return info?.path;
		}
		
		//	ファイル群を集める
		public List<string> GetFiles( Search state = default )
		{
			// リストがあり、探し方が同じなら応答
			if( fileList != null && currentSearchState == state )
			{
				// The cached list object itself is returned and is refilled in place by a later
				// call with other flags, so a caller's reference changes with it.
				return fileList;
			}
			if( fileList == null )
			{
				fileList = new List<string>();
			}

			fileList.Clear();

			currentSearchState = state;
			foreach( var subInfo in dataType.sub )
			{
				AddFileEntry( fileList, subInfo, state );
			}

			if( !state.HasFlag( Search.DontSort ) )
			{
				fileList.Sort();
			}

			return fileList;
		}

		//	prefix 以下を全て取り出す
		public List<string> GetPrefixFiles( string prefix, Search state = default )
		{
			var fileList = new List<string>();
			
			// FindPrefix needs an exact prefix match, unlike the longest-prefix match for file
			// names; a fresh list is built on every call.
			var subInfo = dataType.FindPrefix( prefix );
			if( subInfo != null )
			{
				AddFileEntry( fileList, subInfo, state );
			}

			if( !state.HasFlag( Search.DontSort ) )
			{
				fileList.Sort();
			}
			return fileList;
		}

		void AddFileEntry( List<string> list, FolderInfo.SubInfo subInfo, Search state )
		{
			var dir = subInfo.path;
			var child = state.HasFlag( Search.ChildFolder );
			IReadOnlyCollection<string> work;
			if( !state.HasFlag( Search.Directory ) )
			{
				work = PackageManager.Instance.GetFileList( dir, child );
			}
			else
			{
				work = PackageManager.Instance.GetDirectoryList( dir, child );
			}
			list.AddRange( work );
		}
		
		//	存在しているファイル名で探す
		public string GetExistFile( string fileName )
		{
			// Reuses the flags of the last GetFiles call, none at first.
			var nameList = GetFiles( currentSearchState );

			var name = fileName.ToLower();
			foreach( var path in nameList )
			{
				// Compares without extension and in lower case, so "Bg01" matches
				// "image/bg/bg01.png"; the name passed in should carry no extension, and the first
				// match in list order wins.
				var checkName = Path.GetFileNameWithoutExtension( path ).ToLower();
				if( checkName == name )
				{
					return path;
				}
			}
			return null;
		}
		public string GetExistFile( string[] files )
		{
			foreach (var file in files)
			{
				var found = GetExistFile( file );
				if (found != null) return found;
			}
			return null;
		}
	}
}
