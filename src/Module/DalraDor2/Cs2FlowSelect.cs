/*
 * Runs a choice through a child FeScript. The first Exec auto-saves, writes the count and the
 * choice texts into variables, loads and starts the script, then returns. Later frames wait until
 * the script's exit code is a valid choice index. Then the flow may drop auto or skip mode, pops
 * itself, and loads the chosen label. Dispose ends the child task.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.Config;
using DalraDor.Module.FeScript;
using DalraDor.Script;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 選択肢 (fselect): 選択肢の FeScript (Cs2Data.playFesFileName) に数を変数 0 で、選択肢 i の文字を
	/// 文字列変数 SelectText + i で渡し、その終了コード (選んだ番号) の行き先のラベルへ移る.
	/// 選んだあとのオートとスキップは TextConfig の Continue*AfterSelected に従う.
	/// </summary>
	internal class Cs2FlowSelect : Cs2FlowBase
	{
		/// <summary>
		/// Base index of the choice texts in the string variables: choice i goes to 100 + i.
		/// </summary>
		public const int SelectText = 100;

		private ScriptTask childScriptTask;

		public Cs2FlowSelect(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
		}

		public override void Dispose()
		{
			childScriptTask?.EndTask();
			childScriptTask = null;
		}

		public override void Exec(float deltaTime)
		{
			List<Cs2Data.SelectParam> list = cs2Data.selectParam;
			// The child task is created once. While it exists, Exec only waits for an answer.
			if (childScriptTask == null)
			{
				if (list != null && list.Count > 0)
				{
					// 選択肢を出す前の画面でオートセーブ (ロードでこの選択肢からやり直す)
					cs2Player.AutoSave();
					for (int i = 0; i < list.Count; i++)
					{
						GlobalData.Instance.stringVariable.SetVariable(SelectText + i, list[i].str);
					}
					childScriptTask = ModuleFeScript.FeScript.LoadScript(cs2Data.playFesFileName, new[] { list.Count });
				}
				// An empty list, or a script that did not load as a TaskFeScript, pops the flow
				// with no choice made.
				if (childScriptTask is TaskFeScript fes)
				{
					fes.SetParent(cs2Task);
					// Button priority is set 100 above the parent background buttons, so the
					// choice buttons sit over them.
					fes.fesPlayer.Initialize(SystemData.ReferenceVram.Game, cs2Data.parentBgButtonPriority + 100);
					fes.fesPlayer.Start();
				}
				else
				{
					flowManager.PopFlow();
				}
				return;
			}
			if (cs2Data.messageWindow.CheckClick())
			{
				return;
			}
			cs2Player.InputAction();
			// The exit code is read only while this flow is on top. If a flow such as the log is
			// above it, -1 makes it keep waiting.
			int no = flowManager.GetCurrentFlow() == Flow ? childScriptTask.ExitCode : -1;
			// An exit code outside 0 to Count - 1 means no choice yet.
			if (no < 0 || no >= list.Count)
			{
				return;
			}
			var text = ConfigData.Instance.Text;
			// Auto or skip falls back to normal play unless the text config says to keep that mode
			// after a choice.
			if ((cs2Data.modeAutoNext && !text.ContinueAutoAfterSelected) || (cs2Data.modeReadSkip && !text.ContinueSkipAfterSelected))
			{
				cs2Player.ChangePlayMode(Cs2Player.PlayMode.Normal);
			}
			// The pop comes before LoadScene, so Dispose has ended the child script before the
			// scene jumps.
			flowManager.PopFlow();
			if (!cs2Data.novelCommand.LoadScene(list[no].next))
			{
				Debug.LogWarning("select : no label " + list[no].next);
			}
		}
	}
}
