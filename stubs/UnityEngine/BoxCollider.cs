// Stand-in for the Unity engine: a box collider holds its centre and size; there is no physics.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
	}
}
