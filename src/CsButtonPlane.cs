/*
 * Sets up a collider-only object as a layer: a bare GameObject carrying a BoxCollider and no
 * renderer of its own. The constructor creates the object, and SetSize gives the collider its
 * extent. UpdateStatus copies the layer's Status position (plus Shift), rotation and scale onto
 * the transform each time it runs. Reparenting moves the GameObject under the parent layer's
 * GameObject. Dispose destroys the object once, and finalization goes through FinalizeQueue.
 */
using UnityEngine;

namespace DalraDor
{
    public class CsButtonPlane : CsLayerBase
    {
        public CsButtonPlane()
        {
            LayerType = LayerType.Graphic;  //暫定、ボタンは画像のみ
            LayerId = new CsLayerId(this);
            Initialize();
        }

        /// <summary>
        /// The finalizer hands Dispose to the main loop (FinalizeQueue). The isDispose check in
        /// Dispose stops the object from being destroyed twice.
        /// </summary>
        ~CsButtonPlane()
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

        void Initialize()
        {
            VisualStatusSet.Clear();

            BaseGameObject = new GameObject();
            var collider = BaseGameObject.AddComponent<BoxCollider>();
            // The collider sits on the object's origin, and it keeps Unity's default size until
            // SetSize is called.
            collider.center = Vector3.zero;
        }

        void DestroyObject()
        {
            Object.Destroy(BaseGameObject);
            BaseGameObject = null;
        }

        protected override void OnChangeParent(CsLayerBase parentLayer)
        {
            base.OnChangeParent(parentLayer);

            // Both objects must exist; if the parent has no GameObject, only the base class
            // records the new parent and the transform stays where it is.
            if (BaseGameObject != null && parentLayer.BaseGameObject != null)
            {
                // Passing false keeps the local position, rotation and scale values as they are,
                // so the Status values written in UpdateStatus are read relative to the parent.
                BaseGameObject.transform.SetParent(parentLayer.BaseGameObject.transform, false);
            }
        }

        public override bool SetMotion(string[] param)
        {
            return MotionPlayer.SetPlaneMotion(VisualStatusSet, param);
        }

        public override void UpdateStatus()
        {
            var transform = BaseGameObject.transform;
            // Position is Position offset by Shift with no Y flip, unlike the plane layers; for
            // example (100,50,0) plus (10,0,0) gives a local position of (110,50,0).
            transform.localPosition = Status.Position + Status.Shift;
            transform.rotation = Status.Quaternion;
            transform.localScale = Status.Scale;

            base.UpdateStatus();
        }


        private Vector2 plSize = new Vector2(0, 0);
        public void SetSize(Vector2 size)
        {
            plSize = size;

            // BaseGameObject must still exist here, since GetComponent is called on it directly.
            var collider = BaseGameObject.GetComponent<BoxCollider>();
            if(collider != null)
            {
                // The Vector2 converts implicitly to Vector3 with z = 0, so the collider is given
                // no depth.
                collider.size = plSize;
            }
        }

        public BoxCollider GetCollider()
        {
            if(BaseGameObject != null)
            {
                return BaseGameObject.GetComponent<BoxCollider>();
            }

            return null;
        }

        public void SetName(string name)
        {
            if(BaseGameObject != null)
            {
                BaseGameObject.name = name;
            }
        }

    }
}
