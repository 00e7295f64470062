// Stand-in for the Unity engine: the base of the colliders; there is no physics.
namespace UnityEngine
{
	public class Collider : Component
	{
	}
}
