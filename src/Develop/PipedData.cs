namespace DalraDor.Develop
{
	/// <summary>
	/// Data passed to the developer view. Nothing reads members of it yet.
	/// </summary>
	public class PipedData
	{
	}
}
