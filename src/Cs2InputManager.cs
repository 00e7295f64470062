using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// The scene's own input: one input layer of the lowest priority, read as the actions the
	/// scene player asks for. Decide: left click, Return, Enter or Space; cancel: right click or
	/// Escape; scroll: the wheel, the arrow keys or Page Up/Down; skip: Ctrl held.
	/// </summary>
	public class Cs2InputManager : SingletonMonoBehaviour<Cs2InputManager>
	{
		public enum KEY
		{
			DECIDE,
			CANCEL,
			SCROLLUP,
			SCROLLDOWN,
		}

		/// <summary>
		/// Seconds without mouse movement before the cursor hides.
		/// </summary>
		public const float HideCursorTime = 3f;

		public LayerInput LayerInput { get; private set; }

		private bool isHideCursor;
		private float stillTime;

		private void Awake()
		{
			LayerInput = new LayerInput(InputLayerType.Game, InputPriority.Cs2InputMain);
			foreach (var key in new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.Escape,
				KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.PageUp, KeyCode.PageDown, KeyCode.LeftControl, KeyCode.RightControl })
			{
				LayerInput.AddKey(key);
			}
		}

		private void Update()
		{
			// The cursor hides when the mouse keeps still, while hiding is enabled.
			var move = LayerInput.MouseMove;
			if (!isHideCursor || (move != null && move.DeltaPosition != Vector2.zero))
			{
				stillTime = 0f;
			}
			else
			{
				stillTime += Time.deltaTime;
			}
			Cursor.visible = stillTime < HideCursorTime;
		}

		private void OnDestroy()
		{
			LayerInput.Dispose();
		}

		public bool IsAction(KEY key)
		{
			var input = LayerInput;
			switch (key)
			{
			case KEY.DECIDE:
				return input.MouseLeft.Down() || input[KeyCode.Return].Down() || input[KeyCode.KeypadEnter].Down() || input[KeyCode.Space].Down();
			case KEY.CANCEL:
				return input.MouseRight.Down() || input[KeyCode.Escape].Down();
			case KEY.SCROLLUP:
				return input.MouseScrollDelta.y > 0 || input[KeyCode.UpArrow].Down() || input[KeyCode.PageUp].Down();
			case KEY.SCROLLDOWN:
				return input.MouseScrollDelta.y < 0 || input[KeyCode.DownArrow].Down() || input[KeyCode.PageDown].Down();
			}
			return false;
		}

		public bool IsSkip()
		{
			return LayerInput[KeyCode.LeftControl].Now() || LayerInput[KeyCode.RightControl].Now();
		}

		/// <summary>
		/// Off while a menu over the scene takes the input.
		/// </summary>
		public void EnableSceneButton(bool enable)
		{
			LayerInput.SetActive(enable);
		}

		public void EnableHideCursor(bool enable)
		{
			isHideCursor = enable;
		}
	}
}
