/*
 * Holds a press state written by the manager; the type starts as Touch until a subclass sets its
 * own.
 */
using System;
using UnityEngine;

namespace DalraDor
{
	public class InputStatusPress : InputStatusBase
	{
		public InputState State { get; protected set; }

		public InputStatusPress()
		{
			Type = InputType.Touch;
		}

		public void _SetStateFromManager(InputState state)
		{
			State = state;
		}
	}
}
