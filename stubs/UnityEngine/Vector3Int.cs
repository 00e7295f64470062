// Stand-in for the Unity engine: Vector3Int (a 3D point with int members).

namespace UnityEngine
{
	public struct Vector3Int
	{
		int m_X;
		int m_Y;
		int m_Z;

		public Vector3Int( int x, int y, int z )
		{
			m_X = x;
			m_Y = y;
			m_Z = z;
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

		public int z
		{
			get { return m_Z; }
			set { m_Z = value; }
		}

		public static implicit operator Vector3( Vector3Int v )
		{
			return new Vector3( v.m_X, v.m_Y, v.m_Z );
		}
	}
}
