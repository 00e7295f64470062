/*
 * Reads a file from disk at BaseFolder + "/" + Filename and builds a file URL for it once, in the
 * constructor, for audio loading and video playback. Textures, streams and byte reads go through
 * System.IO; on any exception they call FileReadError and return null. Audio is fetched
 * synchronously by running a UnityWebRequest coroutine to its end.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

namespace DalraDor.File
{
	// ファイルの読み込み
	public class FileRaw : File
	{	
		string BaseFolder;
		string Url;

		// コンストラクタ
		public FileRaw( string baseFolder, string name )
		{
			BaseFolder = baseFolder;
			Filename = name;
			// Url is built from BaseFolder and Filename, so both must be set before this call.
			Url = ToURL();
		}

		// Texture取得 
		public override Texture2D ReadTexture2D( bool texreadonly = true )
		{
			//	失敗時は null
			string fullpath = ToFullPath();
			try
			{
				byte[] data = System.IO.File.ReadAllBytes( fullpath );
				if( data == null ) return null;
				var size = GetPngCanvasSize( data );
				if( size.x == 0 || size.y == 0 ) return null;
				Texture2D tex = new Texture2D( size.x, size.y, TextureFormat.ARGB32, false );
				tex.LoadImage( data, texreadonly );
				return tex;
			}
			catch
			{
				FileReadError( fullpath );
				return null;
			}
		}


		// Audio取得
		AudioClip audioClip = null;
		
		public override AudioClip ReadAudio()
		{
			//	コルーチンの最後まで動かす
			IEnumerator co = GetAudio();
			if( co != null )
			while( co.MoveNext() ) { }

			return audioClip;
		}

		
		public override bool ReadVideo( UnityEngine.Video.VideoPlayer vp )
		{
			string fullpath = ToFullPath();
			if( !System.IO.File.Exists( fullpath ) )
			{
				FileReadError( fullpath );
				return false;
			}
			// Only the existence check uses the disk path; the player gets the file URL and reads
			// the file itself later.
			vp.url = Url;

			return true;
		}

		// Stream 取得
		public override Stream GetStream()
		{
			string fullpath = ToFullPath();
			try
			{
				return System.IO.File.OpenRead( fullpath );
			}
			catch
			{
				FileReadError( fullpath );
				return null;
			}
		}

		//	バイト情報を返す
		public override byte[] ReadBytes()
		{
			string fullpath = ToFullPath();
			try
			{
				using( var stream = System.IO.File.OpenRead( fullpath ) )
				{
					var data = new byte[stream.Length];
					stream.Read( data, 0, data.Length );
					return data;
				}
			}
			catch
			{
				FileReadError( fullpath );
				return null;
			}
		}

		//	破棄
		public override void Dispose()
		{
			//	マネージならなくても大丈夫だけど一応用意
		}

		//	URL に変換
		string ToURL()
		{
			string url = "";
			switch( Platform.Get() )
			{
			case Platform.platform.UnityWin:
			case Platform.platform.UnityOSX:
			case Platform.platform.UnityLinux:
				{
					url = "file:///" + BaseFolder + "/" + Filename;
				}
				break;
			case Platform.platform.UnityIOS:
			case Platform.platform.UnityAndroid:
			default:
				{
					url = "file://" + BaseFolder + "/" + Filename;
				}
				break;
			}
			return url;
		}

		//	実際のパスに変換
		public string ToFullPath()
		{
			return BaseFolder + "/" + Filename;
		}

		IEnumerator GetAudio()
		{
			// OGG Vorbis is requested whatever the file holds.
			using( var www = UnityWebRequestMultimedia.GetAudioClip( Url, AudioType.OGGVORBIS ) )
			{
				yield return www.SendWebRequest();
		        
				while(!www.isDone)
				{
					yield return 0;
				}

				if( www.isNetworkError )
				{
					audioClip = null;
				}
				else
				{
					audioClip = DownloadHandlerAudioClip.GetContent( www );
				}
			}
		}

		//	ファイルサイズを返す
		public override int GetSize()
		{
			var file = new FileInfo( ToFullPath() );
			return (int)file.Length;
		}
	}
}
