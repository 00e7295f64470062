// Stand-in for the Unity engine: a sorting group; it only exists and can be switched on and off.
namespace UnityEngine.Rendering
{
	public sealed class SortingGroup : Behaviour
	{
	}
}
