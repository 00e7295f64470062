/*
 * Move status for mouse hover, with its type set to MouseMove.
 */
using System;
using UnityEngine;

namespace DalraDor
{
	public class InputStatusMouseMove : InputStatusMove
	{
		public InputStatusMouseMove()
		{
			Type = InputType.MouseMove;
		}
	}
}
