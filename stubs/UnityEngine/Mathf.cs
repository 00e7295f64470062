// Stand-in for the Unity engine: Mathf (float maths with Unity's rules, computed with System.Math).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Rad2Deg = 180f / PI;

		public static float Clamp( float value, float min, float max )
		{
			if( value < min ) return min;
			if( value > max ) return max;
			return value;
		}

		public static float Sin( float f )
		{
			return (float)Math.Sin( f );
		}

		public static float Cos( float f )
		{
			return (float)Math.Cos( f );
		}

		// t is held to 0..1
		public static float Lerp( float a, float b, float t )
		{
			return a + ( b - a ) * Clamp( t, 0f, 1f );
		}

		public static float Log10( float f )
		{
			return (float)Math.Log10( f );
		}

		// Halves go to the even neighbour, as Math.Round does
		public static float Round( float f )
		{
			return (float)Math.Round( f );
		}

		public static int FloorToInt( float f )
		{
			return (int)Math.Floor( f );
		}

		public static int Min( int a, int b )
		{
			return a < b ? a : b;
		}
	}
}
