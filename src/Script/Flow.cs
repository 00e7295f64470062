/*
 * One pass over the lines fills blocks; each block's trailing blank lines are cut when the next
 * label or the end arrives.
 */
using System.Collections.Generic;

namespace DalraDor.Script
{
	/// <summary>
	/// 行をラベルのブロックに分ける. "*名前" の行がブロックを始め、最初のラベルより前の行は
	/// ファイル名のブロックになる. ブロック末尾の空行は除く.
	/// </summary>
	public class Flow
	{
		public const char LabelMark = '*';

		public LabelBlocks Split( string fileName, List<string> lines, List<string> errors )
		{
			var blocks = new LabelBlocks();
			LabelBlocks.Block block = null;
			foreach( string line in lines )
			{
				if( line.Length > 0 && line[0] == LabelMark )
				{
					Close( block );
					// The name is the rest of the line, trimmed: "* start " gives "start".
					block = new LabelBlocks.Block( line.Substring( 1 ).Trim() );
					if( block.Name.Length == 0 || !blocks.Add( block ) )
					{
						errors.Add( fileName + ": empty or repeated label: " + line );
					}
					continue;
				}
				if( block == null )
				{
					//	ラベル前の空行はブロックを作らない
					if( line.Length == 0 )
					{
						continue;
					}
					block = new LabelBlocks.Block( fileName );
					blocks.Add( block );
				}
				block.Lines.Add( line );
			}
			Close( block );
			// With no label and only blank lines, an empty block named after the file is still
			// returned.
			if( block == null )
			{
				blocks.Add( new LabelBlocks.Block( fileName ) );
			}
			return blocks;
		}

		static void Close( LabelBlocks.Block block )
		{
			// Only empty strings count as blank here; lines of whitespace stay.
			while( block != null && block.Lines.Count > 0 && block.Lines[block.Lines.Count - 1].Length == 0 )
			{
				block.Lines.RemoveAt( block.Lines.Count - 1 );
			}
		}
	}
}
