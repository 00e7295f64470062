/*
 * Keeps a name-to-body table filled from "#define" lines, which are left out of the output, and
 * rewrites every other line whose first word is a defined name. A rewritten line is checked again,
 * so a macro may produce another macro call, for up to 16 rounds. The table lasts across Expand
 * calls until Clear.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalraDor.Script.PreProcess
{
	/// <summary>
	/// マクロ: "#define 名前 置き換え" で定義し、命令語がその名前の行を置き換える.
	/// 置き換えの %1 ～ %9 にはその行の引数が入る. 定義は ResetSetting まで残る.
	/// </summary>
	public class MacroDalraDor
	{
		public const string Define = "#define";
		//	マクロの中のマクロはこの深さまで
		const int MaxDepth = 16;

		static readonly char[] Separator = { ' ', '\t' };
		static readonly Regex Argument = new Regex( "%([1-9])" );

		private Dictionary<string, string> macros = new Dictionary<string, string>();

		public void Clear()
		{
			macros.Clear();
		}

		/// <summary>
		/// 定義行を取り込み (結果からは除く)、ほかの行を展開する.
		/// </summary>
		public List<string> Expand( List<string> lines, List<string> errors )
		{
			var result = new List<string>( lines.Count );
			foreach( string line in lines )
			{
				// Splitting into at most three words keeps the whole body, spaces included, in
				// words[2]. For example, "#define say msg %1 %2" gives the name "say" and the body
				// "msg %1 %2"; a later definition of the same name replaces it.
				string[] words = line.Split( Separator, 3, System.StringSplitOptions.RemoveEmptyEntries );
				if( words.Length > 0 && words[0] == Define )
				{
					if( words.Length < 2 )
					{
						errors.Add( "#define without a name" );
						continue;
					}
					macros[words[1]] = words.Length > 2 ? words[2].Trim() : "";
					continue;
				}
				result.Add( ExpandLine( line, errors ) );
			}
			return result;
		}

		string ExpandLine( string line, List<string> errors )
		{
			for( int depth = 0; depth < MaxDepth; depth++ )
			{
				string[] words = line.Split( Separator, System.StringSplitOptions.RemoveEmptyEntries );
				if( words.Length == 0 || !macros.TryGetValue( words[0], out string body ) )
				{
					return line;
				}
				line = Argument.Replace( body, m =>
				{
					// The digit picks a word of the calling line, where word 0 is the macro name.
					// For example, body "msg %1 %2" on the line "say hi" gives "msg hi " and then
					// "msg hi" after Trim, because a missing word becomes "".
					int no = m.Groups[1].Value[0] - '0';
					return no < words.Length ? words[no] : "";
				} ).Trim();
			}
			errors.Add( "macro nests too deep: " + line );
			return line;
		}
	}
}
