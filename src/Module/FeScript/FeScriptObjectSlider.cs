/*
 * A horizontal slider whose thumb moves along a track as long as the SIZE width. The value is
 * clamped to the range given by SetRange and shown as an x shift of the thumb. A push on the track
 * first sets the value from the cursor x, then the base button handling runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// 横のスライダー (SLIDER). SIZE の幅の溝の上で、FILE の画像 (つまみ) が値 (SetRange の範囲) の位置に動く.
	/// 溝を押すとその位置の値になってから PUSH_L のハンドラを呼ぶ.
	/// </summary>
	internal class FeScriptObjectSlider : FeScriptObjectButton
	{
		private int min;
		private int max = 100;
		private int position;
		private float length;

		public FeScriptObjectSlider(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.SLIDER;
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);
			for (int i = 0; i < head.Count && i < param.Count; i++)
			{
				if (head[i] == InitializeHead.SIZE)
				{
					length = param[i].paramVector2.x;
				}
			}
		}

		public void SetRange(int min, int max)
		{
			this.min = min;
			this.max = max;
			// Reapplying the current value clamps it to the new range and moves the thumb.
			SetPosition(position);
		}

		/// <summary>
		/// 値を範囲に収めて置き、つまみを動かす.
		/// </summary>
		public void SetPosition(int position)
		{
			this.position = Math.Min(Math.Max(position, min), max);
			var shift = Status.Shift;
			// A linear mapping: with min 0, max 10 and length 100, value 3 sits at x 30. When max
			// is not above min, the thumb stays at 0.
			shift.x = max > min ? length * (this.position - min) / (max - min) : 0f;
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
				float x = buttonManager.GetCursorPosition(objectID).x;
				// Rounds the cursor x back to a value, so x 34 in the example above gives 3.
				// Clamping to the range happens in SetPosition.
				SetPosition(min + (int)Math.Round((max - min) * x / length));
			}
			base.ChangeButtonStatus(status);
		}
	}
}
