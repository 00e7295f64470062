/*
 * Keeps the backlog as a list with the newest page at index 0. Add inserts at the front and drops
 * the oldest entries beyond the configured limit. GetNode returns null outside the list.
 */
using System.Collections.Generic;
using DalraDor.Config;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// バックログ: 送ったページを新しい順に持つ (0 が一番新しい). 数は SystemSetting.LogLineLimit まで.
	/// </summary>
	public class Cs2LogInfo
	{
		public class LogNode
		{
			public string name;
			public string message;
			//! ページで鳴らした声 (無ければ null)
			public List<string> pcmlist;
			//! ページの終わりの位置 (ブロック名と行)
			public string label;
			public int line;
		}

		public List<LogNode> Log { get; } = new List<LogNode>();

		public void Add(string name, string message, List<string> voices, string label, int line)
		{
			// The voices list is copied, so later changes to the caller's list leave the entry
			// alone. An empty list is stored as null, which disables the log's VOICE button.
			var node = new LogNode
			{
				name = name,
				message = message,
				pcmlist = voices.Count > 0 ? new List<string>(voices) : null,
				label = label,
				line = line,
			};
			Log.Insert(0, node);
			int limit = ConfigData.Instance.systemSetting.LogLineLimit;
			// A limit of 0 or less means no trimming. With a limit of 3 and 4 entries, the entry
			// at index 3 is removed.
			if (limit > 0 && Log.Count > limit)
			{
				Log.RemoveRange(limit, Log.Count - limit);
			}
		}

		/// <summary>
		/// 新しい方から index 番目. 範囲の外なら null.
		/// </summary>
		public LogNode GetNode(int index)
		{
			return index >= 0 && index < Log.Count ? Log[index] : null;
		}
	}
}
