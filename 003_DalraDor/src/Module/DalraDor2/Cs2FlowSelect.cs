using System.Collections.Generic;
using UnityEngine;
using DalraDor.Config;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 選択肢 (fselect): Cs2Data.selectParam の文字を並べ、クリックした選択肢の行き先のラベルへ移る.
	/// 選んだあとのオートとスキップは TextConfig の Continue*AfterSelected に従う.
	/// </summary>
	internal class Cs2FlowSelect : Cs2FlowBase
	{
		private bool shown;

		public Cs2FlowSelect(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
		}

		public override void Dispose()
		{
			cs2Data.messageWindow.ClearSelect();
		}

		public override void Exec(float deltaTime)
		{
			List<Cs2Data.SelectParam> list = cs2Data.selectParam;
			if (!shown)
			{
				if (list == null || list.Count == 0)
				{
					flowManager.PopFlow();
					return;
				}
				shown = true;
				// 選択肢を出す前の画面でオートセーブ (ロードでこの選択肢からやり直す)
				cs2Player.AutoSave();
				cs2Data.messageWindow.ShowSelect(list.ConvertAll(p => p.str));
			}
			if (cs2Data.messageWindow.CheckClick())
			{
				return;
			}
			cs2Player.InputAction();
			int no = flowManager.GetCurrentFlow() == Flow ? cs2Data.messageWindow.GetClickedSelect() : -1;
			if (no < 0)
			{
				return;
			}
			var text = ConfigData.Instance.Text;
			if ((cs2Data.modeAutoNext && !text.ContinueAutoAfterSelected) || (cs2Data.modeReadSkip && !text.ContinueSkipAfterSelected))
			{
				cs2Player.ChangePlayMode(Cs2Player.PlayMode.Normal);
			}
			flowManager.PopFlow();
			if (!cs2Data.novelCommand.LoadScene(list[no].next))
			{
				Debug.LogWarning("select : no label " + list[no].next);
			}
		}
	}
}
