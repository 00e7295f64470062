using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// One part of an ATX picture (the block its label names) as quads: one per piece, in picture
	/// pixels with y turned up (a pixel at x, y lies at x, -y), mirrored by the flip bits.
	/// A label that names no block gives an empty part.
	/// </summary>
	public class AtxMesh
	{
		// Flip bits of a part (the file's flips are added)
		public const int FlipHorizontal = 1;
		public const int FlipVertical = 2;

		/// <summary>
		/// The part's origin in picture pixels.
		/// </summary>
		public float anchorX { get; private set; }
		public float anchorY { get; private set; }

		/// <summary>
		/// Layer order of the block: 0 in front.
		/// </summary>
		public int priority { get; private set; }

		AtxImageBase image;
		List<LayoutInfo.PieceInfo> pieces = new List<LayoutInfo.PieceInfo>();
		int flip;

		public AtxMesh(AtxImageBase image, string label, int flipAttr, ImageFlipAttribute fileFlip)
		{
			this.image = image;
			var block = image.layoutInfo.GetBlock(label);
			if (block == null)
			{
				return;
			}
			flip = flipAttr;
			if (fileFlip != null)
			{
				flip |= (fileFlip.FlipHorizontal ? FlipHorizontal : 0) | (fileFlip.FlipVertical ? FlipVertical : 0);
			}
			priority = block.priority;
			var canvas = image.GetCanvasInfo();
			bool flipX = (flip & FlipHorizontal) != 0;
			bool flipY = (flip & FlipVertical) != 0;
			anchorX = flipX ? canvas.Width - block.anchorX : block.anchorX;
			anchorY = flipY ? canvas.Height - block.anchorY : block.anchorY;
			foreach (var piece in block.Piece)
			{
				// The destination is mirrored inside the canvas; the source stays as it is
				var p = new LayoutInfo.PieceInfo();
				p.page = piece.page;
				p.srcX = piece.srcX;
				p.srcY = piece.srcY;
				p.width = piece.width;
				p.height = piece.height;
				p.x = flipX ? canvas.Width - piece.x - piece.width : piece.x;
				p.y = flipY ? canvas.Height - piece.y - piece.height : piece.y;
				pieces.Add(p);
			}
		}

		public void Dispose()
		{
			pieces.Clear();
		}

		/// <summary>
		/// Adds the pages this part uses that the list does not hold yet.
		/// </summary>
		public void GetTextures(List<int> texs)
		{
			foreach (var piece in pieces)
			{
				if (!texs.Contains(piece.page))
				{
					texs.Add(piece.page);
				}
			}
		}

		/// <summary>
		/// Adds the quads of the pieces on page tex: four corners (top-left, top-right,
		/// bottom-left, bottom-right), their uvs and two triangles.
		/// </summary>
		public void GetVertex(int tex, List<Vector3> pos, List<Vector2> uv, List<int> index)
		{
			if (tex < 0 || tex >= image.Pages.Count)
			{
				return;
			}
			float pageWidth = image.Pages[tex].width;
			float pageHeight = image.Pages[tex].height;
			foreach (var piece in pieces)
			{
				if (piece.page != tex)
				{
					continue;
				}
				int start = pos.Count;
				pos.Add(new Vector3(piece.x, -piece.y, 0f));
				pos.Add(new Vector3(piece.x + piece.width, -piece.y, 0f));
				pos.Add(new Vector3(piece.x, -(piece.y + piece.height), 0f));
				pos.Add(new Vector3(piece.x + piece.width, -(piece.y + piece.height), 0f));

				// Texture rows count from the bottom
				float u1 = piece.srcX / pageWidth;
				float u2 = (piece.srcX + piece.width) / pageWidth;
				float v1 = 1f - piece.srcY / pageHeight;
				float v2 = 1f - (piece.srcY + piece.height) / pageHeight;
				if ((flip & FlipHorizontal) != 0)
				{
					(u1, u2) = (u2, u1);
				}
				if ((flip & FlipVertical) != 0)
				{
					(v1, v2) = (v2, v1);
				}
				uv.Add(new Vector2(u1, v1));
				uv.Add(new Vector2(u2, v1));
				uv.Add(new Vector2(u1, v2));
				uv.Add(new Vector2(u2, v2));

				index.Add(start);
				index.Add(start + 1);
				index.Add(start + 2);
				index.Add(start + 2);
				index.Add(start + 1);
				index.Add(start + 3);
			}
		}

		/// <summary>
		/// The box around the pieces in picture pixels (y down); Rect.zero for an empty part.
		/// </summary>
		public Rect GetBoundingBox()
		{
			if (pieces.Count == 0)
			{
				return Rect.zero;
			}
			float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
			foreach (var piece in pieces)
			{
				xMin = System.Math.Min(xMin, piece.x);
				yMin = System.Math.Min(yMin, piece.y);
				xMax = System.Math.Max(xMax, piece.x + piece.width);
				yMax = System.Math.Max(yMax, piece.y + piece.height);
			}
			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		/// <summary>
		/// Adds the pieces' rectangles in picture pixels.
		/// </summary>
		public void GetRectangleList(List<RectInt> list)
		{
			foreach (var piece in pieces)
			{
				list.Add(new RectInt(piece.x, piece.y, piece.width, piece.height));
			}
		}
	}
} // end of namespace DalraDor
