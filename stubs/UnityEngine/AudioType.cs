// Stand-in for the Unity engine: the audio file types that the code names (Unity's value).
namespace UnityEngine
{
	public enum AudioType
	{
		OGGVORBIS = 14,
	}
}
