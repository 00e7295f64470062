using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace DalraDor
{
	/// <summary>
	/// Where the VRAMs lie in the world, away from what the main camera shows. Each VRAM sits at
	/// its VRAM position from the area's Min; one added or a new area moves it there.
	/// </summary>
	public class WorldMapManager : SingletonClass<WorldMapManager>
	{
		public WorldMapArea Area { get; private set; }

		public ObservableCollection<CsVram> Vram { get; } = new ObservableCollection<CsVram>();

		public WorldMapManager()
		{
			Vram.CollectionChanged += (sender, e) =>
			{
				if (e.Action == NotifyCollectionChangedAction.Add)
				{
					foreach (CsVram vram in e.NewItems)
					{
						vram.OnChangeWorldMap(Area);
					}
				}
			};
		}

		public void SetArea(WorldMapArea area)
		{
			Area = area;
			foreach (var vram in Vram)
			{
				vram.OnChangeWorldMap(area);
			}
		}
	}
}
