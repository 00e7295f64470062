/*
 * Checks how the engine finds data files. FileManager maps a tag and a name to a folder and an
 * extension, PackageManager searches the loose game folder and the open packages, and each Package
 * kind (folder, zip .dat, asset bundle) answers the same listing questions. Most checks run inside
 * the shared engine that Game.Run starts on sample/. The capitals check instead runs a separate
 * Player process on an edited copy. Two helpers build throwaway packages, or drop a bundle package
 * so its unload can be watched.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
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
			// The first Game.Run in the process starts the engine on sample/, so
			// FileManager.Instance has its tags and packages loaded before it is used.
			Game.Run( 1 );
			var files = FileManager.Instance;
			Assert.Equal( "loose", files.ReadString( "TABLE", "override.txt" ) );    // loose files come first
			Assert.Equal( "bundle", files.ReadString( "TABLE", "order.txt" ) );      // @version 3 beats 2
			Assert.Equal( "dat", files.ReadString( "TABLE", "dat_only.txt" ) );
			Assert.Equal( "bundle", files.ReadString( "TABLE", "bundle_only.txt" ) );
			// A name found nowhere gives null rather than throwing, both through the tag and
			// through the package search by folder path.
			Assert.Null( files.ReadString( "TABLE", "nothing.txt" ) );
			Assert.Null( PackageManager.Instance.SearchFile( "table/nothing.txt" ) );
		}

		[Fact]
		public void PrefixPicksTheFolderAndAppendsTheExtension()
		{
			Game.Run( 1 );
			string name = "bg01";
			// FindSubInfo rewrites the name through ref, so the name is reset before each call;
			// here the bg prefix selects image/bg and .png is appended.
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
			// The upper-case DAT_ONLY still finds dat_only.txt, and the name comes back with its
			// extension.
			Assert.Equal( "dat_only.txt", tag.GetExistFile( "DAT_ONLY" ) );
		}

		[Fact]
		public void NamesWithCapitalsAreReadFromAnAssetBundle()
		{
			// The copy leaves out the loose TextConfig.json, so the speed of 7 can only come from
			// the package written below.
			string game = Game.CopySample( "config/TextConfig.json" );
			// The package named caps has no extension, and its entries sit under
			// assets/game/data/, the same shape PackagesOf gives its asset bundle.
			using( var zip = new System.IO.Compression.ZipArchive( System.IO.File.Create( Path.Combine( game, "package", "caps" ) ), System.IO.Compression.ZipArchiveMode.Create ) )
			{
				foreach( var (name, text) in new[] { ("scene/pkD.txt", "*pkD\ndbgstr pkD-read\n"), ("config/TextConfig.json", "{ \"MessageScrollSpeed\": 7 }") } )
				{
					using var writer = new StreamWriter( zip.CreateEntry( "assets/game/data/" + name ).Open() );
					writer.Write( text );
				}
			}
			System.IO.File.WriteAllText( Path.Combine( game, "scene", "start.txt" ), "*start\nnext pkD\n" );
			// The title script stores the read speed in $30 and prints 9000 plus it, so a read of
			// 7 shows as 9007 on a line of its own.
			Game.Edit( game, "fescript/title.fes", "caption draw\n", "caption draw\ngetconf p$30 messpd\ndebug 9000+$30\n" );
			// This runs as a separate process because the shared engine is already bound to
			// sample/.
			var (_, output) = Game.Player( game, 30, Path.Combine( game, "save" ), "5 click 640 320" );
			Assert.Contains( "\n9007\n", output );
			Assert.Contains( "pkD-read", output );
		}

		// A folder, a zip package and an asset bundle holding the same files
		static Package[] PackagesOf( params string[] names )
		{
			string folder = Path.Combine( Path.GetTempPath(), "dalrador-pack-" + Guid.NewGuid().ToString( "N" ) );
			// Two zips are built from the same names: the .dat with each path at its root, and the
			// b file with each path under the asset prefix.
			foreach( var (file, prefix) in new[] { (folder + ".dat", ""), (folder + "b", "assets/game/data/") } )
			{
				using var zip = new ZipArchive( System.IO.File.Create( file ), ZipArchiveMode.Create );
				foreach( var name in names )
				{
					using var writer = new StreamWriter( zip.CreateEntry( prefix + name ).Open() );
					// Each file holds its own name as its text.
					writer.Write( name );
				}
			}
			foreach( var name in names )
			{
				Directory.CreateDirectory( Path.GetDirectoryName( Path.Combine( folder, name ) ) );
				System.IO.File.WriteAllText( Path.Combine( folder, name ), name );
			}
			// Callers rely on this index order: 0 is the folder, 1 the zip and 2 the asset bundle.
			var packages = new Package[] { new PackageRawFile(), new PackageZip(), new PackageAssetBundle() };
			packages[0].OpenPackage( folder );
			packages[1].OpenPackage( folder + ".dat" );
			packages[2].OpenPackage( folder + "b" );
			return packages;
		}

		[Fact]
		public void FolderAndFileListsAreRelativeToTheFolderInEveryPackage()
		{
			foreach( var package in PackagesOf( "a/b/c/x.txt", "a/y.txt", "z.txt" ) )
			{
				Assert.Equal( new[] { "b" }, package.GetDirectoryList( "a", false ) );
				Assert.Equal( new[] { "c" }, package.GetDirectoryList( "a/b", false ) );
				// A recursive listing gives nested folders relative to the asked folder, b/c
				// rather than a/b/c; the result is sorted so listing order plays no part in the
				// comparison.
				Assert.Equal( new[] { "b", "b/c" }, package.GetDirectoryList( "a", true ).OrderBy( d => d ) );
				Assert.Equal( new[] { "a/b/c/x.txt", "a/y.txt", "z.txt" }, package.GetFileList( "", true ).OrderBy( f => f ) );
			}
			Assert.Contains( "bg", PackageManager.Instance.GetDirectoryList( "image", false ) );
		}

		[Fact]
		public void PackagesOpenedAgainHoldOnlyTheNewArchiveAndReadItsRootFiles()
		{
			var packages = PackagesOf( "a/y.txt" );
			// Opening a second archive on the same object drops the first, so a/y.txt is gone
			// while the sample's files can be read.
			Assert.True( packages[1].OpenPackage( Path.Combine( Game.Sample, "package", "patch.dat" ) ) );
			Assert.True( packages[2].OpenPackage( Path.Combine( Game.Sample, "package", "bundle" ) ) );
			Assert.False( packages[1].IsExist( "a/y.txt" ) );
			Assert.False( packages[2].IsExist( "a/y.txt" ) );
			Assert.Equal( "dat", packages[1].GetFile( "table/dat_only.txt" ).ReadString() );
			Assert.Equal( "assets/game/data/@version", packages[2].GetFile( "@version" ).Filename );   // the asset's path in the bundle
			// The bundle's version comes from its @version file, 3 as in the tag lookup above.
			Assert.Equal( 3, packages[2].Version );
		}

		/// <summary>
		/// NoInlining keeps the package local inside this method's frame, so once the method
		/// returns nothing roots the package and the collector may finalize it.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		static UnityEngine.AssetBundle DroppedBundle()
		{
			var package = new PackageAssetBundle();
			package.OpenPackage( Path.Combine( Game.Sample, "package", "bundle" ) );
			// The private assetBundle field is read by reflection so the bundle can still be
			// watched after its package is gone.
			return (UnityEngine.AssetBundle)typeof( PackageAssetBundle ).GetField( "assetBundle", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( package );
		}

		[Fact]
		public void ADroppedBundlePackageUnloadsItsBundleOnTheNextFrame()
		{
			Game.Run( 1 );
			var bundle = DroppedBundle();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			// After finalization the bundle is still loaded; its unload waits for the next frame.
			Assert.NotEmpty( bundle.GetAllAssetNames() );
			Game.Run( 1 );
			Assert.Empty( bundle.GetAllAssetNames() );
		}

		[Fact]
		public void DiffNamesCompareByTheirBaseName()
		{
			var name = new StviewDiffName( "ch01,1,2" );
			Assert.True( name.IsEqualBaseName( "CH01,1,5" ) );
			// Case and the trailing keys are ignored, and ch011, the file that ch01,1,2 loads from
			// in the graphic checks, also matches.
			Assert.True( name.IsEqualBaseName( "ch011" ) );
			Assert.False( name.IsEqualBaseName( "ch02" ) );
		}
	}
}
