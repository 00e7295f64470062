/*
 * Holds the emotion and offset elements of an EMOTIONTABLE file; GetInfo and GetOffset take the
 * first element that matches, with zero or an empty texture name when none does.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DalraDor.File;

namespace DalraDor.Particle.Cs2Particle
{
	/// <summary>
	/// 感情アイコン (emote) の置き方 (emodef.xml, EMOTIONTABLE タグ).
	/// emotion: 名前と大きさの番号ごとの、キャラの点からのずれ、コード、テクスチャ名.
	/// offset: キャラ、位置、感情の番号ごとのずれ.
	/// </summary>
	public class EmotionInfo
	{
		private List<XElement> emotions = new List<XElement>();
		private List<XElement> offsets = new List<XElement>();

		public void Load(string file)
		{
			string text = FileManager.Instance.ReadString("EMOTIONTABLE", file);
			if (text == null)
			{
				// A missing text keeps the lists loaded before, or empty ones.
				return;
			}
			XElement root = XElement.Parse(text);
			emotions = root.Elements("emotion").ToList();
			offsets = root.Elements("offset").ToList();
		}

		/// <summary>
		/// 名前と大きさの感情の位置 (ox, oy にずれを足す)、コード、テクスチャ名. 無ければ ox, oy, 0, "".
		/// </summary>
		public void GetInfo(string name, int sizeId, int ox, int oy, out int x, out int y, out int code, out string tex)
		{
			// A missing size attribute counts as size 0; the first match wins, and e is null when
			// none matches.
			XElement e = emotions.Find(m => (string)m.Attribute("name") == name && ((int?)m.Attribute("size") ?? 0) == sizeId);
			x = ox + ((int?)e?.Attribute("x") ?? 0);
			y = oy + ((int?)e?.Attribute("y") ?? 0);
			code = (int?)e?.Attribute("code") ?? 0;
			tex = (string)e?.Attribute("texture") ?? "";
		}

		/// <summary>
		/// キャラ、位置、感情の番号のずれ. 無ければ 0, 0.
		/// </summary>
		public void GetOffset(int chId, int posId, int emoId, out int x, out int y)
		{
			// Each of ch, pos and emo must be present and equal; a missing one never matches.
			XElement e = offsets.Find(m => (int?)m.Attribute("ch") == chId && (int?)m.Attribute("pos") == posId && (int?)m.Attribute("emo") == emoId);
			x = (int?)e?.Attribute("x") ?? 0;
			y = (int?)e?.Attribute("y") ?? 0;
		}
	}
}
