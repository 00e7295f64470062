// Stand-in for the Unity engine: a sprite renderer holds its sprite; nothing is drawn.
namespace UnityEngine
{
	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
