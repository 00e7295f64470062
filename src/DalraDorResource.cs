using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Built-in assets of the engine: a white sprite of one unit (masks, colour planes).
	/// </summary>
	public class DalraDorResource
	{
		public Sprite whiteSprite { get; private set; }

		public DalraDorResource()
		{
			var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			texture.name = "white";
			texture.SetPixels32(new[] { new Color32(255, 255, 255, 255) });
			texture.Apply();
			whiteSprite = Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1f);
			whiteSprite.name = "white";
		}
	}
}
