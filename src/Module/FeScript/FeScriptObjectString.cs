/*
 * A text object that collects a string and passes it to a NovelLayer for timed display. Layout
 * settings (font sizes, text area, margins, line feed) are kept in fields and pushed to the layer
 * by ApplyLayout, so they can be set before or after Initialize creates the layer. SetText only
 * appends. Draw restarts display of the collected text and resets a frame counter; Update advances
 * that counter, and IsDraw compares it against length times scrollSpeed.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.Text;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// 文字列 (STRING). str / apend で文字をためて draw で出す (layout frame のフレームごとに一文字、
	/// 0 なら一度に). 位置 POS は画面の左上から、SIZE は文字の範囲. PRI は 0～65000 (大きいほど手前).
	/// </summary>
	public class FeScriptObjectString : FeScriptObject
	{
		private NovelLayer layer;
		private string text = "";
		/// <summary>
		/// -1 means no PRI head was given, so Initialize keeps whatever Priority already holds.
		/// </summary>
		private int priority = -1;
		private Vector2 areaStart;
		private Vector2 areaEnd;
		/// <summary>
		/// Counts frames since Draw; -1 means no draw is in progress.
		/// </summary>
		private int drawFrames = -1;
		private int drawLength;
		private int fontSize = LayoutFontSize.DefaultFontSize;
		private LayoutFontSize fontSizeTable;
		private int lineFeed;
		private int kinsokuMargin;

		//	表示の Z (小さいほど手前)
		public float Priority;
		//	一文字のフレーム数
		public int scrollSpeed;
		public Vector2 Size { get; private set; }

		public FeScriptObjectString(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.STRING;
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);
			for (int i = 0; i < head.Count && i < param.Count; i++)
			{
				switch (head[i])
				{
					case InitializeHead.SIZE:
						SetTextArea(new Rect(0f, 0f, param[i].paramVector2.x, param[i].paramVector2.y));
						break;
					case InitializeHead.PRI:
						priority = param[i].paramInt;
						break;
					case InitializeHead.COLOR:
						Status.Color = param[i].paramColor;
						break;
				}
			}
		}

		public override void Initialize()
		{
			layer = new NovelLayer();
			csObject = layer;
			layer.UpdateKeyName(finalObjectName);
			layer.SetParentLayer(scriptPlayer.fesLayerSet.RootLayer);
			// The PlanePriorityToZ result is stored negated in Priority, and SetPriority then
			// writes it into the anchor z.
			if (priority >= 0)
			{
				Priority = -PlanePriorityToZ(priority);
			}
			// SetPriority runs even without PRI, so a value set through SetPriority before
			// Initialize is reapplied here.
			SetPriority(Priority);
			// The layout stored before the layer existed is pushed to the layer now.
			ApplyLayout();
		}

		public override void Dispose()
		{
			layer?.Dispose();
			layer = null;
			base.Dispose();
		}

		public override void Update(float deltaTime)
		{
			// Advances by one per Update call regardless of deltaTime, so IsDraw counts calls
			// rather than elapsed time.
			if (drawFrames >= 0)
			{
				drawFrames++;
			}
		}

		//	書式を文字の層に渡す
		void ApplyLayout()
		{
			// Before Initialize there is no layer; the fields keep the values until Initialize
			// calls this again.
			if (layer == null)
			{
				return;
			}
			layer.SetFontSize(fontSize);
			// A size table from the five-argument SetFontSize is applied after the plain size.
			if (fontSizeTable != null)
			{
				layer.SetFontSize(fontSizeTable);
			}
			layer.SetTextArea(areaStart, areaEnd);
			layer.SetKinsokuMargin(kinsokuMargin);
			layer.SetLineFeedSize(lineFeed);
		}

		/// <summary>
		/// 文字を足す (draw で出る).
		/// </summary>
		public void SetText(string value)
		{
			// Appends rather than replaces; only Clear empties the collected text.
			text += value;
		}

		public void Clear()
		{
			text = "";
			// Setting -1 stops the frame counter, so IsDraw reports false until the next Draw.
			drawFrames = -1;
			layer?.ClearText();
		}

		/// <summary>
		/// ためた文字を初めから出す.
		/// </summary>
		public void Draw()
		{
			if (layer == null)
			{
				return;
			}
			layer.ClearText();
			layer.SetTextSpeed(scrollSpeed);
			layer.SetText(text);
			// The counter and length are taken at this point, so text appended after Draw does not
			// lengthen the span IsDraw checks.
			drawFrames = 0;
			drawLength = text.Length;
		}

		/// <summary>
		/// まだ一文字ずつ出しているか.
		/// </summary>
		public bool IsDraw()
		{
			// For example, 12 characters at scrollSpeed 3 report drawing while the counter is 0 to
			// 35. With scrollSpeed 0 this returns false at once.
			return drawFrames >= 0 && drawFrames < drawLength * scrollSpeed;
		}

		/// <summary>
		/// 今の文字をもう一度初めから出す.
		/// </summary>
		public void Reset()
		{
			Draw();
		}

		public void SkipScroll()
		{
			layer?.FlushText();
			// The counter is set to the largest int, which is past any length times speed, so
			// IsDraw turns false.
			drawFrames = int.MaxValue;
		}

		//	行の送り (y)
		public void SetFeed(int x, int y)
		{
			// The x argument is ignored; only the y feed reaches the layer.
			lineFeed = y;
			ApplyLayout();
		}

		public void SetFontSize(int size)
		{
			fontSize = size;
			ApplyLayout();
		}

		//	大きさのタグ (fss fs fn fl fll) の表. m がふつうの大きさ
		public void SetFontSize(int ss, int s, int m, int l, int ll)
		{
			fontSize = m;
			// The table's base is m, and fn is also mapped to m, so the plain size and the normal
			// tag agree.
			fontSizeTable = new LayoutFontSize(m);
			fontSizeTable.SetFontSize("fss", ss);
			fontSizeTable.SetFontSize("fs", s);
			fontSizeTable.SetFontSize("fn", m);
			fontSizeTable.SetFontSize("fl", l);
			fontSizeTable.SetFontSize("fll", ll);
			ApplyLayout();
		}

		//	文字の層にルビは無い
		public void SetRubySize(int size)
		{
		}

		public void EnableRubi(bool enable)
		{
		}

		/// <summary>
		/// 範囲の内側の余白. 右は禁則で出てよい幅.
		/// </summary>
		public void SetMargin(int left, int up, int right, int down)
		{
			areaStart = new Vector2(left, up);
			// The bottom edge is measured from Size, so SetTextArea must come first. The right
			// edge stays at Size.x, and the right margin becomes the kinsoku allowance instead.
			areaEnd = new Vector2(Size.x, Size.y - down);
			kinsokuMargin = right;
			ApplyLayout();
		}

		public void SetTextArea(Rect area)
		{
			// Size keeps the width and height for SetMargin, while the end corner is the
			// rectangle's absolute maximum.
			Size = area.size;
			areaStart = area.position;
			areaEnd = new Vector2(area.xMax, area.yMax);
			ApplyLayout();
		}

		public void SetPosition(Vector3 position)
		{
			Status.Position = position;
			ApplyStatus();
		}

		public void SetPriority(float z)
		{
			// Priority is kept equal to the anchor z, so a later Initialize reapplies the same
			// depth.
			Priority = z;
			var anchor = Status.Anchor;
			anchor.z = z;
			Status.Anchor = anchor;
			ApplyStatus();
		}
	}
}
