using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;

namespace DalraDor
{
    /// <summary>
    /// The picture of a CsGraphicAtrasTexture: a mesh in picture pixels (y up, the picture's
    /// top-left at the origin) with one submesh and one material per texture page. The object is
    /// named after the picture it shows. A picture is read as ATX ("name.atx"), else as PNG,
    /// through the image cache.
    /// </summary>
    public class AtxImageGameObject : CsMeshRenderer
    {
        private CsGraphicAtrasTexture Owner;
        private Texture2D[] textures = new Texture2D[0];
        private Shader customShader;
        private Material customMaterial;
        private ImageFlipAttribute.MaskChannel mask;
        // Submesh k is the triangles from startIndex[k] up to startIndex[k + 1]
        private int[] startIndex = new int[0];

        public bool IsTextureReadable { get; set; }

        /// <summary>
        /// The picture's origin in picture pixels (y down).
        /// </summary>
        public Vector3 anchor { get; private set; }
        public Vector2 imageAnchor { get { return anchor; } }

        /// <summary>
        /// The top-left of what is drawn, in picture pixels.
        /// </summary>
        public Vector3 imageOffset { get { return boundingBox.position; } }
        public Rect boundingBox { get; private set; }

        /// <summary>
        /// The drawn rectangles, relative to the anchor.
        /// </summary>
        public List<RectInt> RectangleList { get; private set; } = new List<RectInt>();
        public List<LayoutInfo.AttributeInfo> Attribute { get; private set; } = new List<LayoutInfo.AttributeInfo>();

        /// <summary>
        /// The plane the picture is drawn into.
        /// </summary>
        public CsPlane Plane { get; private set; }
        public int RenderingOrder { get; private set; }
        public int Stencil { get; private set; }
        public bool IsStencilEnabled { get; private set; }

        public void Initialize(CsGraphicAtrasTexture owner)
        {
            Owner = owner;
            ClearObject();
        }

        /// <summary>
        /// Reads the picture a name gives: "bg01", or a diff name "ch01,1,2" (the file ch011 with
        /// the parts its keys pick). False, with the old picture kept, when it cannot be read.
        /// </summary>
        public bool LoadImage(string name, ImageFlipAttribute attribute)
        {
            var diffName = new StviewDiffName(name);
            string file = diffName.IsEnable ? diffName.BaseName : name;
            var atx = ReadImage(file);
            if (atx == null)
            {
                return false;
            }
            var info = diffName.IsEnable ? new AtxFileInfoUnity(atx, diffName, attribute) : new AtxFileInfoUnity(atx, file, 0, attribute);
            return Build(atx, info, name, attribute);
        }

        /// <summary>
        /// Shows the block of a loaded picture that the id names.
        /// </summary>
        public bool LoadImage(AtxImage atx, string file, int id, ImageFlipAttribute attribute)
        {
            if (atx == null)
            {
                return false;
            }
            return Build(atx, new AtxFileInfoUnity(atx, file, id, attribute), file + ":" + id, attribute);
        }

        /// <summary>
        /// A box of one colour, its top-left at the anchor.
        /// </summary>
        public bool CreateColorBox(Color32 color, Vector2 size)
        {
            int width = (int)size.x;
            int height = (int)size.y;
            if (width <= 0 || height <= 0)
            {
                return false;
            }
            var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            texture.SetPixels32(new[] { color });
            texture.Apply();

            mask = ImageFlipAttribute.MaskChannel.None;
            Show(new[] { texture }, "ColorBox " + width + "x" + height);
            SetVertices(new[] { new Vector3(0, 0, 0), new Vector3(width, 0, 0), new Vector3(0, -height, 0), new Vector3(width, -height, 0) });
            SetUVs(new[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 0), new Vector2(1, 0) });
            SetTriangles(new[] { 0, 1, 2, 2, 1, 3 }, 0);
            startIndex = new[] { 0, 6 };
            anchor = Vector3.zero;
            boundingBox = new Rect(0, 0, width, height);
            RectangleList = new List<RectInt> { new RectInt(0, 0, width, height) };
            Attribute = new List<LayoutInfo.AttributeInfo>();
            return true;
        }

        public void ClearObject()
        {
            Show(new Texture2D[0], "Image");
            SetVertices(new Vector3[0]);
            startIndex = new int[0];
            anchor = Vector3.zero;
            boundingBox = Rect.zero;
            RectangleList = new List<RectInt>();
            Attribute = new List<LayoutInfo.AttributeInfo>();
        }

        // The cached picture, or read as ATX, else as PNG; each use makes it the newest in the cache
        private AtxImage ReadImage(string file)
        {
            var cache = ImageCacheManager.Instance;
            var atx = cache.Get(file) as AtxImage;
            if (atx == null)
            {
                atx = FileManager.Instance.ReadAtxImage("IMAGE", file + ".atx", !IsTextureReadable);
            }
            if (atx == null)
            {
                atx = new AtxImage();
                atx.IsTextureReadable = IsTextureReadable;
                if (!atx.LoadPng(FileManager.Instance.ReadBytes("IMAGE", file), file))
                {
                    return null;
                }
            }
            cache.Add(file, atx);
            return atx;
        }

        private bool Build(AtxImage atx, AtxFileInfo info, string pictureName, ImageFlipAttribute attribute)
        {
            if (!info.Load())
            {
                return false;
            }
            var pages = new List<Texture2D>();
            foreach (var set in info.TextureSets)
            {
                foreach (int page in set.TextureIndexList)
                {
                    var texture = ((AtxImage)set.AtxImage).texture2D[page];
                    texture.wrapMode = TextureWrapMode.Clamp;
                    pages.Add(texture);
                }
            }

            mask = attribute != null ? attribute.Mask : ImageFlipAttribute.MaskChannel.None;
            Show(pages.ToArray(), pictureName);
            SetVertices(info.Vertices.ToArray());
            SetUVs(info.Uvs.ToArray());
            for (int i = 0; i < info.TextureCount; i++)
            {
                SetTriangles(info.IndexList.GetRange(info.StartIndex[i], info.StartIndex[i + 1] - info.StartIndex[i]).ToArray(), i);
            }
            startIndex = info.StartIndex;
            anchor = new Vector3(info.Anchor.x, info.Anchor.y, 0f);
            boundingBox = info.BoundingBox;
            RectangleList = info.RectangleList;
            Attribute = atx.layoutInfo.Attribute;
            return true;
        }

        private void Show(Texture2D[] pages, string pictureName)
        {
            textures = pages;
            this.name = pictureName;
            MakeMaterials();
        }

        /// <summary>
        /// One material a page, with the shader of the graphic's colour mode (unless one was
        /// given); then the blur, mask and stencil.
        /// </summary>
        private void MakeMaterials()
        {
            var mode = Owner != null ? Owner.GetColorMode() : CsGraphic.ColorMode.Normal;
            var shader = customShader ?? Resources.Load<Shader>("Materials/Shader/Atx" + mode);
            var materials = new Material[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                materials[i] = customMaterial != null ? Object.Instantiate(customMaterial) : new Material(shader);
                materials[i].mainTexture = textures[i];
            }
            SetMaterials(materials);
            ApplyMaterials();
        }

        private void ApplyMaterials()
        {
            foreach (var material in meshRenderer.sharedMaterials)
            {
                material.SetFloat("_Blur", Owner != null ? Owner.GetBlurLevel() : 1f);
                material.SetFloat("_MaskChannel", (float)mask);
                material.SetFloat("_Stencil", IsStencilEnabled ? Stencil : 0);
            }
        }

        /// <summary>
        /// Colour and tone, multiplied, for every vertex.
        /// </summary>
        public void SetColor(Color color)
        {
            base.SetColor((Color32)color);
        }

        public void ChangeBlur()
        {
            ApplyMaterials();
        }

        public void ChangeShader(Shader shader)
        {
            customShader = shader;
            MakeMaterials();
        }

        public void ChangeMaterial(Material material)
        {
            customMaterial = material;
            MakeMaterials();
        }

        public void SetStencil(int stencil)
        {
            Stencil = stencil;
            IsStencilEnabled = true;
            ApplyMaterials();
        }

        public void EnableStencil(bool enable)
        {
            IsStencilEnabled = enable;
            ApplyMaterials();
        }

        public void Enable(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void SetRenderingOrder(int order)
        {
            RenderingOrder = order;
        }

        public void ChangePlane(CsPlane plane)
        {
            Plane = plane;
        }

        /// <summary>
        /// The picture changed: the plane it is drawn into draws again.
        /// </summary>
        public void Invalidate()
        {
            Plane?.Invalidate();
        }

        /// <summary>
        /// The pixel at a point relative to the anchor (picture pixels); false where nothing is
        /// drawn, where the alpha is under limitAlpha, or where the texture keeps no pixels.
        /// </summary>
        public bool TryGetPixel(Vector2 pos, out Color32 pixel, byte limitAlpha)
        {
            return TryGetPixelAt(new Vector2(pos.x + anchor.x, pos.y + anchor.y), out pixel, limitAlpha);
        }

        /// <summary>
        /// As TryGetPixel, with the point relative to the top-left of what is drawn.
        /// </summary>
        public bool TryGetPixelByOffset(Vector2 pos, out Color32 pixel, byte limitAlpha)
        {
            return TryGetPixelAt(new Vector2(pos.x + boundingBox.x, pos.y + boundingBox.y), out pixel, limitAlpha);
        }

        // The last quad drawn over the point decides
        private bool TryGetPixelAt(Vector2 point, out Color32 pixel, byte limitAlpha)
        {
            pixel = new Color32();
            var vertices = mesh.vertices;
            var uvs = mesh.uv;
            var triangles = mesh.triangles;
            float x = point.x;
            float y = -point.y;
            bool found = false;
            for (int sub = 0; sub + 1 < startIndex.Length; sub++)
            {
                var texture = textures[sub];
                // A quad is six indices; the first is its top-left corner, the last its bottom-right
                for (int i = startIndex[sub]; i + 5 < startIndex[sub + 1]; i += 6)
                {
                    Vector3 topLeft = vertices[triangles[i]];
                    Vector3 bottomRight = vertices[triangles[i + 5]];
                    if (!texture.isReadable || x < topLeft.x || x >= bottomRight.x || y > topLeft.y || y <= bottomRight.y)
                    {
                        continue;
                    }
                    float fx = (x - topLeft.x) / (bottomRight.x - topLeft.x);
                    float fy = (topLeft.y - y) / (topLeft.y - bottomRight.y);
                    Vector2 uv1 = uvs[triangles[i]];
                    Vector2 uv2 = uvs[triangles[i + 5]];
                    pixel = texture.GetPixel((int)((uv1.x + (uv2.x - uv1.x) * fx) * texture.width), (int)((uv1.y + (uv2.y - uv1.y) * fy) * texture.height));
                    found = true;
                }
            }
            return found && pixel.a >= limitAlpha;
        }
    }
}
