/*
 * Lists the files in one directory that match the file name pattern taken from a path, keeping
 * them in Paths and returning how many there are.
 */
using System.Collections.Generic;
using System.IO;

namespace DalraDor.File
{
	//	ディレクトリ名探し
	public class FindFolder
	{
		//	見つけた
		List<string> paths;
		public IReadOnlyList<string> Paths => paths;
		//	フォルダ名
		public string FolderPath { get; private set; }
		//	ファイル名（ワイルドカード含む）
		public string FilePath { get; private set; }
		//	拡張子
		public string Extension { get; private set; }

		public FindFolder()
		{
		}

		//	プレフィクス探し
		public int Find( string path )
		{
			paths = new List<string>();
			
			if( string.IsNullOrEmpty( path ) )
			{
				return 0;
			}

			//	パス分解
			FolderPath = Path.GetDirectoryName( path );
			FilePath = Path.GetFileName( path );

			if (!string.IsNullOrEmpty(FilePath))
			{
				string ext = Path.GetExtension(FilePath);
				if (string.IsNullOrEmpty(ext))
				{
					// When Extension is empty the name is kept as is; an empty file part becomes
					// "*", so "data/img/" lists every file in "data/img".
					FilePath = AddExtension(FilePath);
					path = Path.Combine(FolderPath, FilePath);
				}
			}
			else
			{
				FilePath = AddExtension("*");
				path = Path.Combine(FolderPath, FilePath);
			}

			//	パスが無ければ探せない
			if( Directory.Exists( FolderPath ) )
			{
				// 指定されたパスにファイルが存在するかチェック
				paths.AddRange( Directory.EnumerateFiles( FolderPath, FilePath ) );
			}

			// Only the top directory is searched; an empty path or a missing folder gives 0 with
			// Paths empty.
			return paths.Count;
		}

		string AddExtension( string fileName )
		{
			if (string.IsNullOrEmpty(Extension))
			{
				return fileName;
			}
			return fileName + "." + Extension;
		}
	}
}
