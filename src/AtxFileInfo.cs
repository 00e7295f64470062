using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// The parts to draw of an ATX picture (Names: block label and its own flip bits) and, after
	/// Load, their mesh: one submesh per run of pieces on one texture page, in draw order (back to
	/// front), vertices in picture pixels with y up.
	/// </summary>
	public abstract class AtxFileInfo
	{
		public AtxImageBase atxImage { get; protected set; }
		public ImageFlipAttribute imageFlipAttribute { get; protected set; }
		public List<(string, int)> Names { get; } = new List<(string, int)>();

		public AtxMeshGroup.TextureSet[] TextureSets { get; private set; } = new AtxMeshGroup.TextureSet[0];
		public int TextureCount { get; private set; }
		public List<Vector3> Vertices { get; private set; } = new List<Vector3>();
		public List<Vector2> Uvs { get; private set; } = new List<Vector2>();
		public List<int> IndexList { get; private set; } = new List<int>();

		/// <summary>
		/// Submesh k uses IndexList from StartIndex[k] up to StartIndex[k + 1].
		/// </summary>
		public int[] StartIndex { get; private set; } = new int[] { 0 };

		/// <summary>
		/// The box around the parts, in picture pixels (y down).
		/// </summary>
		public Rect BoundingBox { get; private set; }

		/// <summary>
		/// The first part's origin in picture pixels.
		/// </summary>
		public Vector2 Anchor { get; private set; }

		/// <summary>
		/// The pieces' rectangles, relative to the anchor.
		/// </summary>
		public List<RectInt> RectangleList { get; private set; } = new List<RectInt>();

		/// <summary>
		/// Builds the mesh of the named parts. False when none of them draws anything.
		/// </summary>
		public bool Load()
		{
			if (atxImage == null)
			{
				return false;
			}
			var dif = new AtxDif();
			dif.MakeMesh(this);

			// Parts in the order of Names (back to front), each page's pieces of a part one after
			// another; a submesh is a run on one page, so the draw order keeps the parts' priority
			var pages = new List<int>();
			var vertices = new List<Vector3>();
			var uvs = new List<Vector2>();
			var indexList = new List<int>();
			var startIndex = new List<int>();
			foreach (var mesh in dif.atxMeshList)
			{
				var partPages = new List<int>();
				mesh.GetTextures(partPages);
				foreach (int page in partPages)
				{
					if (pages.Count == 0 || pages[pages.Count - 1] != page)
					{
						startIndex.Add(indexList.Count);
						pages.Add(page);
					}
					mesh.GetVertex(page, vertices, uvs, indexList);
				}
			}
			if (pages.Count == 0)
			{
				dif.Dispose();
				return false;
			}
			startIndex.Add(indexList.Count);

			var set = new AtxMeshGroup.TextureSet();
			set.AtxImage = atxImage;
			set.TextureIndexList = pages;
			TextureSets = new[] { set };
			TextureCount = pages.Count;
			Vertices = vertices;
			Uvs = uvs;
			IndexList = indexList;
			StartIndex = startIndex.ToArray();
			BoundingBox = dif.GetBoundingBox();
			Anchor = dif.Anchor;

			var rects = new List<RectInt>();
			dif.GetRectangleList(rects);
			RectangleList = new List<RectInt>();
			foreach (var rect in rects)
			{
				RectangleList.Add(new RectInt(rect.xMin - (int)Anchor.x, rect.yMin - (int)Anchor.y, rect.width, rect.height));
			}
			dif.Dispose();
			return true;
		}
	}
} // end of namespace DalraDor
