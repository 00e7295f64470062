using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Root object of a plane, placed under its parent layer; the plane moves, turns and scales
	/// it.
	/// </summary>
	public class PlaneBaseGameObject : MonoBehaviour
	{
		private CsPlaneBase OwnerPlane = null;

		public void Initialize(CsPlaneBase plane)
		{
			OwnerPlane = plane;
		}

		public void SetName()
		{
			this.name = "PlaneBase : " + OwnerPlane.KeyName;
		}

		public void SetHierarchy()
		{
			var parent = OwnerPlane.ParentLayer?.BaseGameObject;
			if (parent != null)
			{
				this.transform.SetParent(parent.transform, false);
			}
		}

		/// <summary>
		/// The plane destroys the object itself.
		/// </summary>
		public void Dispose()
		{
			OwnerPlane = null;
		}
	}
}
