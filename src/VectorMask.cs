using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// A vector whose components may each be left out (a script gave only some of them).
	/// </summary>
	public class VectorMask
	{
		public float? x;
		public float? y;
		public float? z;
		public float? w;

		public VectorMask(float? x = null, float? y = null, float? z = null, float? w = null)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>
		/// Writes the given components onto target; the others keep their value.
		/// </summary>
		public void Copy(ref Vector3 target)
		{
			target.x = x ?? target.x;
			target.y = y ?? target.y;
			target.z = z ?? target.z;
		}

		public void Copy(ref Vector4 target)
		{
			target.x = x ?? target.x;
			target.y = y ?? target.y;
			target.z = z ?? target.z;
			target.w = w ?? target.w;
		}
	}
}
