/*
 * Builds the message window as a GameObject with TextMeshPro children: name, message, a mode
 * label, and one text per BUTTON value. It lays them out from the current WndInfo set and sends
 * button clicks to the Cs2Player. Visibility depends on isDisplay, the paused flag and preShow, a
 * pending state that ApplyPreShow applies later. The root is active only when shown and not
 * paused. The set of enabled buttons drives both SetState and click detection. Registered face
 * graphics hide and show along with the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DalraDor.Config;
using DalraDor.Module.Setting;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// シーンのメッセージウインドウ: 名前、本文、モードの表示、ボタン. 配置は meswnd.xml の
	/// 今の組 (WndInfo). GameObject "MessageWindow" の下に TextMeshPro で持つ.
	/// </summary>
	public class Cs2MessageWindow
	{
		public enum BUTTON
		{
			SKIP,
			AUTO,
			LOG,
			JUMP,
			BACK,
			CONFIG,
			SAVE,
			LOAD,
			HIDE,
			VOICE,
			QSAVE,
			QLOAD,
		}

		public enum Mode
		{
			Normal,
			Auto,
			Skip,
		}

		//! クリックを Cs2Player.ReceiveMessage へ送るときのコマンド
		private const uint MSG_CLICK = 0xFFFF0003;

		private Cs2Player cs2Player;
		private Cs2Data cs2Data;

		private GameObject root;
		private TMPro.TextMeshPro nameText;
		private TMPro.TextMeshPro messageText;
		private TMPro.TextMeshPro modeText;
		/// <summary>
		/// One text per BUTTON value, filled in the constructor and placed by ChangeWindow.
		/// </summary>
		private Dictionary<BUTTON, TMPro.TextMeshPro> buttons = new Dictionary<BUTTON, TMPro.TextMeshPro>();

		//! 押せるボタン (SetState で表示に写す)
		private HashSet<BUTTON> enableButtons = new HashSet<BUTTON>();

		//! 顔のグラフィック (fw)
		private List<CsGraphic> referenceGraphics = new List<CsGraphic>();

		/// <summary>
		/// paused hides the root without changing isDisplay, so unpausing restores the earlier
		/// state.
		/// </summary>
		private bool paused;
		/// <summary>
		/// Pending visibility; Show also sets it, so ApplyPreShow after a plain Show keeps that
		/// state.
		/// </summary>
		private bool preShow;

		public bool isDisplay { get; private set; }

		//! ページの名前と本文
		private string currentName = "";
		public string currentMessage { get; private set; } = "";

		//! 出す本文がある
		public bool isDrawText { get { return currentMessage.Length > 0; } }

		public Cs2MessageWindow(Cs2Player player, Cs2Data data)
		{
			cs2Player = player;
			cs2Data = data;
			// The root must exist before CreateText, which parents each text under it.
			root = new GameObject("MessageWindow");
			root.transform.SetParent(DalraDorMain.Instance.transform, false);
			nameText = CreateText("Name");
			messageText = CreateText("Message");
			modeText = CreateText("Mode");
			foreach (BUTTON button in Enum.GetValues(typeof(BUTTON)))
			{
				buttons[button] = CreateText(button.ToString());
				buttons[button].text = button.ToString();
			}
			// Layout first, then the frame colour, then hidden: the window starts invisible.
			ChangeWindow(Mode.Normal);
			ChangeConfig();
			Show(false);
		}

		public void Dispose()
		{
			UnityEngine.Object.Destroy(root);
			root = null;
		}

		TMPro.TextMeshPro CreateText(string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(root.transform, false);
			return go.AddComponent<TMPro.TextMeshPro>();
		}

		//================================================================================
		// 表示
		//================================================================================

		public void Show(bool show)
		{
			isDisplay = show;
			preShow = show;
			// Active only when shown and not paused.
			root.SetActive(show && !paused);
			foreach (var graphic in referenceGraphics)
			{
				// Face graphics are hidden while the window is hidden.
				graphic.TemporaryHide(!show);
			}
		}

		/// <summary>
		/// ジャンプ中は表示を変えず、終えたときの表示だけ決める.
		/// </summary>
		public void PreShow(bool show)
		{
			preShow = show;
		}

		public void ApplyPreShow()
		{
			Show(preShow);
		}

		/// <summary>
		/// 一時停止中 (コンフィグなど) は表示しない.
		/// </summary>
		public void Pause(bool pause)
		{
			paused = pause;
			// Uses isDisplay, so ending the pause brings back the window only if it was shown.
			root.SetActive(isDisplay && !paused);
		}

		/// <summary>
		/// 0 ～ 255. 文字とボタンに掛ける (枠の濃さは設定の MessageWindowAlpha).
		/// </summary>
		public void SetAlpha(int a)
		{
			// The true argument includes inactive children, so hidden buttons get the alpha too.
			foreach (var text in root.GetComponentsInChildren<TMPro.TextMeshPro>(true))
			{
				Color c = text.color;
				// Clamped to 0 to 255, then scaled; for example, 300 gives 1.0 and 128 gives about
				// 0.502.
				c.a = Math.Max(0, Math.Min(a, 255)) / 255f;
				text.color = c;
			}
		}

		/// <summary>
		/// 設定が変わったとき: 枠の濃さ (TextConfig.MessageWindowAlpha %) を写す.
		/// </summary>
		public void ChangeConfig()
		{
			// Reuses the root's SpriteRenderer or adds one. A MessageWindowAlpha of 80 gives a
			// black frame with alpha 0.8.
			var frame = root.GetComponent<SpriteRenderer>() ?? root.AddComponent<SpriteRenderer>();
			frame.color = new Color(0f, 0f, 0f, ConfigData.Instance.Text.MessageWindowAlpha / 100f);
		}

		public void ChangeMode(Mode mode)
		{
			// Normal shows no label; Auto shows "AUTO" and Skip shows "SKIP".
			modeText.text = mode == Mode.Normal ? "" : mode.ToString().ToUpper();
		}

		/// <summary>
		/// 今の組 (view コマンド) の配置にし直す.
		/// </summary>
		public void ChangeWindow(Mode mode)
		{
			// With no current set, the layout stays as it was, but the mode label is still
			// updated.
			WndInfo.WndSet set = cs2Data.wndInfo.GetCurrentSet();
			if (set != null)
			{
				// y is negated because WndInfo positions are measured down from the top-left,
				// while Unity's local y points up.
				root.transform.localPosition = new Vector3(set.window.x, -set.window.y, 0f);
				Place(nameText, set.Name.pos, set.Name.size);
				Place(messageText, set.Message.pos, set.Message.size);
				// The mode label goes 100 units left of the window's right edge, at its top, in
				// the name's font size.
				Place(modeText, new Vector2(set.window.xMax - 100f, set.window.y), set.Name.size);
				foreach (var button in buttons)
				{
					// A button missing from the set gets an empty Rect, so it is placed at the
					// screen origin with size 0.
					set.Buttons.TryGetValue(button.Key.ToString(), out Rect rect);
					Place(button.Value, rect.position, (int)rect.height);
				}
			}
			ChangeMode(mode);
		}

		/// <summary>
		/// 画面の位置 (左上から) をウインドウの中の位置にする.
		/// </summary>
		void Place(TMPro.TextMeshPro text, Vector2 pos, int size)
		{
			Vector3 origin = root.transform.localPosition;
			// Makes the position relative to the root. For example, root (100, -500) and pos (120,
			// 520) give (20, -20).
			text.transform.localPosition = new Vector3(pos.x - origin.x, -pos.y - origin.y, 0f);
			text.fontSize = size;
		}

		public void SetName(string name)
		{
			currentName = name;
			nameText.text = name;
		}

		public void SetMessage(string message)
		{
			// Null becomes "", so isDrawText stays false for it.
			currentMessage = message ?? "";
			messageText.text = currentMessage;
		}

		//================================================================================
		// ボタン
		//================================================================================

		public void EnableButton(BUTTON button, bool enable)
		{
			if (enable)
			{
				enableButtons.Add(button);
			}
			else
			{
				enableButtons.Remove(button);
			}
		}

		public bool IsEnableButton(BUTTON button)
		{
			return enableButtons.Contains(button);
		}

		/// <summary>
		/// 押せるボタンだけを出す.
		/// </summary>
		public void SetState()
		{
			foreach (var button in buttons)
			{
				// Buttons that are not enabled are set inactive.
				button.Value.gameObject.SetActive(enableButtons.Contains(button.Key));
			}
		}

		/// <summary>
		/// ボタンをクリックしていれば、その CommandMessageID をプレイヤーへ送って true.
		/// </summary>
		public bool CheckClick()
		{
			if (!GetClickedButton(out BUTTON button))
			{
				return false;
			}
			// The button name is parsed as a CommandMessageID of the same name; Enum.Parse throws
			// if there is no such member.
			var id = (Cs2Player.CommandMessageID)Enum.Parse(typeof(Cs2Player.CommandMessageID), button.ToString());
			cs2Player.ReceiveMessage(MSG_CLICK, 0, (int)id);
			return true;
		}

		/// <summary>
		/// このフレームに左クリックした、出ている押せるボタン.
		/// </summary>
		public bool GetClickedButton(out BUTTON clicked)
		{
			// Holds SKIP whenever the method returns false, so callers must check the return
			// value.
			clicked = BUTTON.SKIP;
			// Only the frame the left button goes down counts, and only while the window is shown,
			// not paused, and has a layout set.
			if (!isDisplay || paused || !Input.GetMouseButtonDown(0) || cs2Data.wndInfo.GetCurrentSet() == null)
			{
				return false;
			}
			foreach (var rect in cs2Data.wndInfo.GetCurrentSet().Buttons)
			{
				// Keys that are not BUTTON names are skipped. The first enabled button whose
				// rectangle holds the mouse wins.
				if (Enum.TryParse(rect.Key, out clicked) && enableButtons.Contains(clicked) && IsClicked(rect.Value))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// マウスの位置 (画面の左上から) が場所の中か.
		/// </summary>
		static bool IsClicked(Rect rect)
		{
			float x = Input.mousePosition.x;
			// Input.mousePosition starts at the bottom-left, so y is flipped; for example, height
			// 720 and mouse y 700 give 20.
			float y = Screen.height - Input.mousePosition.y;
			// The left and top edges are inside the rectangle; the right and bottom edges are not.
			return x >= rect.xMin && x < rect.xMax && y >= rect.yMin && y < rect.yMax;
		}

		//================================================================================
		// ログ
		//================================================================================

		/// <summary>
		/// ログを一つ見せる. null ならページの表示に戻す.
		/// </summary>
		public void ShowLog(Cs2LogInfo.LogNode node)
		{
			if (node == null)
			{
				// Puts back the page text stored by SetName and SetMessage, and the player's
				// current mode.
				nameText.text = currentName;
				messageText.text = currentMessage;
				ChangeMode(cs2Player.GetCurrentMode(cs2Data));
				return;
			}
			nameText.text = node.name;
			messageText.text = node.message;
			// While a log entry is shown, the mode label reads "LOG" in place of the play mode.
			modeText.text = "LOG";
		}

		//================================================================================
		// 顔
		//================================================================================

		/// <summary>
		/// 顔のグラフィック (fw) はウインドウと一緒に出し消しする.
		/// </summary>
		public void SetReferenceGraphic(CsGraphic graphic)
		{
			// Graphics stay registered until ClearReferenceGraphic. Each Show calls TemporaryHide
			// on them.
			referenceGraphics.Add(graphic);
		}

		public void ClearReferenceGraphic()
		{
			referenceGraphics.Clear();
		}

		public void SetFace(int id, CsGraphic graphic)
		{
			// The graphic's hidden state is matched to the window at once; later Show calls only
			// affect registered graphics.
			graphic.TemporaryHide(!isDisplay);
		}
	}
}
