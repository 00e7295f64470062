/*
 * Mesh renderer that draws a plane as a set of textured quads. Each VRAM texture piece gets its
 * own material instance and its own submesh. ClearVramTexture marks the mesh for rebuilding, but
 * AddVramTexture does not, so pieces are added after a clear and the rebuild happens on the next
 * Update. Color and blend mode are cached so UpdateMesh can reapply them to the newly created
 * materials. Initialize parents this object under the owner plane's PlaneBaseGameObject.
 */
namespace DalraDor
{
    using System.Collections.Generic;
    using UnityEngine;

    public class PlaneRenderGameObject : CsMeshRenderer
    {
        private CsPlane OwnerPlane = null;

        private List<PlaneTexture> Textures = new List<PlaneTexture>();

        private List<Vector3> Vertices = new List<Vector3>();

        private List<Vector2> UVs = new List<Vector2>();

        public List<Material> Materials = new List<Material>();

        private Color32 Color = new Color32(255, 255, 255, 255);

        /// <summary>
        /// Dirty flag. The mesh is rebuilt lazily, at most once per frame, in Update.
        /// </summary>
        private bool isUpdateMesh = false;

        /// <summary>
        /// Last blend mode applied. UpdateMesh reapplies it after creating new materials.
        /// </summary>
        private CsPlaneBase.BlendMode blendMode = CsPlaneBase.BlendMode.Normal;

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            if (isUpdateMesh == true)
            {
                UpdateMesh();
                isUpdateMesh = false;
            }

            base.Update();
        }

        public void Initialize(CsPlane plane)
        {
            OwnerPlane = plane;

            SetHierarchy();
        }

        public void SetName()
        {
            this.name = "PlaneRender : " + OwnerPlane.KeyName;
        }

        public void SetHierarchy()
        {
            var container = OwnerPlane.PlaneBaseGameObject.gameObject;
            this.gameObject.transform.SetParent(container.transform, false);
        }

        public void Dispose()
        {
            ClearVramTexture();
        }

        public void ClearVramTexture()
        {
            Textures.Clear();

            isUpdateMesh = true;
        }

        public void AddVramTexture(Vector2Int position, Vector2Int size, ref TextureArea textureArea)
        {
            // Adding a piece does not set isUpdateMesh. It is picked up only if a ClearVramTexture
            // call has marked the mesh dirty before the next Update.
            Textures.Add(new PlaneTexture(position, size, textureArea));
        }

        private void UpdateMesh()
        {
            Materials = new List<Material>();
            UVs = new List<Vector2>();
            Vertices = new List<Vector3>();

            foreach (var texure in Textures)
            {
                // Each piece loads the PlaneMaterial resource and instantiates its own copy, so
                // every quad can have a different main texture.
                var material = Object.Instantiate(Resources.Load("Materials/PlaneMaterial") as Material);
                material.mainTexture = texure.Texture;
                Materials.Add(material);

                float X1 = texure.Position.x;
                float Y1 = texure.Position.y;
                float X2 = X1 + texure.Size.x;
                float Y2 = Y1 + texure.Size.y;

                float U1 = texure.UVOffset.x;
                float V1 = texure.UVOffset.y;
                float U2 = U1 + texure.UVSize.x;
                float V2 = V1 + texure.UVSize.y;

                // VRAM coordinates grow downward, so Y is negated for Unity's upward axis.
                // Example: position (0,0) with size (256,128) gives pos0 (0,0) and pos3
                // (256,-128).
                Vector3 pos0 = new Vector3(X1, -Y1, 0);
                Vector3 pos1 = new Vector3(X2, -Y1, 0);
                Vector3 pos2 = new Vector3(X1, -Y2, 0);
                Vector3 pos3 = new Vector3(X2, -Y2, 0);

                // V is flipped with 1-V so that the top of the texture area (V1) lands on the top
                // edge of the quad.
                Vector2 uv0 = new Vector2(U1, 1f - V2);
                Vector2 uv1 = new Vector2(U2, 1f - V2);
                Vector2 uv2 = new Vector2(U1, 1f - V1);
                Vector2 uv3 = new Vector2(U2, 1f - V1);

                // The four vertices are stored as bottom-left, top-left, top-right, bottom-right.
                // The UVs are added in the matching order: uv0, uv2, uv3, uv1.
                Vertices.Add(pos2);
                Vertices.Add(pos0);
                Vertices.Add(pos1);
                Vertices.Add(pos3);

                UVs.Add(uv0);
                UVs.Add(uv2);
                UVs.Add(uv3);
                UVs.Add(uv1);
            }

            int materialLength = Materials.Count;

            SetMaterials(Materials.ToArray());
            SetVertices(Vertices.ToArray());
            SetUVs(UVs.ToArray());
            SetColor(Color);

            // Each quad forms triangles (v, v+1, v+2) and (v+2, v+3, v) in its own submesh i. For
            // example, i = 2 uses vertices 8 to 11.
            int[] triangles = new int[6];
            for (int i = 0; i < materialLength; ++i)
            {
                int v = i * 4;

                triangles[0] = triangles[5] = v;
                triangles[2] = triangles[3] = v + 2;
                triangles[1] = v + 1;
                triangles[4] = v + 3;

                SetTriangles(triangles, i);
            }

            // The materials are new instances, so the blend mode is applied to them again.
            SetBlendMode(blendMode);
        }

        public override void SetColor(Color32 color)
        {
            Color = color;
            base.SetColor(color);
        }

        public void SetAlpha(byte alpha)
        {
            // Only the cached color's alpha changes, so a later SetColor or rebuild keeps that
            // alpha.
            Color.a = alpha;
            base.SetColor(Color);
        }

        /// <summary>
        /// Maps the plane blend mode to the source and destination factors written into the
        /// shader's _SrcFactor and _DstFactor properties. Unknown modes fall back to ordinary alpha
        /// blending. Add1, for example, gives src*srcAlpha + dst. The mode is stored so UpdateMesh
        /// can reapply it.
        /// </summary>
        public void SetBlendMode(CsPlaneBase.BlendMode mode)
        {
            float SrcFactor = 0;
            float DstFactor = 0;
            switch (mode)
            {
                case CsPlaneBase.BlendMode.Normal:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                    break;
                case CsPlaneBase.BlendMode.Add1:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.One;
                    break;
                case CsPlaneBase.BlendMode.Add2:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.One;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                    break;
                case CsPlaneBase.BlendMode.Multiple:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.Zero;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.SrcColor;
                    break;
                case CsPlaneBase.BlendMode.Inversion:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.OneMinusDstColor;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.Zero;
                    break;
                case CsPlaneBase.BlendMode.Double:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.DstColor;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.One;
                    break;

                default:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                    break;
            }

            foreach (var mat in Materials)
            {
                mat.SetFloat("_SrcFactor", SrcFactor);
                mat.SetFloat("_DstFactor", DstFactor);
            }

            blendMode = mode;
        }
    }
}
