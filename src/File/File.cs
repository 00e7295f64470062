/*
 * Base of the engine's file sources. Subclasses supply the raw reads of textures, audio, video,
 * streams, bytes and size. The base turns bytes into UTF-8 text and takes a PNG's width and height
 * from its header.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace DalraDor.File
{
	//	ファイルの基底
	public abstract class File : IDisposable
	{
		//	パッケージ内のファイル名
		public string Filename { get; protected set; }

		public abstract Texture2D ReadTexture2D( bool texreadonly = true );
		public abstract AudioClip ReadAudio();
		public abstract bool ReadVideo( UnityEngine.Video.VideoPlayer vp );
		public abstract Stream GetStream();
		public abstract byte[] ReadBytes();
		public abstract void Dispose();
		public abstract int GetSize();

		//	文字列として読む（UTF-8、BOM は除く） 失敗時は null
		public string ReadString()
		{
			var data = ReadBytes();
			if( data == null ) return null;
			// A leading UTF-8 byte order mark is skipped: the bytes EF BB BF 41 give start 3 and
			// the text "A".
			int start = ( data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ) ? 3 : 0;
			return Encoding.UTF8.GetString( data, start, data.Length - start );
		}

		//	PNG の IHDR から画像サイズを取る PNG でなければ 0,0
		public static Vector2Int GetPngCanvasSize( byte[] data )
		{
			byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			// 24 bytes covers the 8-byte signature, the IHDR length and type, then width at offset
			// 16 and height at offset 20.
			if( data == null || data.Length < 24 ) return Vector2Int.zero;
			for( int i = 0; i < signature.Length; i++ )
			{
				if( data[i] != signature[i] ) return Vector2Int.zero;
			}
			return new Vector2Int( ReadBigEndian( data, 16 ), ReadBigEndian( data, 20 ) );
		}

		static int ReadBigEndian( byte[] data, int offset )
		{
			// PNG stores integers big-endian, so the bytes 00 00 02 80 read as 640.
			return ( data[offset] << 24 ) | ( data[offset + 1] << 16 ) | ( data[offset + 2] << 8 ) | data[offset + 3];
		}

		//	読み込み失敗の記録
		protected void FileReadError( string fullpath )
		{
			Debug.LogWarning( "File read error : " + fullpath );
		}
	}
}
