// Stand-in for the Unity engine: a mesh filter holds the mesh its renderer would draw.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}
}
