// Stand-in for the Unity engine: a render target; nothing is drawn into it, it only keeps the colour its
// camera last cleared it to, which ReadPixels hands on.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		bool created;

		// What a render leaves in the texture: the camera's clear colour, blank until a camera clears it
		internal Color32 contents;

		public RenderTexture( int width, int height, int depth )
			: this( width, height, depth, RenderTextureFormat.Default )
		{
		}

		public RenderTexture( int width, int height, int depth, RenderTextureFormat format )
		{
			pixelWidth = width;
			pixelHeight = height;
			this.depth = depth;
			this.format = format;
		}

		public static RenderTexture active { get; set; }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public bool Create()
		{
			created = true;
			return true;
		}

		public bool IsCreated()
		{
			return created;
		}

		public void Release()
		{
			created = false;
			contents = new Color32( 0, 0, 0, 0 );
		}
	}
}
