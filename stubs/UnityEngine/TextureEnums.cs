// Stand-in for the Unity engine: the texture formats and wrap modes that the code names, with Unity's values.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5,
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Default = 7,
	}
}
