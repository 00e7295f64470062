/*
 * Keeps an ordered list of packages and answers file queries across them, highest Version first.
 * The constructor opens a raw-folder package at CurrentDataPath, and InitializeInstance sets that
 * path before reading Instance and then reopens the raw package at it. OpenPackage and
 * OpenPackages add archive packages, and SetRawFileDirectory adds more raw folders; each of these
 * then sorts the list by Version, newest first. SearchFile and GetFileTime stop at the first
 * package whose IsExist is true, while GetFileList and GetDirectoryList pass one set to every
 * package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DalraDor.File
{
    /// <summary>
    /// 各プラットフォームにあわせたパッケージを操作するクラスを作成して
    /// それらを操作して目的のファイルを取得するクラス
    /// </summary>
    public class PackageManager : SingletonClass<PackageManager>
    {
        /// <summary>
        /// Searched front to back, so after each sort the highest Version comes first. Raw packages
        /// have Version int.MaxValue and sort ahead of archives.
        /// </summary>
        private List<Package> PackageList = null;
        /// <summary>
        /// The raw package made in the constructor. SetPackagePath reopens it.
        /// </summary>
        private Package rawPackage = null;
        public static string CurrentDataPath {get; private set; }

        public static PackageManager InitializeInstance(string path)
        {
            // This is set before Instance is read. If Instance builds the object on first access,
            // the constructor's GetRawFilePath then already returns this path.
            CurrentDataPath = path;
            var instance = Instance;
            instance.SetPackagePath( path );
            return instance;
        }

        public PackageManager()
        {
            PackageList = new List<Package>();

            rawPackage = new PackageRawFile();          //rawファイルはパッケージを含めて全データを取得
            // GetRawFilePath returns CurrentDataPath, which is null if InitializeInstance has not
            // run. PackageRawFile.OpenPackage only stores it.
            rawPackage.OpenPackage( GetRawFilePath() , null );
            PackageList.Add( rawPackage );
        }

        public void SetPackagePath( string path )
        {
            // Only the raw package opened by the constructor follows path. Archives and other raw
            // folders keep the files they were opened at.
            rawPackage.OpenPackage( path , null );
        }

        public void SetRawFileDirectory( string rawFileFolder )
        {
            Package rawPackage = new PackageRawFile();          //rawファイルはパッケージを含めて全データを取得
            rawPackage.OpenPackage( GetDefaultBasePath() + "/" + rawFileFolder , null );
            PackageList.Add( rawPackage );
            // Sorts in descending order, since b.Version - a.Version is positive when b is newer.
            // List.Sort is not stable, so packages with equal Version, such as two raw folders,
            // have no fixed order.
            PackageList.Sort( ( a , b ) => b.Version - a.Version );
        }

        /// <summary>
        /// アーカイブファイルをパスを指定してオープンする。
        /// </summary>
        /// <param name="file">開くアーカイブファイルをファイル名以下のパス</param>
        /// <param name="sort">パッケージリスト自体のソートをする（multiOpenとかでため込むとき用。）</param>
        /// <returns>開けたら</returns>
        public bool OpenPackage( string file , string path=null, bool sort = true , string password=null )
        {
            // An explicit "" means file is already a full path, which is what OpenPackages passes.
            string basePath = (path == null) ? GetDefaultBasePath() : path;

            string extension = Path.GetExtension( file );

            Package target = null;
            // The extension alone picks the type: no extension gives an AssetBundle, ".dat" gives
            // a zip, and anything else returns false. The comparison is exact, so ".DAT" is
            // rejected.
            if ( extension.Equals( "" ) )
            {
                target = new PackageAssetBundle();
            }
            else if ( extension.Equals( ".dat" ) )
            {
                target = new PackageZip();
            }

            if ( target == null )
                return false;

            //pathが設定されていたらパッケージの上に置いて開く。
            if ( basePath != "" )
            {
                // A package that fails to open is never added to the list.
                if ( target.OpenPackage( basePath + "/" + file , password ) == false )
                    return false;
            }
            else
            {
                if ( target.OpenPackage( file??"" , password ) == false )
                    return false;
            }
            PackageList.Add( target );

            // OpenPackages passes false here and sorts once after all files are added.
            if ( sort )
                PackageList.Sort( ( a , b ) => b.Version - a.Version );

            return true;
        }


        public bool OpenPackages( string folder , string basePath = null , string password = null )
        {
            string rootPath = (basePath == null) ? GetDefaultBasePath() : basePath;
            string path = rootPath + "/" + folder;

            // GetFiles returns paths that already include path, so each is opened with an empty
            // base path. The result of each OpenPackage call is not checked, so files with other
            // extensions drop out.
            string[] files = System.IO.Directory.GetFiles( path , "*" );
            foreach ( var eachFile in files )
            {
                OpenPackage( eachFile , "" , false , password );
            }
            PackageList.Sort( (a, b) => b.Version - a.Version );

            return true;
        }

        public static string GetRawFilePath()
        {
            return CurrentDataPath;
        }

        private string GetDefaultBasePath()
        {
            // Unity's Application.dataPath, used whenever no base path is given.
            string basePath = Application.dataPath;
            return basePath;
        }

        /// <summary>
        /// 目的のファイルを保持するインスタンスを取得する。
        /// </summary>
        /// <param name="filename">探したいファイル名</param>
        /// <returns>探したファイルを保持するインスタンス。見つからない場合はnullを返す</returns>
        public File SearchFile( string filename , bool seachChild = true )
        {
            //辞書情報を上から参照し、目的のファイルがあるかを検索する
            //目的ファイルがあったら該当したリストを戻して終了する。
            foreach ( Package eachPackage in PackageList )
            {
                // IsExist picks the package and GetFile then reads from the same one, so the
                // highest-Version package holding the name wins.
                if ( eachPackage.IsExist( filename , seachChild ) == true)
                {
                    return eachPackage.GetFile( filename, seachChild );
                }
            }

            //みつからないのでnullを返す。
            return null;
        }

        /// <summary>
        /// 指定したディレクトリのファイルのリストを取得する
        /// </summary>
        /// <param name="dir">取得したいリスト</param>
        /// <param name="searchChild"></param>
        /// <returns></returns>
        public HashSet<string> GetFileList( string dir , bool searchChild = true )
        {
            HashSet<string> fileList = new HashSet<string>();

            foreach ( Package eachPackage in PackageList )
            {
                // The same set is passed by reference to every package in list order, so all
                // packages add to one HashSet.
                eachPackage.GetFileList( dir , ref fileList , searchChild );
            }

            return fileList;
        }

        /// <summary>
        /// 指定したディレクトリのファイルのリストを取得する
        /// </summary>
        /// <param name="dir">取得したいリスト</param>
        /// <param name="searchChild"></param>
        /// <returns></returns>
        public HashSet<string> GetDirectoryList( string dir , bool searchChild = true )
        {
            HashSet<string> directoryList = new HashSet<string>();

            foreach ( Package eachPackage in PackageList )
            {
                eachPackage.GetDirectoryList( dir , ref directoryList , searchChild );
            }

            return directoryList;
        }

        /// <summary>
        /// ファイル名から日時を取得する。
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="seachChild"></param>
        /// <returns></returns>
        public DateTime GetFileTime( string filename, bool seachChild = true )
        {
            //辞書情報を上から参照し、目的のファイルがあるかを検索する
            //目的ファイルがあったら該当したリストを戻して終了する。
            foreach ( Package eachPackage in PackageList )
            {
                // As in SearchFile, the time comes from the first package that has the name, even
                // when that package reports DateTime.MinValue, as PackageAssetBundle does.
                if ( eachPackage.IsExist( filename , seachChild ) == true )
                {
                    return eachPackage.GetFileTime( filename , seachChild );
                }
            }

            //みつからないのでMinValueを返す。
            return DateTime.MinValue;
        }


    }
}
