/*
 * SpriteMask that covers a plane's VRAM area and sits under the plane's PlaneVramGameObject.
 * Initialize calls SetHierarchy before adding the mask, which applies the current vramSize. That
 * size stays zero until SetSize(size) is called.
 */
namespace DalraDor
{
    using UnityEngine;

    public class PlaneVramMaskGameObject : MonoBehaviour
    {
        private CsPlane OwnerPlane = null;
        private SpriteMask spriteMask = null;
        private Vector2Int vramSize;

        private void Start()
        {
        }

        private void Update()
        {
        }

        public void Initialize(CsPlane plane)
        {
            OwnerPlane = plane;

            SetHierarchy();
            spriteMask = this.gameObject.AddComponent<SpriteMask>();
            // The mask shape is the shared white sprite, scaled to the area in SetSize.
            spriteMask.sprite = SingletonMonoBehaviour<DalraDorMain>.Instance.Resource.whiteSprite;
        }

        public void SetName()
        {
            this.name = "PlaneVramMask : " + OwnerPlane.KeyName;
        }

        public void SetHierarchy()
        {
            var container = OwnerPlane.PlaneVramGameObject.gameObject;
            this.gameObject.transform.SetParent(container.transform, false);

            SetSize();
        }

        public void Dispose()
        {
        }

        public void SetSize(Vector2Int size)
        {
            vramSize = size;
            SetSize();
        }

        public void SetSize()
        {
            var size = vramSize;
            // The mask is centered on the area and offset downward, since the area extends toward
            // negative y. Example: 256x128 gives position (128,-64) and scale (256,128). Integer
            // division makes a width of 255 center at 127.
            Vector3 pos = new Vector3((size.x / 2), -(size.y / 2));
            Vector3 scale = new Vector3(size.x, size.y);

            this.transform.localPosition = pos;
            this.transform.localScale = scale;
        }
    }
}
