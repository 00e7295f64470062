/*
 * Loads a table of tagged lists of difference strings and walks it along index paths to build one
 * comma-separated difference. LoadTable fills Map with one node list per '#' tag; each node holds
 * a dif string and may name the list to follow next. Get starts at the "_TOP_" list and picks one
 * node per entry of id. It merges each node's dif over the result so far, then splices in the
 * SetBaseOpt string and turns '@' into '0'. GetCount follows the same path and returns how many
 * nodes the list it reaches holds.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DalraDor
{
	//CG,TABLE等のテーブルを操作するクラス.
	class ChListTable
	{
		/// <summary>
		/// テーブルデータ読み込み.
		/// </summary>
		public bool LoadTable(string tableFile)
		{
			//テーブルデータを読み込み.
			string table = SingletonClass<DalraDor.File.FileManager>.Instance.ReadString("TABLE", tableFile);
			if (table == null)
			{
				// Only a missing file reports failure; an empty file still returns true with
				// nothing added.
				return false;
			}

			// テーブルデータを一旦保持.
			StringReader sr = new StringReader(table);
			// Data lines before the first '#' line are filed under an empty tag.
			string tag = "";

			List<Node> nodelist = new List<Node>();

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

				// 命名部.テーブルにデータを登録.
				if( line[0] == '#' )
				{
					// 一個でもデータがあるときだけ登録を行う.
					if( nodelist.Count > 0 )
					{
						// A tag with no data lines is never added, so the next '#' line replaces
						// it; a tag repeated with data makes Dictionary.Add throw.
						Map.Add( tag,nodelist );
						nodelist = new List<Node>();
					}

					tag = line.Substring(1);
				}
				else
				{
					// 処理部.データをべつのstringArrayへ分解.
					List<string> strList = GetStringArr(line);

					if( strList.Count > 0 )
					{
						// Node生成.
						Node node = new Node();
						
						// Of a line like "a01,2 nextTag", the first space-separated word is the
						// dif and the second names the next list; further words are ignored.
						node.dif = strList[0];

						if( strList.Count > 1 )
						{
							node.next = strList[1];
						}

						nodelist.Add( node );
					}
				}
			}

			// 末尾にデータが残ってたらミスかも??
			if( ( nodelist != null ) && ( nodelist.Count > 0 ) )
			{
				Map.Add( tag,nodelist );
			}

			return true;
		}

		//子ノード情報を得る.
		public bool Get(out string final, int[] id)
		{
			final = "";

			if (!Map.ContainsKey("_TOP_"))
			{
				return false;
			}

			List<Node> nodelist = Map["_TOP_"];

			// 合成された差分データの保有文字列.
			string dif = "";

			// id配列分だけ、ループをまわしていく.
			for (int idx = 0; idx < id.Length; idx++)
			{
				if (nodelist == null)
				{
					break;
				}

				// An index past the end of the current list stops the walk, but the dif merged so
				// far is still returned with true.
				if (nodelist.Count <= id[idx])
				{
					break;
				}

				// 今のノードのdifを拾う.
				dif = this.MargeDif(dif, nodelist[id[idx]].dif);

				string nextNodeTag = nodelist[id[idx]].next;
				if (nextNodeTag == null)
				{
					break;
				}

				// nextノードがあるか見る.なければ終了.
				if (!Map.ContainsKey(nextNodeTag))
				{
					return false;
				}

				nodelist = Map[nextNodeTag];
			}

			// 絵と目の間に、立ち絵の明暗オプション(例えば「r,」)を含める.
			// idで渡された数字数のパターンに、baseOptを挿入するときに、数量を指定できない...
			// 汚いけれども、こんな感じで.
			int pos = dif.IndexOf(',');
			// The option is inserted just before the first comma: with baseOpt "x", "ab,1" becomes
			// "abx,1". A dif with no comma, or one starting with a comma, gets nothing.
			if (pos > 0)
			{
				dif = dif.Insert(pos, this.baseOpt);
			}

			final = dif.Replace('@', '0');	//連想時、目差分で記号を利用しているが@=0となるよう変換.

			return true;
		}

		//指定された差分がいくつあるか得る.
		public int GetCount(int[] id)
		{
			if (!Map.ContainsKey("_TOP_"))
			{
				return 0;
			}

			List<Node> nodelist = Map["_TOP_"];

			for (int idx = 0; idx < id.Length; idx++)
			{
				if (nodelist == null)
				{
					return 0;
				}

				if (nodelist.Count <= id[idx])
				{
					return 0;
				}

				// 未端の時はもちろん終了.
				string nextNodeTag = nodelist[id[idx]].next;
				// A node with no next tag has no children, so the count is zero rather than the
				// size of the current list.
				if (nextNodeTag == null)
				{
					return 0;
				}

				// nextノードがあるか見る.なければ終了.
				if (!Map.ContainsKey(nextNodeTag))
				{
					return 0;
				}

				nodelist = Map[nextNodeTag];
			}

			if (nodelist == null)
			{
				return 0;
			}

			return nodelist.Count;
		}

		///ベースオプションストリング(r,的な処理のオプション)
		public void SetBaseOpt(string opt)
		{
			if( null == opt )
			{
				baseOpt = "";
				return;
			}
			baseOpt = opt;
		}

		/// --- --- --- ---[Private処理]

		private List<string> GetStringArr( string str )
		{
			List<string> strList = new List<string>();

			string[] sepArr = { " " };

			string[] splitArray = str.Split( sepArr, StringSplitOptions.RemoveEmptyEntries );

			strList.InsertRange(0, splitArray);

			return strList;
		}

		// dif1とdif2をマージしたdifを返す。
		// マージは@文字は無視される
		private string MargeDif( string dif1, string dif2 )
		{
			string ret = "";

			string[] d1arr = dif1.Split(',');
			string[] d2arr = dif2.Split(',');

			List<string> d1 = new List<string>();
			List<string> d2 = new List<string>();

			if (d1arr.Length > 0)
			{
				d1.InsertRange(0, d1arr);
			}
			if (d2arr.Length > 0)
			{
				d2.InsertRange(0, d2arr);
			}

			List<string> d3 = _MargeDif(d1, d2); // もちろんD1基準

			for (int i = 0; i < d3.Count; i++)
			{
				if (i > 0)
				{
					ret += ",";
				}
				ret += d3[i];
			}

			return ret;
		}

		private List<string> _MargeDif(List<string> dif1, List<string> dif2)
		{
			List<string> ret = new List<string>();
			
			int loopCount = Math.Max( dif1.Count, dif2.Count );

			// The merge runs field by field over the longer list; a "@" in dif2 keeps dif1's field
			// and anything else replaces it. Example: "a,@,c" merged with "@,b" gives "a,b,c".
			for (int i = 0; i < loopCount; i++)
			{
				if( (i < dif1.Count) && (i < dif2.Count) )
				{
					if (dif2[i] == "@")
					{
						ret.Add(dif1[i]);
					}
					else
					{
						ret.Add(dif2[i]);
					}
				}
				else if (i < dif1.Count)
				{
					ret.Add(dif1[i]);
				}
				else
				{
					ret.Add(dif2[i]);
				}
			}

			return ret;
		}

		class Node
		{
			/// <summary>
			/// プレフィックス
			/// </summary>
			public string dif;
			public string next;
		}

		string baseOpt = "";
		Dictionary<string, List<Node>> Map = new Dictionary<string, List<Node>>();
	};
}
