// Stand-in for the Unity engine: Graphics draws meshes; nothing is drawn.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void DrawMesh( Mesh mesh, Matrix4x4 matrix, Material material, int layer )
		{
		}
	}
}
