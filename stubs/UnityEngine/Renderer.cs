// Stand-in for the Unity engine: the base of the renderers; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
	}
}
