/*
 * Shows one atlas-texture image, or a plain color box, through an AtxImageGameObject component
 * that Initialize creates under the graphic's base game object; most members forward to that
 * component and do nothing while it is null. A load (either ReadFile overload or CreateColorBox)
 * fills the component and copies its anchor and rectangles into the visual status. The ReadFile
 * overloads and UpdateStatus also apply a color made from the status color times the tone. The
 * tone last applied is kept in preTone so ClearGraphic and the next load can return to it. Save
 * data adds only the image id, and OnAfterLoad reapplies the restored file name and tone.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;

namespace DalraDor
{
    public class CsGraphicAtrasTexture : CsGraphic
    {
        /// <summary>
        /// Which load path filled the component; set at the end of both ReadFile overloads and of
        /// CreateColorBox once their null checks pass, whether or not the load succeeded.
        /// </summary>
        private ImageMode imageMode = ImageMode.Atx;
        /// <summary>
        /// Color and size from the last CreateColorBox call, recorded whether or not the box was
        /// created.
        /// </summary>
        public Color32 boxColor;
        public Vector2 boxSize = new Vector2(0, 0);
        /// <summary>
        /// Atlas the image came from; only ReadFile(AtxImage, ...) sets it, and MakeClone uses it
        /// to choose which ReadFile overload the clone calls, so path loads and color boxes set it
        /// back to null.
        /// </summary>
        private AtxImage atxImage = null;

        /// <summary>
        /// Save-data key under which imageID is written and read.
        /// </summary>
        private const string strID = "id";

        /// <summary>
        /// Entry index within atxImage; -1 after ClearGraphic, a path load or a color box, where no
        /// atlas entry applies.
        /// </summary>
        public int imageID { get; private set; } = 0;
        public AtxImageGameObject AtxImageGameObject { get; private set; }
        /// <summary>
        /// Reports false and ignores writes while the component does not exist.
        /// </summary>
        public bool IsTextureReadable
        {
            get
            {
                if (AtxImageGameObject != null)
                {
                    return AtxImageGameObject.IsTextureReadable;
                }
                return false;
            }
            set
            {
                if (AtxImageGameObject != null)
                {
                    AtxImageGameObject.IsTextureReadable = value;
                }
            }
        }
        /// <summary>
        /// Tone last applied by UpdateStatus or SetPreTone; ClearGraphic writes it back to
        /// Status.Tone and each ReadFile resets the status tone to it before loading.
        /// </summary>
        private Color preTone = Color.white;

        public CsGraphicAtrasTexture() : base()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~CsGraphicAtrasTexture()
        {
            // The finalizer does not call Dispose itself but hands the delegate to FinalizeQueue,
            // which decides when it runs.
            FinalizeQueue.Add(Dispose);
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The component sits on its own game object, parented to GraphicBaseGameObject with
            // worldPositionStays false so it keeps its local transform relative to the base
            // object.
            GraphicImageGameObject = new GameObject();
            AtxImageGameObject = GraphicImageGameObject.AddComponent<AtxImageGameObject>();
            AtxImageGameObject.Initialize(this);
            AtxImageGameObject.transform.SetParent(this.GraphicBaseGameObject.transform, false);
        }

        private void DestroyObject()
        {
        }

        public override void ReloadFile()
        {
            base.ReloadFile();
            if (this.FileName.Length > 0)
            {
                int id = this.imageID;
            }
        }

        /// <summary>
        /// 画像を解除して、ロード出来る状態にする
        /// </summary>
        public override void ClearGraphic()
        {
            base.ClearGraphic();
            // Besides emptying the component, the file name is dropped, the atlas index is marked
            // as none and the last applied tone is restored, so a later load starts from that
            // tone.
            if (AtxImageGameObject != null)
            {
                AtxImageGameObject.ClearObject();
            }
            FileName = "";
            imageID = -1;
            this.Status.Tone = preTone;
        }

        public override void Invalidate(DalraDor.Status.CommonVisualStatus visualStatus)
        {
            base.Invalidate(visualStatus);
            if (AtxImageGameObject != null)
            {
                AtxImageGameObject.Invalidate();
            }
        }

        public override void UpdateStatus()
        {
            base.UpdateStatus();
            if (AtxImageGameObject != null)
            {
                // The final color is the status color scaled to 0..1 times the tone per channel,
                // and alpha ignores the tone: color (255, 128, 0, 255) with tone (0.5, 1, 1) gives
                // about (0.5, 0.5, 0, 1).
                Color32 color;
                GetUpdateColor(out color);
                Color tone;
                GetUpdateTone(out tone);
                // Remember this tone so ClearGraphic and the next ReadFile can return to it.
                preTone = tone;
                Color updateColor;
                updateColor.r = color.r * tone.r / 255.0f;
                updateColor.g = color.g * tone.g / 255.0f;
                updateColor.b = color.b * tone.b / 255.0f;
                updateColor.a = color.a / 255.0f;
                AtxImageGameObject.SetColor(updateColor);
                bool display;
                GetUpdateDisplay(out display);
                AtxImageGameObject.Enable(display);
                AtxImageGameObject.Invalidate();
                // Both the previous and the new visual status are passed to Invalidate, covering
                // the state before and after this update.
                Invalidate(oldVisualStatus);
                Invalidate(newVisualStatus);
            }
        }

        /// <summary>
        /// 画像の読み込み
        /// </summary>
        public override bool ReadFile(string dif)
        {
            // Returns false without changing any state when the component is missing or the path
            // is null; a color box leaves FileName null, so cloning one ends here.
            if (AtxImageGameObject == null)
            {
                return false;
            }
            if (dif == null)
            {
                return false;
            }
            
            // The Attribute of this GraphicVisualStatusSet is passed on to LoadImage.
            DalraDor.Status.GraphicVisualStatusSet gvsSet = VisualStatusSet as DalraDor.Status.GraphicVisualStatusSet;

            //初期化を行う
            SetStatusTone(preTone);
            
            //指定したファイルをロードしてアトラステクスチャにデータをコピーする
            bool flg = AtxImageGameObject.LoadImage(dif, gvsSet.Attribute);
            if (flg)
            {
                //アンカーを設定
                Vector3 anchor = AtxImageGameObject.anchor;
                // The anchor comes from the loaded image, but its z is kept from the current
                // update anchor so a new image does not change the depth.
                Vector3 updateAnchor;
                GetUpdateAnchor(out updateAnchor);
                anchor.z = updateAnchor.z;
                SetStatusAnchor(anchor);

                // Publishes the just-loaded image's rectangles to the new visual status, so it has
                // to follow LoadImage.
                SetRectangles();

                //色を設定
                Color32 color;
                GetUpdateColor(out color);
                Color tone;
                GetUpdateTone(out tone);
                Color updateColor;
                updateColor.r = color.r * tone.r / 255.0f;
                updateColor.g = color.g * tone.g / 255.0f;
                updateColor.b = color.b * tone.b / 255.0f;
                updateColor.a = color.a / 255.0f;
                AtxImageGameObject.SetColor(updateColor);

                // A path load is not tied to an atlas entry, so imageID becomes -1 and atxImage
                // null, and MakeClone will reload by path.
                FileName = dif;
                imageID = -1;
                atxImage = null;
            }
            imageMode = ImageMode.Atx;
            return flg;
        }
        /// <summary>
        /// Loads entry id of an already loaded atlas; unlike the path overload it records filename,
        /// id and atx even when the load fails, and takes the whole anchor, z included, from the
        /// image.
        /// </summary>
        public bool ReadFile(AtxImage atx, string filename, int id)
        {
            if (AtxImageGameObject == null)
            {
                return false;
            }
            DalraDor.Status.GraphicVisualStatusSet gvsSet = VisualStatusSet as DalraDor.Status.GraphicVisualStatusSet;

            //初期化を行う
            SetStatusTone(preTone);

            //指定したファイルをロードしてアトラステクスチャにデータをコピーする
            bool flg = AtxImageGameObject.LoadImage(atx, filename, id, gvsSet.Attribute);
            if (flg)
            {
                //アンカーを設定
                Vector3 anchor = AtxImageGameObject.anchor;
                SetStatusAnchor(anchor);

                SetRectangles();

                //色を設定
                Color32 color;
                GetUpdateColor(out color);
                Color tone;
                GetUpdateTone(out tone);
                Color updateColor;
                updateColor.r = color.r * tone.r / 255.0f;
                updateColor.g = color.g * tone.g / 255.0f;
                updateColor.b = color.b * tone.b / 255.0f;
                updateColor.a = color.a / 255.0f;
                AtxImageGameObject.SetColor(updateColor);
            }

            FileName = filename;
            imageID = id;
            atxImage = atx;
            imageMode = ImageMode.Atx;

            return flg;
        }

        public override bool CreateColorBox(Color32 color, Vector2 size)
        {
            if (AtxImageGameObject == null)
            {
                return false;
            }

            // On success the anchor and rectangles are taken as in ReadFile but no color is
            // applied; FileName becomes null, which also makes SetBlurLevel skip the component.
            bool flg = AtxImageGameObject.CreateColorBox(color, size);
            if (flg)
            {
                //アンカーを設定
                Vector3 anchor = AtxImageGameObject.anchor;
                Vector3 updateAnchor;
                GetUpdateAnchor(out updateAnchor);
                anchor.z = updateAnchor.z;
                SetStatusAnchor(anchor);

                SetRectangles();

                FileName = null;
                imageID = -1;
                atxImage = null;
            }

            // Mode, color and size are recorded even when the box could not be created.
            imageMode = ImageMode.ColorBox;
            boxColor = color;
            boxSize = size;
            return flg;
        }

        public void SetStencil(int stencil)
        {
            if (AtxImageGameObject != null)
            {
                AtxImageGameObject.SetStencil(stencil);
            }
        }

        /// <summary>
        /// 表示を行う平面を登録
        /// </summary>
        /// <param name="plane">平面</param>
        /// <returns>true:正常終了</returns>
        public override bool SetLinkPlane(CsPlane plane)
        {
            // The base class registers the plane, then the component is moved to it; the result is
            // true in every case.
            base.SetLinkPlane(plane);

            if (AtxImageGameObject != null)
            {
                AtxImageGameObject.ChangePlane(plane);
            }
            return true;
        }

        /// <summary>
        /// 自身の持つステータスに矩形データを登録する
        /// </summary>
        private void SetRectangles()
        {
            // Does nothing when the new visual status is not a GraphicVisualStatus; otherwise it
            // stores a copy of the component's rectangle list, so later changes in the component
            // do not reach the status.
            DalraDor.Status.GraphicVisualStatus gvs = newVisualStatus as DalraDor.Status.GraphicVisualStatus;
            if (gvs == null)
            {
                return;
            }
            
            gvs.RectangleList = new List<RectInt>(AtxImageGameObject.RectangleList);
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
            // Only a graphic with a file name is re-blurred; cleared graphics and color boxes,
            // whose FileName is empty or null, keep just the base-class level.
            if (string.IsNullOrEmpty(FileName) == false)
            {
                if (AtxImageGameObject != null)
                {
                    AtxImageGameObject.ChangeBlur();
                }
            }
        }

        /// <summary>
        /// 位置情報の取得
        /// </summary>
        /// <returns></returns>
        public override Rect GetBoundingBox()
        {
            // Rect.zero when the component does not exist.
            Rect ret = Rect.zero;
            if (AtxImageGameObject != null)
            {
                ret = AtxImageGameObject.boundingBox;
            }

            return ret;
        }

        public override AttributeInfo GetAttribute(int id)
        {
            // Returns a copy of the first attribute whose id matches, or null when there is no
            // component, no attribute list or no match.
            AttributeInfo ret = null;
            if (AtxImageGameObject != null)
            {
                List<LayoutInfo.AttributeInfo> list = AtxImageGameObject.Attribute;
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

        public Vector2 GetImageAnchor()
        {
            Vector2 ret = Vector2.zero;
            if (AtxImageGameObject != null)
            {
                ret = AtxImageGameObject.imageAnchor;

            }
            return ret;
        }

        public override void SetRenderingOrder(int order)
        {
            base.SetRenderingOrder(order);
            if (AtxImageGameObject != null)
            {
                AtxImageGameObject.SetRenderingOrder(order);
            }
        }

        public void ChangeShader(string shadername)
        {
            if (AtxImageGameObject != null)
            {
                // The shader is loaded from Resources under Materials/Shader and the component
                // receives an instantiated copy, not the loaded asset itself.
                Shader shader = UnityEngine.Object.Instantiate( UnityEngine.Resources.Load("Materials/Shader/" + shadername) as Shader);
                AtxImageGameObject.ChangeShader(shader);
            }
        }

        public void SetCustomMaterial(string material)
        {
            if (AtxImageGameObject != null)
            {
                // Same pattern as ChangeShader: the material under Resources/Materials is
                // instantiated so the component gets a copy instead of the asset.
                Material mat = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Materials/" + material) as Material);
                AtxImageGameObject.ChangeMaterial(mat);
            }
        }

        public void EnableStencil(bool enable)
        {
            if (AtxImageGameObject != null)
            {
                AtxImageGameObject.EnableStencil(enable);
            }
        }

        /// <summary>
        /// 複製を作成する
        /// </summary>
        public override CsGraphic MakeClone()
        {
            // The base class builds the clone, then the image is loaded into it again: from the
            // same atlas entry when this graphic came from ReadFile(AtxImage, ...), otherwise by
            // file path.
            CsGraphic graphic = base.MakeClone();
            if (graphic is CsGraphicAtrasTexture clone)
            {
                if (atxImage != null)
                {
                    clone.ReadFile(atxImage, FileName, imageID);
                    return graphic;
                }
                else
                {
                    clone.ReadFile(FileName);
                }
            }
            return graphic;
        }

        public void SetPreTone(Color tone)
        {
            preTone = tone;
        }

        public bool TryGetPixel(Vector2 pos, out Color32 color, byte limitAlpha = 128)
        {
            if (AtxImageGameObject != null)
            {
                return AtxImageGameObject.TryGetPixel(pos, out color, limitAlpha);
            }
            // Without a component the color is all zero and the result is false.
            color = new UnityEngine.Color(); return false;
        }

        public bool TryGetPixelByOffset(Vector2 pos, out Color32 color, byte limitAlpha = 128)
        {
            if (AtxImageGameObject != null)
            {
                return AtxImageGameObject.TryGetPixelByOffset(pos, out color, limitAlpha);
            }
            color = new UnityEngine.Color(); return false;
        }

        #region セーブ用データ記録メソッド

        public override void OnSaveData(SaveBuffer saveBuffer)
        {
            // Only imageID is added to the base data, under strID; GetSavePackKeys lists the same
            // key.
            base.OnSaveData(saveBuffer);

            //ファイル情報
            saveBuffer.SetInt(CsGraphicAtrasTexture.strID, imageID);
        }
        
        /// <summary>
        /// ロード完了後に呼び出す
        /// </summary>
        public override bool OnLoadData(SaveBuffer saveBuffer)
        {
            bool flg = base.OnLoadData(saveBuffer);

            //ファイル情報
            imageID = saveBuffer.GetInt(CsGraphicAtrasTexture.strID);

            return flg;
        }

        /// <summary>
        /// 記録しているセーブキーを取得する
        /// </summary>
        public override List<string> GetSavePackKeys()
        {
            List<string> saveKeys = base.GetSavePackKeys();

            //ファイル情報
            saveKeys.Add(strID);

            return saveKeys;
        }

        /// <summary>
        /// ロード後に呼び出す
        /// </summary>
        public override bool OnAfterLoad()
        {
            // With no file name the graphic is cleared; otherwise the restored file name goes back
            // into the status, the restored tone becomes preTone, and UpdateStatus applies color,
            // display state and tone to the component.
            bool flg = base.OnAfterLoad();
            if(string.IsNullOrEmpty(FileName))
            {
                ClearGraphic();
                return flg;
            }

            SetStatusFileName(FileName, null);
            SetPreTone(Status.Tone);
            UpdateStatus();
            return flg;
        }

        #endregion セーブ用データ記録メソッド

        /// <summary>
        /// Load path behind the current image: an atlas image or a plain color box.
        /// </summary>
        public enum ImageMode
        {
            Atx = 0,
            ColorBox = 1,
        }
    }
}
