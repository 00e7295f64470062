/*
 * Orthographic camera that renders one region of a VRAM into its own RenderTexture.
 * SetOffsetAndSize must be called before Initialize, because the RenderTexture is created once
 * from VramCameraSize at that point. After each render, OnPostRender deactivates the game object,
 * so the camera renders once each time it is activated. When debugFlag is set, each frame copies
 * the render texture into a Texture2D shown by a child sprite.
 */
namespace DalraDor
{
    using UnityEngine;

    public class VramCamera : MonoBehaviour
    {
        public Texture2D Texture { get; private set; }
        public RenderTexture RenderTexture { get; private set; }
        public Camera Camera { get; private set; }

        private Vector2Int VramCameraOffset = Vector2Int.zero;
        private Vector2Int VramCameraSize = Vector2Int.zero;

        private bool debugFlag = false;

        private VramGameObject OwnerGameObject = null;

        private GameObject TestGameObject = null;
        private SpriteRenderer TestSpriteRenderer = null;
        private Sprite TestSprite = null;

        private void Awake()
        {
        }

        private void Start()
        {
        }

        private void Update()
        {
            if (debugFlag)
            {
                // The active render texture is saved and restored around ReadPixels, because
                // ReadPixels reads from RenderTexture.active.
                var current = RenderTexture.active;
                RenderTexture.active = RenderTexture;
                Texture.ReadPixels(new Rect(0, 0, RenderTexture.width, RenderTexture.height), 0, 0);
                Texture.Apply();
                RenderTexture.active = current;
            }
        }

        private void OnPostRender()
        {
            // Deactivating after rendering limits the camera to one frame per activation.
            this.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            RenderTexture.Release();
            Destroy(RenderTexture);
        }

        public void Initialize(VramGameObject vram)
        {
            OwnerGameObject = vram;
            InitializeCamera();

            if (debugFlag)
            {
                Texture = new Texture2D(RenderTexture.width, RenderTexture.height, TextureFormat.ARGB32, false, false);

                // デバッグ用設定
                TestGameObject = this.gameObject.CreateChild();
                // The debug sprite sits 4096 units below the camera.
                TestGameObject.transform.localPosition = new Vector3(0, -4096);

                TestSpriteRenderer = TestGameObject.AddComponent<SpriteRenderer>();

                var rect = new Rect(0, 0, 256, 256);
                var pivot = new Vector2(0, 0);
                TestSprite = Sprite.Create(Texture, rect, pivot, 1f, 0);
                TestSpriteRenderer.sprite = TestSprite;
            }
        }

        private void InitializeCamera()
        {
            if (RenderTexture == null)
            {
                // Created only once. Later size changes through SetOffsetAndSize move the camera
                // but do not resize this texture.
                RenderTexture = new RenderTexture(VramCameraSize.x, VramCameraSize.y, 24);
                RenderTexture.Create();
            }

            Camera = this.gameObject.AddComponent<Camera>();
            Camera.targetTexture = RenderTexture;
            Camera.orthographic = true;
            // orthographicSize is half the view height, so the camera sees TextureSize world units
            // vertically.
            Camera.orthographicSize = OwnerGameObject.TextureSize / 2;
            Camera.clearFlags = CameraClearFlags.SolidColor;
            Camera.backgroundColor = new Color32(0, 0, 0, 0);
            // A negative near plane also captures objects slightly behind the camera's position.
            Camera.nearClipPlane = -1;
            // A mask of 255 renders layers 0 to 7 only.
            Camera.cullingMask = 255;
        }

        public void DisableCamera()
        {
        }

        public void SetOffsetAndSize(ref Vector2Int offset, ref Vector2Int size)
        {
            VramCameraOffset = offset;
            VramCameraSize = size;

            ChangePosition();
        }

        public void ChangePosition()
        {
            // Moves the camera to the center of the region, with y negated. Example: offset
            // (512,0) with size (256,256) gives position (640,-128).
            Vector3 newPos = (Vector2)VramCameraOffset;
            newPos.x += VramCameraSize.x / 2;
            newPos.y += VramCameraSize.y / 2;
            newPos.y = -newPos.y;

            this.transform.localPosition = newPos;
        }
    }
}
