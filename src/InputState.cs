namespace DalraDor
{
	/// <summary>
	/// A button this frame: Down is the "pressed now" bit, Up the "pressed the frame before" bit.
	/// Down alone was just pressed, Up alone was just released, Press (both) is held.
	/// </summary>
	[System.Flags]
	public enum InputState
	{
		None = 0,
		Down = 1,
		Up = 2,
		Press = Down | Up,
	}
}
