/*
 * A plain layer backed by an empty GameObject named "Layer", which follows its parent layer's
 * GameObject in the Unity hierarchy.
 */
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Plain container layer: any layer can go under it.
	/// </summary>
	public class CsLayer : CsLayerBase
	{
		public CsLayer()
		{
			LayerType = LayerType.Layer;
			LayerId = new CsLayerId(this);
			BaseGameObject = new GameObject("Layer");
		}

		~CsLayer()
		{
			// Dispose is queued rather than called, since the finalizer thread may not destroy
			// Unity objects.
			FinalizeQueue.Add(Dispose);
		}

		public override void Dispose()
		{
			if (!isDispose)
			{
				Object.Destroy(BaseGameObject);
				BaseGameObject = null;
			}
			base.Dispose();
		}

		protected override void OnChangeParent(CsLayerBase parentLayer)
		{
			base.OnChangeParent(parentLayer);
			if (BaseGameObject != null && parentLayer?.BaseGameObject != null)
			{
				// Passing false keeps the local transform rather than the world one.
				BaseGameObject.transform.SetParent(parentLayer.BaseGameObject.transform, false);
			}
		}
	}
}
