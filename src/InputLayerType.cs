namespace DalraDor
{
	/// <summary>
	/// What an input layer serves.
	/// </summary>
	public enum InputLayerType
	{
		Game,
		UI,
		Develop,
	}
}
