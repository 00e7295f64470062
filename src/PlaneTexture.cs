using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// One textured quad of a plane: where it sits on the plane (pixels, y down) and the texture
	/// area it shows.
	/// </summary>
	public class PlaneTexture
	{
		public Vector2Int Position { get; private set; }
		public Vector2Int Size { get; private set; }
		public Texture Texture { get; private set; }
		public Vector2 UVOffset { get; private set; }
		public Vector2 UVSize { get; private set; }

		public PlaneTexture(Vector2Int position, Vector2Int size, TextureArea area)
		{
			Position = position;
			Size = size;
			Texture = area.Texture;
			UVOffset = area.UVOffset;
			UVSize = area.UVSize;
		}
	}
}
