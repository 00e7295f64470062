/*
 * Holds the name a ScriptModel registers under and the four stages its Load runs, in order:
 * loader, preprocess, macro and flow.
 */
using DalraDor.Script.Load;
using DalraDor.Script.PreProcess;

namespace DalraDor.Script
{
	/// <summary>
	/// スクリプトモデルの設定: 名前と読み込みの各段.
	/// </summary>
	public class ScriptModelSetting
	{
		public string Name { get; set; }
		public ScriptLoader Loader { get; set; }
		public PreProcessDalraDor PreProcess { get; set; }
		public MacroDalraDor Macro { get; set; }
		public Flow Flow { get; set; }
	}
}
