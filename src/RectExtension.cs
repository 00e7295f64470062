/*
 * Extends Rect with the smallest rectangle that holds both rectangles.
 */
using UnityEngine;

namespace DalraDor
{
	//	Rect の拡張
	public static class RectExtension
	{
		//	両方を囲む矩形
		public static Rect Union( this Rect a, Rect b )
		{
			float xMin = System.Math.Min( a.xMin, b.xMin );
			float yMin = System.Math.Min( a.yMin, b.yMin );
			// E.g. (0,0,2,2) and (1,1,3,1) give (0,0,4,2).
			return new Rect( xMin, yMin, System.Math.Max( a.xMax, b.xMax ) - xMin, System.Math.Max( a.yMax, b.yMax ) - yMin );
		}
	}
}
