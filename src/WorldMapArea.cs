using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// A rectangle of the world (picture coordinates, y down) from Min to Max.
	/// </summary>
	public struct WorldMapArea
	{
		public Vector2 Min;
		public Vector2 Max;

		public WorldMapArea(Vector2 min, Vector2 max)
		{
			Min = min;
			Max = max;
		}
	}
}
