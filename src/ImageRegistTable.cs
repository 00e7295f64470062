/*
 * Reads a table of "[name]" headers, each followed by image file lines, and records which of those
 * files have been viewed in the shared GlobalData list. Names and files are stored lowercased,
 * with spaces, tabs and "//" comments stripped, and lines starting with '@' are skipped. A tag or
 * row number picks a header: RegistTag marks all its files as viewed, and GetRegistCount counts
 * how many are already marked, checking each file through IsRegist.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DalraDor
{
	/// <summary>
	/// イメージ登録テーブル.
	/// </summary>
	public class ImageRegistTable
	{
		/// <summary>
		/// テーブルを読んでくる.
		/// </summary>
		public void LoadTable(string tablefile)
		{
			//テーブルデータを読み込み.
			string table = SingletonClass<DalraDor.File.FileManager>.Instance.ReadString("TABLE", tablefile);
			if (table == null)
			{
				return;
			}

			// テーブルデータを使いやすいように加工して保持.
			StringReader sr = new StringReader(table);

			Node nd = null;

			while (true)
			{
				string line = sr.ReadLine();

				if (line == null)
				{
					break;
				}

				if (line.Length == 0)
				{
					continue;
				}

				if (line[0] == '@')
				{
					continue;//include.
				}

				//"//"入っていた時は、そこからコメントとみなし
				int pos = line.IndexOf("//");
				if (pos != -1)
				{
					line = line.Remove(pos);
				}

				line = line.Replace("\t", "");
				line = line.Replace(" ", "");

				if (line.Length == 0)
				{
					continue;
				}

				// 命名部.テーブルにデータを登録.
				if (line[0] == '[')
				{
					// 一個でもデータがあるときだけ登録を行う.
					if (nd != null)
					{
						// The previous header is kept even when it has no files; only the last
						// header is added just when it has at least one file.
						this.imageTable.Add(nd);
					}

					line = line.Remove(0, 1);
					nd = new Node();

					int pos2 = line.IndexOf(']');
					if (pos2 != -1)
					{
						// Text after ']' is dropped, so "[Ev01]abc" is stored as "ev01".
						line = line.Remove(pos2);
					}

					nd.baseName = line.ToLower();
				}
				else
				{
					// 処理部.データをべつのstringArrayへ分解.
					if (nd != null)
					{
						// File lines that come before any header are ignored.
						nd.fileList.Add(line.ToLower());
					}
				}
			}

			// 末尾にデータが残ってたらミスかも??
			if (nd != null)
			{
				if (nd.fileList.Count > 0)
				{
					this.imageTable.Add(nd);
				}
			}
		}

		/// <summary>
		/// 登録ファイル。
		/// </summary>
		public void RegistFile(string filename)
		{
			SingletonClass<GlobalData>.Instance.alreadyViewedImageList.Regist(filename);
		}

		/// <summary>
		/// 登録タグ。
		/// </summary>
		public void RegistTag(string tagname)
		{
			Node nd = this.SearchNode(tagname);

			if (nd != null)
			{
				foreach (string filename in nd.fileList)
				{
					this.RegistFile(filename);
				}
			}
		}

		/// <summary>
		/// このファイルが登録されているか
		/// </summary>
		public bool IsRegist(string filename)
		{
			// 0の省略をしているため,正規化する.
			filename = Normalize(filename);
			// Lookups go through Normalize, so "Ev01,2,0" is checked as "ev01,2".
			return SingletonClass<GlobalData>.Instance.alreadyViewedImageList.IsRegist(filename);
		}

		/// <summary>
		/// このタグの登録されている数
		/// </summary>
		public int GetRegistCount(string tag)
		{
			int cnt = 0;

			Node nd = this.SearchNode(tag);

			if (nd != null)
			{
				foreach (string filename in nd.fileList)
				{
					if (this.IsRegist(filename))
					{
						cnt++;
					}
				}
			}

			return cnt;
		}

		/// <summary>
		/// このタグの登録されている数
		/// </summary>
		public int GetRegistCount(int tagno)
		{
			// Counts only the files the global list already holds; an unknown row gives zero.
			if (tagno >= this.imageTable.Count)
			{
				return 0;
			}

			int cnt = 0;
			Node nd = this.imageTable[tagno];

			if (nd != null)
			{
				foreach (string filename in nd.fileList)
				{
					if (this.IsRegist(filename))
					{
						cnt++;
					}
				}
			}

			return cnt;
		}

		/// <summary>
		/// タグ内のファイルリストから指定されたファイルを取得.
		/// </summary>
		public string GetFile(int tid, int tagno, int id)
		{
			// Row numbers follow header order in the file; a row or file index past the end gives
			// null.
			if (tagno >= this.imageTable.Count)
			{
				return null;
			}

			Node nd = this.imageTable[tagno];

			if (id >= nd.fileList.Count)
			{
				return null;
			}

			return nd.fileList[id];
		}

		/// <summary>
		/// ファイル名を正規化する.
		/// </summary>
		private string Normalize(string name)
		{
			// Lowercased to match the table entries. A name without a comma is returned
			// unchanged after this.
			name = name.ToLower();

			// カンマ区切りでないときはそのまま返す.
			if (name.IndexOf(',') == -1)
			{
				return name;
			}
			// ,で区切って0じゃない所まで有効とする.
			string[] arr = name.Split(',');

			int i;
			// 0対策.
			for (i = arr.Length - 1; i > 0; i--)
			{
				if (arr[i] != "0")
				{
					break;
				}
			}

			string filename = arr[0];
			for (int j = 1; j <= i; j++)
			{
				filename += ",";
				filename += arr[j];
			}

			return filename;
		}

		/// <summary>
		/// タグ名からノードを検索する.
		/// </summary>
		private Node SearchNode(string tag)
		{
			// Lowercasing makes the match case-insensitive; the first header with that name wins.
			tag = tag.ToLower();

			// イメージを元に検索をかける
			foreach (Node nd in this.imageTable)
			{
				if (nd.baseName == tag)
				{
					return nd;
				}
			}

			return null;
		}

		/// <summary>
		/// 内部テーブル
		/// </summary>
		private class Node
		{
			public string baseName;//基本名称
			public List<string> fileList = new List<string>();
		}

		private List<Node> imageTable = new List<Node>();
	};
}
