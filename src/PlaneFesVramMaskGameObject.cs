namespace DalraDor
{
	/// <summary>
	/// The VRAM mask of a FeScript plane: the same sprite mask over the plane's area, kept by
	/// CsFesPlane under its own name.
	/// </summary>
	public class PlaneFesVramMaskGameObject : PlaneVramMaskGameObject
	{
	}
}
