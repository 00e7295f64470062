// Stand-in for the Unity engine: Vector2Int (a 2D point or size with int members).
using System;

namespace UnityEngine
{
	public struct Vector2Int
	{
		int m_X;
		int m_Y;

		public Vector2Int( int x, int y )
		{
			m_X = x;
			m_Y = y;
		}

		public int x
		{
			get { return m_X; }
			set { m_X = value; }
		}

		public int y
		{
			get { return m_Y; }
			set { m_Y = value; }
		}

		public static Vector2Int zero
		{
			get { return new Vector2Int( 0, 0 ); }
		}

		public static Vector2Int operator +( Vector2Int a, Vector2Int b )
		{
			return new Vector2Int( a.m_X + b.m_X, a.m_Y + b.m_Y );
		}

		public static bool operator ==( Vector2Int lhs, Vector2Int rhs )
		{
			return lhs.m_X == rhs.m_X && lhs.m_Y == rhs.m_Y;
		}

		public static bool operator !=( Vector2Int lhs, Vector2Int rhs )
		{
			return !( lhs == rhs );
		}

		public static implicit operator Vector2( Vector2Int v )
		{
			return new Vector2( v.m_X, v.m_Y );
		}

		public override bool Equals( object other )
		{
			return other is Vector2Int && this == (Vector2Int)other;
		}

		public override int GetHashCode()
		{
			// HashCode.Combine is seeded per process, so the hash changes between runs; Unity's
			// Vector2Int hash does not.
			return HashCode.Combine( m_X, m_Y );
		}
	}
}
