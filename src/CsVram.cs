/*
 * Manages one VRAM render area in the scene. Initialize creates a child object under the main VRAM
 * root, attaches a VramGameObject and a "Cameras" child, pushes the stored size, and registers the
 * instance with WorldMapManager. VramSize and VramPosition live on this object, so they can be set
 * before Initialize; the size is forwarded whenever the game object exists. SetPlane clips a
 * plane's rectangle to the VRAM bounds before passing it on. Update, OnChangeWorldMap and SetPlane
 * use VramGameObject directly, so Initialize must run first.
 */
namespace DalraDor
{
    using System.Collections.Generic;
    using UnityEngine;

    public class CsVram : CsLayerBase, IKeyName
    {
        public new VramGameObject VramGameObject { get; private set; } = null;
        public GameObject CameraBaseGameObject { get; private set; } = null;

        public Vector2Int VramSize { get; private set; } = Vector2Int.zero;
        public Vector2Int VramPosition { get; private set; } = Vector2Int.zero;

        public CsVram()
        {
        }

        public override void Dispose()
        {
            // The isDispose check keeps a second Dispose call from destroying the game object
            // again.
            if (!isDispose)
            {
                DestroyObject();
            }
            base.Dispose();
        }

        ~CsVram()
        {
            // The finalizer does not dispose here; it queues Dispose on FinalizeQueue so the game
            // object is destroyed later, outside the finalizer.
            FinalizeQueue.Add(Dispose);
        }

        public string KeyName { get; private set; } = null;
        public void UpdateKeyName(string keyName)
        {
            KeyName = keyName;

            if (VramGameObject != null)
            {
                VramGameObject.gameObject.name = "VRAM : " + KeyName;
            }
        }

        public override void Update()
        {
            VramGameObject.UpdateCamera();
        }

        /// <summary>
        /// VRAMサイズ設定
        /// </summary>
        /// <param name="size"></param>
        public void SetVramSize(Vector2Int? size = null)
        {
            // A null argument keeps the current size, so SetVramSize() re-sends the stored size to
            // the game object, as Initialize does.
            VramSize = size ?? VramSize;

            VramGameObject?.SetVramSize(VramSize);
        }

        /// <summary>
        /// VRAM座標設定
        /// </summary>
        /// <param name="pos"></param>
        public void SetVramPosition(Vector2Int? pos = null)
        {
            VramPosition = pos ?? VramPosition;
        }

        /// <summary>
        /// 表示範囲が変更された
        /// </summary>
        /// <param name="area"></param>
        public void OnChangeWorldMap(WorldMapArea area)
        {
            VramGameObject.SetWorldMapPosition(area.Min);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            var root = SingletonMonoBehaviour<DalraDorMain>.Instance.VramGameObject;
            BaseGameObject = root.CreateChild();
            VramGameObject = BaseGameObject.AddComponent<VramGameObject>();
            VramGameObject.Initialize(this);

            CameraBaseGameObject = BaseGameObject.CreateChild();
            CameraBaseGameObject.name = "Cameras";

            SetVramSize();

            WorldMapManager.Instance.Vram.Add(this);
        }

        private void DestroyObject()
        {
            if (VramGameObject != null)
            {
                Object.Destroy(VramGameObject.gameObject);
            }
        }

        /// <summary>
        /// The rectangle is clipped to VramSize, and VramGameObject.SetPlane receives the end
        /// corner, not the size. Example: position (10,20), size (100,50), VramSize (64,64) gives
        /// endPos (110,70), clipped to (64,64), which is accepted. Position (70,0) clips endPos.x
        /// to 64, which is not greater than 70, so the call returns false.
        /// </summary>
        public bool SetPlane(CsPlane plane, Vector2Int position, Vector2Int size)
        {
            Vector2Int endPos = position + size;
            endPos.x = Mathf.Min(endPos.x, VramSize.x);
            endPos.y = Mathf.Min(endPos.y, VramSize.y);

            if (position.x < 0 || endPos.x <= position.x || position.y < 0 || endPos.y <= position.y)
            {
                return false;
            }

            return VramGameObject.SetPlane(plane, position, endPos);
        }

        public void InvallidateVramRect(CsPlane plane, IList<RectInt> rects)
        {
            VramGameObject?.InvalidateVramRect(plane, rects);
        }
    }
}
