/*
 * Treats a folder on disk as a Package, asking the file system on every call instead of keeping an
 * index. OpenPackage only records the root in Folder, and the other methods build paths as Folder
 * + "/" + a relative path. GetFile, IsExist(dir, file) and GetFileTime share GetSearchFolderList,
 * which walks existing directories depth-first. GetFileList and GetDirectoryList share
 * GetChildDirectoryList. Version is int.MaxValue, so in PackageManager's sorted list these folders
 * are searched before archives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DalraDor.File
{
    /// <summary>
    /// フォルダそのものをパッケージとして扱う
    /// </summary>
    public class PackageRawFile : Package
    {
        /// <summary>
        /// Root folder set by OpenPackage; it is null until then.
        /// </summary>
        private string Folder;
        /// <summary>
        /// コンストラクタ。バージョンを初期化している
        /// </summary>
        public PackageRawFile()
        {
            Version = int.MaxValue;                 //最上位のフォルダにおくので任意のファイルを上書き可能にする必要があるのでバージョンは最大にしておく
        }

        public override bool OpenPackage( string path , string password = null )
        {
            // The path is stored without checking that it exists, so this call returns true. A
            // missing folder makes every lookup find nothing, because each one checks existence on
            // disk.
            Folder = path;
            return true;
        }

        /// <summary>
        /// フルパスを引数に対象ファイルを開ける
        /// 該当ファイルがない場合はNULLを返す
        /// </summary>
        /// <param name="name">目的ファイルのフルパス</param>
        /// <param name="searchChild">子フォルダも探索にふくめるかのフラグ</param>
        /// <returns>ストリームを持ったFileクラス</returns>
        public override File GetFile( string name , bool searchChild = true )
        {
            // For "bgm/a.ogg" this gives dir "bgm" and file "a.ogg".
            string dirname = Path.GetDirectoryName( name ).Replace( '\\' , '/' );
            string filename = Path.GetFileName( name );
            return GetFile( dirname , filename , searchChild );
        }

        /// <summary>
        /// ファイル名とそのファイルが存在するフォルダを指定してファイルを探す。
        /// フォルダのパスはパッケージ時/ がデリミタになる
        /// </summary>
        /// <param name="dir">対象のディレクトリ</param>
        /// <param name="filename">対象のファイル名</param>
        /// <param name="searchChild">子フォルダも探索にふくめるかのフラグ</param>
        /// <returns></returns>
        public override File GetFile( string dir , string filename , bool searchChild = true )
        {
            // Names reach the file system as given, without lowercasing, so the platform's file
            // system decides whether case matters.
            List<string> folders = new List<string>();
            GetSearchFolderList( dir , searchChild , ref folders );

            foreach ( var checkFolder in folders )
            {
                // Folders are checked in the order GetSearchFolderList added them: dir first, then
                // each subfolder depth-first. The first hit wins.
                string checkPath = Folder + "/" + checkFolder + "/" + filename;
                if ( System.IO.File.Exists( checkPath ) == true )
                {
                    // FileRaw receives the containing folder and the file name separately.
                    checkPath = Folder + "/" + checkFolder;
                    return new FileRaw( checkPath , filename );
                }
            }

            return null;
        }

        /// <summary>
        /// フルパスを引数に対象ファイルの存在を調べる
        /// </summary>
        /// <param name="name">目的ファイルのフルパス</param>
        /// <param name="searchChild">子フォルダも探索にふくめるかのフラグ</param>
        /// <returns>存在有無</returns>
        public override bool IsExist( string name , bool searchChild = true )
        {
            // Only this exact path is checked, and searchChild does not widen it. For a name in a
            // subfolder, dir is first in GetFile's search list, so GetFile tries the same path
            // first.
            string checkPath = Folder + "/" + name;
            return System.IO.File.Exists( checkPath );
        }

        /// <summary>
        /// 該当パスに設定内のファイルが存在するかを調べる
        /// </summary>
        /// <param name="dir">検索対象のディレクトリ名</param>
        /// <param name="file">ファイル名</param>
        /// <param name="searchChild">子フォルダも探索にふくめるかのフラグ</param>
        /// <returns>存在有無</returns>
        public override bool IsExist( string dir , string file , bool searchChild = true )
        {
            List<string> folders = new List<string>();
            GetSearchFolderList( dir , searchChild , ref folders );

            foreach ( var checkFolder in folders )
            {
                string checkPath = Folder + "/" + checkFolder + "/" + file;
                if ( System.IO.File.Exists( checkPath ) == true )
                    return true;
            }

            return false;
        }


        /// <summary>
        /// ディレクトリ名と検索対象が子も含めるかどうかを指定してファイルを検索するためのリストを取得する。
        /// </summary>
        /// <param name="dir">検索対象のディレクトリ。先頭と後尾のフォルダ指定子は除去しておくこと</param>
        /// <param name="searchChild">子ディレクトリを含めるかどうか</param>
        /// <param name="arr">取得できた検索用ディレクトリ リスト</param>
        private void GetSearchFolderList( string dir , bool searchChild , ref List<string> arr )
        {
            // A dir that does not exist adds nothing, so callers find no file.
            string dirpath = Folder + "/" + dir;
            if ( Directory.Exists( dirpath ) )
            {
                arr.Add( dir );
                if ( searchChild )
                {
                    //子ディレクトリの探索
                    foreach ( var child in Directory.EnumerateDirectories( dirpath ) )
                    {
                        // Child keys are built as dir + "/" + leaf name, so "bgm" gives
                        // "bgm/town", and the recursion visits in pre-order.
                        GetSearchFolderList( dir + "/" + Path.GetFileName( child ) , searchChild , ref arr );
                    }
                }
            }
        }

        /// <summary>
        /// This adds dir and, unless childOnly is set, every descendant. With childOnly true, dir
        /// and the folders directly in it are added.
        /// </summary>
        private void GetChildDirectoryList( string dir , ref List<string> list ,bool childOnly )
        {
            string fullDir;
            // An empty or null dir means the root. A null Folder then becomes "", a relative path
            // for Directory.Exists.
            if ( string.IsNullOrEmpty( dir ) )
            {
                fullDir = ( Folder == null ) ? "" : Folder;
            }
            else
            {
                fullDir = Folder + "/" + dir;
            }

            if ( !Directory.Exists( fullDir ) )
            {
                return;
            }

            //自分を追加
            list.Add( dir.Replace( '\\' , '/' ) );

            //子ディレクトリの探索
            int prefixLength = fullDir.Length + 1;
            // EnumerateDirectories returns paths that start with fullDir and a separator, so
            // removing fullDir.Length + 1 characters leaves the leaf name. For Folder "/data" and
            // dir "bgm", "/data/bgm/town" loses 10 characters to give "town", and childDir becomes
            // "bgm/town".
            foreach ( var child in Directory.EnumerateDirectories( fullDir ) )
            {
                string childDir;
                if ( string.IsNullOrEmpty( dir ) )
                {
                    childDir = child.Remove( 0 , prefixLength );
                }
                else
                { 
                    childDir = dir + "/" + child.Remove( 0 , prefixLength );
                }
                // With childOnly set, each child is added without descending. Otherwise the
                // recursive call adds the child and everything below it.
                if ( !childOnly )
                {
                    GetChildDirectoryList( childDir , ref list ,false );
                }
                else
                {
                    list.Add( childDir.Replace( '\\' , '/' ) );
                }
            }
        }

        /// <summary>
        /// 保有ファイルのリストから指定されたリストにあたるファイルのリストを作成する。
        /// 検索対象に子フォルダのファイルを含めるかのオプションあり
        /// dirに空文字を渡した場合はバージョンフォルダ以下のファイルをリストアップする。
        /// GetFileListはフルパスでやる
        /// ファイル名は小文字で統一する
        /// </summary>
        /// <param name="dir">比較させたい文字列。空文字の場合は全保有ファイルとリストが作成される</param>
        /// <param name="searchChild">子フォルダのファイルを検索に含めるかのフラグ</param>
        /// <returns>探したファイルのリスト</returns>
        public override HashSet<string> GetFileList( string dir , bool searchChild )
        {
            HashSet<string> fileList = new HashSet<string>();

            List<string> folderList = new List<string>();
            // searchChild true passes childOnly false, which collects dir and all its descendants.
            // A missing dir leaves the list empty, and the result is empty.
            if ( searchChild )
            {
                GetChildDirectoryList( dir , ref folderList , !searchChild );
            }
            else
            {
                //子供は取得しない場合は特定のフォルダだけみて終了。ここでチェックは行っている。
                //フォルダが見つからない場合は空のリストを返して終了
                string checkDirPath = Folder + "/" + dir;
                if ( Directory.Exists( checkDirPath ) )
                {
                    folderList.Add( dir );
                }
                else
                {
                    return fileList;
                }
            }

            int prefixDirLength = dir.Length;
            foreach(var checkDir in folderList)
            { 
                //ファイルリスト取得前にどのフォルダから取得したのかわかるように
                //dir分の名前を取得する。
                string parentDir = Folder + "/" + checkDir;
                // GetFiles returns full paths, and only the leaf name is kept below.
                string[] fileArray = Directory.GetFiles( parentDir );

                string localDir = "";
                // For dir "bgm", folder "bgm/town" gives "town/". With dir empty, the folder is
                // kept whole.
                if ( checkDir.Length > prefixDirLength )
                {
                    localDir = ( prefixDirLength > 0 ) ? checkDir.Remove( 0 , prefixDirLength+ 1 ) : checkDir;
                }
                if ( localDir.Length > 0 )
                {
                    localDir += "/";
                }
                //辞書情報のディレクトリ名が返して所属ファイルをHashに入れ込む
                //その際にdirで指定したディレクトリ以下のパスは除去する
                foreach ( var checkFile in fileArray )
                { 
                    // Only the file name is lowercased; localDir keeps the folder's case as found
                    // on disk.
                    string rawName = Path.GetFileName( checkFile ).ToLower();
                    fileList.Add( localDir+ rawName );
                }
            }

            return fileList;
        }


        /// <summary>
        /// 保有ファイルのリストから指定されたリストにあたるディレクトリのリストを作成する。
        /// 検索対象に子フォルダのディレクトリを含めるかのオプションあり
        /// </summary>
        /// <param name="dir">比較させたい文字列。空文字の場合は全保有ファイルとリストが作成される</param>
        /// <param name="searchChild">子フォルダのファイルを検索に含めるかのフラグ</param>
        /// <returns>探したファイルのリスト</returns>
        public override HashSet<string> GetDirectoryList( string dir , bool searchChild )
        {
            HashSet<string> directoryList = new HashSet<string>();

            List<string> folderList = new List<string>();
            // Each result is relative to dir. With searchChild false, only folders directly in dir
            // are kept.
            int depth = ( dir.Length > 0 ) ? dir.Split( '/' ).Length : 0;
            // childOnly is !searchChild, so a non-recursive call gathers only dir and its direct
            // children, which the depth test below keeps.
            GetChildDirectoryList( dir , ref folderList , !searchChild );

            foreach ( var checkFolder in folderList )
            {
                string[] dirs = checkFolder.Split( '/' );
                if ( searchChild )
                {
                    if ( checkFolder.Length > dir.Length )
                    {
                        // For dir "bgm" (depth 1), "bgm/town/night" joins parts 1 and 2 into
                        // "town/night".
                        directoryList.Add( String.Join( "/" , dirs , depth , dirs.Length - depth ) );
                    }
                }
                else
                {
                    // For dir "" the depth is 0, so a direct child such as "bgm" splits into one
                    // part and is kept whole. The entry for dir itself fails the length test.
                    if ( checkFolder.Length > dir.Length && dirs.Length == depth + 1 )
                    {
                        directoryList.Add( dirs[depth] );
                    }
                }
            }

            return directoryList;
        }


        /// <summary>
        /// 名前を指定して該当ファイルの更新日付を取得する。
        /// </summary>
        /// <param name="name">目的ファイルのフルパス</param>
        /// <param name="searchChild">子フォルダも探索にふくめるかのフラグ</param>
        /// <returns>探したファイル更新日。ない場合はDate.MinValueを返す</returns>
        public override System.DateTime GetFileTime( string name , bool searchChild = true )
        {
            string dirname = Path.GetDirectoryName( name ).Replace('\\','/');
            string filename = Path.GetFileName( name );
            return GetFileTime( dirname , filename , searchChild );
        }

        /// <summary>
        /// ファイル名とそのファイルが存在するフォルダを指定してファイルの更新日を取得する。
        /// フォルダのパスはパッケージ時/ がデリミタになる
        /// </summary>
        /// <param name="dir">対象のディレクトリ</param>
        /// <param name="filename">対象のファイル名</param>
        /// <param name="searchChild">子フォルダも探索にふくめるかのフラグ</param>
        /// <returns></returns>
        public override System.DateTime GetFileTime( string dir , string filename , bool searchChild = true )
        {
            List<string> folders = new List<string>();
            // This uses the same folder search as GetFile, so the time belongs to the file GetFile
            // would return for these arguments.
            GetSearchFolderList( dir , searchChild , ref folders );

            foreach ( var checkFolder in folders )
            {
                string checkPath = Folder + "/" + checkFolder + "/" + filename;
                if ( System.IO.File.Exists( checkPath ) == true )
                {
                    checkPath = Folder + "/" + checkFolder;

                    //コンストラクタで取得したフルパスから作成
                    FileRaw file = new FileRaw( checkPath , filename );
                    string fullpath = file.ToFullPath();
                    // GetLastWriteTime returns local time. DateTime.MinValue is returned when no
                    // folder holds the file.
                    return System.IO.File.GetLastWriteTime(fullpath);
                }
            }

            return System.DateTime.MinValue;
        }

    }
}
