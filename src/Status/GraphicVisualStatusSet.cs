using UnityEngine;

namespace DalraDor.Status
{
	/// <summary>
	/// Status set of a graphic, with what it is to show: a file (IsLoaded asks for the read)
	/// or a colour box (IsCreated asks for it).
	/// </summary>
	public class GraphicVisualStatusSet : CommonVisualStatusSet
	{
		public string FileName;
		public bool IsLoaded;
		public bool IsCreated;

		/// <summary>
		/// The graphic's status is to be applied outside the scene's own update.
		/// </summary>
		public bool IsManualUpdate;

		/// <summary>
		/// Colour and size of the colour box.
		/// </summary>
		public Color32 Color;
		public Vector2 BoxSize;

		/// <summary>
		/// Flip and mask flags of the file.
		/// </summary>
		public ImageFlipAttribute Attribute;

		public GraphicVisualStatus newGraphicStatus
		{
			get { return (GraphicVisualStatus)Now; }
		}

		public GraphicVisualStatusSet() : base(new GraphicVisualStatus(), new GraphicVisualStatus())
		{
		}
	}
}
