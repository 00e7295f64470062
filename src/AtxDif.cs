using System;
using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;

namespace DalraDor
{
	public class AtxDif
	{
		/// <summary>
		/// Gets the atx mesh list.
		/// </summary>
		/// <value>The atx mesh list.</value>
		public List<AtxMesh> atxMeshList {get;protected set;} = new List<AtxMesh>();
		/// <summary>
		/// Gets the atx image.
		/// </summary>
		/// <value>The atx image.</value>
		public AtxImageBase atxImage {get;protected set;} = null;
		/// <summary>
		/// Gets the anchor.
		/// </summary>
		/// <value>The anchor.</value>
		public Vector2 Anchor {get;private set;} = Vector2.zero;

		private bool flagSetAnchor = false;

		/// <summary>
		/// Releases all resources used by this <see cref="T:DalraDor.AtxDif"/> object.
		/// </summary>
		public void Dispose()
		{
			foreach (var mesh in atxMeshList) {
				mesh.Dispose();
			}
		}

		/// <summary>
		/// Gets the textures.
		/// </summary>
		/// <param name="texs">Texs.</param>
		public void GetTextures(List<int> texs)
		{
			// Appends in mesh-list order; the caller's list is never cleared here.
			foreach (var mesh in atxMeshList) {
				mesh.GetTextures(texs);
			}
		}

		/// <summary>
		/// Gets the vertex.
		/// </summary>
		/// <param name="tex">Tex.</param>
		/// <param name="pos">Position.</param>
		/// <param name="uv">U.</param>
		/// <param name="index">Index.</param>
		public void GetVertex(int tex, List<Vector3> pos, List<Vector2> uv, List<int> index)
		{
			foreach (var mesh in atxMeshList) {
				mesh.GetVertex(tex, pos, uv, index);
			}
		}

		/// <summary>
		/// Reads the texture and makes the mesh.
		/// </summary>
		/// <param name="atxFileInfo">Atx file info.</param>
		/// <returns><c>true</c>, if is mesh was made, <c>false</c> otherwise.</returns>
		public bool MakeMesh(AtxFileInfo atxFileInfo)
		{
			// The image is replaced on every call, while meshes keep accumulating in atxMeshList.
			atxImage = atxFileInfo.atxImage;

			foreach (var name in atxFileInfo.Names) {
				var lblName = name.Item1;
				// Per-name flip attribute, passed together with the file-wide imageFlipAttribute.
				int flipAttr = name.Item2;

				// Create mesh from image.
				var atxMesh = new AtxMesh(atxImage, lblName, flipAttr, atxFileInfo.imageFlipAttribute);
				atxMeshList.Add(atxMesh);

				// Set the origin.
				if (!flagSetAnchor)
				{
					Anchor = new Vector2(atxMesh.anchorX, atxMesh.anchorY);
					flagSetAnchor = true;
				}
			}

			return true;
		}

		public Rect GetBoundingBox()
		{
			// new Rect() equals Rect.zero, so the first mesh's box replaces it instead of being
			// merged with the origin; with no meshes Rect.zero is returned.
			Rect boundingBox = new Rect();
			foreach (var atxMesh in atxMeshList) {
				var rect = atxMesh.GetBoundingBox();
				if (boundingBox == Rect.zero) {
					boundingBox = rect;
				}
				else {
					boundingBox = boundingBox.Union(rect);
				}
			}
			return boundingBox;
		}

		public void GetRectangleList(List<RectInt> list)
		{
			foreach (var atxMesh in atxMeshList) {
				atxMesh.GetRectangleList(list);
			}
		}
	}
} // end of namespace DalraDor
