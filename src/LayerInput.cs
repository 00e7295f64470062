/*
 * Holds one input layer's view of keys, touch and mouse movement, which LayerInputManager fills in
 * through the underscore-prefixed setters. Construction registers the layer with the manager,
 * using the manager's full rect when none is given, and adds both mouse buttons as keys. Callers
 * read states through the KeyCode indexer and the Touch, MouseLeft, MouseRight and MouseMove
 * properties. Dispose unregisters the layer once, and the finalizer calls it as a fallback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// レイヤー毎のインプット処理
	/// </summary>
	public class LayerInput
	{
		public enum RectMode
		{
			DisableRect,
			EnableRect,
			AllRect
		};
		/// <summary>
		/// Both flags start true and change only through SetActive and SetMouseActive.
		/// </summary>
		public bool IsActive { get; protected set; } = true;
		public bool IsMouseActive { get; protected set; } = true;

		/// <summary>
		/// レイヤーの矩形範囲
		/// </summary>
		public Rect LayerRect;

		/// <summary>
		/// 単一入力情報の矩形モード
		/// </summary>
		public RectMode rectMode = RectMode.EnableRect;

		public InputLayerType Type { get; protected set; }

		public int Priority { get; protected set; }

		public bool IsDispose { get; private set; }

		/// <summary>
		/// 入力状態。
		/// </summary>
		public Dictionary<KeyCode, InputStatusKey> StatusKeys { get; protected set; } = new Dictionary<KeyCode, InputStatusKey>();

		/// <summary>
		/// 登録されたドラッグ情報
		/// </summary>
		private List<DragEventInfo> dragEventInfos;

		/// <summary>
		/// 登録されたドラッグ情報
		/// </summary>
		public ICollection<DragEventInfo> DragEventInfos { get { return dragEventInfos; } }

		/// <summary>
		/// A key never added through AddKey reads as None instead of throwing.
		/// </summary>
		public InputState this[KeyCode keyCode]
		{
			get
			{
				if (StatusKeys.TryGetValue(keyCode, out InputStatusKey status))
				{
					return status.State;
				}
				return InputState.None;
			}
		}

		public InputState Touch { get { return InputStatusTouch.State; } }

		public InputState MouseLeft { get { return this[KeyCode.Mouse0]; } }

		public InputState MouseRight { get { return this[KeyCode.Mouse1]; } }

		public Vector2 MouseScrollDelta { get { return LayerInputManager.Instance.GetMouseScrollDelta(this); } }

		/// <summary>
		/// タッチ状態。
		/// </summary>
		public InputStatusPress InputStatusTouch { get; protected set; } = new InputStatusPress();

		/// <summary>
		/// ドラッグ状態
		/// </summary>
		public InputStatusTouchMove TouchMove { get; protected set; }

		/// <summary>
		/// マウスホバー状態
		/// </summary>
		public InputStatusMouseMove MouseHoverMove { get; protected set; }

		/// <summary>
		/// Hover movement wins over touch movement when both are set; the result is null when the
		/// manager has set neither.
		/// </summary>
		public InputStatusMove MouseMove
		{
			get
			{
				if (MouseHoverMove != null)
				{
					return MouseHoverMove;
				}

				if (TouchMove != null)
				{
					return TouchMove;
				}

				return null;
			}
		}

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		public LayerInput(InputLayerType type, int priority)
		{
			Rect layerRect = LayerInputManager.Instance.GetAllRect();
			Initialize(type, priority, layerRect);
		}

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		public LayerInput(InputLayerType type, int priority, Rect rect)
		{
			Initialize(type, priority, rect);
		}

		private void Initialize(InputLayerType type, int priority, Rect rect)
		{
			Type = type;
			Priority = priority;
			LayerRect = rect;
			LayerInputManager.Instance.AddLayer(this);

			// 使われるキーとして登録.
			this.AddKey(KeyCode.Mouse0);
			this.AddKey(KeyCode.Mouse1);
		}

		public void AddKey(KeyCode keyCode)
		{
			// A key already present is ignored, so the manager hears about each key at most once
			// per layer.
			if (!StatusKeys.ContainsKey(keyCode))
			{
				StatusKeys[keyCode] = new InputStatusKey(keyCode);
				LayerInputManager.Instance.AddKey(keyCode);
			}
		}

		public void SetActive(bool isActive)
		{
			IsActive = isActive;
		}

		public void SetMouseActive(bool isActive)
		{
			IsMouseActive = isActive;
		}

		/// <summary>
		/// このフレームで押されたキーがあれば、その中で先頭のものを返す。
		/// 無ければ 0 を返す。
		/// </summary>
		/// <returns>キー。</returns>
		public KeyCode GetDownKeysFirst()
		{
			foreach (var pair in StatusKeys)
			{
				// Only the exact Down state counts, so a held key is skipped; keys are checked in
				// the dictionary's enumeration order.
				if (this[pair.Key].Down())
				{
					return pair.Key;
				}
			}

			return KeyCode.None;
		}

		/// <summary>
		/// デストラクタ。
		/// </summary>
		~LayerInput()
		{
			Dispose();
		}

		public void Dispose()
		{
			// The flag keeps repeat calls, including the finalizer after an explicit Dispose, from
			// touching the manager again.
			if (!IsDispose)
			{
				LayerInputManager.Instance.RemoveLayer(this);
				IsDispose = true;
			}
		}

		/// <summary>
		/// ドラッグ処理の登録
		/// </summary>
		public void AddDragEvent(DragButtonID id, EventHandler<DragEventArgs> eventHandler)
		{
			DragEventInfo info = null;
			// The list stays null, and DragEventInfos returns null, until the first handler is
			// added.
			if (dragEventInfos == null)
			{
				dragEventInfos = new List<DragEventInfo>();
			}
			else
			{
				info = dragEventInfos.FirstOrDefault((x) => x.ID == id);
			}

			// There is one DragEventInfo per button ID; later handlers for the same ID are added
			// to its DragEvent.
			if (info == null)
			{
				info = new DragEventInfo(id);
				dragEventInfos.Add(info);
			}
			info.DragEvent += eventHandler;
		}

		public void _SetTouchMoveStatusFromManager(InputStatusTouchMove status)
		{
			TouchMove = status;
		}

		public void _SetHoverMoveStatusFromManager(InputStatusMouseMove status)
		{
			MouseHoverMove = status;
		}
	};
}
