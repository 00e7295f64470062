// Stand-in for the Unity engine: keys, mouse buttons and mouse position, set by the Player from its input list.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get; set; }

		// The Player's and the tests' side: press or release a key or a mouse button (Mouse0 = left)
		public static void SetKey( KeyCode key, bool down )
		{
			if( down ) held.Add( key );
			else held.Remove( key );
		}

		public static bool GetKey( KeyCode key )
		{
			return held.Contains( key );
		}

		public static bool GetKeyDown( KeyCode key )
		{
			return held.Contains( key ) && !heldBefore.Contains( key );
		}

		public static bool GetKeyUp( KeyCode key )
		{
			return !held.Contains( key ) && heldBefore.Contains( key );
		}

		public static bool GetMouseButtonDown( int button )
		{
			return GetKeyDown( KeyCode.Mouse0 + button );
		}


		internal static void EndFrame()
		{
			heldBefore.Clear();
			heldBefore.UnionWith( held );
			mouseScrollDelta = Vector2.zero;
		}

		internal static void Reset()
		{
			held.Clear();
			heldBefore.Clear();
			mousePosition = Vector3.zero;
			mouseScrollDelta = Vector2.zero;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}
}
