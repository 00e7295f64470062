using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Root object of a graphic. On a VRAM plane it lies in the plane's VRAM container, where
	/// the VRAM cameras draw it; under any other layer it lies under that layer's object.
	/// </summary>
	public class GraphicBaseGameObject : MonoBehaviour
	{
		private CsGraphic OwnerGraphic = null;

		public void Initialize(CsGraphic graphic)
		{
			OwnerGraphic = graphic;
		}

		public void SetName()
		{
			this.name = "Graphic : " + OwnerGraphic.KeyName;
		}

		public void SetHierarchy()
		{
			var parent = OwnerGraphic.ParentLayer;
			var plane = parent as CsPlane;
			var container = plane != null && plane.PlaneVramGameObject != null ? plane.PlaneVramGameObject.gameObject : parent?.BaseGameObject;
			if (container != null)
			{
				this.transform.SetParent(container.transform, false);
			}
		}

		public void Dispose()
		{
			OwnerGraphic = null;
		}
	}
}
