namespace DalraDor
{
	/// <summary>
	/// InputState の拡張メソッド
	/// </summary>
	public static class InputStateExtension
	{
		/// <summary>
		/// 現在入力されているか真偽を得ます。
		/// </summary>
		public static bool Now(this InputState state)
		{
			// Now and Old test one bit, so they are true for any state containing it; Down, Up,
			// Press and None need an exact match.
			return (state & InputState.Down) != 0;
		}

		/// <summary>
		/// 前回入力されていたか、真偽を得ます。
		/// </summary>
		public static bool Old(this InputState state)
		{
			return (state & InputState.Up) != 0;
		}

		/// <summary>
		/// 押されたか真偽を得ます。
		/// </summary>
		public static bool Down(this InputState state)
		{
			return state == InputState.Down;
		}

		/// <summary>
		/// 離れたか真偽を得ます。
		/// </summary>
		public static bool Up(this InputState state)
		{
			return state == InputState.Up;
		}

		/// <summary>
		/// 押しっぱなしか真偽を得ます。
		/// </summary>
		public static bool Press(this InputState state)
		{
			return state == InputState.Press;
		}

		/// <summary>
		/// 入力なしか真偽を得ます。
		/// </summary>
		public static bool None(this InputState state)
		{
			return state == InputState.None;
		}
	}
}
