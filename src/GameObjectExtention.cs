using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// GameObject and Transform helpers.
	/// </summary>
	public static class GameObjectExtention
	{
		/// <summary>
		/// A new GameObject under this one, at its origin.
		/// </summary>
		public static GameObject CreateChild(this GameObject parent)
		{
			var child = new GameObject();
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		/// <summary>
		/// Moves the object, and its children with it, to position; z is kept.
		/// </summary>
		public static void ChangeLocalPositionWithChildren(this Transform transform, Vector2 position)
		{
			transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
		}
	}
}
