// Stand-in for the Unity engine: whether the mouse cursor is shown.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
