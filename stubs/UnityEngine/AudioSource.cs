// Stand-in for the Unity engine: an audio source plays by the clock; no sound comes out. It plays from
// Play until the clip's length has passed (or on and on when loop is set), time advancing with the frames.
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool playing;
		int playFrame;
		float volumeValue = 1f;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public float volume
		{
			get { return volumeValue; }
			set { volumeValue = Mathf.Clamp( value, 0f, 1f ); }
		}

		// Seconds into the clip
		public float time { get; set; }

		public bool isPlaying { get { return playing && isActiveAndEnabled; } }

		public void Play()
		{
			if( !isActiveAndEnabled )
			{
				Debug.LogWarning( "Can not play a disabled audio source" );
				return;
			}
			if( clip == null ) return;
			// A playing source starts again; a stopped one starts from time
			if( playing ) time = 0f;
			playing = true;
			playFrame = Time.frameCount;
		}

		public void Stop()
		{
			playing = false;
			time = 0f;
		}

		void Update()
		{
			// The frame that started the sound does not count
			if( !playing || Time.frameCount == playFrame ) return;
			if( clip == null )
			{
				Stop();
				return;
			}
			time += Time.deltaTime;
			float length = clip.length;
			if( time < length ) return;
			if( loop && length > 0f )
			{
				time %= length;
			}
			else
			{
				Stop();
			}
		}

		void OnDisable()
		{
			Stop();
		}
	}
}
