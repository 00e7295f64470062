using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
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

		[Fact]
		public void NamesWithCapitalsAreReadFromAnAssetBundle()
		{
			string game = Game.CopySample( "config/TextConfig.json" );
			using( var zip = new System.IO.Compression.ZipArchive( System.IO.File.Create( Path.Combine( game, "package", "caps" ) ), System.IO.Compression.ZipArchiveMode.Create ) )
			{
				foreach( var (name, text) in new[] { ("scene/pkD.txt", "*pkD\ndbgstr pkD-read\n"), ("config/TextConfig.json", "{ \"MessageScrollSpeed\": 7 }") } )
				{
					using var writer = new StreamWriter( zip.CreateEntry( "assets/game/data/" + name ).Open() );
					writer.Write( text );
				}
			}
			System.IO.File.WriteAllText( Path.Combine( game, "scene", "start.txt" ), "*start\nnext pkD\n" );
			Game.Edit( game, "fescript/title.fes", "caption draw\n", "caption draw\ngetconf p$30 messpd\ndebug 9000+$30\n" );
			var (_, output) = Game.Player( game, 30, Path.Combine( game, "save" ), "5 click 640 320" );
			Assert.Contains( "\n9007\n", output );
			Assert.Contains( "pkD-read", output );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		static UnityEngine.AssetBundle DroppedBundle()
		{
			var package = new PackageAssetBundle();
			package.OpenPackage( Path.Combine( Game.Sample, "package", "bundle" ) );
			return (UnityEngine.AssetBundle)typeof( PackageAssetBundle ).GetField( "assetBundle", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( package );
		}

		[Fact]
		public void ADroppedBundlePackageUnloadsItsBundleOnTheNextFrame()
		{
			Game.Run( 1 );
			var bundle = DroppedBundle();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.NotEmpty( bundle.GetAllAssetNames() );
			Game.Run( 1 );
			Assert.Empty( bundle.GetAllAssetNames() );
		}
	}
}
