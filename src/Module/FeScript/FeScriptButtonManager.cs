/*
 * Manages the clickable rectangles of one FeScript and joins them with every other running manager
 * through the shared static managers list. Each Update first places every button's borrowed box at
 * its rectangle and shows or hides it. It then uses FindTop to pick the single top button under
 * the cursor across all active managers. When that button belongs to this manager, focus moves to
 * it, with old buttons reset to Normal before the new one turns Active, and a left mouse press
 * that frame sends Push. Rectangles are in script coordinates and are measured from an attached
 * plane or the screen centre.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// 一つの FeScript のボタン. 毎フレーム、動いている全スクリプトのボタンからカーソルの下で一番優先度の
	/// 高いものを選び、自分のボタンならフォーカスを移し (UNFOCUS / FOCUS)、左クリックで押す (PUSH_L).
	/// 矩形はスクリプトの座標 (左上が原点、y は下向き) で、プレーンの位置 (無ければ画面の中心) から測る.
	/// </summary>
	public class FeScriptButtonManager
	{
		/// <summary>
		/// One registered rectangle; its owner object receives the status changes.
		/// </summary>
		class Button
		{
			public FeScriptButtonManager manager;
			public int id;
			public FeScriptObjectButton owner;
			public float priority;
			public Vector3 position;
			public Vector2 size;
			public bool enable;
			public FeScriptObjectPlane plane;
			public CsButtonPlane buttonPlane;
			/// <summary>
			/// A sequence number taken from the shared counter, so that ties in priority go to the
			/// later registration.
			/// </summary>
			public int order;

			//	矩形の左上
			public Vector2 GetMin()
			{
				var resolution = SystemData.Instance.ScreenResolution;
				// Example: at a 1280x720 resolution with no plane, a position of (-100, -50) gives
				// a top-left of (540, 310).
				Vector3 origin = plane != null ? plane.Status.Position : new Vector3(resolution.x / 2f, resolution.y / 2f, 0f);
				return new Vector2(origin.x + position.x, origin.y + position.y);
			}

			public bool Contains(Vector2 point)
			{
				Vector2 min = GetMin();
				// The right and bottom edges are excluded, and a zero size never contains the
				// cursor.
				return point.x >= min.x && point.y >= min.y && point.x < min.x + size.x && point.y < min.y + size.y;
			}
		}

		//	動いているマネージャ
		static List<FeScriptButtonManager> managers = new List<FeScriptButtonManager>();
		/// <summary>
		/// Shared by all managers, so orders are comparable across scripts.
		/// </summary>
		static int nextOrder;

		private Dictionary<int, Button> buttons = new Dictionary<int, Button>();
		private Button active;

		//	このスクリプトのボタンの優先度の基準 (背景ボタンの優先度)
		public int BasePriority { get; set; }
		//	false の間はボタンを選ばない (子のシーンを実行中など)
		public bool IsActive { get; set; } = true;
		//	カーソルがボタンから外れてもフォーカスを残す (lockactive)
		public bool IsLockActive { get; set; }

		public void Dispose()
		{
			// The keys are copied because EraseButton removes entries from the dictionary.
			foreach (var id in new List<int>(buttons.Keys))
			{
				EraseButton(id);
			}
			managers.Remove(this);
		}

		internal void AddButton(int id, string name, float priority, FeScriptObjectButton owner)
		{
			// Registering an id again replaces the old button and returns its box first.
			EraseButton(id);
			// A manager joins the static list on its first button and leaves it in Dispose.
			if (!managers.Contains(this))
			{
				managers.Add(this);
			}
			var button = new Button { manager = this, id = id, owner = owner, priority = priority, order = nextOrder++ };
			//	当たりの箱 (BoxCollider) を借りて、FeScript のレイヤーに置く
			button.buttonPlane = ModuleFeScript.FeScript?.BorrowReserveButton();
			button.buttonPlane?.SetName(name);
			button.buttonPlane?.SetParentLayer(KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultFesLayerSet.RootLayer);
			buttons.Add(id, button);
		}

		public void EraseButton(int id)
		{
			if (buttons.TryGetValue(id, out var button))
			{
				// Clearing focus here sends no Normal status to the erased owner.
				if (active == button)
				{
					active = null;
				}
				ModuleFeScript.FeScript?.ReturnReserveButton(button.buttonPlane);
				buttons.Remove(id);
			}
		}

		public void SetPosition(int id, Vector3 position)
		{
			if (buttons.TryGetValue(id, out var button))
			{
				button.position = position;
			}
		}

		public void SetSize(int id, Vector2 size)
		{
			if (buttons.TryGetValue(id, out var button))
			{
				button.size = size;
				button.buttonPlane?.SetSize(size);
			}
		}

		public void ChangePriority(int id, float priority)
		{
			if (buttons.TryGetValue(id, out var button))
			{
				button.priority = priority;
			}
		}

		public void Enable(int id)
		{
			if (buttons.TryGetValue(id, out var button))
			{
				button.enable = true;
			}
		}

		public void Disable(int id)
		{
			if (buttons.TryGetValue(id, out var button))
			{
				button.enable = false;
			}
		}

		public void SetAttachPlane(int id, FeScriptObjectPlane plane)
		{
			if (buttons.TryGetValue(id, out var button))
			{
				button.plane = plane;
			}
		}

		/// <summary>
		/// フォーカスを外す. 次の Update でカーソルの下のボタンから選び直す.
		/// </summary>
		public void Reset()
		{
			// Focus is cleared before the owner is notified, so a handler that reads state sees no
			// focus.
			var old = active;
			active = null;
			old?.owner.ChangeButtonStatus(ButtonStatus.Normal);
		}

		public void Update()
		{
			// The boxes are updated even when inactive, so that SetStatusDisplay hides them.
			foreach (var button in buttons.Values)
			{
				UpdateButtonPlane(button);
			}
			if (!IsActive)
			{
				return;
			}
			var top = FindTop(GetCursor());
			// A higher button of another script makes own null, which takes focus away from this
			// manager unless the lock holds.
			var own = top != null && top.manager == this ? top : null;
			//	ロック中はほかのボタン (背景のボタンでないもの) にだけ移る
			if (own != active && !(IsLockActive && (own == null || own.owner is FeScriptObjectBgButton)))
			{
				var old = active;
				active = own;
				old?.owner.ChangeButtonStatus(ButtonStatus.Normal);
				own?.owner.ChangeButtonStatus(ButtonStatus.Active);
			}
			// Input.GetMouseButtonDown(0) is true only on the press frame, so Push is sent once
			// per click.
			if (own != null && own == active && Input.GetMouseButtonDown(0))
			{
				own.owner.ChangeButtonStatus(ButtonStatus.Push);
			}
		}

		/// <summary>
		/// カーソルの位置をボタンの矩形の左上から測ったもの.
		/// </summary>
		public Vector2 GetCursorPosition(int id)
		{
			if (!buttons.TryGetValue(id, out var button))
			{
				// An unknown id gives zero.
				return Vector2.zero;
			}
			Vector2 cursor = GetCursor();
			Vector2 min = button.GetMin();
			return new Vector2(cursor.x - min.x, cursor.y - min.y);
		}

		//	当たりの箱を矩形の中心 (Unity の座標) に置く. 選べないボタンの箱は隠す
		void UpdateButtonPlane(Button button)
		{
			var plane = button.buttonPlane;
			if (plane == null)
			{
				return;
			}
			var offset = SystemData.Instance.ResolutionOffset;
			Vector2 min = button.GetMin();
			// The centre is converted with the y axis flipped. With an offset of (-640, 360), a
			// top-left of (540, 310) and a size of (200, 100), the box lands at (0, 0).
			plane.SetStatusPosition(new Vector3(min.x + button.size.x / 2f + offset.x, offset.y - min.y - button.size.y / 2f, 0f));
			plane.SetStatusDisplay(IsActive && button.enable);
			plane.UpdateStatus();
		}

		//	カーソルのスクリプト座標
		static Vector2 GetCursor()
		{
			var resolution = SystemData.Instance.ScreenResolution;
			var mouse = Input.mousePosition;
			// Input.mousePosition starts at the bottom left in screen pixels. On a 1920x1080
			// screen with a 1280x720 resolution, a mouse at (960, 270) becomes (640, 540).
			return new Vector2(mouse.x * resolution.x / Screen.width, (Screen.height - mouse.y) * resolution.y / Screen.height);
		}

		//	全マネージャの有効なボタンから、位置を含み優先度が一番高いもの (同じなら後から登録したもの)
		static Button FindTop(Vector2 cursor)
		{
			Button top = null;
			// The top == null test lets a first match win even when its total priority is
			// negative.
			float topPriority = 0f;
			foreach (var manager in managers)
			{
				if (!manager.IsActive)
				{
					continue;
				}
				foreach (var button in manager.buttons.Values)
				{
					if (!button.enable || !button.Contains(cursor))
					{
						continue;
					}
					// The total is the manager's BasePriority plus the button's own priority, so a
					// script's base lifts all of its buttons together.
					float priority = manager.BasePriority + button.priority;
					if (top == null || priority > topPriority || (priority == topPriority && button.order > top.order))
					{
						top = button;
						topPriority = priority;
					}
				}
			}
			return top;
		}
	}
}
