/*
 * Shows the backlog one page at a time in the message window. index counts from the newest entry.
 * The first Exec pops at once on an empty log; otherwise it remembers whether the window was shown
 * and then shows it. Each frame handles one action in priority order: the voice button, scroll up,
 * scroll down, cancel, decide. Return records where to jump back, trims the log and routes, closes
 * the log, and pushes LogRet.
 */
using UnityEngine;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// バックログ: 送ったページをウインドウに一つずつ見せる. 上スクロールで古い方、下スクロールで
	/// 新しい方 (一番新しいより先で閉じる)、キャンセルで閉じる、決定でそのページへ戻る (LogRet).
	/// VOICE ボタンはそのページの声を鳴らし直す.
	/// </summary>
	internal class Cs2FlowOpenLog : Cs2FlowBase
	{
		//! 新しい方から数えた番号 (0 が一番新しい)
		private int index;
		/// <summary>
		/// opened makes the setup run once. wasDisplay lets Close restore the window's earlier
		/// visibility.
		/// </summary>
		private bool opened;
		private bool wasDisplay;

		public Cs2FlowOpenLog(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
		}

		Cs2LogInfo.LogNode Node
		{
			get { return cs2Data.logInfo.GetNode(index); }
		}

		public override void Exec(float deltaTime)
		{
			var window = cs2Data.messageWindow;
			if (!opened)
			{
				if (cs2Data.logInfo.Log.Count == 0)
				{
					flowManager.PopFlow();
					return;
				}
				opened = true;
				wasDisplay = window.isDisplay;
				window.Show(true);
				window.ShowLog(Node);
			}
			// Re-evaluated every frame, so the VOICE button follows the page now shown; pages
			// without voices have a null pcmlist.
			window.EnableButton(Cs2MessageWindow.BUTTON.VOICE, Node.pcmlist != null);
			window.SetState();
			if (window.GetClickedButton(out Cs2MessageWindow.BUTTON button) && button == Cs2MessageWindow.BUTTON.VOICE)
			{
				// Converts the newest-first index to an oldest-first index. For example, with 5
				// entries, index 0 becomes 4.
				cs2Player.PlayLogVoice(cs2Data.logInfo.Log.Count - index - 1);
			}
			else if (cs2Player.InputIsScrollUp())
			{
				// Clamped at the oldest entry. With 5 entries, index 4 stays at 4.
				index = Mathf.Min(index + 1, cs2Data.logInfo.Log.Count - 1);
				window.ShowLog(Node);
			}
			else if (cs2Player.InputIsScrollDown())
			{
				// Scrolling down past the newest entry (index -1) closes the log.
				index--;
				if (index < 0)
				{
					Close();
					return;
				}
				window.ShowLog(Node);
			}
			else if (cs2Player.InputIsCancel())
			{
				Close();
			}
			else if (cs2Player.InputIsDecide())
			{
				Return();
			}
		}

		void Close()
		{
			cs2Player.CloseLogVoice();
			// ShowLog(null) puts the current page's name, message and mode back before the
			// window's earlier visibility is restored.
			cs2Data.messageWindow.ShowLog(null);
			cs2Data.messageWindow.Show(wasDisplay);
			flowManager.PopFlow();
		}

		/// <summary>
		/// ページへ戻る: 位置と、そのルートの前の初期化の位置を覚え、それより新しいログとルートを消す.
		/// </summary>
		void Return()
		{
			Cs2LogInfo.LogNode node = Node;
			var route = cs2Data.routePathInfo;
			// The label is the block name, then a separator, then a number. A missing or
			// non-numeric number becomes 0.
			string[] label = node.label.Split(Script.LabelBlocks.NameSeparator);
			int.TryParse(label.Length > 1 ? label[1] : "0", out int number);
			int routeIndex = 0;
			// Finds the first route with this block's scene name; the search stops at the first
			// null route.
			while (route.GetRoute(routeIndex) != null && route.GetRoute(routeIndex).sceneName != label[0])
			{
				routeIndex++;
			}
			SceneRoutePathInformation.InitializeNode init = null;
			if (route.GetRoute(routeIndex) != null)
			{
				// 初期化の位置がページより後 (ページより前に一つも無い) なら、ファイルの頭から
				init = route.SearchInitNode(routeIndex, number);
				// A node from another scene, or one after the page, is dropped, so the jump
				// restarts from the head of the block.
				if (init != null && (init.sceneName != label[0] || init.step > number))
				{
					init = null;
				}
				// Both erases run only when a matching route was found, with the same route index
				// and step as the search.
				route.EraseInitNode(routeIndex, number);
				route.EraseRoute(routeIndex, number);
			}
			cs2Data.logReturnInitializeNode = init;
			cs2Data.logReturnRouteFile = node.label;
			cs2Data.logReturnStep = node.line;
			// Removes the chosen page and every newer entry; for example, index 2 removes entries
			// 0 to 2.
			cs2Data.logInfo.Log.RemoveRange(0, index + 1);
			// Close pops this flow first, so LogRet is pushed onto the flow that lay below the
			// log.
			Close();
			flowManager.PushFlow(Cs2FlowManager.Flow.LogRet);
		}
	}
}
