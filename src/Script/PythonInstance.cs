using IronPython.Hosting;
using IronPython.Runtime;
using IronPython.Runtime.Operations;
using Microsoft.Scripting.Hosting;

using System;

using UnityEngine;

namespace DalraDor.Script
{
	/// <summary>
	/// Pythonからアクセスできるインスタンス.
	/// </summary>
	public class PythonAPI
	{
		/// <summary>
		/// Logを吐かせる.
		/// </summary>
		/// <param name="str">文字列.</param>
		public void Log( string str )
		{
			Debug.Log( str );
		}

		/// <summary>
		/// Logを吐かせる.
		/// </summary>
		/// <param name="n">数値.</param>
		public void Log( int n )
		{
			Debug.Log( n );
		}

		/// <summary>
		/// Logを吐かせる.
		/// </summary>
		/// <param name="f">float値.</param>
		public void Log( float f )
		{
			Debug.Log( f );
		}

		/// <summary>
		/// ランダム(0~1)を返す.
		/// </summary>
		/// <returns>ランダム値(0~1).</returns>
		public float rand()
		{
			// Random.value can return both 0 and 1.
			return UnityEngine.Random.value;
		}

		/// <summary>
		/// ランダム範囲（指定範囲の含む）を返す.
		/// </summary>
		/// <returns>The random.</returns>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		public int rand( int start, int end )
		{
			// The int Range excludes its maximum, so end + 1 makes end inclusive: rand(1, 6)
			// returns 1 to 6.
			return UnityEngine.Random.Range( start, end + 1 );
		}

		/// <summary>
		/// ランダム範囲を返す.
		/// </summary>
		/// <returns>The random.</returns>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		public float rand( float start, float end )
		{
			// The float Range includes both ends.
			return UnityEngine.Random.Range( start, end );
		}
	}

	/// <summary>
	/// Pythonクラスインスタンス.
	/// </summary>
	public class PythonInstance
	{
		/// <summary>
		/// エンジンプロパティ.
		/// </summary>
		/// <value>The engine.</value>
		public ScriptEngine Engine{ get; private set; }

		/// <summary>
		/// スコーププロパティ.
		/// </summary>
		/// <value>The scope.</value>
		public ScriptScope Scope{ get; private set; }

		/// <summary>
		/// ソース情報プロパティ.
		/// </summary>
		/// <value>The source.</value>
		public ScriptSource Source{ get; private set; }

		/// <summary>
		/// コンパイルされたコードプロパティ.
		/// </summary>
		/// <value>The compiled code.</value>
		public CompiledCode CompiledCode{ get; private set; }

		protected PythonAPI api;

		/// <summary>
		/// Scripts reach PythonAPI through this global name, e.g. cs.Log("x") or cs.rand(1, 6).
		/// </summary>
		private const string apiName = "cs";


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public PythonInstance()
		{
			// Every instance has its own engine and scope, so globals are never shared between
			// instances.
			Engine = Python.CreateEngine();
			Scope = Engine.CreateScope();

			api = new PythonAPI();
			Scope.SetVariable( apiName, api );
		}

		/// <summary>
		/// ソースコードの読み込みと実行.
		/// </summary>
		/// <returns><c>true</c>, if with execute was loaded, <c>false</c> otherwise.</returns>
		/// <param name="sourceCode">Source code.</param>
		public bool LoadWithExecute( string sourceCode )
		{
			// The compile result is not checked here. Execute returns false when compilation
			// failed, because CompiledCode is null.
			LoadSource( sourceCode );
			return Execute();
		}

		/// <summary>
		/// ソースコードの読み込み.
		/// </summary>
		/// <returns><c>true</c>, if source was loaded, <c>false</c> otherwise.</returns>
		/// <param name="sourceCode">Source code.</param>
		public bool LoadSource( string sourceCode )
		{
			// Statements kind compiles the text as a sequence of module-level statements, not a
			// single expression.
			Source = Engine.CreateScriptSourceFromString( sourceCode,
				Microsoft.Scripting.SourceCodeKind.Statements );

			// Compile errors are swallowed. CompiledCode becomes null, which also drops any code
			// compiled by an earlier call.
			try
			{
				CompiledCode = Source.Compile();
			}
			catch
			{
				CompiledCode = null;
			}

			return CompiledCode != null;
		}
		
		/// <summary>
		/// ソースコードの実行.
		/// </summary>
		public bool Execute()
		{
			if( CompiledCode == null ) return false;

			// Exceptions raised while the script runs are not caught here and reach the caller.
			CompiledCode.Execute( Scope );

			return true;
		}

		/// <summary>
		/// Actionの関数呼び出し.
		/// </summary>
		/// <param name="functionName">Function name.</param>
		public void CallAction( string functionName )
		{
			var action = GetAction( functionName );
			if( action == null )
			{
				Debug.Log( "Python Action [" + functionName + "] is null" );
				return;
			}
			action();
		}
		
		/// <summary>
		/// Funcの関数呼び出し.
		/// </summary>
		/// <param name="functionName">Function name.</param>
		public T CallFunction<T>( string functionName )
		{
			var func = GetFunction<T>( functionName );
			if( func == null )
			{
				Debug.Log( "Python Function [" + functionName + "] is null" );
				// A null lookup logs and returns default(T), so callers cannot tell it from a real
				// default result.
				return default(T);
			}
			return func();
		}

#region 引数1つ

		/// <summary>
		/// 値の変更.
		/// </summary>
		/// <param name="variableName">変数名.</param>
		/// <param name="value">値.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public void SetValue<T>( string variableName, T value )
		{
			// Writes a global into Scope; code executed afterwards sees the new value.
			Engine.Operations.SetMember<T>( Scope, variableName, value );
		}
		
		/// <summary>
		/// 値の取得を試みて値が取得できるかの結果を返す.
		/// </summary>
		/// <returns><c>true</c>, if get value was tryed, <c>false</c> otherwise.</returns>
		/// <param name="variableName">変数名.</param>
		/// <param name="value">値.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public bool TryGetValue<T>( string variableName, out T value )
		{
			object member;
			T outValue;

			// Both the lookup and the conversion must succeed. Otherwise value is default(T) and
			// false is returned, without an exception.
			if( Engine.Operations.TryGetMember( Scope, variableName, out member )
				&& Engine.Operations.TryConvertTo( member, out outValue ) )
			{
				value = outValue;
				return true;
			}

			value = default(T);
			return false;
		}

		public Action GetAction( string functionName )
		{
			// The Python object is converted to the requested delegate type, so arguments and
			// results are converted on each call. A name the script does not define gives null.
			return Scope.TryGetVariable( functionName, out Action function ) ? function : null;
		}

		public Action<T1> GetAction<T1>( string functionName )
		{
			return Scope.TryGetVariable( functionName, out Action<T1> function ) ? function : null;
		}

		public Action<T1, T2> GetAction<T1, T2>( string functionName )
		{
			return Scope.TryGetVariable( functionName, out Action<T1, T2> function ) ? function : null;
		}

		public Action<T1, T2, T3> GetAction<T1, T2, T3>( string functionName )
		{
			return Scope.TryGetVariable( functionName, out Action<T1, T2, T3> function ) ? function : null;
		}

		public Action<T1, T2, T3, T4> GetAction<T1, T2, T3, T4>( string functionName )
		{
			return Scope.TryGetVariable( functionName, out Action<T1, T2, T3, T4> function ) ? function : null;
		}
		
		public Func<T0> GetFunction<T0>( string functionName )
		{
			return Scope.TryGetVariable( functionName, out Func<T0> function ) ? function : null;
		}

		public Func<T0, T1> GetFunction<T0, T1>( string functionName )
		{
			return Scope.TryGetVariable( functionName, out Func<T0, T1> function ) ? function : null;
		}

		public Func<T0, T1, T2> GetFunction<T0, T1, T2>( string functionName )
		{
			return Scope.TryGetVariable( functionName, out Func<T0, T1, T2> function ) ? function : null;
		}

		public Func<T0, T1, T2, T3> GetFunction<T0, T1, T2, T3>( string functionName )
		{
			return Scope.TryGetVariable( functionName, out Func<T0, T1, T2, T3> function ) ? function : null;
		}
		
		public Func<T0, T1, T2, T3, T4> GetFunction<T0, T1, T2, T3, T4>( string functionName )
		{
			return Scope.TryGetVariable( functionName, out Func<T0, T1, T2, T3, T4> function ) ? function : null;
		}
#endregion
	}
}
