/*
 * A vertical scroll bar whose thumb offset follows an integer position. The track length comes
 * from the SIZE height. SetRange and SetPosition clamp the position and move the thumb through
 * Status.Shift. A push on the track first turns the cursor y into a position, then the base button
 * handling runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// 縦のスクロールバー (SCROLL2). SIZE の高さの溝の上で、FILE の画像 (つまみ) が位置に動く.
	/// 位置は min から max - page まで (page は一度に見える量). 溝を押すとその位置になってから PUSH_L を呼ぶ.
	/// </summary>
	internal class FeScriptObjectScroll2 : FeScriptObjectButton
	{
		private int min;
		private int max = 100;
		private int page;
		private int position;
		private float length;

		public FeScriptObjectScroll2(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.SCROLL2;
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);
			for (int i = 0; i < head.Count && i < param.Count; i++)
			{
				if (head[i] == InitializeHead.SIZE)
				{
					length = param[i].paramVector2.y;
				}
			}
		}

		public void SetRange(int min, int max, int page)
		{
			this.min = min;
			this.max = max;
			this.page = page;
			// Calling this again clamps the current position into the new range.
			SetPosition(position);
		}

		public void SetPosition(int position)
		{
			// The last reachable position is max - page, never below min. For example, min 0, max
			// 100 and page 20 allow positions 0 to 80.
			int last = Math.Max(min, max - page);
			this.position = Math.Min(Math.Max(position, min), last);
			var shift = Status.Shift;
			// Maps the position linearly onto the track. With length 200 and range 0 to 80,
			// position 40 shifts the thumb by 100. When there is nothing to scroll, the thumb
			// stays at 0.
			shift.y = last > min ? length * (this.position - min) / (last - min) : 0f;
			Status.Shift = shift;
			ApplyStatus();
		}

		public int GetPosition()
		{
			return position;
		}

		public override void ChangeButtonStatus(ButtonStatus status)
		{
			if (status == ButtonStatus.Push && length > 0f)
			{
				float y = buttonManager.GetCursorPosition(objectID).y;
				// This is the inverse of the mapping above, rounded to the nearest position.
				// Cursor values past either end are clamped by SetPosition.
				SetPosition(min + (int)Math.Round((Math.Max(min, max - page) - min) * y / length));
			}
			base.ChangeButtonStatus(status);
		}
	}
}
