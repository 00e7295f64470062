/*
 * Splits a text table into rows of whitespace-separated columns and looks up a file name by row
 * and column.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DalraDor
{
	/// <summary>
	/// 背景の一覧表 (TABLE タグ). 一行が一つの背景で、空白で区切った列が時間帯などの差分のファイル名.
	/// 空行と "//" からあとは読まない. "-" の列はファイルが無い.
	/// </summary>
	public class BGListTable
	{
		private List<string[]> rows = new List<string[]>();

		/// <summary>
		/// 読み直す. 読めなければ空の表.
		/// </summary>
		public bool LoadTable(string tableFile)
		{
			// Cleared first, so a failed read leaves an empty table, not the old rows.
			rows.Clear();
			string table = SingletonClass<DalraDor.File.FileManager>.Instance.ReadString("TABLE", tableFile);
			if (table == null)
			{
				return false;
			}
			var reader = new StringReader(table);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				int comment = line.IndexOf("//");
				if (comment >= 0)
				{
					line = line.Remove(comment);
				}
				// Lines that are empty after the comment cut add no row, so row indices count only
				// non-empty lines.
				var columns = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (columns.Length > 0)
				{
					rows.Add(columns);
				}
			}
			return true;
		}

		/// <summary>
		/// row 行 col 列のファイル名. 無ければ null.
		/// </summary>
		public string GetFile(int row, int col)
		{
			// Out-of-range indices and "-" entries both give null.
			if (row < 0 || row >= rows.Count || col < 0 || col >= rows[row].Length || rows[row][col] == "-")
			{
				return null;
			}
			return rows[row][col];
		}

		public int GetMax()
		{
			return rows.Count;
		}
	}
}
