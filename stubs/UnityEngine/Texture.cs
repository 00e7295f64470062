// Stand-in for the Unity engine: the base of every texture; it holds the size and the wrap mode.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int pixelWidth;
		internal int pixelHeight;

		protected Texture()
		{
		}

		public virtual int width { get { return pixelWidth; } }
		public virtual int height { get { return pixelHeight; } }

		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
	}
}
