using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Base of the components that draw a mesh of their own: a MeshFilter and MeshRenderer pair
	/// with helpers to fill the mesh. The colour is given to every vertex.
	/// </summary>
	public class CsMeshRenderer : MonoBehaviour
	{
		protected Mesh mesh;
		protected MeshRenderer meshRenderer;

		private Color32 vertexColor = new Color32(255, 255, 255, 255);

		protected virtual void Awake()
		{
			mesh = new Mesh();
			gameObject.AddComponent<MeshFilter>().mesh = mesh;
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}

		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
		}

		public virtual void SetColor(Color32 color)
		{
			vertexColor = color;
			ApplyVertexColor();
		}

		private void ApplyVertexColor()
		{
			var colors = new Color32[mesh.vertices.Length];
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = vertexColor;
			}
			mesh.colors32 = colors;
		}

		/// <summary>
		/// One material a submesh.
		/// </summary>
		protected void SetMaterials(Material[] materials)
		{
			meshRenderer.sharedMaterials = materials;
			mesh.subMeshCount = materials.Length;
		}

		/// <summary>
		/// Replaces the vertices (the triangles are set again after).
		/// </summary>
		protected void SetVertices(Vector3[] vertices)
		{
			int subMeshCount = mesh.subMeshCount;
			mesh.Clear();
			mesh.subMeshCount = subMeshCount;
			mesh.vertices = vertices;
			ApplyVertexColor();
		}

		protected void SetUVs(Vector2[] uvs)
		{
			mesh.uv = uvs;
		}

		protected void SetTriangles(int[] triangles, int submesh)
		{
			mesh.SetTriangles(new List<int>(triangles), submesh);
			mesh.RecalculateBounds();
		}
	}
}
