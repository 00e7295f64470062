/*
 * Evaluates an expression string by recursive descent over the shared text, pos and error fields.
 * Assign tries a leading assignment first. Binary then works through the Operators table from
 * loosest to tightest level, Unary reads prefix signs and !, and Primary reads parentheses,
 * variables, addresses and numbers. The first Fail keeps its message, and each later step stops on
 * it. CalcExpression rejects any text left over and sets ResultValue, while assignments write into
 * Data's bound variable set.
 */
using System.Globalization;

namespace DalraDor.Value
{
	/// <summary>
	/// 整数の式を計算する. 数 (10 進、0x で 16 進)、変数 ("$10")、変数の番号 ("p$10")、括弧、
	/// 単項 - ! 、 * / % 、 + - 、 比較 (&lt; &lt;= &gt; &gt;= == !=) 、 &amp;&amp; || 、
	/// 先頭の変数への代入 (= += -= *= /= %=). 比較と ! と &amp;&amp; || の値は真偽値.
	/// </summary>
	public class VariableData : SingletonClass<VariableData>
	{
		//	"p$10" は変数 10 の番号 (10)
		public const char AddressMark = 'p';

		/// <summary>
		/// Levels run from loosest (index 0) to tightest. Within a level, longer operators come
		/// first so "&lt;=" is matched before "&lt;". For "1+2*3", the "+" level reads 1 and then
		/// gets 6 from the "*" level, giving 7.
		/// </summary>
		static readonly string[][] Operators =
		{
			new[] { "||" },
			new[] { "&&" },
			new[] { "==", "!=" },
			new[] { "<=", ">=", "<", ">" },
			new[] { "+", "-" },
			new[] { "*", "/", "%" },
		};
		static readonly string[] AssignOperators = { "+=", "-=", "*=", "/=", "%=", "=" };

		public ValueData Data { get; } = new ValueData();

		/// <summary>
		/// 最後の式の値. 次の式で置き換わる. 失敗なら値なし.
		/// </summary>
		public ValueBase ResultValue { get; private set; } = new ValueBase();

		/// <summary>
		/// 最後の GetParamInt が読めたか.
		/// </summary>
		public bool IsOK { get; private set; }

		//	計算中の式と位置、エラー
		private string text;
		private int pos;
		private string error;

		/// <summary>
		/// 数、変数、式の整数値 (真偽値は 1 / 0). 読めなければ def.
		/// </summary>
		public int GetParamInt( int def, string expr )
		{
			// A null expression fails without parsing. A true or false result comes back as 1 or 0
			// through ToInt.
			IsOK = expr != null && CalcExpression( expr, out _ );
			if( !IsOK )
			{
				return def;
			}
			return ToInt( ResultValue );
		}

		/// <summary>
		/// 式を計算して ResultValue に置く. result は値の文字列、失敗ならエラー.
		/// </summary>
		public bool CalcExpression( string expr, out string result )
		{
			text = expr ?? "";
			pos = 0;
			error = null;
			ValueBase value = Assign();
			SkipSpace();
			// Text after a complete expression is an error: in "1 2", parsing stops before the
			// '2'.
			if( error == null && pos < text.Length )
			{
				Fail( "unexpected '" + text[pos] + "'" );
			}
			ResultValue = error == null ? value : new ValueBase();
			result = error ?? value.ToString();
			return error == null;
		}

		ValueBase Assign()
		{
			// The assignment is tentative. Without a variable followed by an assignment operator,
			// pos returns to start so the variable is read again as an operand.
			int start = pos;
			SkipSpace();
			if( Variable( out int no ) )
			{
				SkipSpace();
				string op = Match( AssignOperators );
				// An "=" followed by another '=' is the comparison "==", so "$1 == 2" compares and
				// does not assign.
				if( op != null && !( op == "=" && pos < text.Length && text[pos] == '=' ) )
				{
					// The right side is itself an Assign, so "$1 = $2 = 5" sets both variables to
					// 5.
					int right = ToInt( Assign() );
					if( error != null )
					{
						return null;
					}
					int value = right;
					if( op != "=" )
					{
						// The operator's first character picks the arithmetic: "+=" applies "+" to
						// the old value and the right side, and "/=" by 0 fails in Apply.
						value = ToInt( Apply( op.Substring( 0, 1 ), new ValueBase( Data.IntVariable[no] ), new ValueBase( right ) ) );
						if( error != null )
						{
							return null;
						}
					}
					Data.IntVariable[no] = value;
					return new ValueBase( value );
				}
			}
			pos = start;
			return Binary( 0 );
		}

		ValueBase Binary( int level )
		{
			if( level == Operators.Length )
			{
				return Unary();
			}
			// Operators at one level combine from the left: "10-3-2" is (10-3)-2, which is 5.
			ValueBase left = Binary( level + 1 );
			while( error == null )
			{
				SkipSpace();
				string op = Match( Operators[level] );
				if( op == null )
				{
					break;
				}
				ValueBase right = Binary( level + 1 );
				if( error != null )
				{
					break;
				}
				left = Apply( op, left, right );
			}
			return left;
		}

		ValueBase Unary()
		{
			SkipSpace();
			// The prefix recurses, so "--5" is 5 and "!0" is true. A "+" prefix turns a true or
			// false value into 1 or 0.
			string op = Match( new[] { "-", "+", "!" } );
			if( op == null )
			{
				return Primary();
			}
			ValueBase value = Unary();
			if( error != null )
			{
				return null;
			}
			switch( op )
			{
			case "-":
				return new ValueBase( -ToInt( value ) );
			case "!":
				return new ValueBase( !ToBool( value ) );
			default:
				return new ValueBase( ToInt( value ) );
			}
		}

		ValueBase Primary()
		{
			SkipSpace();
			if( Match( new[] { "(" } ) != null )
			{
				ValueBase value = Assign();
				SkipSpace();
				if( error == null && Match( new[] { ")" } ) == null )
				{
					Fail( "')' expected" );
				}
				return value;
			}
			// A 'p' followed by a marker reads the address: "p$10" gives 10, not variable 10's
			// value. If no number follows, the failure points at the marker.
			if( pos + 1 < text.Length && text[pos] == AddressMark && Data.IsFormatChar( text[pos + 1] ) )
			{
				pos++;
				if( Variable( out int address ) )
				{
					return new ValueBase( address );
				}
			}
			else if( Variable( out int no ) )
			{
				return new ValueBase( Data.IntVariable[no] );
			}
			else if( Number( out int number ) )
			{
				return new ValueBase( number );
			}
			Fail( pos < text.Length ? "unexpected '" + text[pos] + "'" : "value expected" );
			return null;
		}

		//	変数の印と番号
		bool Variable( out int no )
		{
			no = 0;
			// A marker must be followed by digits. Otherwise pos goes back and the caller tries a
			// number.
			if( pos >= text.Length || !Data.IsFormatChar( text[pos] ) )
			{
				return false;
			}
			int start = pos;
			pos++;
			if( !Number( out no ) )
			{
				pos = start;
				return false;
			}
			return true;
		}

		bool Number( out int number )
		{
			number = 0;
			int start = pos;
			// With "0x" and no hex digit after it, nothing is read, and the '0' is not taken as a
			// decimal number either.
			bool hex = pos + 1 < text.Length && text[pos] == '0' && ( text[pos + 1] == 'x' || text[pos + 1] == 'X' );
			if( hex )
			{
				pos += 2;
			}
			int digits = pos;
			while( pos < text.Length && ( char.IsAsciiDigit( text[pos] ) || ( hex && char.IsAsciiHexDigit( text[pos] ) ) ) )
			{
				pos++;
			}
			// The digits are parsed as a long, so 0xFFFFFFFF is 4294967295 and the unchecked cast
			// makes it -1. A decimal number too long for a long fails.
			if( pos == digits || !long.TryParse( text.Substring( digits, pos - digits ), hex ? NumberStyles.HexNumber : NumberStyles.None, CultureInfo.InvariantCulture, out long value ) )
			{
				pos = start;
				return false;
			}
			//	0xAABBGGRR の色は uint を int にしたもの
			number = unchecked( (int)value );
			return true;
		}

		ValueBase Apply( string op, ValueBase left, ValueBase right )
		{
			int l = ToInt( left );
			int r = ToInt( right );
			switch( op )
			{
			// Both sides were evaluated before Apply, so an assignment on the right of || has
			// already run even when the left side is true.
			case "||": return new ValueBase( ToBool( left ) || ToBool( right ) );
			case "&&": return new ValueBase( ToBool( left ) && ToBool( right ) );
			case "==": return new ValueBase( l == r );
			case "!=": return new ValueBase( l != r );
			case "<=": return new ValueBase( l <= r );
			case ">=": return new ValueBase( l >= r );
			case "<": return new ValueBase( l < r );
			case ">": return new ValueBase( l > r );
			case "+": return new ValueBase( l + r );
			case "-": return new ValueBase( l - r );
			case "*": return new ValueBase( l * r );
			}
			// Only "/" and "%" reach here.
			if( r == 0 )
			{
				Fail( "division by zero" );
				return null;
			}
			// Integer division truncates toward zero: -7 / 2 is -3 and -7 % 2 is -1.
			return new ValueBase( op == "/" ? l / r : l % r );
		}

		string Match( string[] candidates )
		{
			foreach( string op in candidates )
			{
				if( string.CompareOrdinal( text, pos, op, 0, op.Length ) == 0 )
				{
					pos += op.Length;
					return op;
				}
			}
			return null;
		}

		void SkipSpace()
		{
			while( pos < text.Length && char.IsWhiteSpace( text[pos] ) )
			{
				pos++;
			}
		}

		void Fail( string message )
		{
			// Only the first error is kept, with the whole expression added to it.
			error ??= message + " in \"" + text + "\"";
		}

		static int ToInt( ValueBase value )
		{
			// A null left by a failure counts as 0.
			if( value == null )
			{
				return 0;
			}
			if( value.GetBool( out bool b ) )
			{
				return b ? 1 : 0;
			}
			value.GetInt( out int n );
			return n;
		}

		static bool ToBool( ValueBase value )
		{
			return ToInt( value ) != 0;
		}
	}
}
