// Stand-in for the Unity engine: an audio mixer keeps the values set on its exposed parameters and has a
// group for every path asked for (there is no mixer asset to list the groups).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

		internal AudioMixer()
		{
		}

		// The group named by the path, made the first time it is asked for
		public AudioMixerGroup[] FindMatchingGroups( string subPath )
		{
			if( string.IsNullOrEmpty( subPath ) ) return new AudioMixerGroup[0];
			if( !groups.TryGetValue( subPath, out var group ) )
			{
				group = new AudioMixerGroup();
				group.name = subPath;
				group.audioMixer = this;
				groups[subPath] = group;
			}
			return new AudioMixerGroup[] { group };
		}

		public bool SetFloat( string name, float value )
		{
			if( name == null ) return false;
			parameters[name] = value;
			return true;
		}

		public bool GetFloat( string name, out float value )
		{
			value = 0f;
			return name != null && parameters.TryGetValue( name, out value );
		}
	}
}
