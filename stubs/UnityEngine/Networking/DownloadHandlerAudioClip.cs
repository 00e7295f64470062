// Stand-in for the Unity engine: receives an audio file and makes an AudioClip of it; Ogg Vorbis is
// decoded with NVorbis.
using System.IO;

namespace UnityEngine.Networking
{
	public sealed class DownloadHandlerAudioClip : DownloadHandler
	{
		readonly AudioType audioType;
		AudioClip clip;
		bool decoded;
		string clipName = "";

		public DownloadHandlerAudioClip( string url, AudioType audioType )
		{
			this.audioType = audioType;
		}

		internal override void Receive( byte[] bytes, string url )
		{
			base.Receive( bytes, url );
			string path = FileUrl.ToPath( url ) ?? url;
			clipName = Path.GetFileNameWithoutExtension( path );
			clip = null;
			decoded = false;
		}

		// The clip, decoded the first time it is asked for; null when nothing arrived or it is not Ogg Vorbis
		public AudioClip audioClip
		{
			get
			{
				if( !decoded )
				{
					decoded = true;
					if( data != null && audioType == AudioType.OGGVORBIS )
					{
						clip = AudioClip.FromOgg( data, clipName );
					}
				}
				return clip;
			}
		}

		public static AudioClip GetContent( UnityWebRequest www )
		{
			if( www == null ) return null;
			var handler = www.downloadHandler as DownloadHandlerAudioClip;
			if( handler == null ) throw new System.InvalidCastException( "The request has no DownloadHandlerAudioClip" );
			return handler.audioClip;
		}
	}
}
