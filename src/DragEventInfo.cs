/*
 * Raises DragEvent for one drag button, reusing a single DragEventArgs across a drag's start, move
 * and end.
 */
using System;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// ドラッグイベント情報
	/// </summary>
	public class DragEventInfo
	{
		/// <summary>
		/// このドラッグの種別ID
		/// </summary>
		public DragButtonID ID { get;  private set; }

		/// <summary>
		/// 送るやつだょう
		/// </summary>
		public DragEventArgs eventArgs { get; private set; }

		/// <summary>
		/// ドラッグイベント
		/// </summary>
		public event EventHandler<DragEventArgs> DragEvent;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DragEventInfo(DragButtonID dragButtonID)
		{
			this.ID = dragButtonID;
			this.eventArgs = new DragEventArgs(dragButtonID);
		}

		public void StartEvent(Vector2 position)
		{
			eventArgs.SetStart(position);
			// After start listeners run, the args switch to Move so later MoveEvent calls compare
			// against this position.
			DragEvent(this, eventArgs);
			eventArgs.SetMove(position);
		}

		public void MoveEvent(Vector2 position)
		{
			// Listeners hear only real position changes, but the frame count grows on every call.
			if (eventArgs.NowPosition != position)
			{
				eventArgs.SetMove(position);
				DragEvent(this, eventArgs);
			}
			eventArgs.CountUpFrame();
		}

		public void EndEvent()
		{
			eventArgs.SetEnd();
			DragEvent(this, eventArgs);
			eventArgs.SetNone();
		}
	}
}
