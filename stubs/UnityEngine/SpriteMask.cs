// Stand-in for the Unity engine: a sprite mask holds its sprite; nothing is masked.
namespace UnityEngine
{
	public sealed class SpriteMask : Renderer
	{
		public Sprite sprite { get; set; }
	}
}
