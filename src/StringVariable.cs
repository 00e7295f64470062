using System;
using System.Collections.Generic;

namespace DalraDor
{
	public class StringVariable : SingletonClass<StringVariable>
	{
		private Dictionary<int, string> variableTable = new Dictionary<int, string>();

		/// <summary>
		/// 変数値設定.
		/// </summary>
		public void SetVariable(int no, string str)
		{
			// A null value deletes the entry, so GetVariable returns "" for it afterwards.
			if (str == null)
			{
				// 設定が空のときはそもそも登録しない.
				if (variableTable.ContainsKey(no))
				{
					variableTable.Remove(no);
				}
				return;
			}

			if (variableTable.ContainsKey(no))
			{
				variableTable[no] = str;
				return;
			}

			variableTable.Add(no, str);
		}

		/// <summary>
		/// テーブル番号から変数値を取得.
		/// </summary>
		public string GetVariable(int no)
		{
			if (variableTable.ContainsKey(no))
			{
				return variableTable[no];
			}

			return "";
		}

		/// <summary>
		/// 渡された文字列から、コンバートを行う
		/// </summary>
		public string Convert(string src)
		{
			int pos = 0;

			if (!src.Contains("$str"))
			{
				return src;
			}

			int st;
			string ret = "";

			// Each "$str" plus the digits after it is replaced. Example: "A$str12B" with 12 set to
			// "x" gives "AxB". A "$str" with no digit after it is kept as written.
			while ((st = src.IndexOf("$str", pos)) != -1)
			{
				if (pos < st)
				{
					ret += src.Substring(pos, st - pos);
				}

				//strid取る.
				string tbl_str = "";
				int i = 0;
				for (; src.Length > st + 4 + i; i++)
				{
					char c = src[st + 4 + i];
					if (c < '0' || c > '9')
					{
						break;
					}
					tbl_str += c;
				}
				if (tbl_str.Length == 0)
				{
					ret += "$str";
					pos = st + 4;
					continue;
				}
				int tbl = int.Parse(tbl_str);

				//置換文字列を元に、置換.
				string str = this.GetVariable(tbl);
				ret += str;

				pos = st + 4 + i;
			}

			if (pos < src.Length)
			{
				ret += src.Substring(pos);
			}

			return ret;
		}

		/// <summary>
		/// コピーを作って返す.
		/// </summary>
		public Dictionary<int, string> Export()
		{
			// Export and Import copy the dictionary, so later changes on either side don't reach
			// the other.
			return new Dictionary<int, string>(this.variableTable);
		}

		/// <summary>
		/// 内容のコピー.
		/// </summary>
		public void Import(Dictionary<int, string> data)
		{
			this.variableTable.Clear();

			this.variableTable = new Dictionary<int, string>(data);
		}
	};
}
