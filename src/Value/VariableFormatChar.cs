/*
 * Wraps one character that marks a variable in expressions. GetDefaultList returns a new list
 * holding only '$'.
 */
using System.Collections.Generic;

namespace Value
{
	/// <summary>
	/// 式の中で整数変数を始める文字 ("$10" は変数 10).
	/// </summary>
	public class VariableFormatChar
	{
		public char Mark { get; private set; }

		public VariableFormatChar( char mark )
		{
			Mark = mark;
		}

		public static List<VariableFormatChar> GetDefaultList()
		{
			return new List<VariableFormatChar> { new VariableFormatChar( '$' ) };
		}
	}
}
