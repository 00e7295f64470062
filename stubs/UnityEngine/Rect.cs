// Stand-in for the Unity engine: Rect (a float rectangle kept by its corner and size).
using System;

namespace UnityEngine
{
	public struct Rect
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect( float x, float y, float width, float height )
		{
			m_XMin = x;
			m_YMin = y;
			m_Width = width;
			m_Height = height;
		}

		public static Rect zero
		{
			get { return new Rect( 0f, 0f, 0f, 0f ); }
		}

		public float x
		{
			get { return m_XMin; }
			set { m_XMin = value; }
		}

		public float y
		{
			get { return m_YMin; }
			set { m_YMin = value; }
		}

		public float width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public float height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		// Setting it moves the left edge and keeps the right one
		public float xMin
		{
			get { return m_XMin; }
			set
			{
				float right = xMax;
				m_XMin = value;
				m_Width = right - m_XMin;
			}
		}

		// Setting it moves the bottom edge and keeps the top one
		public float yMin
		{
			get { return m_YMin; }
			set
			{
				float top = yMax;
				m_YMin = value;
				m_Height = top - m_YMin;
			}
		}

		// Setting it moves the right edge and keeps the left one
		public float xMax
		{
			get { return m_XMin + m_Width; }
			set { m_Width = value - m_XMin; }
		}

		// Setting it moves the top edge and keeps the bottom one
		public float yMax
		{
			get { return m_YMin + m_Height; }
			set { m_Height = value - m_YMin; }
		}

		// The corner; setting it keeps the size
		public Vector2 position
		{
			get { return new Vector2( m_XMin, m_YMin ); }
			set
			{
				m_XMin = value.x;
				m_YMin = value.y;
			}
		}

		// Setting it keeps the corner
		public Vector2 size
		{
			get { return new Vector2( m_Width, m_Height ); }
			set
			{
				m_Width = value.x;
				m_Height = value.y;
			}
		}

		// The left and bottom edges are inside, the right and top ones are not
		public bool Contains( Vector2 point )
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		// Exact comparison of corner and size
		public static bool operator ==( Rect lhs, Rect rhs )
		{
			return lhs.m_XMin == rhs.m_XMin && lhs.m_YMin == rhs.m_YMin && lhs.m_Width == rhs.m_Width && lhs.m_Height == rhs.m_Height;
		}

		public static bool operator !=( Rect lhs, Rect rhs )
		{
			return !( lhs == rhs );
		}

		public override bool Equals( object other )
		{
			if( !( other is Rect ) ) return false;
			var r = (Rect)other;
			return m_XMin.Equals( r.m_XMin ) && m_YMin.Equals( r.m_YMin ) && m_Width.Equals( r.m_Width ) && m_Height.Equals( r.m_Height );
		}

		public override int GetHashCode()
		{
			return HashCode.Combine( m_XMin, m_YMin, m_Width, m_Height );
		}
	}
}
