/*
 * Draws several CsGraphicMeshContainer meshes through a single PackingImageGameObject that
 * Initialize creates under the graphic's base object. AddMesh registers a container under an id
 * and priority, appends its rectangles to the visual status, widens the bounding box and makes
 * this graphic its owner, so the container's later changes come back through UpdateMesh.
 * Invalidate, UpdateStatus, SetLinkPlane and the mesh methods raise the public updateMesh flag.
 * Most members do nothing while the component is null, but RerelaseMesh and SetMaterial call it
 * directly.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;

namespace DalraDor
{
    public class CsGraphicMeshPacking : CsGraphic
    {
        private AtxImage atxImage = null;

        private const string strFilename = "filename";

        public PackingImageGameObject PackingImageGameObject { get; private set; }
        /// <summary>
        /// Union of the bounding boxes of the added containers, starting from an empty Rect.
        /// </summary>
        public Rect boundingBox { get; private set; } = new Rect();
        
        /// <summary>
        /// Set true by changes here; nothing in this class sets it back to false.
        /// </summary>
        public bool updateMesh { get; set; }

        public CsGraphicMeshPacking() : base()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~CsGraphicMeshPacking()
        {
            FinalizeQueue.Add(Dispose);
        }

        protected override void Initialize()
        {
            base.Initialize();

            GraphicImageGameObject = new GameObject();
            PackingImageGameObject = GraphicImageGameObject.AddComponent<PackingImageGameObject>();
            PackingImageGameObject.Initialize(this);
            PackingImageGameObject.transform.SetParent(this.GraphicBaseGameObject.transform, false);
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
            if (PackingImageGameObject != null)
            {
                PackingImageGameObject.ClearObject();
            }
        }

        public override void Invalidate(DalraDor.Status.CommonVisualStatus visualStatus)
        {
            base.Invalidate(visualStatus);
            // Any invalidation marks the packed mesh as needing an update.
            updateMesh = true;
        }

        public override void UpdateStatus()
        {
            base.UpdateStatus();
            if (PackingImageGameObject != null)
            {
                // Old and new visual status are both invalidated, covering the state before and
                // after this update.
                Invalidate(oldVisualStatus);
                Invalidate(newVisualStatus);
            }
            updateMesh = true;
        }

        /// <summary>
        /// 表示を行う平面を登録
        /// </summary>
        /// <param name="plane">平面</param>
        /// <returns>true:正常終了</returns>
        public override bool SetLinkPlane(CsPlane plane)
        {
            base.SetLinkPlane(plane);

            if (PackingImageGameObject != null)
            {
                PackingImageGameObject.ChangePlane(plane);
            }
            updateMesh = true;
            return true;
        }

        public void AddMesh(int id, float pri, CsGraphicMeshContainer mesh)
        {
            if(PackingImageGameObject != null)
            {
                // The id is written into the container first so its later owner notifications name
                // the same entry, and the container gets this graphic as owner only after it is
                // registered; nothing happens when the component is missing.
                mesh.referenceId = id;
                PackingImageGameObject.AddMeshContainer(id, pri, mesh);
                ApendRectangles(mesh);
                UnionBoundingBox(mesh);
                mesh.SetOwner(this);
                Invalidate(Status);
                updateMesh = true;
            }
        }

        public void UpdateMesh(int id)
        {
            updateMesh = true;
            if(PackingImageGameObject != null)
            {
                PackingImageGameObject.UpdateMeshContainer(id);
            }
        }

        public void RerelaseMesh(int id)
        {
            // Removes the container under id from the component; unlike AddMesh this needs the
            // component to exist.
            PackingImageGameObject.EraseMeshContainer(id);
            updateMesh = true;
        }

        public void SetMaterial(string stencil, string nonstencil)
        {
            // The stencil and non-stencil material names are passed straight to the component.
            PackingImageGameObject.SetMaterial(stencil, nonstencil);
        }

        private void ApendRectangles(CsGraphicMeshContainer mesh)
        {
            DalraDor.Status.GraphicVisualStatus gvs = newVisualStatus as DalraDor.Status.GraphicVisualStatus;
            if (gvs == null)
            {
                return;
            }

            // The list is created on first use, then each added container's rectangles are
            // appended in the order they were added.
            if(gvs.RectangleList == null)
            {
                gvs.RectangleList = new List<RectInt>();
            }
            gvs.RectangleList.AddRange(mesh.RectangleList);
        }

        private void UnionBoundingBox(CsGraphicMeshContainer mesh)
        {
            // Grows the box to include the container's bounding box.
            boundingBox = boundingBox.Union(mesh.GetBoundingBox());
        }

        /// <summary>
        /// 色合いモードの変更を行う
        /// </summary>
        /// <param name="mode">色合いモード</param>
        public override void SetColorMode(ColorMode mode)
        {
            base.SetColorMode(mode);
        }

        public override void SetBlurLevel(float level)
        {
            base.SetBlurLevel(level);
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
            // Returns a copy of the first attribute with a matching id, or null without a
            // component, a list or a match.
            AttributeInfo ret = null;
            if (PackingImageGameObject != null)
            {
                List<LayoutInfo.AttributeInfo> list = PackingImageGameObject.Attribute;
                if (list != null)
                {
                    foreach (LayoutInfo.AttributeInfo info in list)
                    {
                        if (info.id == id)
                        {
                            ret = new AttributeInfo();
                            ret.x = info.x;
                            ret.y = info.y;
                            ret.width = info.width;
                            ret.height = info.height;
                            ret.color = info.color;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        public override void SetRenderingOrder(int order)
        {
            base.SetRenderingOrder(order);
            if (PackingImageGameObject != null)
            {
                PackingImageGameObject.SetRenderingOrder(order);
            }
        }

        public void RenderingNow()
        {
            // Forwards to the component's RenderingNow; no effect without it.
            if(PackingImageGameObject != null)
            {
                PackingImageGameObject.RenderingNow();
            }
        }

        #region セーブ用データ記録メソッド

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
            // After the base load the component's packed contents are cleared; no containers are
            // restored here.
            if (PackingImageGameObject != null)
            {
                PackingImageGameObject.ClearObject();
            }
            return flg;
        }

        /// <summary>
        /// 記録しているセーブキーを取得する
        /// </summary>
        public override List<string> GetSavePackKeys()
        {
            List<string> saveKeys = base.GetSavePackKeys();

            return saveKeys;
        }

        #endregion セーブ用データ記録メソッド
    }
}
