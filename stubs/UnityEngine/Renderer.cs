// Stand-in for the Unity engine: the base of the renderers; it holds its materials, nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public Material[] sharedMaterials { get; set; } = new Material[0];
	}
}
