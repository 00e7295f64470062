/*
 * Holds one mesh and its textures, built from an atlas entry or from an area of a texture, for a
 * CsGraphicMeshPacking owner to draw; it creates no game object of its own. ReadFile and
 * CreateFromTexture replace the mesh, fill the rectangle list and bounding box, and copy the
 * rectangles into the visual status. UpdateStatus rebuilds the transform matrix from the status.
 * ClearGraphic, Invalidate, UpdateStatus and both load methods end by telling the owner to update
 * the entry stored under referenceId, which only happens once the owner's AddMesh has set that id
 * and the owner. Color boxes, plane links, attributes and cloning return false or null, and
 * ChangeShader does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;

namespace DalraDor
{
    public class CsGraphicMeshContainer : CsGraphic
    {
        /// <summary>
        /// Set by SetOwner, which the owner's AddMesh calls; while null, updates are not forwarded.
        /// </summary>
        private CsGraphicMeshPacking ownerGraphic;
        private ImageMode imageMode = ImageMode.Atx;
        private AtxImage atxImage = null;

        private List<Vector3> vertexList;
        private List<Vector2> uvList;
        private List<List<int>> indexList;

        private const string strFilename = "filename";

        public int imageID { get; private set; } = 0;
        public string FileName { get; private set; } = "";

        public Mesh modelMesh { get; private set; }
        /// <summary>
        /// One texture per submesh of modelMesh, in submesh order, each set to clamp wrapping.
        /// </summary>
        public Texture2D[] Textures { get; private set; } = null;
        /// <summary>
        /// imageAnchor is the atlas entry's anchor and imageOffset the bounding box position; both
        /// are zero for a mesh made from a texture.
        /// </summary>
        public Vector2 imageAnchor { get; private set; } = Vector2.zero;
        public Vector2 imageOffset { get; private set; } = Vector2.zero;
        /// <summary>
        /// Transform rebuilt by SetMatrix on each UpdateStatus.
        /// </summary>
        public Matrix4x4 matrix { get; private set; }
        public Rect boundingBox { get; private set; }
        private Color preTone = Color.white;

        private List<RectInt> rectangleList = new List<RectInt>();
        public IReadOnlyList<RectInt> RectangleList
        {
            get
            {
                return rectangleList;
            }
        }
        public bool enableStencil = true;
        public int stencilNo = 10;

        public CsGraphicMeshContainer() : base()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            // ClearGraphic destroys the mesh and notifies the owner, so disposing also updates the
            // owner.
            ClearGraphic();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~CsGraphicMeshContainer()
        {
            FinalizeQueue.Add(Dispose);
        }

        /// <summary>
        /// Left empty without calling base.Initialize, so no game objects are created for this
        /// graphic.
        /// </summary>
        protected override void Initialize()
        {
        }

        private void DestroyObject()
        {
        }

        /// <summary>
        /// 画像を解除して、ロード出来る状態にする
        /// </summary>
        public override void ClearGraphic()
        {
            base.ClearGraphic();
            // The mesh is emptied, destroyed and the reference dropped; the owner is notified
            // whether or not there was a mesh.
            if(modelMesh != null)
            {
                modelMesh.Clear();
                UnityEngine.Object.Destroy(modelMesh);
                modelMesh = null;
            }
            SendUpdateToOwner();
        }

        public override void Invalidate(DalraDor.Status.CommonVisualStatus visualStatus)
        {
            base.Invalidate(visualStatus);
            SendUpdateToOwner();
        }

        public override void UpdateStatus()
        {
            base.UpdateStatus();
            // The matrix is rebuilt before the owner is notified, so the owner sees the new
            // transform.
            SetMatrix();
            SendUpdateToOwner();
        }

        /// <summary>
        /// 画像の読み込み
        /// </summary>
        public bool ReadFile(AtxImage atx, string filename, int id)
        {
            DalraDor.Status.GraphicVisualStatusSet gvsSet = VisualStatusSet as DalraDor.Status.GraphicVisualStatusSet;

            // atxImage is set before the file info is built from it; file name, id and mode are
            // recorded even if LoadImage fails.
            atxImage = atx;
            //初期化を行う
            SetStatusTone(preTone);

            //指定したファイルをロードしてアトラステクスチャにデータをコピーする
            AtxFileInfoUnity atxDif = new AtxFileInfoUnity(atxImage, filename, id);
            bool flg = LoadImage(atxDif);
            FileName = filename;
            imageID = id;
            atxImage = atx;
            imageMode = ImageMode.Atx;
            SendUpdateToOwner();
            return flg;
        }

        /// <summary>
        /// Returns false only for a null texture; the mesh shows just area of tex, while the
        /// bounding box and rectangle list cover the whole texture, and the mode becomes Reference
        /// with no atlas kept.
        /// </summary>
        public bool CreateFromTexture(Texture2D tex, Rect area)
        {
            if (tex == null)
            {
                return false;
            }
            LoadImage(tex, area);

            FileName = "";
            imageID = 0;
            atxImage = null;

            imageMode = ImageMode.Reference;
            SendUpdateToOwner();
            return true;
        }

        /// <summary>
        /// ファイルの読み込み
        /// </summary>
        private bool LoadImage(AtxFileInfo atxFileInfo)
        {
            // The old mesh is destroyed first, so after a failed Load the container has no mesh.
            if (modelMesh != null)
            {
                modelMesh.Clear();
                UnityEngine.Object.Destroy(modelMesh);
                modelMesh = null;
            }

            if (atxFileInfo.Load() == false)
            {
                return false;
            }
            var imageFlip = atxFileInfo.imageFlipAttribute;

            AtxMeshGroup.TextureSet[] texSets = atxFileInfo.TextureSets;
            int texCount = atxFileInfo.TextureCount;
            boundingBox = atxFileInfo.BoundingBox;
            // The list is taken from the file info itself, not copied; SetRectangles then stores a
            // copy in the status.
            rectangleList = atxFileInfo.RectangleList;
            SetRectangles();

            //Meshの作成
            modelMesh = CreateMesh(atxFileInfo);

            imageAnchor = atxFileInfo.Anchor;
            imageOffset = boundingBox.position;

            // Textures are filled in order: each set's TextureIndexList picks textures from that
            // set's atlas, so sets listing {0, 1} and {2} fill Textures[0] to Textures[2]; the
            // index lists together must not hold more than TextureCount entries.
            Textures = new Texture2D[texCount];
            int i = 0;
            foreach (AtxMeshGroup.TextureSet group in texSets)
            {
                AtxImage texData = (group.AtxImage as AtxImage);
                foreach (int index in group.TextureIndexList)
                {
                    Textures[i] = texData.texture2D[index];
                    Textures[i].wrapMode = TextureWrapMode.Clamp;

                    i++;
                }
            }
            return true;
        }

        /// <summary>
        /// ファイルの読み込み
        /// </summary>
        private bool LoadImage(Texture2D texture, Rect area)
        {
            if (modelMesh != null)
            {
                modelMesh.Clear();
                UnityEngine.Object.Destroy(modelMesh);
                modelMesh = null;
            }

            // The bounding box and the single rectangle span the whole texture in pixels.
            boundingBox = new Rect(0, 0, texture.width, texture.height);
            rectangleList = new List<RectInt>();
            rectangleList.Add(new RectInt(0, 0, texture.width, texture.height));
            SetRectangles();

            modelMesh = CreateMesh(texture, area);

            imageAnchor = Vector2.zero;
            imageOffset = Vector2.zero;

            Textures = new Texture2D[1];
            Textures[0] = texture;
            Textures[0].wrapMode = TextureWrapMode.Clamp;
            return true;
        }

        /// <summary>
        /// アトラステクスチャ内の座標情報から、Meshを作成
        /// </summary>
        public Mesh CreateMesh(AtxFileInfo atxFileInfo)
        {
            Mesh mesh = new Mesh();
            // One submesh per texture, matching the Textures array.
            mesh.subMeshCount = atxFileInfo.TextureCount;
            mesh.SetVertices(atxFileInfo.Vertices);
            mesh.SetUVs(0, atxFileInfo.Uvs);

            //頂点配列の個数
            int[] startIndex = atxFileInfo.StartIndex;
            List<int> index = atxFileInfo.IndexList;

            // StartIndex holds submesh boundaries in IndexList, so Length - 1 submeshes are
            // filled: {0, 6, 12} gives submesh 0 the indices 0..5 and submesh 1 the indices 6..11.
            for (int count = 0; count < startIndex.Length - 1; count++)
            {
                mesh.SetTriangles(index.GetRange(startIndex[count], startIndex[count + 1] - startIndex[count]), count);
            }

            mesh.RecalculateBounds();
            mesh.RecalculateNormals();

            return mesh;
        }
        /// <summary>
        /// アトラステクスチャ内の座標情報から、Meshを作成
        /// </summary>
        public Mesh CreateMesh(Texture2D texture, Rect area)
        {
            Mesh mesh = new Mesh();
            mesh.subMeshCount = 1;

            float x = area.position.x;
            float y = area.position.y;
            float width = area.width;
            float height = area.height;
            float TexWidth = texture.width;
            float TexHeight = texture.height;
            float halfWidth = width * 0.5f;
            float halfHeight = height * 0.5f;

            // A quad of area's size centered on the origin: vertex 0 is bottom-left (-w/2, -h/2),
            // 1 top-right, 2 bottom-right, 3 top-left.
            Vector3[] vertices = new Vector3[4];
            vertices[0].x = -halfWidth;
            vertices[0].y = -height + halfHeight;
            vertices[0].z = 0;

            vertices[1].x = width - halfWidth;
            vertices[1].y = height - height + halfHeight;
            vertices[1].z = 0;

            vertices[2].x = width - halfWidth;
            vertices[2].y = -height + halfHeight;
            vertices[2].z = 0;

            vertices[3].x = -halfWidth;
            vertices[3].y = height - height + halfHeight;
            vertices[3].z = 0;

            mesh.vertices = vertices;

            // UVs map the same corners to area in pixels divided by the texture size: a 256x256
            // texture with area (64, 0, 128, 64) gives u from 0.25 to 0.75 and v from 0 to 0.25.
            Vector2[] uvs = new Vector2[4];
            uvs[0].x = x / TexWidth;
            uvs[0].y = y / TexHeight;

            uvs[1].x = (x + width) / TexWidth;
            uvs[1].y = (y + height) / TexHeight;

            uvs[2].x = (x + width) / TexWidth;
            uvs[2].y = y / TexHeight;

            uvs[3].x = x / TexWidth;
            uvs[3].y = (y + height) / TexHeight;

            mesh.uv = uvs;

            // Two triangles, 0-3-1 and 0-1-2, cover the quad.
            int[] tri = { 0, 3, 1, 0, 1, 2 };
            mesh.triangles = tri;

            // Bounds are set directly to the quad's size rather than recalculated.
            mesh.bounds = new Bounds(Vector3.zero, new Vector3(width, height));
            mesh.RecalculateNormals();

            return mesh;
        }

        /// <summary>
        /// 矩形画像(色　指定)の作成
        /// </summary>
        /// <param name="color">　　色</param>
        /// <param name="size">サイズ</param>
        /// <returns>true:正常終了</returns>
        public override bool CreateColorBox(Color32 color, Vector2 size)
        {
            // Always false for this type.
            return false;
        }

        /// <summary>
        /// 表示を行う平面を登録
        /// </summary>
        /// <param name="plane">平面</param>
        /// <returns>true:正常終了</returns>
        public override bool SetLinkPlane(CsPlane plane)
        {
            // Always false, and the base-class plane link is not made.
            return false;
        }

        public void SetOwner(CsGraphicMeshPacking cg)
        {
            ownerGraphic = cg;
        }

        /// <summary>
        /// Asks the owner to update the entry under referenceId; does nothing before SetOwner.
        /// </summary>
        private void SendUpdateToOwner()
        {
            if(ownerGraphic != null)
            {
                ownerGraphic.UpdateMesh(referenceId);
            }
        }

        /// <summary>
        /// 自身の持つステータスに矩形データを登録する
        /// </summary>
        private void SetRectangles()
        {
            DalraDor.Status.GraphicVisualStatus gvs = newVisualStatus as DalraDor.Status.GraphicVisualStatus;
            if (gvs == null)
            {
                return;
            }

            // A copy, so later changes to rectangleList do not reach the status.
            gvs.RectangleList = new List<RectInt>(RectangleList);
        }

        /// <summary>
        /// 位置情報の取得
        /// </summary>
        /// <returns></returns>
        public override Rect GetBoundingBox()
        {
            return boundingBox;
        }

        /// <summary>
        /// 属性情報の取得
        /// </summary>
        public override AttributeInfo GetAttribute(int id)
        {
            return null;
        }

        public Vector2 GetImageAnchor()
        {
            return Vector2.zero;
        }

        public override void SetRenderingOrder(int order)
        {
            base.SetRenderingOrder(order);
        }

        public void ChangeShader(string shadername)
        {
        }

        /// <summary>
        /// 複製を作成する
        /// </summary>
        public override CsGraphic MakeClone()
        {
            return null;
        }

        public void SetPreTone(Color tone)
        {
            preTone = tone;
        }

        #region セーブ用データ記録メソッド

        private void SetMatrix()
        {
            // Position with Y flipped, z taken from the update anchor and, inside a layer, the
            // layer's position added.
            Vector3 pos = VectorExtention.FlipY(Status.Position);
            Vector3 ang = Status.Rotate;
            Vector3 sca = Status.Scale;
            Vector3 updateAnchor;
            GetUpdateAnchor(out updateAnchor);
            pos.z = updateAnchor.z;
            if (ParentLayer != null)
            {
                pos += ParentLayer.Status.Position;
            }

            // The matrix is T * Rz * Ry * Rx * S, so a vertex is scaled, rotated about X, then Y,
            // then Z, and moved last; angles are radians and negated, so ang.z = π/2 becomes -90
            // degrees about Z.
            matrix = Matrix4x4.Translate(pos);
            matrix *= Matrix4x4.Rotate(Quaternion.Euler(0, 0, -ang.z * Mathf.Rad2Deg));
            matrix *= Matrix4x4.Rotate(Quaternion.Euler(0, -ang.y * Mathf.Rad2Deg, 0));
            matrix *= Matrix4x4.Rotate(Quaternion.Euler(-ang.x * Mathf.Rad2Deg, 0, 0));
            matrix *= Matrix4x4.Scale(sca);
        }

        public override void OnSaveData(SaveBuffer saveBuffer)
        {
            base.OnSaveData(saveBuffer);
        }

        /// <summary>
        /// ロード完了後に呼び出す
        /// </summary>
        public override bool OnLoadData(SaveBuffer saveBuffer)
        {
            bool flg = base.OnLoadData(saveBuffer);
            // After loading the mesh is destroyed; within this class only ReadFile or
            // CreateFromTexture build a new one.
            if (modelMesh != null)
            {
                modelMesh.Clear();
                UnityEngine.Object.Destroy(modelMesh);
                modelMesh = null;
            }
            return flg;
        }

        /// <summary>
        /// 記録しているセーブキーを取得する
        /// </summary>
        public override List<string> GetSavePackKeys()
        {
            // No keys are added beyond the base class.
            List<string> saveKeys = base.GetSavePackKeys();

            return saveKeys;
        }

        #endregion セーブ用データ記録メソッド

        /// <summary>
        /// Source of the current mesh; Reference marks a mesh made from a caller's texture.
        /// </summary>
        public enum ImageMode
        {
            Atx = 0,
            ColorBox = 1,
            Reference = 2,
        }
    }
}
