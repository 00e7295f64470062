// Stand-in for the Unity engine: Color32 (an RGBA colour with byte channels, 0..255).
using System;

namespace UnityEngine
{
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32( byte r, byte g, byte b, byte a )
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		// 255 becomes 1
		public static implicit operator Color( Color32 c )
		{
			return new Color( c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f );
		}

		// Each channel is held to 0..1, times 255, rounded
		public static implicit operator Color32( Color c )
		{
			return new Color32( ToByte( c.r ), ToByte( c.g ), ToByte( c.b ), ToByte( c.a ) );
		}

		static byte ToByte( float f )
		{
			return (byte)Mathf.Round( Mathf.Clamp( f, 0f, 1f ) * 255f );
		}
	}
}
