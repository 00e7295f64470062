/*
 * Presents a zip archive, read through SharpZipLib, as a Package. OpenPackage lists every file
 * entry once into fileList, keyed by lowercased '/'-separated folder with parents registered by
 * MakeFolder, and records which separator the archive's entry names use. Lookups and listings
 * consult only that index through GetSearchFolderList. GetFile and GetFileTime then rebuild the
 * entry name with ToZipPath and ask the archive for that entry. The archive stays open in zipFile
 * until another OpenPackage or the finalizer closes it.
 */
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace DalraDor.File
{
    /// <summary>
    /// ZIPファイルをPackageとして扱う
    /// ICSharpCode.SharpZipLib
    /// </summary>
    public class PackageZip : Package
    {
        /// <summary>
        /// The open archive. GetFile and GetFileTime return nothing while it is null.
        /// </summary>
        private ZipFile zipFile = null;
        /// <summary>
        /// Maps a folder key to the lowercased file names directly in it. Keys use '/', the root is
        /// "", and every parent of a key is also a key.
        /// </summary>
        Dictionary<string, HashSet<string>> fileList = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Becomes true at the first entry name that contains a separator; after that
        /// zipFolderSeparatorChar is not changed for this archive.
        /// </summary>
        private bool changeZipFolderSeparator = false;
        /// <summary>
        /// The separator found in the entry names. ToZipPath uses it to turn '/' back into the
        /// archive's form. When no entry has a separator only the root key exists, so ToZipPath
        /// never sees a '/' to replace.
        /// </summary>
        private char zipFolderSeparatorChar;

        /// <summary>
        /// 引数のファイル名、パスからパッケージを開く
        /// </summary>
        /// <param name="path">アーカイブファイルのパス</param>
        /// <returns>成否</returns>
        public override bool OpenPackage( string path , string password = null )
        {
            //存在する場合は閉じる。前のアーカイブの一覧も捨てる。
            if ( zipFile != null )
            {
                // The previous archive is closed and all index state cleared before the new one is
                // read, so a reopen starts clean.
                zipFile.Close();
                zipFile = null;
            }
            fileList.Clear();
            changeZipFolderSeparator = false;
            Version = 0;

            packageName = path;

            //開いて中にあるファイル一覧を取得する
            zipFile = new ZipFile( path );
            if ( zipFile != null )
            {
                //パスが必要かどうか
                if ( password != null )
                {
                    // The password stays on the ZipFile for the GetInputStream calls that GetFile
                    // makes later.
                    zipFile.Password = password;
                }

                if ( !fileList.ContainsKey( "" ) )
                {
                    // The root key is created even when every entry sits in a folder, so a lookup
                    // with an empty dir still finds a key.
                    fileList.Add( "" , new HashSet<string>() );
                }

                foreach ( ZipEntry eachEntry in zipFile )
                {
                    // Directory entries are skipped; folders enter the index only through the
                    // paths of the files in them.
                    if ( eachEntry.IsDirectory == false )
                    {
                        //フルパスを正規化する
                        string filepath = NormalizePath( eachEntry.Name );
                        string dirPath = NormalizePath( Path.GetDirectoryName( filepath ) );

                        //フォルダ名がどっちで書かれるか確認
                        if ( !changeZipFolderSeparator )
                        { 
                            // The raw entry name is checked, not the normalized one, so the
                            // archive's own separator is recorded.
                            if ( eachEntry.Name.IndexOf('\\')>=0)
                            {
                                changeZipFolderSeparator = true;
                                zipFolderSeparatorChar = '\\';
                            }
                            else if ( eachEntry.Name.IndexOf( '/' ) >=0 )
                            {
                                changeZipFolderSeparator = true;
                                zipFolderSeparatorChar = '/';
                            }
                        }

                        // This must run first so that fileList[dirPath] below exists.
                        MakeFolder( dirPath );

                        //フォルダ内のファイルをリストに入れ込んでいく
                        HashSet<string> filelist = fileList[dirPath];
                        filelist.Add( NormalizePath( Path.GetFileName( filepath ) ) );
                    }
                }

            }

            //バージョンファイルが存在する場合はバージョン番号を設定する（vup.10134
            File file = GetFile( "@version" , true );
            // The version is read after the loop, whether or not any entries were found.
            // "@version" has an empty folder part, so the root and every folder are searched.
            // int.Parse throws if the text is not an integer.
            if ( file != null )
            {
                string line = file.ReadString();
                Version = int.Parse( line );
            }

            return zipFile != null;
        }

        /// <summary>
        /// 各フォルダの親フォルダもリストに登録する。
        /// </summary>
        /// <param name="dir"></param>
        private void MakeFolder( string dir )
        {
            // For "bgm/town" this adds "bgm" and "bgm/town". For "" Split gives one empty part, so
            // only the root key is touched.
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
        /// デストラクタ。一応Zipファイルを閉じている
        /// </summary>
        ~PackageZip()
        {
            // Closes the archive when the object is collected.
            if ( zipFile != null )
            {
                zipFile.Close();
                zipFile = null;
            }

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
            // NormalizePath lowercases both parts and turns backslashes into '/', matching the
            // index.
            string dirname = NormalizePath( Path.GetDirectoryName( name ) );
            string filename = NormalizePath( Path.GetFileName( name ) );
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
            // dir and filename are matched as given, so direct callers must pass lowercase
            // '/'-separated names. The one-argument overload prepares them through NormalizePath.
            if ( zipFile == null )
                return null;

            //フォルダリストの中でファイルが存在するかを確認する。
            List<string> folders = GetSearchFolderList( dir , searchChild );

            //エントリー名が設定されている場合は、そのエントリーからFileを作る。

            foreach ( var checkFolder in folders )
            {
                if ( fileList.ContainsKey( checkFolder ) )
                {
                    HashSet<string> filelist = fileList[checkFolder];
                    if ( filelist.Contains( filename ) == true )
                    {
                        string zipPath;
                        if ( string.IsNullOrEmpty( checkFolder ) )
                        {
                            // Root files need no folder prefix. ToZipPath lowercases and switches
                            // '/' to the archive's separator, so "bgm/a.ogg" becomes "bgm" +
                            // backslash + "a.ogg" for an archive whose names use backslashes.
                            zipPath = ToZipPath( filename ?? "" );
                        }
                        else
                        {
                            zipPath = ToZipPath( checkFolder + "/" + filename );
                        }
                        ZipEntry entry = zipFile.GetEntry( zipPath );
                        // A missing entry ends the search with null rather than trying the
                        // remaining folders.
                        if ( entry == null )
                            return null;

                        //該当エントリーが取れたら、それをパッケージのfileに
                        //入れ込んで戻す。

                        File file = null;

                        // The whole entry, entry.Size bytes, is read into a byte array and wrapped
                        // in a FileMem named by filename alone. Closing the BinaryReader also
                        // closes the entry stream.
                        System.IO.Stream instream = zipFile.GetInputStream( entry );
                        if ( instream != null )
                        {
                            BinaryReader br = new BinaryReader( instream );

                            byte[] read = br.ReadBytes( (int)entry.Size );
                            file = new FileMem( filename , read );

                            br.Close();
                        }

                        return file;
                    }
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
            string dirname = NormalizePath( Path.GetDirectoryName( name ) );
            string filename = NormalizePath( Path.GetFileName( name ) );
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
            // Lowercased to match the index; dir must already use '/'.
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

            // A dir that is not a key gives an empty list, so IsExist returns false before
            // indexing fileList.
            if ( fileList.ContainsKey( dir ) )
            {
                folderList.Add( dir );

                //サブディレクトリ置きフォルダ配下のファイルというのは、
                //置きフォルダの文字形で始まるサブディレクトリの事なので
                //文字数で検索すればよい。
                if ( searchChild )
                {
                    // The trailing '/' stops "bgmx" from matching dir "bgm", and the length test
                    // skips dir itself, which is already added. For dir "" every non-root key is
                    // included. The order follows fileList's key enumeration, and GetFile takes
                    // the first folder that holds the name.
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
                // Paths are made relative to dir. For dir "bgm", folder "bgm/town" gives "town/". For
                // dir "", the folder is kept whole.
                if ( checkFolder.Length > dirLength )
                {
                    folder = ( dirLength > 0 ) ? checkFolder.Remove( 0 , dirLength + 1 ) : checkFolder;
                }
                if ( folder.Length > 0 )
                {
                    folder += "/";
                }

                // Example: for dir "bgm", "a.ogg" in "bgm/town" is added as "town/a.ogg", and one
                // directly in "bgm" as "a.ogg".
                foreach ( var checkFile in this.fileList[checkFolder] )
                {
                    fileList.Add( folder + checkFile );
                }
            }

            return fileList;
        }

        public override HashSet<string> GetDirectoryList( string dir , bool searchChild )
        {
            HashSet<string> directoryList = new HashSet<string>();

            // Children are always gathered. Each result is relative to dir, and searchChild false
            // keeps only folders directly in dir.
            int depth = ( dir.Length > 0 ) ? dir.Split( '/' ).Length : 0;
            List<string> folderList = GetSearchFolderList( dir , true );
            foreach ( var checkFolder in folderList )
            {
                string[] dirs = checkFolder.Split( '/' );
                if ( searchChild )
                {
                    if ( checkFolder.Length > dir.Length )
                    {
                        // For dir "bgm" the depth is 1, so "bgm/town/night" yields "town/night".
                        directoryList.Add( string.Join( "/" , dirs , depth , dirs.Length - depth ) );
                    }
                }
                else
                {
                    // Only keys exactly one level below dir pass, so "bgm/town" gives "town".
                    if ( checkFolder.Length > dir.Length && dirs.Length == depth + 1 )
                    {
                        directoryList.Add( dirs[depth] );
                    }
                }
            }

            return directoryList;
        }

        private string NormalizePath( string org )
        {
            // Lowercases the path and turns every backslash into '/', the form used by all index
            // keys and names.
            return org.ToLower().Replace( '\\' , '/' );
        }
        private string ToZipPath( string path )
        {
            path = path.ToLower();
            // Turns an index path back into an entry name: lowercase, with '/' replaced by a
            // backslash when the archive's names use backslashes. GetEntry is then asked for that
            // lowercased name.
            return ( zipFolderSeparatorChar != '/' ) ? path.Replace( '/' , zipFolderSeparatorChar ) : path;
        }

        /// <summary>
        /// 名前を指定して該当ファイルの更新日付を取得する。
        /// </summary>
        /// <param name="name">目的ファイルのフルパス</param>
        /// <param name="searchChild">子フォルダも探索にふくめるかのフラグ</param>
        /// <returns>探したファイル更新日。ない場合はDate.MinValueを返す</returns>
        public override System.DateTime GetFileTime( string name , bool searchChild = true )
        {
            string dirname = NormalizePath( Path.GetDirectoryName( name ) );
            string filename = NormalizePath( Path.GetFileName( name ) );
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
            // As in GetFile, dir and filename are matched as given and must already be lowercase
            // and '/'-separated.
            if ( zipFile == null )
                return System.DateTime.MinValue;

            //フォルダリストの中でファイルが存在するかを確認する。
            List<string> folders = GetSearchFolderList( dir , searchChild );

            foreach ( var checkFolder in folders )
            {
                if ( fileList.ContainsKey( checkFolder ) )
                {
                    HashSet<string> filelist = fileList[checkFolder];
                    if ( filelist.Contains( filename ) == true )
                    {
                        string zipPath;
                        if ( string.IsNullOrEmpty( checkFolder ) )
                        {
                            zipPath = ToZipPath( filename ?? "" );
                        }
                        else
                        {
                            zipPath = ToZipPath( checkFolder + "/" + filename );
                        }
                        ZipEntry entry = zipFile.GetEntry( zipPath );
                        if ( entry == null )
                            return System.DateTime.MinValue;

                        // The time stored in the zip entry's header. DateTime.MinValue is returned
                        // when the name or the entry is not found.
                        return entry.DateTime;
                    }
                }

            }

            return System.DateTime.MinValue;
        }

    }
}
