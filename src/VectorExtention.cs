using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Vector helpers shared by the status, motion and drawing code.
	/// </summary>
	public static class VectorExtention
	{
		/// <summary>
		/// Picture coordinates (y down) to Unity coordinates (y up) and back.
		/// </summary>
		public static Vector3 FlipY(this Vector3 v)
		{
			return new Vector3(v.x, -v.y, v.z);
		}

		public static Vector2Int FlipY(this Vector2Int v)
		{
			return new Vector2Int(v.x, -v.y);
		}

		public static float[] ToArray(this Vector3 v)
		{
			return new[] { v.x, v.y, v.z };
		}

		/// <summary>
		/// Components missing from array keep the value of v.
		/// </summary>
		public static Vector3 FromArray(this Vector3 v, float[] array)
		{
			for (int i = 0; array != null && i < array.Length && i < 3; i++)
			{
				v[i] = array[i];
			}
			return v;
		}
	}
}
