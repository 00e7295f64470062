using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DalraDor.Text;

namespace DalraDor
{
	/// <summary>
	/// A layer of message text. SetText adds text, laid out in the text area in rows (one
	/// TextMeshProText each) wrapped at the area's width, and shown one character every TextSpeed
	/// frames (all at once for 0) until FlushText shows the rest. A size tag in the text ("&lt;fl&gt;",
	/// "&lt;fn&gt;" …) sizes what follows by the LayoutFontSize table. Positions are picture pixels:
	/// the area from the layer's origin, the origin from the layer's status.
	/// </summary>
	public class NovelLayer : CsLayerBase
	{
		// These may hang into the kinsoku margin past the right edge rather than start a row
		const string NoLineStart = "、。，．,.」』）)！？!?ー…";

		/// <summary>
		/// The status is taken from the screen's top-left (as the planes do); off when a parent
		/// object already places the layer.
		/// </summary>
		public bool enableCorrectPosition = true;

		private int textSpeed;
		private int fontSize = LayoutFontSize.DefaultFontSize;
		private LayoutFontSize fontSizeTable = new LayoutFontSize();
		private Vector2 areaStart;
		private Vector2 areaEnd;
		private int kinsokuMargin;
		private int lineFeedSize;

		private StringBuilder text = new StringBuilder();
		// Per row its pieces: a character, or a size markup that takes no room
		private List<List<string>> rowPieces = new List<List<string>>();
		private List<TextMeshProText> rows = new List<TextMeshProText>();
		private int shownCount;
		private int frameCount;

		public NovelLayer()
		{
			LayerType = LayerType.NovelLayer;
			LayerId = new CsLayerId(this);
			BaseGameObject = new GameObject("NovelLayer");
		}

		~NovelLayer()
		{
			FinalizeQueue.Add(Dispose);
		}

		public override void Dispose()
		{
			if (!isDispose)
			{
				ClearRows();
				Object.Destroy(BaseGameObject);
				BaseGameObject = null;
			}
			base.Dispose();
		}

		protected override void OnChangeParent(CsLayerBase parentLayer)
		{
			base.OnChangeParent(parentLayer);
			if (BaseGameObject != null && parentLayer?.BaseGameObject != null)
			{
				BaseGameObject.transform.SetParent(parentLayer.BaseGameObject.transform, false);
			}
		}

		/// <summary>
		/// A point of the text area as a position in the layer (a row's is its bottom-left).
		/// </summary>
		public Vector3 ConvertPosition(float x, float y)
		{
			return new Vector3(areaStart.x + x, areaStart.y + y, 0f);
		}

		public void SetText(string value)
		{
			text.Append(value);
			Layout();
		}

		public void ClearText()
		{
			text.Clear();
			shownCount = 0;
			frameCount = 0;
			Layout();
		}

		/// <summary>
		/// Shows all of the text now.
		/// </summary>
		public void FlushText()
		{
			shownCount = int.MaxValue;
			ShowRows();
		}

		/// <summary>
		/// Frames per character; 0 shows the text at once.
		/// </summary>
		public void SetTextSpeed(int speed)
		{
			textSpeed = speed;
		}

		public void SetFontSize(int size)
		{
			fontSize = size;
			Layout();
		}

		public void SetFontSize(LayoutFontSize table)
		{
			fontSizeTable = table;
			Layout();
		}

		/// <summary>
		/// The area's top-left and bottom-right corners.
		/// </summary>
		public void SetTextArea(Vector2 start, Vector2 end)
		{
			areaStart = start;
			areaEnd = end;
			Layout();
		}

		public void SetKinsokuMargin(int margin)
		{
			kinsokuMargin = margin;
			Layout();
		}

		/// <summary>
		/// Distance from row to row; 0 takes each row's largest size.
		/// </summary>
		public void SetLineFeedSize(int size)
		{
			lineFeedSize = size;
			Layout();
		}

		public override void Update()
		{
			base.Update();
			if (textSpeed > 0 && shownCount < int.MaxValue && ++frameCount >= textSpeed)
			{
				frameCount = 0;
				shownCount++;
			}
			ShowRows();
			foreach (var row in rows)
			{
				row.Update();
				row.UpdateStatus();
			}
		}

		public override void UpdateStatus()
		{
			if (isDispose)
			{
				return;
			}
			var status = Status;
			var position = (status.Position + status.Shift - new Vector3(status.Anchor.x, status.Anchor.y, 0f)).FlipY();
			position.z = status.Anchor.z;
			if (enableCorrectPosition)
			{
				position += (Vector3)SystemData.Instance.ResolutionOffset;
			}
			BaseGameObject.transform.localPosition = position;
			BaseGameObject.transform.localScale = status.Scale;
			foreach (var row in rows)
			{
				row.SetStatusColor(status.Color);
			}
			base.UpdateStatus();
		}

		// Breaks the text into rows and makes a text layer for each
		private void Layout()
		{
			ClearRows();
			float width = areaEnd.x - areaStart.x;
			float size = fontSize;
			float x = 0f;
			float top = 0f;
			float rowSize = 0f;
			var pieces = new List<string>();
			string value = text.ToString();
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				int end = c == '<' ? value.IndexOf('>', i) : -1;
				if (end > 0 && System.Array.IndexOf(LayoutFontSize.Tags, value.Substring(i + 1, end - i - 1)) >= 0)
				{
					size = fontSizeTable.GetFontSize(value.Substring(i + 1, end - i - 1));
					pieces.Add("<size=" + size * 10 + ">");
					i = end;
					continue;
				}
				bool hang = NoLineStart.IndexOf(c) >= 0 && x + size <= width + kinsokuMargin;
				if (c == '\n' || (width > 0f && x > 0f && x + size > width && !hang))
				{
					top += AddRow(pieces, top, rowSize > 0f ? rowSize : size);
					pieces = new List<string>();
					x = 0f;
					rowSize = 0f;
					if (c == '\n')
					{
						continue;
					}
				}
				pieces.Add(c.ToString());
				x += size;
				rowSize = System.Math.Max(rowSize, size);
			}
			if (pieces.Count > 0)
			{
				AddRow(pieces, top, rowSize);
			}
			ShowRows();
		}

		// A row whose top is at top; gives the distance to the next row
		private float AddRow(List<string> pieces, float top, float rowSize)
		{
			var row = new TextMeshProText();
			row.SetParentLayer(this);
			row.SetFontSize(fontSize);
			row.SetStatusColor(Status.Color);
			row.SetPosition(new Vector3(0f, top + rowSize, 0f));
			rowPieces.Add(pieces);
			rows.Add(row);
			return lineFeedSize > 0 ? lineFeedSize : rowSize;
		}

		// Each row shows its share of the characters shown
		private void ShowRows()
		{
			int left = textSpeed > 0 ? shownCount : int.MaxValue;
			for (int i = 0; i < rows.Count; i++)
			{
				var shown = new StringBuilder();
				foreach (var piece in rowPieces[i])
				{
					if (piece.Length == 1)
					{
						if (left <= 0)
						{
							break;
						}
						left--;
					}
					shown.Append(piece);
				}
				rows[i].SetText(shown.ToString());
			}
		}

		private void ClearRows()
		{
			foreach (var row in rows)
			{
				row.Dispose();
			}
			rows.Clear();
			rowPieces.Clear();
		}
	}
}
