// Stand-in for the Unity engine: Vector3 (a 3D point, offset, angle set or scale with float fields).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector3
	{
		const float Epsilon = 0.00001f;

		public float x;
		public float y;
		public float z;

		public Vector3( float x, float y, float z )
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		// z is 0
		public Vector3( float x, float y )
		{
			this.x = x;
			this.y = y;
			z = 0f;
		}

		// 0 is x, 1 is y, 2 is z
		public float this[int index]
		{
			get
			{
				switch( index )
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException( "Invalid Vector3 index!" );
				}
			}
			set
			{
				switch( index )
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException( "Invalid Vector3 index!" );
				}
			}
		}

		public static Vector3 zero
		{
			get { return new Vector3( 0f, 0f, 0f ); }
		}

		public static Vector3 one
		{
			get { return new Vector3( 1f, 1f, 1f ); }
		}

		// t is held to 0..1
		public static Vector3 Lerp( Vector3 a, Vector3 b, float t )
		{
			t = Mathf.Clamp( t, 0f, 1f );
			return new Vector3( a.x + ( b.x - a.x ) * t, a.y + ( b.y - a.y ) * t, a.z + ( b.z - a.z ) * t );
		}

		public static Vector3 operator +( Vector3 a, Vector3 b )
		{
			return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z );
		}

		public static Vector3 operator -( Vector3 a, Vector3 b )
		{
			return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z );
		}

		public static Vector3 operator -( Vector3 a )
		{
			return new Vector3( -a.x, -a.y, -a.z );
		}

		public static Vector3 operator *( Vector3 a, float d )
		{
			return new Vector3( a.x * d, a.y * d, a.z * d );
		}

		public static Vector3 operator /( Vector3 a, float d )
		{
			return new Vector3( a.x / d, a.y / d, a.z / d );
		}

		// Equal when the difference is shorter than 1e-5, as in Unity
		public static bool operator ==( Vector3 lhs, Vector3 rhs )
		{
			float dx = lhs.x - rhs.x;
			float dy = lhs.y - rhs.y;
			float dz = lhs.z - rhs.z;
			return dx * dx + dy * dy + dz * dz < Epsilon * Epsilon;
		}

		public static bool operator !=( Vector3 lhs, Vector3 rhs )
		{
			return !( lhs == rhs );
		}

		public override bool Equals( object other )
		{
			if( !( other is Vector3 ) ) return false;
			var v = (Vector3)other;
			return x.Equals( v.x ) && y.Equals( v.y ) && z.Equals( v.z );
		}

		public override int GetHashCode()
		{
			// HashCode.Combine is seeded per process, so the hash changes between runs, unlike
			// Unity, which XORs the components' own float hashes, shifted, and gives the same
			// value every run.
			return HashCode.Combine( x, y, z );
		}

		// "(x, y, z)" with one decimal, as Unity 2017-2019 prints it
		public override string ToString()
		{
			var format = CultureInfo.InvariantCulture;
			return "(" + x.ToString( "F1", format ) + ", " + y.ToString( "F1", format ) + ", " + z.ToString( "F1", format ) + ")";
		}
	}
}
