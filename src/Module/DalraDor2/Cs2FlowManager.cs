/*
 * Keeps the scene player's flows as a stack. Only the top flow runs on each Exec, so a pushed flow
 * suspends the ones below until it is popped. Create maps each Flow value to a flow class. Several
 * values share one class, and values with no case (None, Sleep, Pause) get the do-nothing
 * Cs2FlowSleep. A flow is disposed as soon as it is popped. Clear pops from the top down.
 */
using System.Collections.Generic;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// シーンプレイヤーのフローの積み重ね. 毎フレーム一番上のフローだけが進む.
	/// </summary>
	public class Cs2FlowManager
	{
		public enum Flow
		{
			None,		//!< フローが無い
			Scene,		//!< スクリプトを進める
			Sleep,		//!< 何もしない (シーンの終わり)
			Pause,		//!< 何もしない (開発ビューの間)
			Jump,		//!< 未読まで飛ばす
			Select,		//!< 選択肢
			OpenLog,	//!< バックログ
			LogRet,		//!< ログの位置へ戻る
			OpenSave,	//!< セーブ画面
			OpenLoad,	//!< ロード画面
			Load,		//!< ロード (フェードあり)
			LoadNoFade,	//!< ロード (フェードなし)
			StartLoad,	//!< 始めのフェードイン
			Movie,		//!< ムービー
			Config,		//!< コンフィグ画面
			FeScript,	//!< FeScript を呼ぶ
			FrameOn,	//!< ウインドウのフェードイン
			FrameOff,	//!< ウインドウのフェードアウト
		}

		private TaskCs2Scene task;
		/// <summary>
		/// The end of the list is the top of the stack.
		/// </summary>
		private List<Cs2FlowBase> stack = new List<Cs2FlowBase>();

		public Cs2FlowManager(TaskCs2Scene task)
		{
			this.task = task;
		}

		Cs2FlowBase Create(Flow flow)
		{
			switch (flow)
			{
				case Flow.Scene:		return new Cs2FlowScene(this, flow, task);
				case Flow.Jump:
				// Jump and LogRet share one class; it reads its Flow to tell them apart.
				case Flow.LogRet:		return new Cs2FlowJump(this, flow, task);
				case Flow.Select:		return new Cs2FlowSelect(this, flow, task);
				case Flow.OpenLog:		return new Cs2FlowOpenLog(this, flow, task);
				case Flow.Load:
				case Flow.LoadNoFade:
				// Cs2FlowLoad picks its first stage from which of these three values it was given.
				case Flow.StartLoad:	return new Cs2FlowLoad(this, flow, task);
				case Flow.Movie:		return new Cs2FlowMovie(this, flow, task);
				case Flow.Config:		return new Cs2FlowConfig(this, flow, task);
				case Flow.FeScript:		return new Cs2FlowFeScript(this, flow, task);
				case Flow.FrameOn:		return new Cs2FlowFadeMessageWindow(this, flow, task, true);
				case Flow.FrameOff:		return new Cs2FlowFadeMessageWindow(this, flow, task, false);
				case Flow.OpenSave:
				case Flow.OpenLoad:
					{
						// セーブとロードの画面は同じ FeScript. 最初の変数が 0 ならセーブ、1 ならロード
						var cs2Data = task.GetPlayer().GetCs2Data();
						// The save/load screen file name is stored before the FeScript flow is
						// created.
						cs2Data.playFesFileName = Cs2Data.scriptSaveLoad;
						var fes = new Cs2FlowFeScript(this, flow, task);
						fes.SetInitParam(new[] { flow == Flow.OpenSave ? 0 : 1 });
						return fes;
					}
				// None, Sleep and Pause fall through to the do-nothing flow, which only holds the
				// flows below.
				default:				return new Cs2FlowSleep(this, flow, task);
			}
		}

		/// <summary>
		/// フローを作って一番上に積む.
		/// </summary>
		public Cs2FlowBase PushFlow(Flow flow)
		{
			// The new flow does not run now; it runs at the next Exec, as the top of the stack.
			Cs2FlowBase f = Create(flow);
			stack.Add(f);
			return f;
		}

		/// <summary>
		/// 一番上のフローを終えて外す.
		/// </summary>
		public void PopFlow()
		{
			// Popping an empty stack does nothing.
			if (stack.Count == 0)
			{
				return;
			}
			Cs2FlowBase top = stack[stack.Count - 1];
			// The flow is removed before Dispose, so during Dispose the stack already shows the
			// flow below as current.
			stack.RemoveAt(stack.Count - 1);
			top.Dispose();
		}

		public Flow GetCurrentFlow()
		{
			// Returns None on an empty stack, which callers compare against their own Flow.
			return stack.Count == 0 ? Flow.None : stack[stack.Count - 1].Flow;
		}

		/// <summary>
		/// 一番上のフローが自分で音を進めるか (FeScript の画面を出す Cs2FlowFeScript).
		/// </summary>
		public bool CurrentFlowUpdatesSound()
		{
			// True for the FeScript, OpenSave and OpenLoad flows, since all of them are
			// Cs2FlowFeScript.
			return stack.Count > 0 && stack[stack.Count - 1] is Cs2FlowFeScript;
		}

		public int GetFlowStackCount()
		{
			return stack.Count;
		}

		public void Exec(float deltaTime)
		{
			if (stack.Count > 0)
			{
				// Only the top flow advances; the flows below keep their state untouched.
				stack[stack.Count - 1].Exec(deltaTime);
			}
		}

		public void ChangeTask(TaskCs2Scene task)
		{
			this.task = task;
			// Every flow on the stack gets the new task, not only the top one.
			foreach (var f in stack)
			{
				f.ChangeTask(task);
			}
		}

		/// <summary>
		/// 全部のフローを上から終えて外す.
		/// </summary>
		public void Clear()
		{
			while (stack.Count > 0)
			{
				PopFlow();
			}
		}

		public void Dispose()
		{
			Clear();
		}
	}
}
