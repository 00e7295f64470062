namespace DalraDor.Status
{
	/// <summary>
	/// Status of a plane.
	/// </summary>
	public class PlaneVisualStatus : CommonVisualStatus
	{
		public override void Clear()
		{
			Copy(new PlaneVisualStatus());
		}
	}
}
