/*
 * Abstract base for a game package: subclasses open it from a path with an optional password and
 * answer file lookups, existence checks, file and directory listings and timestamps, each either
 * by a full name or by a directory plus a file name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using DalraDor;

namespace DalraDor.File
{
	// パッケージベース
	public abstract class Package
	{
		public int Version { get; protected set; } = 0;
		public string packageName { get; protected set; } = "";

		//	ゲームパッケージを開く
		public abstract bool OpenPackage( string path, string password = null );

		//	ファイルを探す
		public abstract File GetFile( string name, bool searchChild = true );
		public abstract File GetFile( string dir, string filename, bool searchChild = true );

		//	ファイルはあるか
		public abstract bool IsExist( string name, bool searchChild = true );
		public abstract bool IsExist( string dir, string file, bool searchChild = true );
		
		//	ファイル一覧を返す
		public abstract HashSet<string> GetFileList( string dir, bool searchChild );
		public void GetFileList( string dir, ref HashSet<string> list, bool searchChild )
		{
			// These helpers merge the subclass's listing into the caller's set, so calls across
			// several folders gather names without duplicates.
			list.UnionWith( GetFileList( dir, searchChild ) );
		}
		//	ディレクトリ一覧を返す
		public abstract HashSet<string> GetDirectoryList( string dir, bool searchChild );
		public void GetDirectoryList( string dir, ref HashSet<string> list, bool searchChild )
		{
			list.UnionWith( GetDirectoryList( dir, searchChild ) );
		}

		//	時間情報を取得する
		public abstract DateTime GetFileTime( string name, bool searchChild = true );
		public abstract DateTime GetFileTime( string dir, string filename, bool searchChild = true );
	}

}
