namespace DalraDor
{
	/// <summary>
	/// Mouse button of a drag: the number is the button's (0 left, 1 right, 2 middle).
	/// </summary>
	public enum DragButtonID
	{
		Left,
		Right,
		Middle,
	}
}
