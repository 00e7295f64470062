/*
 * Skips script pages for both the Jump and LogRet flows. On the first Exec it starts the skip; for
 * LogRet it first restores the saved variables and clears graphics, planes, sound and the shown
 * message. Each frame it then advances NovelCommand. It pops itself once the command leaves jump
 * mode. If the update pushes another flow, such as a choice, the jump is ended right there.
 */
using System;
using DalraDor.Controller;
using DalraDor.Value;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// スクリプトを飛ばすフロー. Jump は未読のページまで、LogRet はログで選んだページまで
	/// (Cs2Data.logReturnRouteFile のブロックの logReturnStep 行). 飛ばし終えたら外れる.
	/// </summary>
	internal class Cs2FlowJump : Cs2FlowBase
	{
		/// <summary>
		/// Makes the setup run once, on the first Exec, instead of in the constructor.
		/// </summary>
		private bool started;

		public Cs2FlowJump(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
		}

		public override void Exec(float deltaTime)
		{
			NovelCommand command = cs2Data.novelCommand;
			if (!started)
			{
				started = true;
				if (Flow == Cs2FlowManager.Flow.Jump)
				{
					// For LogRet, a false result from StartLogReturn pops this flow without ever
					// updating the command.
					command.StartJump();
				}
				else if (!StartLogReturn())
				{
					flowManager.PopFlow();
					return;
				}
			}
			command.Update(deltaTime);
			// This check comes after command.Update because the update itself may push a flow on
			// top of this one.
			if (flowManager.GetCurrentFlow() != Flow)
			{
				// 選択肢などのフローを積んだらそこで止める. 戻ったときに外れる
				command.EndJump();
			}
			else if (!command.modeJump)
			{
				// The command clears modeJump when it reaches the stop position, so this pop ends
				// the skip.
				flowManager.PopFlow();
			}
		}

		/// <summary>
		/// 戻る位置の前の初期化の位置 (initialize_header) から飛ばし直す. その時の変数に戻し、
		/// 絵と音と表示を消してから始める.
		/// </summary>
		bool StartLogReturn()
		{
			string label = cs2Data.logReturnRouteFile;
			// With no initialize node, the skip restarts from the head of the block: the part of
			// the label before the first separator.
			string start = label.Split(Script.LabelBlocks.NameSeparator)[0];
			var init = cs2Data.logReturnInitializeNode;
			if (init != null)
			{
				start = init.sceneName + Script.LabelBlocks.NameSeparator + init.step;
				for (int i = 0; i < init.varInfo.Count; i++)
				{
					// Overwrites integer variables 0 to varInfo.Count - 1 by index; variables past
					// that count keep their current values.
					GlobalData.Instance.globalVariableSet.intVariable[i] = init.varInfo[i];
				}
				StringVariable.Instance.Import(init.varStrInfo);
			}
			foreach (GraphicType type in Enum.GetValues(typeof(GraphicType)))
			{
				if (type.IsGraphic())
				{
					SingletonClass<GraphicController>.Instance.CommandClearAll(type);
				}
			}
			cs2Data.ResetPlane();
			SingletonClass<SoundController>.Instance.CommandClearAll();
			cs2Data.novelCommand.ClearDisplayMessage();
			// A false result makes Exec pop the flow.
			return cs2Data.novelCommand.StartLogReturn(start, label, cs2Data.logReturnStep);
		}
	}
}
