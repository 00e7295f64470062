/*
 * Reads message window layouts from a TABLE file into a list, one per set element, and keeps one
 * as current. Each set takes its window rectangle from its own attributes. Its name and message
 * text come from child elements, along with the select rectangle, the fselect script and the
 * buttons by id. An absent attribute reads as 0, so an absent select element gives a zero
 * rectangle.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;
using DalraDor.File;

namespace DalraDor.Module.Setting
{
	/// <summary>
	/// メッセージウインドウの組 (meswnd.xml, TABLE タグ). 位置は画面の左上からのピクセル.
	/// view コマンドが使う組を選ぶ. 最初の組が既定.
	/// </summary>
	public class WndInfo
	{
		public class Text
		{
			public Vector2 pos;
			public int size = 24;
		}

		public class FselectInfo
		{
			//! 選択肢を出す FeScript
			public string script = "select";
		}

		public class WndSet
		{
			public string name;
			public Rect window;
			public Text Name = new Text();
			public Text Message = new Text();
			//! 選択肢の一行目 (二行目からは高さずつ下)
			public Rect Select;
			public FselectInfo Fselect = new FselectInfo();
			//! ボタン名 (SKIP, AUTO …) と場所
			public Dictionary<string, Rect> Buttons = new Dictionary<string, Rect>();
		}

		private List<WndSet> sets = new List<WndSet>();
		private WndSet current;

		public WndInfo(string file)
		{
			string text = FileManager.Instance.ReadString("TABLE", file);
			// When the file can't be read, the list stays empty and current stays null.
			if (text == null)
			{
				Debug.LogWarning("WndInfo : " + file + " can not read.");
				return;
			}
			foreach (XElement e in XElement.Parse(text).Elements("set"))
			{
				// A set with no name attribute is named default, and duplicate names are all kept.
				var set = new WndSet { name = (string)e.Attribute("name") ?? "default", window = ReadRect(e) };
				ReadText(e.Element("name"), set.Name);
				ReadText(e.Element("text"), set.Message);
				set.Select = ReadRect(e.Element("select"));
				set.Fselect.script = (string)e.Element("fselect")?.Attribute("script") ?? set.Fselect.script;
				foreach (XElement b in e.Elements("button"))
				{
					// A later button with the same id overwrites the earlier one.
					set.Buttons[(string)b.Attribute("id")] = ReadRect(b);
				}
				sets.Add(set);
			}
			current = sets.Count > 0 ? sets[0] : null;
		}

		/// <summary>
		/// 名前の組を今の組にする. 無い名前なら変えない.
		/// </summary>
		public void SetCurrentSetName(string name)
		{
			// Find takes the first set with a matching name, so a later duplicate is never chosen.
			current = sets.Find(s => s.name == name) ?? current;
		}

		/// <summary>
		/// 今の組. meswnd.xml が無ければ null.
		/// </summary>
		public WndSet GetCurrentSet()
		{
			return current;
		}

		static float Read(XElement e, string name)
		{
			string value = (string)e?.Attribute(name);
			return value == null ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
		}

		static Rect ReadRect(XElement e)
		{
			return new Rect(Read(e, "x"), Read(e, "y"), Read(e, "width"), Read(e, "height"));
		}

		static void ReadText(XElement e, Text text)
		{
			if (e != null)
			{
				text.pos = new Vector2(Read(e, "x"), Read(e, "y"));
				// Size is truncated to an int, and an element present without a size attribute
				// gives 0 rather than the default 24.
				text.size = (int)Read(e, "size");
			}
		}
	}
}
