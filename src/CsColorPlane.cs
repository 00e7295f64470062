/*
 * Runs a color plane layer made of three Unity objects. A PlaneBaseGameObject on the layer's
 * BaseGameObject takes Status position, rotation and scale plus the system resolution offset. A
 * PlaneColorGameObject on a separate object is offset by the negated anchor and receives color and
 * size. A PlaneVramGameObject is initialized without an owner. Size starts at 1280x720 and is
 * pushed to the color object at creation and by each SetSize.
 */
using DalraDor.Status;
using UnityEngine;

namespace DalraDor
{
    public class CsColorPlane : CsPlaneBase
    {
        public PlaneColorGameObject PlaneColorGameObject { get; private set; }

        public PlaneBaseGameObject PlaneBaseGameObject { get; private set; }

        public PlaneVramGameObject PlaneVramGameObject { get; private set; }

        /// <summary>
        /// Initialize applies this default through SetSize, so the color object is sized before
        /// first use.
        /// </summary>
        private Vector2Int plSize = new Vector2Int(1280, 720);

        public CsColorPlane()
        {
            LayerType = LayerType.ColorPlane;
            LayerId = new CsLayerId(this);
            Initialize();
        }

        ~CsColorPlane()
        {
            FinalizeQueue.Add(Dispose);
        }

        public override void Dispose()
        {
            if (!isDispose)
            {
                DestroyObject();
            }

            base.Dispose();
        }

        protected override void UpdateObjectName(string name)
        {
            PlaneColorGameObject?.SetName();
            PlaneBaseGameObject?.SetName();
            PlaneVramGameObject?.SetName();
        }

        void Initialize()
        {
            VisualStatusSet.Clear();

            // プレーンベース
            BaseGameObject = new GameObject();
            PlaneBaseGameObject = BaseGameObject.AddComponent<PlaneBaseGameObject>();
            PlaneBaseGameObject.Initialize(this);

            // レンダーターゲット
            var renderParent = new GameObject();
            PlaneColorGameObject = renderParent.AddComponent<PlaneColorGameObject>();
            PlaneColorGameObject.Initialize(this);
            // SetSize uses PlaneColorGameObject, so it has to come after the two lines that create
            // and initialize it.
            SetSize(plSize);

            // Vramでは使用しない静的オブジェクト
            var vramObject = new GameObject();
            PlaneVramGameObject = vramObject.AddComponent<PlaneVramGameObject>();
            // This object is given a null owner, unlike the Vram object in CsFesPlane.
            PlaneVramGameObject.Initialize(null);
        }

        void DestroyObject()
        {
            // レンダーターゲット
            {
                // The color and base objects are not null-checked, so DestroyObject depends on
                // Initialize having finished; the isDispose guard in Dispose keeps it from running
                // twice.
                PlaneColorGameObject.Dispose();
                PlaneColorGameObject = null;
            }

            // プレーンベース
            {
                PlaneBaseGameObject.Dispose();
                PlaneBaseGameObject = null;
            }
            // Vram
            if (PlaneVramGameObject != null)
            {
                PlaneVramGameObject.Dispose();
                Object.Destroy(PlaneVramGameObject.gameObject);
                PlaneVramGameObject = null;
            }
            // 背景
            Object.Destroy(BaseGameObject);
            BaseGameObject = null;
        }

        protected override void OnChangeParent(CsLayerBase parentLayer)
        {
            base.OnChangeParent(parentLayer);
            PlaneBaseGameObject.SetHierarchy();
        }

        public override bool SetMotion(string[] param)
        {
            return MotionPlayer.SetPlaneMotion(VisualStatusSet, param);
        }

        public override void UpdateStatus()
        {
            var status = Status as PlaneVisualStatus;

            // プレーンベース
            {
                var transform = PlaneBaseGameObject.transform;
                // ResolutionOffset is added after Position and Shift have each been flipped, so
                // the offset is applied in the transform's own axes without a flip.
                var resolutionOffset = (Vector3)SystemData.Instance.ResolutionOffset;
                transform.localPosition = (status.Position.FlipY() + status.Shift.FlipY()) + resolutionOffset;
                transform.rotation = status.Quaternion;
                transform.localScale = status.Scale;
            }

            // レンダーターゲット
            {
                var transform = PlaneColorGameObject.transform;
                // The child is placed at the negated anchor, so the anchor point lands on the base
                // object's origin and the rotation and scale above turn around it.
                transform.localPosition = -status.Anchor.FlipY();
            }

            {
                // カラー更新
                Color32 update;
                if (VisualStatusSet.GetUpdateColor(out update))
                {
                    // The color is applied only when GetUpdateColor reports a pending change.
                    PlaneColorGameObject?.SetColor(update);
                }
            }

            base.UpdateStatus();
        }

        public void SetSize(Vector2Int size)
        {
            plSize = size;
            PlaneColorGameObject.SetSize(plSize);
        }

        public void SetSize(Vector2 size)
        {
            // The cast truncates toward zero; for example, (640.9, 360.5) becomes (640, 360).
            plSize = new Vector2Int((int)size.x, (int)size.y);
            PlaneColorGameObject.SetSize(plSize);
        }
    }
}
