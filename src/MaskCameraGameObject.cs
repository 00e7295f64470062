/*
 * Renders an orthographic Camera into a square RenderTexture it owns, both created in Awake at
 * TextureSize. SetDraw and SetWipe only activate the object; once the camera has rendered,
 * OnPostRender deactivates it again, so each activation yields one captured frame. OnDestroy
 * releases and destroys the texture.
 */
using UnityEngine;

namespace DalraDor
{
    public class MaskCameraGameObject : MonoBehaviour
    {
        public RenderTexture RenderTexture { get; private set; }
        public Camera Camera { get; private set; }
        public CsMask Owner { get; private set; }

        private void Awake()
        {
            InitializeCamera();
        }

        private void Start()
        {
            
        }

        private void Update()
        {

        }

        /// <summary>
        /// The render texture was created with new and is not owned by the GameObject, so it is
        /// released here.
        /// </summary>
        private void OnDestroy()
        {
            RenderTexture.Release();
            Destroy(RenderTexture);
        }

        void OnPostRender()
        {
            // カメラを描画したら非表示
            gameObject.SetActive(false);
        }

        public void Initialize(CsMask owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// This value is read only in Awake; because AddComponent triggers Awake immediately,
        /// changing it later does not resize the texture that already exists.
        /// </summary>
        public int TextureSize = 2048;

        /// <summary>
        /// The field initializer reads SystemData.Instance when the component is constructed, which
        /// is before Awake runs.
        /// </summary>
        private SystemData SystemData = SystemData.Instance;

        void InitializeCamera()
        {
            if (RenderTexture == null)
            {
                // The texture is square, 2048 by 2048 by default, with a 24-bit depth buffer.
                RenderTexture = new RenderTexture(TextureSize, TextureSize, 24);
                RenderTexture.Create();
            }

            Camera = gameObject.AddComponent<Camera>();
            Camera.targetTexture = RenderTexture;
            Camera.orthographic = true;
            // An orthographic size of half the screen height makes the view exactly
            // ScreenResolution.y units tall; for example, 720 gives a size of 360, which is one
            // unit per pixel.
            Camera.orthographicSize = SystemData.ScreenResolution.y / 2;
            Camera.clearFlags = CameraClearFlags.SolidColor;
            // The camera clears to fully transparent black before every render.
            Camera.backgroundColor = new Color32(0, 0, 0, 0);
            Camera.nearClipPlane = 0;
            Camera.farClipPlane = 10000;
        }

        public void SetDraw()
        {
            gameObject.SetActive(true);
        }

        public void SetWipe()
        {
            gameObject.SetActive(true);
        }
    }
}
