// Stand-in for the Introloop asset: plays an IntroloopAudio by the clock; no sound comes out. The play
// position runs from the start time; on reaching loopingBoundary it jumps back by the length of the
// looping part (to introBoundary), unless the audio is nonLooping, which plays on to the end of the
// clip and stops there.
using UnityEngine;
using UnityEngine.Audio;

namespace E7.Introloop
{
	public class IntroloopPlayer : MonoBehaviour
	{
		IntroloopAudio playingAudio;
		float position;
		int playFrame;
		protected virtual bool IsIntroloopSubclass
		{
			get { return false; }
		}

		// Held only: no sound comes out
		public AudioMixerGroup mixerGroup { get; private set; }

		// The audio playing now, or null
		public IntroloopAudio playing { get { return IsPlaying() ? playingAudio : null; } }

		public void SetMixerGroup( AudioMixerGroup audioMixerGroup )
		{
			mixerGroup = audioMixerGroup;
		}

		// All sound is 2D here: nothing to change
		public void Set2DSpatialBlend()
		{
		}

		// Starts the audio at startTime seconds; fading is not modelled
		public void Play( IntroloopAudio audio, float fadeLengthSeconds, float startTime )
		{
			if( audio == null ) return;
			playingAudio = audio;
			position = startTime;
			playFrame = Time.frameCount;
		}

		public void Stop()
		{
			playingAudio = null;
			position = 0f;
		}

		public bool IsPlaying()
		{
			return playingAudio != null && isActiveAndEnabled;
		}

		// The length of the whole piece: the intro clip's (the clips are the same piece), else the loop end
		static float EndOf( IntroloopAudio audio )
		{
			var clip = audio.audioClip != null && audio.audioClip.Length > 0 ? audio.audioClip[0] : null;
			if( clip == null && audio.audioClip != null && audio.audioClip.Length > 1 ) clip = audio.audioClip[1];
			return clip != null ? clip.length : audio.loopingBoundary;
		}

		void Update()
		{
			// The frame that started the audio does not count
			if( playingAudio == null || Time.frameCount == playFrame ) return;
			position += Time.deltaTime;
			float end = EndOf( playingAudio );
			if( !playingAudio.nonLooping )
			{
				float loopStart = playingAudio.introBoundary;
				float loopEnd = playingAudio.loopingBoundary > loopStart ? playingAudio.loopingBoundary : end;
				float loopLength = loopEnd - loopStart;
				if( loopLength > 0f )
				{
					while( position >= loopEnd ) position -= loopLength;
					return;
				}
			}
			if( position >= end ) Stop();
		}

		void OnDisable()
		{
			Stop();
		}
	}
}
