// Stand-in for the Unity engine: a group of an audio mixer, known by its name; no sound goes through it.
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		internal AudioMixerGroup()
		{
		}

		public AudioMixer audioMixer { get; internal set; }
	}
}
