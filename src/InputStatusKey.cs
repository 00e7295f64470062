/*
 * Press status bound to one key code, with its type set to Key.
 */
using System;
using UnityEngine;

namespace DalraDor
{
	public class InputStatusKey : InputStatusPress
	{
		public KeyCode KeyCode { get; protected set; }

		public InputStatusKey(KeyCode keyCode)
		{
			Type = InputType.Key;
			KeyCode = keyCode;
		}
	}
}
