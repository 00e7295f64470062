namespace DalraDor
{
	/// <summary>
	/// Kind of a layer. Saves keep it only through PlaneManager's names; Layer is the zero value
	/// an unknown name reads as.
	/// </summary>
	public enum LayerType
	{
		Layer,
		NovelLayer,
		Plane,
		ColorPlane,
		PlaneBase,
		CapturePlane,
		VideoPlane,
		Graphic,
		AtxGraphic,
		Text,
		Vram,
	}
}
