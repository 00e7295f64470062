/*
 * Holds containers by integer id, each with a priority, and rebuilds one combined mesh from them
 * only while a dirty flag is set. Adding, updating, erasing or clearing containers, and setting
 * materials, set the flag. Update or a direct RenderingNow call clears the flag and rebuilds. The
 * rebuild appends each container's transformed vertices and uvs, shifts its triangle indices, and
 * gives each drawn submesh a newly made material.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalraDor
{
    /// <summary>
    /// Draws the meshes of several CsGraphicMeshContainer as one: each container's mesh is moved by
    /// its matrix, lowest priority first, one submesh and material per container texture. The
    /// mesh is built again, at most once a frame, after a container changed.
    /// </summary>
    public class PackingImageGameObject : CsMeshRenderer
    {
        /// <summary>
        /// Pairs a container with the priority it was added at; the priority only orders the
        /// rebuild.
        /// </summary>
        private class Entry
        {
            public float priority;
            public CsGraphicMeshContainer container;
        }

        /// <summary>
        /// Keyed by the caller's id, so updates and erasures reach a container only through the id
        /// it was added with.
        /// </summary>
        private Dictionary<int, Entry> entries = new Dictionary<int, Entry>();
        private Material stencilMaterial;
        private Material nonStencilMaterial;
        /// <summary>
        /// Dirty flag: true when the combined mesh no longer matches the entries or materials.
        /// </summary>
        private bool isUpdate;

        /// <summary>
        /// Containers carry no attribute rectangles, so none are listed.
        /// </summary>
        public List<LayoutInfo.AttributeInfo> Attribute { get; } = new List<LayoutInfo.AttributeInfo>();

        public CsPlane Plane { get; private set; }
        public int RenderingOrder { get; private set; }

        public void Initialize(CsGraphicMeshPacking owner)
        {
            this.name = "Packing";
        }

        protected override void Update()
        {
            base.Update();
            RenderingNow();
        }

        public void AddMeshContainer(int id, float priority, CsGraphicMeshContainer container)
        {
            var entry = new Entry();
            entry.priority = priority;
            entry.container = container;
            // Indexer assignment replaces an entry already under this id instead of throwing as
            // Add would.
            entries[id] = entry;
            isUpdate = true;
        }

        public void UpdateMeshContainer(int id)
        {
            // Only a known id marks the mesh dirty; the |= keeps a flag already set by an earlier
            // change.
            isUpdate |= entries.ContainsKey(id);
        }

        public void EraseMeshContainer(int id)
        {
            // Remove returns false for an unknown id, so erasing one causes no rebuild.
            isUpdate |= entries.Remove(id);
        }

        public void ClearObject()
        {
            entries.Clear();
            isUpdate = true;
            // Rebuilds at once, so the empty result applies without waiting for the next Update.
            RenderingNow();
        }

        public void ChangePlane(CsPlane plane)
        {
            Plane = plane;
        }

        /// <summary>
        /// Materials under Materials/ for the containers that use the stencil and for the others.
        /// </summary>
        public void SetMaterial(string stencil, string nonstencil)
        {
            // Resources.Load gives null when no such asset exists; the rebuild then falls back to
            // a new material on the default shader.
            stencilMaterial = Resources.Load<Material>("Materials/" + stencil);
            nonStencilMaterial = Resources.Load<Material>("Materials/" + nonstencil);
            isUpdate = true;
        }

        public void SetRenderingOrder(int order)
        {
            RenderingOrder = order;
        }

        /// <summary>
        /// Builds the mesh now if a container changed.
        /// </summary>
        public void RenderingNow()
        {
            if (!isUpdate)
            {
                return;
            }
            isUpdate = false;

            var vertices = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int[]>();
            var materials = new List<Material>();
            foreach (var entry in entries.Values.OrderBy(e => e.priority))
            {
                var container = entry.container;
                var model = container.modelMesh;
                if (model == null || container.Textures == null)
                {
                    // A container without a mesh or textures adds nothing, not even vertices.
                    continue;
                }
                // The offset of this container's vertices in the combined list. For example, if
                // the first container added 4 vertices, the second container's index 0 becomes 4
                // when shifted.
                int start = vertices.Count;
                foreach (var v in model.vertices)
                {
                    vertices.Add(container.matrix.MultiplyPoint(v));
                }
                uvs.AddRange(model.uv);
                // Stops at the shorter of submeshes and textures. For example, 3 submeshes with 2
                // textures draw only the first two, although all vertices were added.
                for (int sub = 0; sub < model.subMeshCount && sub < container.Textures.Length; sub++)
                {
                    triangles.Add(model.GetTriangles(sub).Select(i => i + start).ToArray());
                    var source = container.enableStencil ? stencilMaterial : nonStencilMaterial;
                    // Each rebuild makes a new material per submesh, so one container's colour and
                    // stencil never change another's.
                    var material = source != null ? Object.Instantiate(source) : new Material(Resources.Load<Shader>("Materials/Shader/AtxNormal"));
                    material.mainTexture = container.Textures[sub];
                    material.color = container.Status.Color;
                    material.SetFloat("_Stencil", container.enableStencil ? container.stencilNo : 0);
                    materials.Add(material);
                }
            }

            SetMaterials(materials.ToArray());
            SetVertices(vertices.ToArray());
            SetUVs(uvs.ToArray());
            // Submesh i gets triangles[i], in the same order as materials, so each submesh keeps
            // its texture.
            for (int i = 0; i < triangles.Count; i++)
            {
                SetTriangles(triangles[i], i);
            }
        }
    }
}
