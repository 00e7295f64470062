/*
 * Clickable script objects that register a hit box with the script player's button manager and
 * turn focus changes into script handler calls. The general button registers under its object name
 * and priority. It then keeps the manager's rectangle in step with its position, anchor and
 * attached plane, recomputing it after status or motion changes, ID changes, or when the plane's
 * anchor moves. The background button instead covers the whole screen with a zero-priority hit box
 * and ignores status changes. The scroll class only tags its type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
    internal class FeScriptObjectBgButton : FeScriptObjectButton
    {
        public FeScriptObjectBgButton(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            // The field starts at 1000, but Initialize registers with it and then drops the
            // manager's priority to 0; ChangePriority later updates both.
            Priority = 1000;
            objectType = ObjectType._BGBUTTON_;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
        }

        public override void Initialize()
        {
            buttonManager.AddButton(objectID, finalObjectName, Priority, this);
            // Centres a full-screen box on the origin: at 1280x720 the position becomes (-640,
            // -360) and the size 1280x720.
            Vector2 bPos = SingletonClass<SystemData>.Instance.ScreenResolution;
            bPos.x = -bPos.x / 2;
            bPos.y = -bPos.y / 2;
            buttonManager.SetPosition(objectID, bPos);
            buttonManager.SetSize(objectID, SingletonClass<SystemData>.Instance.ScreenResolution);
            buttonManager.ChangePriority(objectID, 0);
            buttonManager.Enable(objectID);
        }

        public void ChangePriority(int priority)
        {
            Priority = priority;
            buttonManager.ChangePriority(objectID, priority);
        }

        /// <summary>
        /// Focus, unfocus and push raise no script handlers for the background button.
        /// </summary>
        public override void ChangeButtonStatus(ButtonStatus status)
        {
            //no operation
        }
    }

    internal class FeScriptObjectButton : FeScriptObjectImage
    {
        protected FeScriptButtonManager buttonManager;
        /// <summary>
        /// Set by SIZE, SIZE2 and a successful ChangeID, and consumed by the next Update, which
        /// recomputes the hit box once.
        /// </summary>
        protected bool UpdateBoundingBox;
        protected bool IsEnable = true;
        /// <summary>
        /// Last seen anchor of the attached plane; Update compares it with the current one to
        /// notice plane movement.
        /// </summary>
        protected Vector3 planeAnchor = Vector3.zero;

        /// <summary>
        /// A non-zero size makes the hit box use this size; zero falls back to the mesh's own
        /// bounding box.
        /// </summary>
        Vector2 buttonSize = Vector2.zero;

        public FeScriptObjectButton(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            buttonManager = manager.scriptPlayer.fesButtonManager;
            objectType = ObjectType.BUTTON;
        }

        public override void Dispose()
        {
            base.Dispose();
            buttonManager.EraseButton(objectID);
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
            for (int i = 0; i < head.Count && i < param.Count; i++)
            {
                switch (head[i])
                {
                    case InitializeHead.ENABLE:
                        IsEnable = param[i].paramBool;
                        break;
                    case InitializeHead.SIZE:
                        buttonSize = param[i].paramVector2;
                        UpdateBoundingBox = true;
                        break;
                    case InitializeHead.SIZE2:
                        string fname;
                        int id;
                        // SIZE2 names another image; its size is used only if the name resolves,
                        // otherwise the previous size stays.
                        if (objectManager.GetFilenameAndID(param[i].paramString, out fname, out id))
                        {
                            buttonSize = scriptPlayer.GetImageSize(fname, id);
                            UpdateBoundingBox = true;
                        }
                        break;
                }
            }
        }

        public override void Initialize()
        {
            //自身のボタンマネージャにオブジェクト名でマスターコールを登録する
            if (Plane != null)
            {
                FeScriptObjectPlane fePl = Plane as FeScriptObjectPlane;
                if (fePl != null)
                {
                    // Adds a tenth of the plane's priority: a button at 50 on a plane with
                    // priority 30 registers at 53.
                    Priority = Priority + (fePl.GetPriority() / 10f);
                }
            }
            buttonManager.AddButton(objectID, finalObjectName, Priority, this);
            Enable(IsEnable);
            // Cached after registration, so the first Update rebuilds the box only if the plane
            // has moved since.
            planeAnchor = GetPlaneAnchor();
            base.Initialize();
        }

        public override bool ChangeID(bool force = false)
        {
            if (base.ChangeID(false))
            {
                // A successful ID change schedules a hit box rebuild on the next Update; a refused
                // one leaves the box alone.
                UpdateBoundingBox = true;
                return true;
            }
            return false;
        }

        public override void Update(float deltaTime)
        {
            if (UpdateBoundingBox)
            {
                ChangeBoundingBox();
                UpdateBoundingBox = false;
            }

            // Checked every frame: if the plane's anchor changed, the box is recomputed relative
            // to the new anchor.
            if (planeAnchor != GetPlaneAnchor())
            {
                planeAnchor = GetPlaneAnchor();
                ChangeBoundingBox();
            }
        }

        public override void ChangeButtonStatus(ButtonStatus status)
        {
            // States other than Normal, Active and Push leave the label null and call no handler.
            // For an object named BTN, focus calls the handler BTN.FOCUS.
            string label = null;
            switch (status)
            {
                case ButtonStatus.Normal:
                    label = objectName + ".UNFOCUS";
                    break;
                case ButtonStatus.Active:
                    label = objectName + ".FOCUS";
                    break;
                case ButtonStatus.Push:
                    label = objectName + ".PUSH_L";
                    break;
            }
            if (label != null)
            {
                objectManager.scriptPlayer.CallHandler(label, this, objectDim, null);
            }
        }

        public override void ApplyStatus()
        {
            base.ApplyStatus();
            ChangeBoundingBox();
        }

        protected override bool ApplyMotionStatus()
        {
            if (base.ApplyMotionStatus())
            {
                ChangeBoundingBox();
                return true;
            }
            return false;
        }

        //Boundingボックスの設定
        protected virtual void ChangeBoundingBox()
        {
            FeScriptObjectPlane FePl = Plane as FeScriptObjectPlane;
            buttonManager.SetAttachPlane(objectID, FePl);

            var pl_anc = planeAnchor;
            // Only the plane's x and y shift the hit box; its z is dropped.
            pl_anc.z = 0;
            if (buttonSize != Vector2.zero)
            {
                // With an explicit size, the box corner is the object position less its own anchor
                // and the plane's anchor: position (100,50), anchor (10,10), plane anchor (20,0)
                // gives (70,40).
                buttonManager.SetPosition(objectID, Status.Position - Status.Anchor - pl_anc);
                buttonManager.SetSize(objectID, buttonSize);
            }
            else
            {
                if (csGraphic != null)
                {
                    CsGraphicMeshContainer csgb = GetMesh();
                    if (csgb != null)
                    {
                        // Without an explicit size, the mesh bounding box supplies both offset and
                        // size; a non-mesh graphic leaves the box unchanged.
                        Rect rect = csgb.boundingBox;
                        Vector2 pos = Status.Position;
                        Vector2 anc = Status.Anchor;
                        pos.x = pos.x + rect.x;
                        pos.y = pos.y + rect.y;
                        pos = pos - anc;
                        buttonManager.SetPosition(objectID, new Vector3(pos.x, pos.y, 0) - pl_anc);
                        buttonManager.SetSize(objectID, new Vector2(rect.width, rect.height));
                    }
                }
            }
        }

        public void Enable(bool enable)
        {
            if (enable)
            {
                buttonManager.Enable(objectID);
            }
            else
            {
                buttonManager.Disable(objectID);
            }
        }

        public Vector3 GetPlaneAnchor()
        {
            FeScriptObjectPlane FePl = Plane as FeScriptObjectPlane;
            if (FePl != null)
            {
                return FePl.Status.Anchor;
            }
            // A missing or non-plane attachment counts as a zero anchor, so the box is not
            // shifted.
            return Vector3.zero;
        }
    }

    internal class FeScriptObjectScroll : FeScriptObjectScroll2
    {
        public FeScriptObjectScroll(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            // The empty Initialize below does not call the base, so no scroll setup runs for this
            // type.
            objectType = ObjectType.SCROLL;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
        }

        public override void Initialize()
        {
        }
    }
}
