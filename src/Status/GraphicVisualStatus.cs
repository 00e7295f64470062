using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Status
{
	/// <summary>
	/// Status of a graphic: adds the picture rectangles it covers, for VRAM redraws.
	/// </summary>
	public class GraphicVisualStatus : CommonVisualStatus
	{
		public List<RectInt> RectangleList = new List<RectInt>();

		/// <summary>
		/// The covered VRAM area must be redrawn.
		/// </summary>
		public bool isUpdateVram;

		public override void Copy(CommonVisualStatus src)
		{
			base.Copy(src);
			var graphic = src as GraphicVisualStatus;
			if (graphic != null)
			{
				RectangleList = new List<RectInt>(graphic.RectangleList);
				isUpdateVram = graphic.isUpdateVram;
			}
		}

		public override void Clear()
		{
			Copy(new GraphicVisualStatus());
		}
	}
}
