// Stand-in for the Unity engine: Quaternion (a rotation; built from Euler angles, turns vectors).
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		const double Deg2Rad = Math.PI / 180.0;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion( float x, float y, float z, float w )
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion( 0f, 0f, 0f, 1f ); }
		}

		// Angles in degrees; turns about z first, then about x, then about y, as Unity does
		public static Quaternion Euler( float x, float y, float z )
		{
			double hx = x * Deg2Rad * 0.5, hy = y * Deg2Rad * 0.5, hz = z * Deg2Rad * 0.5;
			var qx = new Quaternion( (float)Math.Sin( hx ), 0f, 0f, (float)Math.Cos( hx ) );
			var qy = new Quaternion( 0f, (float)Math.Sin( hy ), 0f, (float)Math.Cos( hy ) );
			var qz = new Quaternion( 0f, 0f, (float)Math.Sin( hz ), (float)Math.Cos( hz ) );
			return qy * qx * qz;
		}

		// Turns rhs first, then lhs
		public static Quaternion operator *( Quaternion lhs, Quaternion rhs )
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y - lhs.x * rhs.z + lhs.y * rhs.w + lhs.z * rhs.x,
				lhs.w * rhs.z + lhs.x * rhs.y - lhs.y * rhs.x + lhs.z * rhs.w,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z );
		}

		// Turns the point about the origin
		public static Vector3 operator *( Quaternion rotation, Vector3 point )
		{
			// t = 2 (q.xyz x p); p' = p + w t + q.xyz x t
			float tx = 2f * ( rotation.y * point.z - rotation.z * point.y );
			float ty = 2f * ( rotation.z * point.x - rotation.x * point.z );
			float tz = 2f * ( rotation.x * point.y - rotation.y * point.x );
			return new Vector3(
				point.x + rotation.w * tx + ( rotation.y * tz - rotation.z * ty ),
				point.y + rotation.w * ty + ( rotation.z * tx - rotation.x * tz ),
				point.z + rotation.w * tz + ( rotation.x * ty - rotation.y * tx ) );
		}
	}
}
