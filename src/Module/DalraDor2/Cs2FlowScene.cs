/*
 * Each frame, a click on a message window button is handled instead of advancing the page.
 * Otherwise player input is processed, and the novel command advances only if that input did not
 * push another flow.
 */
namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// スクリプトを進めるフロー: ウインドウのボタンとキー (隠す、ログ) を受け、NovelCommand を進める.
	/// </summary>
	internal class Cs2FlowScene : Cs2FlowBase
	{
		public Cs2FlowScene(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
		}

		public override void Exec(float deltaTime)
		{
			// ボタンのクリックはページ送りにしない
			if (cs2Data.messageWindow.CheckClick())
			{
				return;
			}
			cs2Player.InputAction();
			// ボタンやキーで別のフローを積んだら、そちらが先
			if (flowManager.GetCurrentFlow() != Flow)
			{
				return;
			}
			cs2Data.novelCommand.Update(deltaTime);
		}
	}
}
