using System.IO;
using DalraDor.File;
using Xunit;

namespace DalraDor.Tests
{
	public class FileTests
	{
		[Fact]
		public void FileIsFoundByTagThroughLooseFolderAndPackagesByVersion()
		{
			Game.Run( 1 );
			var files = FileManager.Instance;
			Assert.Equal( "loose", files.ReadString( "TABLE", "override.txt" ) );    // loose files come first
			Assert.Equal( "bundle", files.ReadString( "TABLE", "order.txt" ) );      // @version 3 beats 2
			Assert.Equal( "dat", files.ReadString( "TABLE", "dat_only.txt" ) );
			Assert.Equal( "bundle", files.ReadString( "TABLE", "bundle_only.txt" ) );
			Assert.Null( files.ReadString( "TABLE", "nothing.txt" ) );
			Assert.Null( PackageManager.Instance.SearchFile( "table/nothing.txt" ) );
		}

		[Fact]
		public void PrefixPicksTheFolderAndAppendsTheExtension()
		{
			Game.Run( 1 );
			string name = "bg01";
			var sub = FileManager.Instance.FindSubInfo( "IMAGE", ref name );
			Assert.Equal( "image/bg", sub.path );
			Assert.Equal( "bg01.png", name );
			name = "ch01";
			Assert.Equal( "image", FileManager.Instance.FindSubInfo( "IMAGE", ref name ).path );
			name = "x";
			Assert.Equal( "data", FileManager.Instance.FindSubInfo( "UNKNOWN", ref name ).path );   // the "" tag is the fallback
			Assert.Null( FileManager.Instance.GetPath( "UNKNOWN", "x" ) );
		}

		[Fact]
		public void FileListOfAFolderSpansAllOpenPackages()
		{
			Game.Run( 1 );
			var list = PackageManager.Instance.GetFileList( "table" );
			Assert.Contains( "override.txt", list );
			Assert.Contains( "dat_only.txt", list );
			Assert.Contains( "bundle_only.txt", list );
			Assert.Contains( "order.txt", list );
			var tag = new FileTag( FileTag.Table );
			Assert.Equal( "dat_only.txt", tag.GetExistFile( "DAT_ONLY" ) );
		}
	}
}
