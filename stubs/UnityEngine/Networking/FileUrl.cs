// Stand-in for the Unity engine: turns the file:// urls that the code builds into local paths.
using System;

namespace UnityEngine.Networking
{
	internal static class FileUrl
	{
		public static bool IsFileUrl( string url )
		{
			return url != null && url.StartsWith( "file:", StringComparison.OrdinalIgnoreCase );
		}

		// The local path of a file:// url, or null for other urls. The code writes "file:///" before an
		// absolute path, so extra slashes are dropped; a Windows drive loses its leading slash. When the
		// path does not exist, its unescaped and relative readings are tried too.
		public static string ToPath( string url )
		{
			if( !IsFileUrl( url ) ) return null;
			string rest = url.Substring( "file:".Length );
			string slashes = rest.Replace( '\\', '/' );
			string trimmed = slashes.TrimStart( '/' );
			string path;
			if( trimmed.Length >= 2 && trimmed[1] == ':' ) path = trimmed;
			else path = "/" + trimmed;

			if( System.IO.File.Exists( path ) || System.IO.Directory.Exists( path ) ) return path;
			string unescaped = Uri.UnescapeDataString( path );
			if( System.IO.File.Exists( unescaped ) ) return unescaped;
			if( System.IO.File.Exists( trimmed ) ) return trimmed;
			return path;
		}
	}
}
