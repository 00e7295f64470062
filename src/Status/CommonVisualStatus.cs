using UnityEngine;

namespace DalraDor.Status
{
	/// <summary>
	/// What a visual object shows: where, how turned and scaled, in which colour. Positions are
	/// picture pixels (y down), angles are radians, the anchor's z is the priority.
	/// </summary>
	public class CommonVisualStatus
	{
		public Vector3 Position;
		public Vector3 Anchor;
		public Vector3 Shift;
		public Vector3 Scale = Vector3.one;
		public Vector3 Rotate;
		public Color32 Color = new Color32(255, 255, 255, 255);
		public Color Tone = UnityEngine.Color.white;
		public bool IsDisplay = true;

		/// <summary>
		/// Marked changed even where the values equal the old status.
		/// </summary>
		public bool IsUpdate { get; internal set; }

		/// <summary>
		/// Rotate as a rotation: about z, then y, then x, angles negated for y up.
		/// </summary>
		public Quaternion Quaternion
		{
			get
			{
				return Quaternion.Euler(0f, 0f, -Rotate.z * Mathf.Rad2Deg)
					* Quaternion.Euler(0f, -Rotate.y * Mathf.Rad2Deg, 0f)
					* Quaternion.Euler(-Rotate.x * Mathf.Rad2Deg, 0f, 0f);
			}
		}

		public void SetUpdate()
		{
			IsUpdate = true;
		}

		public virtual void Copy(CommonVisualStatus src)
		{
			Position = src.Position;
			Anchor = src.Anchor;
			Shift = src.Shift;
			Scale = src.Scale;
			Rotate = src.Rotate;
			Color = src.Color;
			Tone = src.Tone;
			IsDisplay = src.IsDisplay;
			IsUpdate = src.IsUpdate;
		}

		/// <summary>
		/// Back to the values of a new status.
		/// </summary>
		public virtual void Clear()
		{
			Copy(new CommonVisualStatus());
		}
	}
}
