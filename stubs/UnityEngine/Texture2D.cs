// Stand-in for the Unity engine: a texture with its pixels in memory; LoadImage decodes PNG (and JPEG)
// with StbImageSharp, EncodeToPNG encodes with StbImageWriteSharp, ReadPixels copies the blank contents
// of the active render texture, since nothing is drawn.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		// Row 0 is the bottom row, as in Unity; null once the texture is made non-readable
		Color32[] pixels;

		public Texture2D( int width, int height, TextureFormat textureFormat, bool mipChain )
			: this( width, height, textureFormat, mipChain, false )
		{
		}

		public Texture2D( int width, int height, TextureFormat textureFormat, bool mipChain, bool linear )
		{
			if( width < 0 || height < 0 )
			{
				throw new ArgumentException( "Failed to create texture because of invalid parameters." );
			}
			SetSize( width, height );
			format = textureFormat;
		}

		public TextureFormat format { get; private set; }

		// False after LoadImage( data, true ): the pixels are no longer kept
		public bool isReadable { get; private set; } = true;

		void SetSize( int w, int h )
		{
			pixelWidth = w;
			pixelHeight = h;
			pixels = new Color32[w * h];
		}

		// Replaces size and pixels with the decoded image; PNG becomes ARGB32, other images RGB24
		public bool LoadImage( byte[] data, bool markNonReadable = false )
		{
			if( data == null || data.Length == 0 ) return false;
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory( data, StbImageSharp.ColorComponents.RedGreenBlueAlpha );
			}
			catch( Exception )
			{
				return false;
			}
			if( image == null || image.Data == null ) return false;

			bool isPng = data.Length >= 4 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
			format = isPng ? TextureFormat.ARGB32 : TextureFormat.RGB24;

			SetSize( image.Width, image.Height );
			for( int y = 0; y < image.Height; y++ )
			{
				// The decoder gives the top row first
				int src = ( image.Height - 1 - y ) * image.Width * 4;
				int dst = y * image.Width;
				for( int x = 0; x < image.Width; x++ )
				{
					int s = src + x * 4;
					byte a = format == TextureFormat.RGB24 ? (byte)255 : image.Data[s + 3];
					pixels[dst + x] = new Color32( image.Data[s], image.Data[s + 1], image.Data[s + 2], a );
				}
			}

			if( markNonReadable )
			{
				isReadable = false;
				pixels = null;
			}
			return true;
		}

		// The pixel at x, y (row 0 at the bottom), clamped to the edges
		public Color GetPixel( int x, int y )
		{
			CheckReadable();
			x = Math.Clamp( x, 0, pixelWidth - 1 );
			y = Math.Clamp( y, 0, pixelHeight - 1 );
			return pixels[y * pixelWidth + x];
		}

		public void SetPixels32( Color32[] colors )
		{
			CheckReadable();
			if( colors == null || colors.Length < pixels.Length )
			{
				throw new ArgumentException( "Array size must be at least width*height" );
			}
			Array.Copy( colors, pixels, pixels.Length );
		}

		// Uploading to the graphics card: nothing to do here
		public void Apply()
		{
		}

		// Copies the source rectangle of RenderTexture.active (y counted from the bottom) to destX,destY.
		// The render texture holds no drawn pixels, only the colour its camera cleared it to.
		public void ReadPixels( Rect source, int destX, int destY )
		{
			CheckReadable();
			var active = RenderTexture.active;
			Color32 fill = active != null ? active.contents : new Color32( 0, 0, 0, 255 );
			int sourceWidth = active != null ? active.width : Screen.width;
			int sourceHeight = active != null ? active.height : Screen.height;

			int sx = (int)source.x;
			int sy = (int)source.y;
			int w = (int)source.width;
			int h = (int)source.height;
			for( int j = 0; j < h; j++ )
			{
				int ty = destY + j;
				if( ty < 0 || ty >= pixelHeight || sy + j < 0 || sy + j >= sourceHeight ) continue;
				for( int i = 0; i < w; i++ )
				{
					int tx = destX + i;
					if( tx < 0 || tx >= pixelWidth || sx + i < 0 || sx + i >= sourceWidth ) continue;
					pixels[ty * pixelWidth + tx] = fill;
				}
			}
		}

		// A PNG of the pixels: RGB for RGB24, RGBA otherwise
		public byte[] EncodeToPNG()
		{
			CheckReadable();
			if( pixelWidth == 0 || pixelHeight == 0 ) return null;
			bool alpha = format != TextureFormat.RGB24;
			int comp = alpha ? 4 : 3;
			var data = new byte[pixelWidth * pixelHeight * comp];
			for( int y = 0; y < pixelHeight; y++ )
			{
				// The PNG holds the top row first
				int src = ( pixelHeight - 1 - y ) * pixelWidth;
				int dst = y * pixelWidth * comp;
				for( int x = 0; x < pixelWidth; x++ )
				{
					var c = pixels[src + x];
					int d = dst + x * comp;
					data[d] = c.r;
					data[d + 1] = c.g;
					data[d + 2] = c.b;
					if( alpha ) data[d + 3] = c.a;
				}
			}
			using( var stream = new MemoryStream() )
			{
				var writer = new ImageWriter();
				var components = alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue;
				writer.WritePng( data, pixelWidth, pixelHeight, components, stream );
				return stream.ToArray();
			}
		}

		void CheckReadable()
		{
			if( !isReadable )
			{
				throw new ArgumentException( "Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts." );
			}
		}
	}
}
