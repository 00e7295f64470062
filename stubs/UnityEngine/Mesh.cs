// Stand-in for the Unity engine: a mesh holds its vertices, uvs, triangles per submesh and bounds;
// nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds copies of the arrays it is given, keeping triangles per submesh.
	/// </summary>
	public sealed class Mesh : Object
	{
		Vector3[] vertexList = new Vector3[0];
		Vector2[] uvList = new Vector2[0];
		Color32[] colorList = new Color32[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] };

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])vertexList.Clone(); }
			set { vertexList = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])uvList.Clone(); }
			set { uvList = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		// One colour per vertex
		public Color32[] colors32
		{
			get { return (Color32[])colorList.Clone(); }
			set { colorList = value != null ? (Color32[])value.Clone() : new Color32[0]; }
		}

		// Setting the triangles makes them the only submesh
		public int[] triangles
		{
			get
			{
				var all = new List<int>();
				foreach( var sub in subMeshes ) all.AddRange( sub );
				return all.ToArray();
			}
			set
			{
				subMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] };
			}
		}

		public int subMeshCount
		{
			get { return subMeshes.Count; }
			set
			{
				if( value < 0 ) value = 0;
				while( subMeshes.Count > value ) subMeshes.RemoveAt( subMeshes.Count - 1 );
				while( subMeshes.Count < value ) subMeshes.Add( new int[0] );
			}
		}

		public Bounds bounds { get; set; }

		public void Clear()
		{
			vertexList = new Vector3[0];
			uvList = new Vector2[0];
			colorList = new Color32[0];
			for( int i = 0; i < subMeshes.Count; i++ ) subMeshes[i] = new int[0];
			bounds = new Bounds( Vector3.zero, Vector3.zero );
		}

		public void SetVertices( List<Vector3> inVertices )
		{
			vertexList = inVertices != null ? inVertices.ToArray() : new Vector3[0];
		}

		// Only channel 0 is kept: it is the one uv reads back
		public void SetUVs( int channel, List<Vector2> uvs )
		{
			if( channel == 0 ) uvList = uvs != null ? uvs.ToArray() : new Vector2[0];
		}

		public int[] GetTriangles( int submesh )
		{
			// A bad index throws here, unlike Unity, which logs an error and returns an empty
			// array.
			return (int[])subMeshes[submesh].Clone();
		}

		public void SetTriangles( List<int> triangles, int submesh )
		{
			if( submesh < 0 || submesh >= subMeshes.Count )
			{
				Debug.LogError( "Failed setting triangles. Submesh index is out of bounds." );
				return;
			}
			// Indices are not checked against the vertex count, unlike Unity, which logs an error
			// for one out of range.
			subMeshes[submesh] = triangles != null ? triangles.ToArray() : new int[0];
		}

		// The box around the vertices
		public void RecalculateBounds()
		{
			if( vertexList.Length == 0 )
			{
				bounds = new Bounds( Vector3.zero, Vector3.zero );
				return;
			}
			Vector3 min = vertexList[0], max = vertexList[0];
			foreach( var v in vertexList )
			{
				min = new Vector3( System.Math.Min( min.x, v.x ), System.Math.Min( min.y, v.y ), System.Math.Min( min.z, v.z ) );
				max = new Vector3( System.Math.Max( max.x, v.x ), System.Math.Max( max.y, v.y ), System.Math.Max( max.z, v.z ) );
			}
			bounds = new Bounds( ( min + max ) * 0.5f, max - min );
		}

		// Normals only matter for lighting, which is not drawn
		public void RecalculateNormals()
		{
		}
	}
}
