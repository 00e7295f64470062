using System;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// ドラッグイベントに送るやつだょう
	/// </summary>
	public class DragEventArgs : EventArgs
	{
		/// <summary>
		/// イベント種別
		/// </summary>
		public enum EventType
		{
			None,
			Start,
			Move,
			End
		}

		/// <summary>
		/// 呼ばれているドラッグの種別ID
		/// </summary>
		public DragButtonID ID { get; private set; }

		/// <summary>
		/// 呼び出しイベント
		/// </summary>
		public EventType Type { get; private set; }

		/// <summary>
		/// 開始のポイント
		/// </summary>
		public Vector2 StartPosition { get; private set; }

		/// <summary>
		/// 現在のポイント
		/// </summary>
		public Vector2 NowPosition { get; private set; }

		/// <summary>
		/// 移動量を得ます
		/// </summary>
		public Vector2 DeltaPosition { get { return NowPosition - StartPosition; } }

		/// <summary>
		/// ドラッグ中のフレーム数を得ます
		/// </summary>
		public int DragFrameCount { get; private set; }

		public DragEventArgs(DragButtonID id)
		{
			// One instance is reused for every event of a drag; handlers that keep values must
			// copy them.
			this.ID = id;
			this.Type = EventType.None;
		}

		/// <summary>
		/// (ドラッグ開始を記録する)
		/// </summary>
		public void SetStart(Vector2 position)
		{
			// Resets the frame count and sets now equal to start, so DeltaPosition is zero until
			// the first move. DeltaPosition is the total since the start, not per frame: start
			// (10,10), now (15,8) gives (5,-2).
			this.StartPosition = position;
			this.NowPosition = position;
			this.DragFrameCount = 0;
			this.Type = EventType.Start;
		}

		/// <summary>
		/// (ドラッグ中を記録する)
		/// </summary>
		public void SetMove(Vector2 position)
		{
			this.NowPosition = position;
			this.Type = EventType.Move;
		}

		/// <summary>
		/// (ドラッグ終了を記録する)
		/// </summary>
		public void SetEnd()
		{
			// Positions are left as they were, so End handlers can read where the drag finished.
			this.Type = EventType.End;
		}

		/// <summary>
		/// (情報破棄時に記録する)
		/// </summary>
		public void SetNone()
		{
			this.Type = EventType.None;
		}

		/// <summary>
		/// フレーム数をインクリメント
		/// </summary>
		public void CountUpFrame()
		{
			this.DragFrameCount++;
		}

	}
}
