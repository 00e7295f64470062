using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Hands the input of a frame to the input layers. A key goes to the active layer of the
	/// highest priority that uses it (the later one of equal priority); a mouse button to the
	/// highest that takes the mouse where it is, and while held it stays with that layer, which
	/// gets the drag (TouchMove and drag events). The layer under the mouse gets the hover and
	/// the scroll. The others read None.
	/// </summary>
	public class LayerInputManager : SingletonClass<LayerInputManager>
	{
		private readonly List<LayerInput> layers = new List<LayerInput>();
		private readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		/// <summary>
		/// The layer holding each pressed mouse button.
		/// </summary>
		private readonly Dictionary<DragButtonID, LayerInput> captures = new Dictionary<DragButtonID, LayerInput>();

		private readonly InputStatusMouseMove hover = new InputStatusMouseMove();
		private LayerInput mouseLayer;
		private Vector2 scrollDelta;

		public void AddLayer(LayerInput layer)
		{
			layers.Add(layer);
		}

		public void RemoveLayer(LayerInput layer)
		{
			layers.Remove(layer);
			foreach (var pair in captures.Where(x => x.Value == layer).ToArray())
			{
				captures.Remove(pair.Key);
			}
		}

		public void AddKey(KeyCode keyCode)
		{
			keys.Add(keyCode);
		}

		/// <summary>
		/// The whole screen, in Unity's screen pixels (y up).
		/// </summary>
		public Rect GetAllRect()
		{
			return new Rect(0, 0, Screen.width, Screen.height);
		}

		public Vector2 GetMouseScrollDelta(LayerInput layer)
		{
			return layer == mouseLayer ? scrollDelta : Vector2.zero;
		}

		/// <summary>
		/// Reads this frame's input; call once a frame before the layers are read.
		/// </summary>
		public void Update()
		{
			Vector2 mouse = Input.mousePosition;
			scrollDelta = Input.mouseScrollDelta;
			var order = layers.Where(x => !x.IsDispose).Reverse().OrderByDescending(x => x.Priority).ToList();
			mouseLayer = order.FirstOrDefault(x => x.IsActive && x.IsMouseActive && HitMouse(x, mouse));

			foreach (DragButtonID id in System.Enum.GetValues(typeof(DragButtonID)))
			{
				UpdateButton(id, mouse);
			}

			foreach (var layer in order)
			{
				foreach (var pair in layer.StatusKeys)
				{
					pair.Value._SetStateFromManager(layer == GetKeyLayer(order, pair.Key) ? GetState(pair.Key) : InputState.None);
				}
				var touch = captures.ContainsKey(DragButtonID.Left) ? captures[DragButtonID.Left] : mouseLayer;
				layer.InputStatusTouch._SetStateFromManager(layer == touch ? GetState(KeyCode.Mouse0) : InputState.None);
				layer._SetHoverMoveStatusFromManager(layer == mouseLayer ? hover : null);
			}
			hover._SetPositionFromManager(mouse);

			// A released button has gone to its layer this frame; now it is free.
			foreach (var id in captures.Keys.Where(x => !Input.GetKey(KeyCode.Mouse0 + (int)x)).ToArray())
			{
				captures.Remove(id);
			}
		}

		private static bool HitMouse(LayerInput layer, Vector2 mouse)
		{
			switch (layer.rectMode)
			{
			case LayerInput.RectMode.AllRect:
				return true;
			case LayerInput.RectMode.EnableRect:
				return layer.LayerRect.Contains(mouse);
			default:
				return false;
			}
		}

		private LayerInput GetKeyLayer(List<LayerInput> order, KeyCode keyCode)
		{
			if (KeyCode.Mouse0 <= keyCode && keyCode <= KeyCode.Mouse6)
			{
				LayerInput layer;
				return captures.TryGetValue((DragButtonID)(keyCode - KeyCode.Mouse0), out layer) ? layer : mouseLayer;
			}
			return order.FirstOrDefault(x => x.IsActive && x.StatusKeys.ContainsKey(keyCode));
		}

		private static InputState GetState(KeyCode keyCode)
		{
			var state = InputState.None;
			if (Input.GetKey(keyCode))
			{
				state |= InputState.Down;
			}
			if (Input.GetKey(keyCode) ? !Input.GetKeyDown(keyCode) : Input.GetKeyUp(keyCode))
			{
				state |= InputState.Up;
			}
			return state;
		}

		/// <summary>
		/// A press takes the button to the layer under the mouse and starts its drag; the drag
		/// moves while the button is held and ends with the release (Update frees the button).
		/// </summary>
		private void UpdateButton(DragButtonID id, Vector2 mouse)
		{
			var keyCode = KeyCode.Mouse0 + (int)id;
			LayerInput layer;
			if (Input.GetKeyDown(keyCode) && mouseLayer != null)
			{
				layer = mouseLayer;
				captures[id] = layer;
				if (id == DragButtonID.Left)
				{
					layer._SetTouchMoveStatusFromManager(new InputStatusTouchMove(mouse));
				}
				GetDragEvent(layer, id)?.StartEvent(mouse);
			}
			else if (captures.TryGetValue(id, out layer))
			{
				if (id == DragButtonID.Left)
				{
					layer.TouchMove?._SetPositionFromManager(mouse);
				}
				if (Input.GetKey(keyCode))
				{
					GetDragEvent(layer, id)?.MoveEvent(mouse);
				}
				else
				{
					GetDragEvent(layer, id)?.EndEvent();
					if (id == DragButtonID.Left)
					{
						layer._SetTouchMoveStatusFromManager(null);
					}
				}
			}
		}

		private static DragEventInfo GetDragEvent(LayerInput layer, DragButtonID id)
		{
			return layer.DragEventInfos?.FirstOrDefault(x => x.ID == id);
		}
	}
}
