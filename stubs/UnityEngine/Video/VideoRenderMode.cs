// Stand-in for the Unity engine: where a video player puts its frames (Unity's values).
namespace UnityEngine.Video
{
	public enum VideoRenderMode
	{
		CameraFarPlane = 0,
		MaterialOverride = 3,
	}
}
