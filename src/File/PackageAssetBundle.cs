/*
 * Exposes a Unity AssetBundle as a Package by building an in-memory index of its asset names when
 * it is opened, then answering every lookup from that index. OpenPackage lowercases each asset
 * name, cuts a shared three-level prefix from its folder, registers that folder and its parents
 * through MakeFolder, and files the leaf name under the folder key. IsExist, GetFile, GetFileList
 * and GetDirectoryList all go through GetSearchFolderList, which takes the requested folder and,
 * if asked, every key below it. GetFile puts the cut prefix back to load an asset by its full
 * bundle path, so baseFolder and fileList must always describe the bundle currently open.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DalraDor.File
{
    /// <summary>
    ///  Package 基底クラスをAssetBundle ファイルに対応したクラス。
    /// </summary>
    public class PackageAssetBundle : Package
    {
        /// <summary>
        /// The open bundle, null until OpenPackage succeeds. A later OpenPackage and the finalizer
        /// both unload it with Unload(true).
        /// </summary>
        private AssetBundle assetBundle = null;
        /// <summary>
        /// Maps a folder key to the lowercased file names directly in it. Keys are '/'-separated,
        /// relative to baseFolder, and have no leading or trailing '/'. The root is the empty
        /// string, and every parent of a key is also a key, which GetSearchFolderList relies on.
        /// </summary>
        Dictionary<string, HashSet<string>> fileList = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Prefix cut from every asset's folder, ending in '/'. It stays empty until the first
        /// asset with at least three folder levels is seen.
        /// </summary>
        private string baseFolder = "";

        ~PackageAssetBundle()
        {
            if ( assetBundle != null )
            {
                // The bundle may only be unloaded on the main thread.
                var bundle = assetBundle;
                // The bundle is copied into a local so the queued action still holds it after this
                // object is gone. Unload(true) also unloads the objects that were loaded from it.
                FinalizeQueue.Add( () => bundle.Unload( true ) );
            }
        }


        /// <summary>
        /// 引数のファイル名、パスからパッケージを開く
        /// </summary>
        /// <param name="path">アーカイブファイルのパス</param>
        /// <returns>成否</returns>
        public override bool OpenPackage( string path , string password = null )
        {
            //存在する場合は閉じる。前のバンドルの一覧も捨てる。
            if ( assetBundle != null )
            {
                // Unload(true) also unloads objects already taken from the previous bundle.
                assetBundle.Unload( true );
            }
            // All index state is reset before loading, so nothing from an earlier bundle survives
            // a failed open. Version stays 0 unless a @version file is found.
            fileList.Clear();
            baseFolder = "";
            Version = 0;

            // On failure LoadFromFile gives null, the index stays empty and the method returns
            // false.
            assetBundle = AssetBundle.LoadFromFile( path );
            if ( assetBundle != null )
            {
                // The root key is created even when every asset sits in a subfolder, so a lookup
                // with an empty dir still finds a key.
                if ( !fileList.ContainsKey( "" ) )
                {
                    fileList.Add( "" , new HashSet<string>() );
                }
                string[] fileNames = assetBundle.GetAllAssetNames();
                foreach ( string eachFile in fileNames )
                {
                    // Lowercasing here lets IsExist and GetFile match without regard to case,
                    // because they lowercase the query too.
                    string filename = eachFile.ToLower();
                    string dirPath = Path.GetDirectoryName( filename );
                    string rawpath = dirPath.Replace( '\\' , '/' );

                    //ベースディレクトリが未確定の場合はルートから３番目の階層を取得して
                    //それをベースディレクトリにする。
                    if ( baseFolder.Length == 0 )
                    {
                        // Example: "assets/bundles/ui/bgm/town/a.ogg" has the folder
                        // "assets/bundles/ui/bgm/town" and gives baseFolder "assets/bundles/ui/".
                        // Names seen before the first such name keep their whole folder as their
                        // key.
                        string[] folders = rawpath.Split( '/' );
                        if ( folders.Length >= 3 )
                        {
                            baseFolder = folders[0] + "/" + folders[1] + "/" + folders[2] + "/";
                        }
                    }

                    //もしベースディレクトリが有効ならそれを削除する
                    //これによりアセットバンドル名以下から名前が取得できる
                    if ( baseFolder.Length > 0 )
                    {
                        // The prefix is removed by length alone. Continuing the example,
                        // "assets/bundles/ui/bgm/town" becomes "bgm/town". "assets/bundles/ui" has
                        // 17 characters, fewer than the 18 of baseFolder, so it becomes the root
                        // key "".
                        if ( rawpath.Length > baseFolder.Length )
                        {
                            rawpath = rawpath.Remove( 0 , baseFolder.Length );
                        }
                        else
                        {
                            rawpath = "";
                        }
                    }

                    // This must run before the lookup below, which indexes fileList[rawpath] and
                    // throws if the key is missing.
                    MakeFolder( rawpath );

                    string name  = Path.GetFileName( filename );        //ファイル名取得
                    HashSet<string> filelist = fileList[rawpath];
                    filelist.Add( Path.GetFileName( name ) );
                }

                //バージョンファイルが存在する場合はバージョン番号を設定する（vup.10134
                File file = GetFile( "@version" , true );
                // GetDirectoryName of "@version" is empty, so the root and every folder are
                // searched, and the first folder holding the file supplies the version. int.Parse
                // throws on text that is not an integer, which makes OpenPackage throw.
                if ( file != null )
                {
                    string line = file.ReadString();
                    Version = int.Parse( line );
                }
            }

            return assetBundle != null;
        }

        //アセットバンドルでファイルを出力した場合ルート部分にフォルダ作成時に設定したフォルダが復活する。
        //なので各フォルダの親フォルダをつくるようにして対応。
        private void MakeFolder( string dir )
        {
            string[] paths = dir.Split( '/' );

            for ( int i = 0 ; i < paths.Length ; i++ )
            {
                string checkPath = paths[0];
                for ( int b = 1 ; b <= i ; b++ ) checkPath += ( "/" + paths[b] );

                if ( !fileList.ContainsKey( checkPath ) )
                {
                    fileList.Add( checkPath , new HashSet<string>() );
                }

            }
        }

        /// <summary>
        /// フルパスを引数に対象ファイルを開ける
        /// 該当ファイルがない場合はNULLを返す
        /// </summary>
        /// <param name="name">目的ファイルのフルパス</param>
        /// <param name="searchChild">子フォルダも探索にふくめるかのフラグ</param>
        /// <returns>探したファイル</returns>
        public override File GetFile( string name , bool searchChild = true )
        {
            // For "bgm/town/a.ogg" this gives dir "bgm/town" and file "a.ogg". Backslashes become
            // '/' to match the index keys.
            string dirname = Path.GetDirectoryName( name ).Replace( '\\' , '/' );
            string filename = Path.GetFileName( name );
            return GetFile( dirname , filename , searchChild );
        }

        /// <summary>
        /// ファイル名とそのファイルが存在するフォルダを指定してファイルを探す。
        /// フォルダのパスはパッケージ時//がデリミタになる
        /// </summary>
        /// <param name="dir">対象のディレクトリ</param>
        /// <param name="filename">対象のファイル名</param>
        /// <param name="searchChild">子フォルダも探索にふくめるかのフラグ</param>
        /// <returns></returns>
        public override File GetFile( string dir , string filename , bool searchChild = true )
        {
            // IsExist lowercases its own copies, so this guard and the search below agree on case.
            if ( IsExist( dir , filename , searchChild ) == false )
                return null;

            dir = dir.ToLower();
            filename = filename.ToLower();
            List<string> folders = GetSearchFolderList( dir , searchChild );

            // Folders are tried in the order GetSearchFolderList returns them, and the first one
            // holding the name wins. With searchChild set, the key enumeration order of fileList
            // decides between same-named files in different subfolders.
            foreach ( var checkFolder in folders )
            {
                HashSet<string> filelist = fileList[checkFolder];
                if ( filelist.Contains( filename ) == true )
                {
                    // The bundle stores assets under their full path, so the trimmed prefix is put
                    // back. A root file has no folder between them.
                    string checkFile = baseFolder + ( checkFolder.Length > 0 ? checkFolder + "/" : "" ) + filename;
                    // Example: folder "bgm/town" and name "a.ogg", with baseFolder
                    // "assets/bundles/ui/", load "assets/bundles/ui/bgm/town/a.ogg".
                    return new FileAssetBundle( checkFile , assetBundle );
                }
            }

            return null;
        }

        /// <summary>
        /// フルパスを引数に対象ファイルを開ける
        /// 該当ファイルがない場合はNULLを返す
        /// 子ディレクトリの情報も使用するのでファイル数が多い場合は
        /// 多少処理が消えるかも
        /// </summary>
        /// <param name="name">目的ファイルのフルパス</param>
        /// <param name="searchChild">子フォルダも探索にふくめるかのフラグ</param>
        /// <returns>存在有無</returns>
        public override bool IsExist( string name , bool searchChild = true )
        {
            string dirname = Path.GetDirectoryName( name ).Replace( '\\' , '/' );
            string filename = Path.GetFileName( name );
            return IsExist( dirname , filename , searchChild );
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
            // The query is lowercased to match the index built by OpenPackage. An unknown dir
            // gives an empty folder list, and the result is false.
            dir = dir.ToLower();
            file = file.ToLower();

            List<string> folders = GetSearchFolderList( dir , searchChild );

            foreach ( var checkFolder in folders )
            {
                HashSet<string> filelist = fileList[checkFolder];
                if ( filelist.Contains( file ) == true )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// ディレクトリ名と検索対象が子も含めるかどうかを指定してファイルを検索するためのリストを取得する。
        /// </summary>
        /// <param name="dir">検索対象のディレクトリ。先頭と後尾のフォルダ指定子は除去しておくこと</param>
        /// <param name="searchChild">子ディレクトリを含めるかどうか</param>
        /// <returns>取得できた検索用ディレクトリ リスト</returns>
        private List<string> GetSearchFolderList( string dir , bool searchChild )
        {
            List<string> folderList = new List<string>();

            // A dir that is not a key returns an empty list, so callers report nothing found
            // instead of indexing fileList with a missing key.
            if ( fileList.ContainsKey( dir ) )
            {
                folderList.Add( dir );

                //サブディレクトリ置きフォルダ配下のファイルというのは、
                //置きフォルダの文字形で始まるサブディレクトリの事なので
                //文字数で検索すればよい。
                if ( searchChild )
                {
                    // The appended '/' keeps "bgmx" from matching dir "bgm", and the length test
                    // drops dir itself, which is already first. For dir "" every non-root key is
                    // added.
                    string dirString = dir;
                    if ( dir != "" ) dirString += "/";
                    int dirLength = dirString.Length;
                    foreach ( var checkDirKey in fileList.Keys )
                    {
                        if ( checkDirKey.Length > dirLength )
                        {
                            if ( checkDirKey.StartsWith( dirString ) )
                            {
                                folderList.Add( checkDirKey );
                            }
                        }
                    }
                }
            }

            return folderList;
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
            dir = dir.ToLower();
            // This local set hides the field of the same name, so the index is read below as
            // this.fileList.
            HashSet<string> fileList = new HashSet<string>();

            List<string> folderList = GetSearchFolderList( dir , searchChild );

            //辞書情報のディレクトリ名が返して所属ファイルをHashに入れ込む
            //その際にdirで指定したディレクトリ以下のパスは除去する
            int dirLength = dir.Length;
            foreach ( var checkFolder in folderList )
            {
                string folder = "";
                // Paths are made relative to dir. For dir "bgm", folder "bgm/town" gives "town/",
                // and the +1 drops the '/'. For dir "", the folder is kept whole.
                if ( checkFolder.Length > dirLength )
                {
                    folder = ( dirLength > 0 ) ? checkFolder.Remove( 0 , dirLength + 1 ) : checkFolder;
                }
                if ( folder.Length > 0 )
                {
                    folder += "/";
                }

                foreach ( var checkFile in this.fileList[checkFolder] )
                {
                    fileList.Add( folder + checkFile );
                }
            }

            return fileList;
        }
        /// <summary>
        /// 保有ファイルのリストから指定されたリストにあたるディレクトリのリストを作成する。
        /// 検索対象に子フォルダのディレクトリを含めるかのオプションあり。（フォルダに依存しないため）
        /// GetFileListはフルパスでやる
        /// ファイル名は小文字で統一する
        /// </summary>
        /// <param name="dir">比較させたい文字列。空文字の場合は全保有ファイルとリストが作成される</param>
        /// <param name="searchChild">子フォルダのファイルを検索に含めるかのフラグ</param>
        /// <returns>探したファイルのリスト</returns>
        public override HashSet<string> GetDirectoryList( string dir , bool searchChild )
        {
            HashSet<string> directoryList = new HashSet<string>();

            // Children are always gathered, then filtered. Each result is relative to dir: for dir
            // "bgm", "bgm/town/a" gives "town/a". With searchChild false, only folders directly in
            // dir are kept. dir is matched as given, not lowercased.
            int depth = ( dir.Length > 0 ) ? dir.Split( '/' ).Length : 0;
            List<string> folderList = GetSearchFolderList( dir , true );
            foreach ( var checkFolder in folderList )
            {
                string[] dirs = checkFolder.Split( '/' );
                if ( searchChild )
                {
                    if ( checkFolder.Length > dir.Length )
                    {
                        // For dir "bgm" the depth is 1, so "bgm/town/night" splits into three
                        // parts, and parts 1 and 2 join into "town/night".
                        directoryList.Add( string.Join( "/" , dirs , depth , dirs.Length - depth ) );
                    }
                }
                else
                {
                    // Only folders one level below dir pass. For dir "bgm", "bgm/town" has two
                    // parts and gives "town", while dir itself fails the length test.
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

            // Returns DateTime.MinValue for every name, the same value used for a missing file.
            // PackageManager.GetFileTime passes it on whenever IsExist selects this package.
            return System.DateTime.MinValue;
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
            
            // Like the overload above, this overload looks up no time in the bundle.
            return System.DateTime.MinValue;
        }
    }
}
