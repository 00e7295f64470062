// Stand-in for the Unity engine: RectInt (an int rectangle kept by its corner and size).

namespace UnityEngine
{
	public struct RectInt
	{
		int m_XMin;
		int m_YMin;
		int m_Width;
		int m_Height;

		public RectInt( int xMin, int yMin, int width, int height )
		{
			m_XMin = xMin;
			m_YMin = yMin;
			m_Width = width;
			m_Height = height;
		}

		public RectInt( Vector2Int position, Vector2Int size )
		{
			m_XMin = position.x;
			m_YMin = position.y;
			m_Width = size.x;
			m_Height = size.y;
		}

		public int x
		{
			get { return m_XMin; }
			set { m_XMin = value; }
		}

		public int y
		{
			get { return m_YMin; }
			set { m_YMin = value; }
		}

		public int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		// Setting it moves the left edge and keeps the right one
		public int xMin
		{
			get { return m_XMin; }
			set
			{
				int right = xMax;
				m_XMin = value;
				m_Width = right - m_XMin;
			}
		}

		// Setting it moves the bottom edge and keeps the top one
		public int yMin
		{
			get { return m_YMin; }
			set
			{
				int top = yMax;
				m_YMin = value;
				m_Height = top - m_YMin;
			}
		}

		// One past the last column; setting it keeps the left edge
		public int xMax
		{
			get { return m_XMin + m_Width; }
			set { m_Width = value - m_XMin; }
		}

		// One past the last row; setting it keeps the bottom edge
		public int yMax
		{
			get { return m_YMin + m_Height; }
			set { m_Height = value - m_YMin; }
		}

		// The corner; setting it keeps the size
		public Vector2Int position
		{
			get { return new Vector2Int( m_XMin, m_YMin ); }
			set
			{
				m_XMin = value.x;
				m_YMin = value.y;
			}
		}

		// Setting it keeps the corner
		public Vector2Int size
		{
			get { return new Vector2Int( m_Width, m_Height ); }
			set
			{
				m_Width = value.x;
				m_Height = value.y;
			}
		}
	}
}
