// Stand-in for the Unity engine: Matrix4x4 (a 4x4 transform matrix; composes and applies placements).

namespace UnityEngine
{
	// mRC is the element in row R, column C; points are columns, multiplied from the right
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity
		{
			get
			{
				var m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		public static Matrix4x4 Translate( Vector3 vector )
		{
			var m = identity;
			m.m03 = vector.x;
			m.m13 = vector.y;
			m.m23 = vector.z;
			return m;
		}

		// q is taken as a unit quaternion
		public static Matrix4x4 Rotate( Quaternion q )
		{
			var m = identity;
			m.m00 = 1f - 2f * ( q.y * q.y + q.z * q.z );
			m.m01 = 2f * ( q.x * q.y - q.z * q.w );
			m.m02 = 2f * ( q.x * q.z + q.y * q.w );
			m.m10 = 2f * ( q.x * q.y + q.z * q.w );
			m.m11 = 1f - 2f * ( q.x * q.x + q.z * q.z );
			m.m12 = 2f * ( q.y * q.z - q.x * q.w );
			m.m20 = 2f * ( q.x * q.z - q.y * q.w );
			m.m21 = 2f * ( q.y * q.z + q.x * q.w );
			m.m22 = 1f - 2f * ( q.x * q.x + q.y * q.y );
			return m;
		}

		public static Matrix4x4 Scale( Vector3 vector )
		{
			var m = identity;
			m.m00 = vector.x;
			m.m11 = vector.y;
			m.m22 = vector.z;
			return m;
		}

		// Scales, then rotates, then moves: Translate(pos) * Rotate(q) * Scale(s)
		public static Matrix4x4 TRS( Vector3 pos, Quaternion q, Vector3 s )
		{
			var m = Rotate( q );
			m.m00 *= s.x;
			m.m10 *= s.x;
			m.m20 *= s.x;
			m.m01 *= s.y;
			m.m11 *= s.y;
			m.m21 *= s.y;
			m.m02 *= s.z;
			m.m12 *= s.z;
			m.m22 *= s.z;
			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			return m;
		}

		// Applies rhs first, then lhs
		public static Matrix4x4 operator *( Matrix4x4 lhs, Matrix4x4 rhs )
		{
			var m = new Matrix4x4();
			m.m00 = lhs.m00 * rhs.m00 + lhs.m01 * rhs.m10 + lhs.m02 * rhs.m20 + lhs.m03 * rhs.m30;
			m.m01 = lhs.m00 * rhs.m01 + lhs.m01 * rhs.m11 + lhs.m02 * rhs.m21 + lhs.m03 * rhs.m31;
			m.m02 = lhs.m00 * rhs.m02 + lhs.m01 * rhs.m12 + lhs.m02 * rhs.m22 + lhs.m03 * rhs.m32;
			m.m03 = lhs.m00 * rhs.m03 + lhs.m01 * rhs.m13 + lhs.m02 * rhs.m23 + lhs.m03 * rhs.m33;
			m.m10 = lhs.m10 * rhs.m00 + lhs.m11 * rhs.m10 + lhs.m12 * rhs.m20 + lhs.m13 * rhs.m30;
			m.m11 = lhs.m10 * rhs.m01 + lhs.m11 * rhs.m11 + lhs.m12 * rhs.m21 + lhs.m13 * rhs.m31;
			m.m12 = lhs.m10 * rhs.m02 + lhs.m11 * rhs.m12 + lhs.m12 * rhs.m22 + lhs.m13 * rhs.m32;
			m.m13 = lhs.m10 * rhs.m03 + lhs.m11 * rhs.m13 + lhs.m12 * rhs.m23 + lhs.m13 * rhs.m33;
			m.m20 = lhs.m20 * rhs.m00 + lhs.m21 * rhs.m10 + lhs.m22 * rhs.m20 + lhs.m23 * rhs.m30;
			m.m21 = lhs.m20 * rhs.m01 + lhs.m21 * rhs.m11 + lhs.m22 * rhs.m21 + lhs.m23 * rhs.m31;
			m.m22 = lhs.m20 * rhs.m02 + lhs.m21 * rhs.m12 + lhs.m22 * rhs.m22 + lhs.m23 * rhs.m32;
			m.m23 = lhs.m20 * rhs.m03 + lhs.m21 * rhs.m13 + lhs.m22 * rhs.m23 + lhs.m23 * rhs.m33;
			m.m30 = lhs.m30 * rhs.m00 + lhs.m31 * rhs.m10 + lhs.m32 * rhs.m20 + lhs.m33 * rhs.m30;
			m.m31 = lhs.m30 * rhs.m01 + lhs.m31 * rhs.m11 + lhs.m32 * rhs.m21 + lhs.m33 * rhs.m31;
			m.m32 = lhs.m30 * rhs.m02 + lhs.m31 * rhs.m12 + lhs.m32 * rhs.m22 + lhs.m33 * rhs.m32;
			m.m33 = lhs.m30 * rhs.m03 + lhs.m31 * rhs.m13 + lhs.m32 * rhs.m23 + lhs.m33 * rhs.m33;
			return m;
		}

		// Full projective transform: the result is divided by the resulting w
		public Vector3 MultiplyPoint( Vector3 point )
		{
			float rx = m00 * point.x + m01 * point.y + m02 * point.z + m03;
			float ry = m10 * point.x + m11 * point.y + m12 * point.z + m13;
			float rz = m20 * point.x + m21 * point.y + m22 * point.z + m23;
			float rw = m30 * point.x + m31 * point.y + m32 * point.z + m33;
			rw = 1f / rw;
			return new Vector3( rx * rw, ry * rw, rz * rw );
		}

		// Affine transform: the bottom row is ignored
		public Vector3 MultiplyPoint3x4( Vector3 point )
		{
			return new Vector3(
				m00 * point.x + m01 * point.y + m02 * point.z + m03,
				m10 * point.x + m11 * point.y + m12 * point.z + m13,
				m20 * point.x + m21 * point.y + m22 * point.z + m23 );
		}
	}
}
