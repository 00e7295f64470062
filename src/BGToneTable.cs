using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 背景のトーン表 (TABLE タグ). 一行に "名前 r g b a" (百分率) か "名前 別の名前".
	/// 名前はトーンの名前か画像のファイル名. ";" や "//" で始まる行は注釈.
	/// </summary>
	public class BGToneTable
	{
		private Dictionary<string, string[]> table = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

		public void LoadTable(string tableFile)
		{
			string text = SingletonClass<DalraDor.File.FileManager>.Instance.ReadString("TABLE", tableFile);
			if (text == null)
			{
				return;
			}
			var reader = new StringReader(text);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string[] split = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (split.Length >= 2 && !split[0].StartsWith(";") && !split[0].StartsWith("//"))
				{
					table[split[0]] = split;
				}
			}
		}

		/// <summary>
		/// 画像のファイル名 (差分 ",…" は除く) のトーン. 無ければ 100% のまま false.
		/// </summary>
		public bool GetFromFile(string fileName, out Color32 tone)
		{
			return GetFromTable(fileName?.Split(',')[0], out tone);
		}

		/// <summary>
		/// 名前のトーン (別の名前を指していればたどる). 無ければ 100% のまま false.
		/// </summary>
		public bool GetFromTable(string name, out Color32 tone)
		{
			tone = new Color32(100, 100, 100, 100);
			for (int depth = 0; name != null && depth < 8 && table.TryGetValue(name, out string[] row); depth++)
			{
				if (row.Length >= 5)
				{
					tone = new Color32(byte.Parse(row[1]), byte.Parse(row[2]), byte.Parse(row[3]), byte.Parse(row[4]));
					return true;
				}
				name = row[1];
			}
			return false;
		}
	}
}
