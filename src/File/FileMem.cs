/*
 * An in-memory File over a byte array held since construction: textures are decoded from it,
 * streams and byte reads expose that same array, and audio and video give null and false.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

namespace DalraDor.File
{
	// ファイルの読み込み
	public class FileMem : File
	{
		byte[] Data = null;

		// コンストラクタ
		public FileMem( string name, byte[] data )
		{
			Filename = name;
			Data = data;
		}

		// Texture取得 
		public override Texture2D ReadTexture2D( bool texreadonly = true )
		{
			//	失敗時は null
			if( Data == null ) return null;
			// The texture is created at the size reported by GetPngCanvasSize; a zero width or
			// height refuses the data.
			var size = GetPngCanvasSize( Data );
			if( size.x == 0 || size.y == 0 ) return null;
			Texture2D tex = new Texture2D( size.x, size.y, TextureFormat.ARGB32, false );
			tex.LoadImage( Data, texreadonly );
			return tex;
		}

		public override AudioClip ReadAudio()
		{
			return null;
		}
		
		public override bool ReadVideo( UnityEngine.Video.VideoPlayer vp )
		{
			return false;
		}

		// Stream 取得
		public override Stream GetStream()
		{
			if( Data == null ) return null;	// 失敗時は null
			// MemoryStream wraps Data without copying, and ReadBytes hands out the same array, so
			// a change made through one is seen through the other.
			return new MemoryStream( Data );
		}

		//	バイト情報を返す
		public override byte[] ReadBytes()
		{
			return Data;
		}

		//	破棄
		public override void Dispose()
		{
			//	マネージならなくても大丈夫だけど一応用意
		}

		//	ファイルサイズを返す
		public override int GetSize()
		{
			if( Data == null ) return 0;
			return Data.Length;
		}
	}

}
