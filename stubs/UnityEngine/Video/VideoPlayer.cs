// Stand-in for the Unity engine: a video player decodes nothing. A prepared video has the size of its
// target texture; a started video ends (raising loopPointReached) on the next frame, and starts over
// when isLooping is set.
using UnityEngine.Networking;

namespace UnityEngine.Video
{
	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler( VideoPlayer source );

		public event EventHandler loopPointReached;
		public event EventHandler started;

		bool playing;
		int playFrame;
		float[] trackVolumes = new float[0];

		public string url { get; set; }
		public VideoRenderMode renderMode { get; set; } = VideoRenderMode.MaterialOverride;
		public RenderTexture targetTexture { get; set; }
		public bool isLooping { get; set; }
		public bool waitForFirstFrame { get; set; } = true;

		public bool isPrepared { get; private set; }
		public bool isPlaying { get { return playing; } }

		// Known once prepared: the size of the target texture, as no frame is decoded
		public uint width { get; private set; }
		public uint height { get; private set; }

		// Ready at once when the url names an existing file
		public void Prepare()
		{
			if( isPrepared ) return;
			string path = FileUrl.IsFileUrl( url ) ? FileUrl.ToPath( url ) : url;
			if( string.IsNullOrEmpty( path ) || !System.IO.File.Exists( path ) )
			{
				Debug.LogWarning( "VideoPlayer cannot play url : " + url );
				return;
			}
			isPrepared = true;
			width = targetTexture != null ? (uint)targetTexture.width : 0;
			height = targetTexture != null ? (uint)targetTexture.height : 0;
		}

		public void Play()
		{
			if( !isActiveAndEnabled ) return;
			Prepare();
			if( !isPrepared ) return;
			playing = true;
			playFrame = Time.frameCount;
			started?.Invoke( this );
		}

		public void Stop()
		{
			playing = false;
			isPrepared = false;
		}

		public void SetDirectAudioVolume( ushort trackIndex, float volume )
		{
			while( trackIndex >= trackVolumes.Length )
			{
				System.Array.Resize( ref trackVolumes, trackVolumes.Length + 1 );
				trackVolumes[trackVolumes.Length - 1] = 1f;
			}
			trackVolumes[trackIndex] = Mathf.Clamp( volume, 0f, 1f );
		}

		// The frame after a start the video has run through
		void Update()
		{
			if( !playing || Time.frameCount == playFrame ) return;
			if( isLooping )
			{
				playFrame = Time.frameCount;
			}
			else
			{
				playing = false;
			}
			loopPointReached?.Invoke( this );
		}

		void OnDisable()
		{
			Stop();
		}
	}
}
