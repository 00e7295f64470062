// Stand-in for the Unity engine: an asset bundle is a zip archive, opened with SharpZipLib; its files are
// the bundle's assets, named by their lower-case paths.
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		// Unload may come from a finalizer thread
		readonly object sync = new object();
		ZipFile archive;
		// Lower-case asset path -> archive entry
		readonly Dictionary<string, ZipEntry> entries = new Dictionary<string, ZipEntry>();
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		AssetBundle()
		{
		}

		// Null when the file is missing or not a zip archive
		public static AssetBundle LoadFromFile( string path )
		{
			if( string.IsNullOrEmpty( path ) || !System.IO.File.Exists( path ) )
			{
				Debug.LogError( "Unable to open archive file: " + path );
				return null;
			}
			ZipFile zip;
			try
			{
				zip = new ZipFile( path );
			}
			catch( Exception )
			{
				Debug.LogError( "Unable to read header from archive file: " + path );
				return null;
			}
			var bundle = new AssetBundle();
			bundle.archive = zip;
			bundle.name = Path.GetFileName( path );
			foreach( ZipEntry entry in zip )
			{
				if( !entry.IsFile ) continue;
				bundle.entries[Normalize( entry.Name )] = entry;
			}
			return bundle;
		}

		public string[] GetAllAssetNames()
		{
			lock( sync )
			{
				var names = new string[entries.Count];
				entries.Keys.CopyTo( names, 0 );
				return names;
			}
		}

		// name: the asset's path, or its file name with or without the extension. Serves TextAsset (the
		// bytes), Texture2D (a decoded image) and AudioClip (decoded Ogg Vorbis); null for anything else.
		public T LoadAsset<T>( string name ) where T : Object
		{
			lock( sync )
			{
				if( archive == null || name == null ) return null;
				string key = Find( name );
				if( key == null ) return null;
				string cacheKey = typeof( T ).FullName + ":" + key;
				if( loaded.TryGetValue( cacheKey, out var done ) && done != null ) return done as T;

				byte[] data = Read( entries[key] );
				string assetName = Path.GetFileNameWithoutExtension( key );
				Object asset = null;
				if( typeof( T ) == typeof( TextAsset ) || typeof( T ) == typeof( Object ) )
				{
					asset = new TextAsset( data );
				}
				else if( typeof( T ) == typeof( Texture2D ) || typeof( T ) == typeof( Texture ) )
				{
					var texture = new Texture2D( 2, 2, TextureFormat.ARGB32, false );
					if( texture.LoadImage( data ) ) asset = texture;
				}
				else if( typeof( T ) == typeof( AudioClip ) )
				{
					asset = AudioClip.FromOgg( data, assetName );
				}
				if( asset == null ) return null;
				asset.name = assetName;
				loaded[cacheKey] = asset;
				return asset as T;
			}
		}

		// Closes the archive. Assets already loaded stay usable: they hold their own data.
		public void Unload( bool unloadAllLoadedObjects )
		{
			lock( sync )
			{
				if( archive != null )
				{
					archive.Close();
					archive = null;
				}
				entries.Clear();
				loaded.Clear();
			}
		}

		// Paths compare in lower case, with '/' as separator and no empty parts
		static string Normalize( string path )
		{
			path = path.Replace( '\\', '/' ).ToLowerInvariant();
			while( path.Contains( "//" ) ) path = path.Replace( "//", "/" );
			return path.TrimStart( '/' );
		}

		string Find( string name )
		{
			string wanted = Normalize( name );
			if( entries.ContainsKey( wanted ) ) return wanted;
			foreach( var key in entries.Keys )
			{
				string file = Path.GetFileName( key );
				if( file == wanted || Path.GetFileNameWithoutExtension( key ) == wanted ) return key;
			}
			return null;
		}

		byte[] Read( ZipEntry entry )
		{
			using( var input = archive.GetInputStream( entry ) )
			using( var output = new MemoryStream() )
			{
				input.CopyTo( output );
				return output.ToArray();
			}
		}
	}
}
