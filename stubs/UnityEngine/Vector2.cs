// Stand-in for the Unity engine: Vector2 (a 2D point or size with float fields).
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		const float Epsilon = 0.00001f;

		public float x;
		public float y;

		public Vector2( float x, float y )
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero
		{
			get { return new Vector2( 0f, 0f ); }
		}

		public void Set( float newX, float newY )
		{
			x = newX;
			y = newY;
		}

		public static Vector2 operator -( Vector2 a, Vector2 b )
		{
			return new Vector2( a.x - b.x, a.y - b.y );
		}

		// Equal when the difference is shorter than 1e-5, as in Unity
		public static bool operator ==( Vector2 lhs, Vector2 rhs )
		{
			float dx = lhs.x - rhs.x;
			float dy = lhs.y - rhs.y;
			return dx * dx + dy * dy < Epsilon * Epsilon;
		}

		public static bool operator !=( Vector2 lhs, Vector2 rhs )
		{
			return !( lhs == rhs );
		}

		public static implicit operator Vector2( Vector3 v )
		{
			return new Vector2( v.x, v.y );
		}

		public static implicit operator Vector3( Vector2 v )
		{
			return new Vector3( v.x, v.y, 0f );
		}

		public override bool Equals( object other )
		{
			if( !( other is Vector2 ) ) return false;
			var v = (Vector2)other;
			return x.Equals( v.x ) && y.Equals( v.y );
		}

		public override int GetHashCode()
		{
			return HashCode.Combine( x, y );
		}
	}
}
