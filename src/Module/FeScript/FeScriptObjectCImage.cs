/*
 * Script object that shows a coloured box or a borrowed graphic on a plane. It holds position,
 * anchor, size, priority and a colour tinted by a percentage tone. Initialization parameters fill
 * these fields, Initialize builds an owned atlas texture if none exists and pushes the status to
 * it, and SetPriority encodes priority into the anchor's z. A graphic can instead be borrowed
 * through ReferenceImage, and modeReference then tells ReleaseImage to unlink it rather than
 * dispose it. Key position locates a lip-sync mouth point from the size, and Clone copies state
 * from another instance, sharing or rebuilding its graphic.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
    public class FeScriptObjectCImage : FeScriptObject
    {
        /// <summary>
        /// Set by the PLANE parameter or SetPlane; only a FeScriptObjectPlane is linked to the
        /// graphic.
        /// </summary>
        protected FeScriptObject Plane;
        protected BaseType baseType;
        /// <summary>
        /// Scaled by ten from the PRI parameter, so script priority 5 is stored as 50; buttons add
        /// plane-based amounts on top.
        /// </summary>
        public float Priority;
        public Vector2 Size { get; protected set; } = Vector2.zero;
        protected bool enableKeyPosition;
        protected Vector2 keyPosition;

        protected Color32 imageColor;
        /// <summary>
        /// Per-channel percentage used by AdjustColor; its alpha is ignored there.
        /// </summary>
        protected Color32 imageTone;
        protected ImageFlipAttribute imageAttribute = new ImageFlipAttribute();

        protected bool modeMask;
        /// <summary>
        /// True while csGraphic is borrowed; it decides whether ReleaseImage disposes the graphic
        /// or only unlinks it.
        /// </summary>
        protected bool modeReference;

        protected enum BaseType
        {
            FeScript, Scene
        }

        public CsGraphic csGraphic { get; protected set; }

        public FeScriptObjectCImage(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            Status.Position = Vector3.zero;
            Status.Anchor = Vector3.zero;
            Status.Color = new Color32(255, 255, 255, 255);
            Status.IsDisplay = true;
            enableKeyPosition = false;
            imageColor = new Color32(255, 255, 255, 255);
            // A tone of 100 on each channel makes AdjustColor pass imageColor through unchanged.
            imageTone = new Color32(100, 100, 100, 100);
            modeReference = false;
            objectType = ObjectType.CIMAGE;
        }

        ~FeScriptObjectCImage()
        {
        }

        public override void Dispose()
        {
            ReleaseImage();
            base.Dispose();
        }

        public void ReleaseImage()
        {
            if (!modeReference)
            {
                if (csGraphic != null)
                {
                    csGraphic.Invalidate(csGraphic.VisualStatusSet.Old);
                    csGraphic.Dispose();
                }
            }
            else
            {
                if (csGraphic != null)
                {
                    csGraphic.ResetLinkPlane();
                }
            }
            // Clearing modeReference lets the next Initialize build and own a fresh graphic.
            csGraphic = null;
            csObject = null;
            modeReference = false;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
            for (int i = 0; i < head.Count && i < param.Count; i++)
            {
                switch (head[i])
                {
                    case InitializeHead.POSISION:
                        Status.Position = param[i].paramVector2;
                        break;
                    case InitializeHead.BASE:
                        Status.Anchor = param[i].paramVector2;
                        break;
                    case InitializeHead.POS2:
                        string fname;
                        int id;
                        if (objectManager.GetFilenameAndID(param[i].paramString, out fname, out id))
                        {
                            Status.Position = scriptPlayer.GetImagePos(fname, id);
                        }
                        break;
                    case InitializeHead.SIZE:
                        Size = param[i].paramVector2;
                        break;
                    case InitializeHead.SIZE2:
                        string fname2;
                        int id2;
                        if (objectManager.GetFilenameAndID(param[i].paramString, out fname2, out id2))
                        {
                            Size = scriptPlayer.GetImageSize(fname2, id2);
                        }
                        break;
                    case InitializeHead.PLANE:
                        Plane = param[i].paramObject;
                        break;
                    case InitializeHead.COLOR:
                        imageColor = param[i].paramColor;
                        AdjustColor();
                        break;
                    case InitializeHead.BLEND:
                        // BLEND keeps the currently displayed RGB and replaces only alpha with the
                        // integer parameter cast to a byte.
                        imageColor = new Color32(Status.Color.r, Status.Color.g, Status.Color.b, (byte)param[i].paramInt);
                        AdjustColor();
                        break;
                    case InitializeHead.PRI:
                        // PRI 5 becomes 50, which SetPriority later turns into an anchor depth.
                        Priority = param[i].paramInt * 10;
                        break;
                    case InitializeHead.DISP:
                        Status.IsDisplay = param[i].paramBool;
                        break;
                    case InitializeHead.BTYPE:
                        // Only a non-zero value switches to Scene; zero keeps the current base
                        // type.
                        if (param[i].paramInt != 0)
                        {
                            baseType = BaseType.Scene;
                        }
                        break;
                    case InitializeHead.MASK:
                        // Values 1 to 4 each select a different attribute string; any other value
                        // still turns mask mode on without setting one.
                        switch (param[i].paramInt)
                        {
                            case 1:
                                imageAttribute.Set("\\mr"); break;
                            case 2:
                                imageAttribute.Set("\\mg"); break;
                            case 3:
                                imageAttribute.Set("\\mb"); break;
                            case 4:
                                imageAttribute.Set("\\ma"); break;
                        }
                        modeMask = true;
                        break;
                }
            }
        }

        public override void Initialize()
        {
            // A graphic set earlier, for example by ReferenceImage or a previous Initialize, is
            // reused instead of replaced.
            if (csGraphic == null)
            {
                CsGraphicAtrasTexture csgb = new CsGraphicAtrasTexture();
                csgb.SetStencil(10);
                csGraphic = csgb;
            }
            csObject = csGraphic;
            CsGraphicAtrasTexture csgrgb = csGraphic as CsGraphicAtrasTexture;
            if (csgrgb != null)
            {
                // Only atlas textures get the colour box; a borrowed mesh keeps its own content.
                csgrgb.CreateColorBox(imageColor, Size);
            }
            if (baseType == BaseType.Scene)
            {
                var atx = GetAtx();
                if (atx != null)
                {
                    // Scene-based objects take their anchor from the atlas image, overriding any
                    // BASE parameter.
                    Status.Anchor = atx.AtxImageGameObject.anchor;
                }
            }
            isAttachParent = false;//現状常にプレーンに対して描画
            // SetPriority writes the anchor's z before ApplyStatus is called, so the applied
            // status carries the depth.
            SetPriority();
            ApplyStatus();
            if (csGraphic != null)
            {
                csGraphic.UpdateKeyName(finalObjectName);
            }
        }

        //プレーンの設定
        public void SetPlane(FeScriptObject pl)
        {
            Plane = pl;
            // With no graphic yet, the plane is only stored and nothing is linked.
            ChangePlane();
        }

        protected virtual void ChangePlane()
        {
            if (Plane != null)
            {
                if (csGraphic != null)
                {
                    FeScriptObjectPlane FePl = Plane as FeScriptObjectPlane;
                    if (FePl != null)
                    {
                        CsPlane csPl = FePl.GetPlane();
                        if (csPl != null)
                        {
                            csGraphic.SetLinkPlane(csPl);
                        }
                    }
                }
            }
        }

        //描画優先順位の設定
        public virtual void SetPriority()
        {
            // Higher priority yields a smaller depth: Priority 50 gives pri -9.95 and anchor z
            // 9.95, while Priority 5000 gives z 5.
            float pri = -((10000 - Priority) / 1000);
            var anc = Status.Anchor;
            anc.z = -pri;
            Status.Anchor = anc;

            if (csGraphic != null)
            {
                var atx = GetAtx();
                if (atx != null)
                {
                    // Rendering order -1 is set on atlas or simple textures; other graphic types
                    // are left as they are.
                    atx.SetRenderingOrder(-1);
                }
                else
                {
                    var csg = csGraphic as CsGraphicSimpleTexture;
                    if (csg != null)
                    {
                        csg.SetRenderingOrder(-1);
                    }
                }
            }
        }

        /// <summary>
        /// リップシンク時の口の位置を設定
        /// </summary>
        public void SetKeyPosition(bool enable, int x, int y)
        {
            // With enable, the caller's point is used as is; otherwise a point is derived from
            // Position and Size, offset toward the far edge on each axis.
            enableKeyPosition = enable;
            if (enableKeyPosition)
            {
                keyPosition.x = x;
                keyPosition.y = y;
            }
            else
            {
                keyPosition = Status.Position;
                // Sides over 32 step back 16, sides over 16 step back 8, smaller ones use half: a
                // 40x20 image at (0,0) gives (24, 12), and a 10-wide side gives x 5.
                if (Size.x > 32)
                {
                    keyPosition.x = keyPosition.x + (Size.x - 16);
                }
                else if (Size.x > 16)
                {
                    keyPosition.x = keyPosition.x + (Size.x - 8);
                }
                else
                {
                    keyPosition.x = keyPosition.x + (Size.x / 2);
                }
                if (Size.y > 32)
                {
                    keyPosition.y = keyPosition.y + (Size.y - 16);
                }
                else if (Size.y > 16)
                {
                    keyPosition.y = keyPosition.y + (Size.y - 8);
                }
                else
                {
                    keyPosition.y = keyPosition.y + (Size.y / 2);
                }

            }
        }

        public Vector2 GetKeyPosition()
        {
            return keyPosition;
        }

        public void SetTone(Color32 tone)
        {
            imageTone = tone;
            AdjustColor();
        }

        /// <summary>
        /// Each RGB channel is scaled by the tone percentage in integer arithmetic: red 200 with
        /// tone 50 gives 100. Products over 255 from tones above 100 keep only their low byte after
        /// the cast, and alpha is copied untouched.
        /// </summary>
        protected void AdjustColor()
        {
            var color = new Color32();
            color.r = (byte)(imageColor.r * imageTone.r / 100);
            color.g = (byte)(imageColor.g * imageTone.g / 100);
            color.b = (byte)(imageColor.b * imageTone.b / 100);
            color.a = imageColor.a;
            Status.Color = color;
            if (csGraphic != null)
            {
                csGraphic.Status.Color = Status.Color;
                csGraphic.Invalidate(csGraphic.Status);
            }
        }

        public void ReferenceImage(CsGraphic cg)
        {
            // Any graphic held so far is released first, and disposed if owned, before the
            // borrowed one is stored.
            ReleaseImage();
            modeReference = true;
            csGraphic = cg as CsGraphicAtrasTexture;
            if (csGraphic != null)
            {
                // Only atlas textures and mesh containers receive the object's colour; the
                // assignment below stores cg whatever its type.
                csGraphic.Status.Color = Status.Color;
            }
            else
            {
                csGraphic = cg as CsGraphicMeshContainer;
                if (csGraphic != null)
                {
                    csGraphic.Status.Color = Status.Color;
                }
            }
            csGraphic = cg;
            csObject = cg;
            if (cg != null)
            {
                // Priority and plane link are applied only for a non-null graphic; passing null
                // leaves the object in reference mode with no graphic.
                cg.UpdateStatus();
                SetPriority();
                ChangePlane();
            }
        }

        public void ReleaseReferenceImage()
        {
            ReleaseImage();
        }

        /// <summary>
        /// Returns the world position of the graphic's base object relative to its plane, shifted
        /// by the bounding box minimum. It is zero without a graphic, and only the box offset when
        /// there is no base object.
        /// </summary>
        public Vector3 GetVramPosition()
        {
            var vramPos = Vector3.zero;
            var planeos = Vector3.zero;
            if (csGraphic != null)
            {
                if (Plane != null)
                {
                    FeScriptObjectPlane p = Plane as FeScriptObjectPlane;
                    planeos = p.GetVramPosition();
                }
                Rect rect = csGraphic.GetBoundingBox();
                if (csGraphic.BaseGameObject != null)
                {
                    vramPos = csGraphic.BaseGameObject.transform.position - planeos;
                }
                vramPos.x = vramPos.x + rect.xMin;
                vramPos.y = vramPos.y + rect.yMin;
            }
            return vramPos;
        }

        public FeScriptObject GetAttachPlane()
        {
            return Plane;
        }

        protected CsGraphicAtrasTexture GetAtx()
        {
            return csGraphic as CsGraphicAtrasTexture;
        }

        protected CsGraphicMeshContainer GetMesh()
        {
            return csGraphic as CsGraphicMeshContainer;
        }

        public Rect GetBoundingBox()
        {
            Rect result = Rect.zero;
            CsGraphicAtrasTexture atx = GetAtx();
            // Only atlas textures report a box; a mesh or a missing graphic gives Rect.zero.
            if (atx != null)
            {
                result = atx.GetBoundingBox();
            }
            return result;
        }

        public virtual bool Clone(FeScriptObjectCImage src)
        {
            Plane = src.Plane;
            baseType = src.baseType;
            Priority = src.Priority;
            Size = src.Size;
            enableKeyPosition = src.enableKeyPosition;
            keyPosition = src.keyPosition;
            imageColor = src.imageColor;
            imageTone = src.imageTone;
            modeMask = src.modeMask;
            imageAttribute = src.imageAttribute;
            // An owned graphic is disposed, a borrowed one only unlinked.
            ReleaseImage();

            // Borrowed graphics are shared with the source, while owned ones are rebuilt by
            // Initialize from the copied colour and size instead of being copied.
            modeReference = src.modeReference;
            if (modeReference)
            {
                csGraphic = src.csGraphic;
                csObject = csGraphic;
            }
            else
            {
                Initialize();
            }

            return true;
        }
    }
}
