// Stand-in for the Unity engine: makes web requests that download media.
namespace UnityEngine.Networking
{
	public static class UnityWebRequestMultimedia
	{
		public static UnityWebRequest GetAudioClip( string uri, AudioType audioType )
		{
			return new UnityWebRequest( uri, "GET", new DownloadHandlerAudioClip( uri, audioType ) );
		}
	}
}
