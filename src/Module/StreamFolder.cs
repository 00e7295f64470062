/*
 * Holds a tree of named byte streams and child folders. ToByteArray flattens it into one
 * SaveBuffer, storing each child's own bytes under its name plus a slash. FromByteArray rebuilds
 * the tree recursively from such bytes.
 */
using System.Collections.Generic;
using DalraDor.File;

namespace DalraDor.Module
{
	/// <summary>
	/// セーブデータの木: 名前付きのデータと子フォルダ.
	/// </summary>
	public class StreamFolder
	{
		public Dictionary<string, StreamFolder> Folders { get; } = new Dictionary<string, StreamFolder>();
		public Dictionary<string, byte[]> Streams { get; } = new Dictionary<string, byte[]>();

		/// <summary>
		/// 子フォルダを加える. 同じ名前は置き換える.
		/// </summary>
		public void AddFolder( string name, StreamFolder folder )
		{
			Folders[name] = folder;
		}

		/// <summary>
		/// SaveBuffer のバイト列: データは名前のまま、子フォルダは名前に "/" を付けて入れ子に.
		/// </summary>
		public byte[] ToByteArray()
		{
			var buffer = new SaveBuffer();
			foreach( var pair in Streams )
			{
				buffer[pair.Key] = pair.Value;
			}
			foreach( var pair in Folders )
			{
				// Recursion serializes the child first, so folder a is stored as key a/ holding a
				// nested buffer.
				buffer[pair.Key + "/"] = pair.Value.ToByteArray();
			}
			return buffer.ToByteArray();
		}

		/// <summary>
		/// ToByteArray の逆. 読めなければ null.
		/// </summary>
		public static StreamFolder FromByteArray( byte[] data )
		{
			SaveBuffer buffer = SaveBuffer.FromByteArray( data );
			if( buffer == null )
			{
				return null;
			}
			var folder = new StreamFolder();
			foreach( var pair in buffer.DataBuffer )
			{
				// The trailing slash is the only folder marker, so a stream saved under a name
				// ending in a slash is read back as a folder.
				if( !pair.Key.EndsWith( "/" ) )
				{
					folder.Streams[pair.Key] = pair.Value;
					continue;
				}
				StreamFolder child = FromByteArray( pair.Value );
				if( child == null )
				{
					// One unreadable child makes the whole load return null rather than a partial
					// tree.
					return null;
				}
				// The slash is stripped, so key a/ is restored as folder a.
				folder.AddFolder( pair.Key.Substring( 0, pair.Key.Length - 1 ), child );
			}
			return folder;
		}
	}
}
