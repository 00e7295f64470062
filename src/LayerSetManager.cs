using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// The layer sets by name: the 2D visual set (planes, graphics) and the FeScript set.
	/// </summary>
	public class LayerSetManager : KeyManager<LayerSetManager, CsLayerSet>
	{
		public const string Visual2D = "visual2d";
		public const string Fes = "fes";

		public CsLayerSet DefaultVisual2DLayerSet
		{
			get { return this[Visual2D]; }
		}

		public CsLayerSet DefaultFesLayerSet
		{
			get { return this[Fes]; }
		}

		/// <summary>
		/// Creates the default sets, their roots under parent.
		/// </summary>
		public void Initialize(Transform parent)
		{
			Add(Visual2D, new CsLayerSet(Visual2D, parent));
			Add(Fes, new CsLayerSet(Fes, parent));
		}

		public void Update(float deltaTime)
		{
			foreach (var layerSet in Values)
			{
				layerSet.Update(deltaTime);
			}
		}
	}
}
