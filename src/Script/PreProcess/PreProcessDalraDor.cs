/*
 * Splits text on CRLF, LF or a lone CR, trims each line and drops lines that begin with ";" or
 * "//". Blank lines are kept as "".
 */
using System.Collections.Generic;

namespace DalraDor.Script.PreProcess
{
	/// <summary>
	/// 前処理: 行に分け、前後の空白とコメント行を除く.
	/// </summary>
	public class PreProcessDalraDor
	{
		/// <summary>
		/// この印で始まる行はコメント.
		/// </summary>
		public static readonly string[] CommentMarks = { ";", "//" };

		public List<string> Process( string text )
		{
			var lines = new List<string>();
			// CRLF is replaced first so that splitting on both '\n' and '\r' does not leave an
			// extra empty line between the two characters.
			foreach( string raw in text.Replace( "\r\n", "\n" ).Split( '\n', '\r' ) )
			{
				string line = raw.Trim();
				if( !IsComment( line ) )
				{
					lines.Add( line );
				}
			}
			return lines;
		}

		static bool IsComment( string line )
		{
			foreach( string mark in CommentMarks )
			{
				if( line.StartsWith( mark ) )
				{
					return true;
				}
			}
			return false;
		}
	}
}
