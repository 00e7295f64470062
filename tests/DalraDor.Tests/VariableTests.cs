/*
 * Checks integer expressions over the global variables, operator precedence, failure reporting,
 * and $str substitution of string variables.
 */
using DalraDor.Value;
using Xunit;

namespace DalraDor.Tests
{
	public class VariableTests
	{
		[Fact]
		public void IntegerExpressionsReadAndWriteTheGlobalVariables()
		{
			Game.Run( 1 );
			var v = VariableData.Instance;
			// 3*(2+4)-1 is 3*6-1 = 17, which is stored into int variable 10.
			Assert.True( v.CalcExpression( "$10=3*(2+4)-1", out string result ) );
			Assert.Equal( "17", result );
			Assert.Equal( 17, GlobalData.Instance.globalVariableSet.intVariable[10] );
			Assert.True( v.CalcExpression( "$10>=17&&!($10==0)", out _ ) );
			Assert.True( v.ResultValue.GetBool( out bool yes ) && yes );
			// A comparison yields a bool, so reading it as an int fails.
			Assert.False( v.ResultValue.GetInt( out _ ) );
			Assert.Equal( 18, v.GetParamInt( 0, "$10 + 1" ) );
			Assert.Equal( 524, v.GetParamInt( 0, "p$524" ) );   // the number of a variable
			v.CalcExpression( "$10 -= 7", out _ );
			Assert.Equal( 10, v.Data.IntVariable[10] );
			var local = new VariableSet();
			// A fresh local set reads $10 as 0; the global set is restored afterwards so later
			// reads see it again.
			v.Data.SetVariable( local );
			Assert.Equal( 0, v.GetParamInt( -1, "$10" ) );
			v.Data.SetVariable( GlobalData.Instance.globalVariableSet );
		}

		[Fact]
		public void OperatorsKeepTheirPrecedenceAndBadExpressionsFail()
		{
			var v = VariableData.Instance;
			Assert.Equal( 7, v.GetParamInt( 0, "1+2*3" ) );
			// Integer division truncates, so 7/3 gives 2.
			Assert.Equal( 2, v.GetParamInt( 0, "-7/-3" ) );
			Assert.Equal( 1, v.GetParamInt( 0, "(1<2)==(3>=3)" ) );
			// The hex literal keeps its bit pattern and wraps to a negative int.
			Assert.Equal( unchecked( (int)0xFF0000FFu ), v.GetParamInt( 0, "0xFF0000FF" ) );
			Assert.True( v.IsOK );
			// When parsing fails, the default of 9 comes back and IsOK turns false.
			Assert.Equal( 9, v.GetParamInt( 9, "bg01" ) );   // a file name is no number
			Assert.False( v.IsOK );
			Assert.False( v.CalcExpression( "1/0", out string error ) );
			Assert.Contains( "division by zero", error );
			Assert.False( v.ResultValue.GetInt( out _ ) );
			Assert.False( v.CalcExpression( "(1+2", out _ ) );
			Assert.False( v.CalcExpression( "2 3", out _ ) );
		}

		[Fact]
		public void StringVariablesAreSetReplacedIntoArgumentsAndCleared()
		{
			Game.Run( 1 );
			var strings = GlobalData.Instance.stringVariable;
			Assert.Same( StringVariable.Instance, strings );
			strings.SetVariable( 12, "Alice" );
			Assert.Equal( "name=Alice!", strings.Convert( "name=$str12!" ) );
			// A null value is substituted as an empty string.
			strings.SetVariable( 12, null );
			Assert.Equal( "name=!", strings.Convert( "name=$str12!" ) );
			Assert.Equal( "$strength", strings.Convert( "$strength" ) );   // no number: kept
		}
	}
}
