/*
 * Holds what the expression evaluator reads and writes: the integer variables of the bound set and
 * the characters that mark a variable. It starts on the global set, and SetVariable moves every
 * later read and write to another set.
 */
using System.Collections.Generic;
using global::Value;

namespace DalraDor.Value
{
	/// <summary>
	/// 式が読み書きする変数: 結び付けた変数の組 (最初はグローバル変数) と変数の印.
	/// </summary>
	public class ValueData
	{
		private VariableSet variableSet = GlobalData.Instance.globalVariableSet;

		public Variable<int> IntVariable => variableSet.intVariable;

		/// <summary>
		/// 引数が無いときの値. 無ければ null.
		/// </summary>
		public ValueBase DefaultValue { get; private set; }

		/// <summary>
		/// Starts as a list holding only '$'. With an empty list, IsFormatChar is false for every
		/// character, so no variable can be read.
		/// </summary>
		public List<VariableFormatChar> FormatChars { get; private set; } = VariableFormatChar.GetDefaultList();

		public void SetDefault( int value )
		{
			DefaultValue = new ValueBase( value );
		}

		public void SetVariable( VariableSet set )
		{
			variableSet = set;
		}

		public void SetVariableFormatChars( List<VariableFormatChar> list )
		{
			FormatChars = list;
		}

		public bool IsFormatChar( char c )
		{
			return FormatChars.Exists( f => f.Mark == c );
		}
	}
}
