/*
 * Move status for a touch drag. The constructor sets the current, previous and start positions to
 * one point, so the delta is zero until the manager moves it.
 */
using System;
using UnityEngine;

namespace DalraDor
{
	public class InputStatusTouchMove : InputStatusMove
	{
		/// <summary>
		/// 押されていると認識された場所。
		/// </summary>
		public Vector2 StartPosition { get; protected set; }

		public InputStatusTouchMove(Vector2 pos)
		{
			Type = InputType.TouchMove;
			OldPosition = pos;
			NowPosition = pos;
			StartPosition = pos;
		}

		public void _SetStartPositionFromManager(Vector2 position)
		{
			this.StartPosition = position;
		}
	}
}
