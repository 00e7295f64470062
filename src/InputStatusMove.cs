using UnityEngine;

namespace DalraDor
{
	public class InputStatusMove : InputStatusBase
	{
		/// <summary>
		/// 現在座標。
		/// </summary>
		public Vector2 NowPosition { get; protected set; }

		/// <summary>
		/// 1F 前の座標。
		/// </summary>
		public Vector2 OldPosition { get; protected set; }

		/// <summary>
		/// 1F から現在までの移動量。
		/// </summary>
		public Vector2 DeltaPosition { get { return NowPosition - OldPosition; } }

		public void _SetPositionFromManager(Vector2 position)
		{
			// Now moves into Old first, so with one call per frame DeltaPosition is that frame's
			// movement.
			OldPosition = NowPosition;
			NowPosition = position;
		}
	}
}
