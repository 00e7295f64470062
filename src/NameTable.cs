/*
 * Keeps a list of named entries read from a tab-separated table and maps between names, numeric
 * IDs and row positions. Each row holds an ID and a name, then an optional file-name prefix and an
 * optional face template. The other methods take the row position that GetTableNo returns.
 * ConvertToFace turns a file name into a face file name by filling the template with the row's
 * prefix and the name's leading digits.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DalraDor
{
	/// <summary>
	/// 名称テーブル.スクリプトやasmのチェック用
	/// </summary>
	public class NameTable
	{
		/// <summary>
		/// テーブルを読んでくる.
		/// </summary>
		public void LoadTable(string tableFile)
		{
			//テーブルデータを読み込み.
			string table = SingletonClass<DalraDor.File.FileManager>.Instance.ReadString("TABLE", tableFile);
			if (table == null)
			{
				return;
			}

			StringReader sr = new StringReader( table );

			while( true )
			{
				string line = sr.ReadLine();
				if (line == null)
				{
					break;
				}

				// Rows with fewer than two tab-separated fields are skipped; a first field that is
				// not an integer makes int.Parse throw.
				string[] split = line.Split('\t');

				if (split.Length >= 2)
				{
					Node nd = new Node();

					nd.id = int.Parse(split[0]);
					nd.name = split[1];

					if (split.Length >= 3)
					{
						nd.prefix = split[2];
					}
					if (split.Length >= 4)
					{
						nd.face = split[3];
					}

					this.nameTable.Add(nd);
				}
			}
		}

		/// <summary>
		/// 名称からテーブルナンバーを得る.
		/// </summary>
		public int GetTableNo(string name)
		{
			// Returns the position of the first row with that name, or -1 if none matches.
			int tbl = 0;

			foreach (Node nd in this.nameTable)
			{
				if (nd.name == name)
				{
					return tbl;
				}
				tbl++;
			}

			return -1;
		}

		/// <summary>
		/// 番号を元に、テーブルナンバーを得る.
		/// </summary>
		public int GetTableNo(int id)
		{
			int tbl = 0;

			foreach (Node nd in this.nameTable)
			{
				if (nd.id == id)
				{
					return tbl;
				}

				tbl++;
			}

			return -1;
		}

		/// <summary>
		/// テーブルナンバーを元に、IDを得る.
		/// </summary>
		public int GetID(int tbl)
		{
			if (tbl < 0 || tbl >= this.nameTable.Count)
			{
				return -1;
			}

			return this.nameTable[tbl].id;
		}

		/// <summary>
		/// テーブルナンバーから名称を得る。
		/// </summary>
		public string GetName(int tbl)
		{
			if (tbl < 0 || tbl >= this.nameTable.Count)
			{
				return null;
			}

			return this.nameTable[tbl].name;
		}

		/// <summary>
		/// テーブルナンバーから拡張情報を得る。
		/// </summary>
		public string GetEx(int tbl, int no)
		{
			if (tbl < 0 || tbl >= this.nameTable.Count)
			{
				return null;
			}

			string str = null;
			// 0 selects the prefix and 1 the face template; any other number gives null.
			switch (no)
			{
				case 0:
					str = this.nameTable[tbl].prefix;
					break;

				case 1:
					str = this.nameTable[tbl].face;
					break;
			}

			return str;
		}

		// Prefixから生成したファイル名の一致比較関数。
		public bool ComparePrefix(int tbl, string filename)
		{
			if (tbl < 0 || tbl >= this.nameTable.Count)
			{
				return false;
			}

			string prefix = this.GetEx(tbl, 0);
			if (prefix == null)
			{
				return false;
			}

			// The comparison ignores case, so "ABC12" matches the prefix "abc".
			return filename.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// テーブルナンバーのプレフィックス情報を元に、基本となる文字列を、生成.
		/// Prefixを元に作った基本ファイル名から、テーブル情報を基本に顔差し替えの.
		/// テンプレートを作成する。
		/// </summary>
		public string ConvertToFace(int tbl, string filename)
		{
			string prefix = this.GetEx(tbl, 0);
			string face = this.GetEx(tbl, 1);
			// Null also comes back for an out-of-range row, because GetEx then returns null.
			if (face == null)
			{
				return null;
			}

			return this._ConvertToFace(filename, prefix, face);
		}

		/// <summary>
		/// ConvertToFaceの実態。
		/// </summary>
		private string _ConvertToFace(string filename, string prefix, string face)
		{
			// 顔の差し替え以外はしない.
			// 顔も%nととおすだけ.
			string ret = "";
			int i;
			for (i = 0; i < face.Length; i++)
			{
				// %f adds the prefix, or nothing when it is null; %n adds the digits picked out
				// below; a '%' before any other character is copied as it is.
				if (face[i] == '%')
				{
					switch (face[i + 1])
					{
						case 'f':
							ret += prefix;
							i++;
							continue;
						case 'n':
							{
								// filenameから頭の数字を抜き取る.
								int face_count = 0;
								// Skips ahead to the first digit or comma, then copies digits
								// until a non-digit, so a comma found first adds nothing.
								for (face_count = 0; face_count < filename.Length; face_count++)
								{
									if ((filename[face_count] >= '0' && filename[face_count] <= '9') ||
										filename[face_count] == ',')
									{
										break;
									}
								}

								for (; face_count < filename.Length; face_count++)
								{
									if (filename[face_count] > '9' || filename[face_count] < '0')
									{
										break;
									}
									ret += filename[face_count];
								}

								i++;
							}
							continue;
					}
				}

				ret += face[i];
			}

			//cg.tableの末尾の差分文字が無視されていたのを修正
			//差分指定にカンマ区切りを採用
			int num_pos = filename.IndexOf(',');
			// Example: template "%f_%n", prefix "abc" and file "abc12,3" give "abc_" then "12",
			// and the ",3" suffix from the first comma makes "abc_12,3".
			if (num_pos >= 0)
			{
				ret += filename.Substring(num_pos);
			}

			return ret;
		}

		/// <summary>
		/// 内部テーブル
		/// </summary>
		private class Node
		{
			public int id;
			public string name;
			public string prefix;
			public string face;
		}

		private List<Node> nameTable = new List<Node>();
	};
}
