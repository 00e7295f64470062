namespace DalraDor
{
	/// <summary>
	/// Kind of an input status.
	/// </summary>
	public enum InputType
	{
		Touch,
		Key,
		TouchMove,
		MouseMove,
	}
}
