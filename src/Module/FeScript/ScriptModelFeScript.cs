/*
 * Builds the script model named FeScript. Its loader reads files by the FeScript file tag, and it
 * hands the preprocess, macro and flow steps to the base model as one setting.
 */
using DalraDor.File;
using DalraDor.Script;
using DalraDor.Script.Load;
using DalraDor.Script.PreProcess;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// FeScript (FESCRIPT タグ) のモデル. 行はシーンスクリプトと同じ読み方.
	/// </summary>
	public class ScriptModelFeScript : ScriptModel
	{
		public const string ModelName = "FeScript";

		public ScriptModelFeScript() : base(new ScriptModelSetting
		{
			Name = ModelName,
			Loader = new ScriptLoader(FileTag.FeScript),
			PreProcess = new PreProcessDalraDor(),
			Macro = new MacroDalraDor(),
			Flow = new Flow(),
		})
		{
		}
	}
}
