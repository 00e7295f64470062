namespace DalraDor.Status
{
	/// <summary>
	/// Status set of a plane: its statuses are PlaneVisualStatus.
	/// </summary>
	public class PlaneVisualStatusSet : CommonVisualStatusSet
	{
		public PlaneVisualStatusSet() : base(new PlaneVisualStatus(), new PlaneVisualStatus())
		{
		}
	}
}
