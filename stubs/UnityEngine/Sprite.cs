// Stand-in for the Unity engine: a sprite is a rectangle of a texture with its pivot (in pixels) and scale.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		internal Sprite()
		{
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		// pivot is given relative to the rectangle (0..1)
		public static Sprite Create( Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0 )
		{
			if( texture == null )
			{
				Debug.LogError( "Sprite.Create: texture is null" );
				return null;
			}
			var sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = new Vector2( pivot.x * rect.width, pivot.y * rect.height );
			sprite.pixelsPerUnit = pixelsPerUnit;
			return sprite;
		}
	}
}
