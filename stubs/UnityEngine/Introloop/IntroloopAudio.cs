// Stand-in for the Introloop asset: the audio of an intro-and-loop piece as this project uses it: two
// clips (intro, loop), the time where the looping part starts (introBoundary) and where it jumps back
// (loopingBoundary), in seconds, a flag to play straight through, and a volume.
using UnityEngine;

namespace E7.Introloop
{
	public class IntroloopAudio : ScriptableObject
	{
		// [0] the intro clip, [1] the loop clip
		public AudioClip[] audioClip = new AudioClip[2];

		public float introBoundary;
		public float loopingBoundary;
		public bool nonLooping;

		float volume = 1f;

		public float Volume
		{
			get { return volume; }
			set { volume = Mathf.Clamp( value, 0f, 1f ); }
		}
	}
}
