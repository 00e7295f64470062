// Stand-in for the Unity engine: what a camera clears its target to before a render (Unity's values).
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
	}
}
