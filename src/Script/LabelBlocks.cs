using System.Collections.Generic;

namespace DalraDor.Script
{
	/// <summary>
	/// ラベルで分けたスクリプト (ファイル順のブロック) と現在のブロック.
	/// ブロック名は "." で区切った名前 (例 "scene01.3").
	/// </summary>
	public class LabelBlocks
	{
		/// <summary>
		/// 一つのラベルの行.
		/// </summary>
		public class Block
		{
			public string Name { get; private set; }
			public List<string> Lines { get; } = new List<string>();

			private List<string> files;

			/// <summary>
			/// ブロックが使うファイル ("タグ:ファイル名"). 無ければ null.
			/// </summary>
			public IEnumerable<string> Files => files;

			/// <summary>
			/// 先読みでファイルを開いたか.
			/// </summary>
			public bool CacheFlag { get; set; }

			public Block( string name )
			{
				Name = name;
			}

			/// <summary>
			/// コマンドのファイルを加える (同じものは一つ).
			/// </summary>
			public void AddFiles( IEnumerable<string> cacheNames )
			{
				if( cacheNames == null )
				{
					return;
				}
				foreach( string name in cacheNames )
				{
					files ??= new List<string>();
					if( !files.Contains( name ) )
					{
						files.Add( name );
					}
				}
			}
		}

		public const char NameSeparator = '.';

		private List<Block> blocks = new List<Block>();
		private Dictionary<string, int> indexes = new Dictionary<string, int>();
		private int current;

		/// <summary>
		/// 加える. 同じ名前があれば加えずに false.
		/// </summary>
		public bool Add( Block block )
		{
			if( indexes.ContainsKey( block.Name ) )
			{
				return false;
			}
			indexes.Add( block.Name, blocks.Count );
			blocks.Add( block );
			return true;
		}

		/// <summary>
		/// 名前のブロック. 無ければ null.
		/// </summary>
		public Block this[string name] => name != null && indexes.TryGetValue( name, out int index ) ? blocks[index] : null;

		public Block CurrentBlock => current < blocks.Count ? blocks[current] : null;
		public string CurrentBlockName => CurrentBlock?.Name;

		/// <summary>
		/// 現在のブロックの行数.
		/// </summary>
		public int TextCount => CurrentBlock?.Lines.Count ?? 0;

		public string GetLine( int line )
		{
			return CurrentBlock.Lines[line];
		}

		/// <summary>
		/// 現在のブロックを名前で選ぶ. 無ければ変えずに false.
		/// </summary>
		public bool SetLabel( string name )
		{
			if( name == null || !indexes.TryGetValue( name, out int index ) )
			{
				return false;
			}
			current = index;
			return true;
		}

		/// <summary>
		/// count ブロック進む. 範囲の外なら動かずに false.
		/// </summary>
		public bool StepLabel( int count )
		{
			int next = current + count;
			if( next < 0 || next >= blocks.Count )
			{
				return false;
			}
			current = next;
			return true;
		}

		/// <summary>
		/// 現在から offset 先のブロック名を区切ったもの. 範囲の外なら空.
		/// </summary>
		public List<string> GetLabel( int offset )
		{
			int index = current + offset;
			if( index < 0 || index >= blocks.Count )
			{
				return new List<string>();
			}
			return new List<string>( blocks[index].Name.Split( NameSeparator ) );
		}

		public string JoinName( List<string> label )
		{
			return string.Join( NameSeparator.ToString(), label );
		}

		public IEnumerable<string> EnumerateLabels()
		{
			foreach( Block block in blocks )
			{
				yield return block.Name;
			}
		}

		/// <summary>
		/// 現在の位置を取り出す / 戻す.
		/// </summary>
		public int ExportCurrent()
		{
			return current;
		}

		public void ImportCurrent( int index )
		{
			current = index;
		}
	}
}
