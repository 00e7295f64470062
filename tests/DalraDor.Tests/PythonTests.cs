/*
 * Runs Python source through PythonInstance and checks values and functions passing both ways, the
 * script's cs object for random numbers and logging, and which errors reach the caller. Logged
 * captures Console output during an action and puts the previous writer back even if the action
 * throws.
 */
using System;
using System.IO;
using DalraDor.Script;
using Xunit;

namespace DalraDor.Tests
{
	public class PythonTests
	{
		static string Logged( Action action )
		{
			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut( output );
			try { action(); }
			finally { Console.SetOut( console ); }
			return output.ToString();
		}

		[Fact]
		public void PythonSourceRunsItsFunctionsTakeArgumentsAndValuesGoBothWays()
		{
			var python = new PythonInstance();
			string log = Logged( () => Assert.True( python.LoadWithExecute(
				"base = 1\ndef add(a, b):\n    return a + b + base\nroll = cs.rand(1, 6)\ncs.Log('ready %d' % roll)" ) ) );
			Assert.True( python.TryGetValue( "roll", out int roll ) );
			Assert.InRange( roll, 1, 6 );
			Assert.Contains( "ready " + roll, log );
			python.SetValue( "base", 10 );
			// add reads base when it is called, so after SetValue it gives 2 + 3 + 10 = 15.
			Assert.Equal( 15, python.GetFunction<int, int, int>( "add" )( 2, 3 ) );
			Assert.False( python.TryGetValue( "missing", out int missing ) );
		}

		[Fact]
		public void CompileErrorsAreSwallowedAndRunErrorsReachTheCaller()
		{
			var python = new PythonInstance();
			Assert.True( python.LoadSource( "x = 1" ) );
			Assert.False( python.LoadSource( "def broken(:" ) );
			Assert.False( python.Execute() );   // the earlier code is dropped too
			Assert.Throws<DivideByZeroException>( () => python.LoadWithExecute( "x = 1 / 0" ) );
			python.LoadWithExecute( "def fail():\n    raise ValueError('bad')" );
			Assert.Equal( "bad", Assert.ThrowsAny<Exception>( () => python.CallAction( "fail" ) ).Message );
		}

		[Fact]
		public void AFunctionTheScriptDoesNotDefineIsLoggedAndGivesNothing()
		{
			var python = new PythonInstance();
			python.LoadWithExecute( "x = 1" );
			Assert.Null( python.GetFunction<int, int>( "twice" ) );
			string log = Logged( () => python.CallAction( "missing" ) );
			Assert.Contains( "Python Action [missing] is null", log );
			// Calling a function the script does not define returns the type's default, 0.
			Assert.Equal( 0, python.CallFunction<int>( "missing" ) );
		}
	}
}
