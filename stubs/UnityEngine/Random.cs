// Stand-in for the Unity engine: Random (random numbers from one shared System.Random).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random source = new System.Random();

		// 0..1, both ends included
		public static float value
		{
			get { return (float)( source.Next() / (double)( int.MaxValue - 1 ) ); }
		}

		// Both ends included
		public static float Range( float minInclusive, float maxInclusive )
		{
			return minInclusive + ( maxInclusive - minInclusive ) * value;
		}

		// The upper end is excluded; with the ends reversed the result lies in (max, min]
		public static int Range( int minInclusive, int maxExclusive )
		{
			if( minInclusive == maxExclusive ) return minInclusive;
			if( minInclusive < maxExclusive ) return source.Next( minInclusive, maxExclusive );
			return source.Next( maxExclusive + 1, minInclusive + 1 );
		}
	}
}
