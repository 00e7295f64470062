/*
 * Registers the default scene's script model when constructed, combining its loader, preprocessor,
 * macro set and flow under the default model name.
 */
using DalraDor.Script.Load;
using DalraDor.Script.PreProcess;

namespace DalraDor.Script
{
	/// <summary>
	/// スクリプトセットアップ.
	/// </summary>
	public class ScriptSetup
	{
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ScriptSetup()
		{
			DefaultRegister();
		}

		/// <summary>
		/// いわゆる既定の登録.
		/// </summary>
		private void DefaultRegister()
		{
			// The model is not kept in any field here.
			new ScriptModel
			(
				new ScriptModelSetting()
				{
					Name = ScriptModelName.DalraDorDefaultScene,
					Loader = new LoaderCsScene(),
					PreProcess = new PreProcessDalraDor(),
					Macro = new MacroDalraDor(),
					Flow = new Flow(),
				}
			);

		}
	}
}
