using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// A layer tree with its root layer and its transition mask. Update runs the tree once a
	/// frame: each layer's motions, its Update, then its status, parents before their inner
	/// layers.
	/// </summary>
	public class CsLayerSet
	{
		public string Name { get; private set; }
		public CsLayer RootLayer { get; private set; }
		public CsMask Mask { get; private set; }

		public CsLayerSet(string name, Transform parent)
		{
			Name = name;
			RootLayer = new CsLayer();
			RootLayer.UpdateKeyName("LayerSet : " + name);
			RootLayer.BaseGameObject.transform.SetParent(parent, false);

			Mask = RootLayer.BaseGameObject.CreateChild().AddComponent<CsMask>();
			Mask.Initialize(this);
		}

		public void Update(float deltaTime)
		{
			UpdateLayer(RootLayer, deltaTime);
		}

		private static void UpdateLayer(CsLayerBase layer, float deltaTime)
		{
			if (layer.IsDispose)
			{
				return;
			}
			layer.UpdateMotion(deltaTime);
			layer.Update();
			layer.UpdateStatus();
			foreach (var inner in layer.InnerLayers.ToArray())
			{
				UpdateLayer(inner, deltaTime);
			}
		}
	}
}
