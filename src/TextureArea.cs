using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// A rectangle of a texture, in UV units measured from its top-left corner.
	/// </summary>
	public struct TextureArea
	{
		public Texture Texture;
		public Vector2 UVOffset;
		public Vector2 UVSize;

		public TextureArea(Texture texture, Vector2 uvOffset, Vector2 uvSize)
		{
			Texture = texture;
			UVOffset = uvOffset;
			UVSize = uvSize;
		}
	}
}
