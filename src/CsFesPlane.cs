/*
 * Extends CsPlane by adding a PlaneFesVramMaskGameObject to the base, render and Vram objects and
 * resizing that mask whenever the Vram placement changes. Initialize and DestroyObject replace
 * CsPlane's versions. DestroyObject null-checks each object, so it also works on a partly built
 * plane. SetVramPosition moves the Vram object with its children, informs any linked Vram, resizes
 * the mask and records VramRect.
 */
namespace DalraDor
{
    using UnityEngine;

    public class CsFesPlane : CsPlane
    {
        public CsFesPlane()
        { }

        protected override void Initialize()
        {
            BaseGameObject = new GameObject();
            PlaneBaseGameObject = BaseGameObject.AddComponent<PlaneBaseGameObject>();
            PlaneBaseGameObject.Initialize(this);

            // レンダーターゲット
            var renderParent = new GameObject();
            PlaneRenderGameObject = renderParent.AddComponent<PlaneRenderGameObject>();
            PlaneRenderGameObject.Initialize(this);

            // Vram
            var vramObject = new GameObject();
            PlaneVramGameObject = vramObject.AddComponent<PlaneVramGameObject>();
            // The Vram object gets this layer as its owner, unlike CsColorPlane, which passes
            // null.
            PlaneVramGameObject.Initialize(this);

            // プレーンVram
            var planeVramMaskObject = new GameObject();
            PlaneFesVramMaskGameObject = planeVramMaskObject.AddComponent<PlaneFesVramMaskGameObject>();
            PlaneFesVramMaskGameObject.Initialize(this);
        }

        protected override void DestroyObject()
        {
            if (PlaneRenderGameObject != null)
            {
                PlaneRenderGameObject.Dispose();
                PlaneRenderGameObject = null;
            }
            if (PlaneBaseGameObject != null)
            {
                PlaneBaseGameObject.Dispose();
                PlaneBaseGameObject = null;
            }
            if (PlaneFesVramMaskGameObject != null)
            {
                PlaneFesVramMaskGameObject.Dispose();
                PlaneFesVramMaskGameObject = null;
            }
            if (PlaneVramGameObject != null)
            {
                PlaneVramGameObject.Dispose();
                // The Vram component is disposed and then its GameObject is destroyed explicitly,
                // whereas the render, base and mask components are only disposed.
                Object.Destroy(PlaneVramGameObject.gameObject);
                PlaneVramGameObject = null;
            }
            if (BaseGameObject != null)
            {
                Object.Destroy(BaseGameObject);
                BaseGameObject = null;
            }
        }


        public PlaneFesVramMaskGameObject PlaneFesVramMaskGameObject { get; private set; }

        public override void SetVramPosition(Vector2Int vramPosition, Vector2Int size)
        {
            PlaneVramGameObject.transform.ChangeLocalPositionWithChildren(((Vector2)vramPosition.FlipY()));

            // linkVram is optional; when it is null, only this plane's own objects are updated.
            if (linkVram != null)
            {
                linkVram.SetPlane(this, vramPosition, size);
            }

            PlaneFesVramMaskGameObject.SetSize(size);
            var drawRect = new[] {
            new RectInt(0, 0, size.x, size.y)
        };
            Invalidate();

            // The rectangle starts at vramPosition; for example, position (64,32) with size
            // (128,128) spans x 64 to 192 and y 32 to 160, with the max edges exclusive.
            VramRect = new RectInt(vramPosition, size);
            Invalidate();
        }
    }
}
