/*
 * Renders the scene once into an off-screen texture through a second camera copied from the main
 * camera. The first Capture creates a square power-of-two render texture and a camera that targets
 * it; later calls reuse both and just render again. Dispose destroys the camera object, and
 * ClearGraphic releases the texture's memory but keeps the reference.
 */
using UnityEngine;

namespace DalraDor
{
    public class CsGraphicCaptureTexture : CsGraphic
    {
        /// <summary>
        /// Holds the capture camera, created on the first Capture and destroyed by Dispose.
        /// </summary>
        private GameObject cameraObject = null;

        public float nearZ { get; private set; } = 0;
        public RenderTexture renderTexture { get; private set; } = null;

        public CsGraphicCaptureTexture() : base()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            if (cameraObject != null)
            {
                UnityEngine.Object.Destroy(cameraObject);
            }
            // Dispose has already done the cleanup, so the finalizer, which would queue Dispose
            // again, is skipped.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~CsGraphicCaptureTexture()
        {
            FinalizeQueue.Add(Dispose);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 画像を解除して、ロード出来る状態にする
        /// </summary>
        public override void ClearGraphic()
        {
            base.ClearGraphic();
            if (renderTexture != null)
            {
                renderTexture.Release();
            }
        }

        public bool Capture(float near, int width = 0, int height = 0, float size = 0)
        {
            // nearZ is updated on every call, but near, width, height and size only shape the
            // texture and camera on the first call, while renderTexture is still null.
            nearZ = near;
            Camera camera = null;
            if (renderTexture == null)
            {
                int x, y;
                Vector2 resol = SystemData.Instance.ScreenResolution;
                // Each loop finds the smallest power of two not below the screen size, and the
                // larger result is used for both sides: 1920x1080 gives 2048 and 2048, so a
                // 2048x2048 texture.
                for (x = 1; x < (int)resol.x; x <<= 1) ;
                for (y = 1; y < (int)resol.y; y <<= 1) ;
                if (x >= y)
                {
                    y = x;
                }
                else
                {
                    x = y;
                }
                
                // An explicit size replaces this only when both width and height are non-zero.
                if (width!=0 && height!=0)
                {
                    x = width;
                    y = height;
                }

                if (size == 0)
                {
                    // The default orthographic size is half the texture height, e.g. 1024 for a
                    // 2048-high texture; y / 2 is integer division.
                    size = y / 2;
                }
                 
                renderTexture = new RenderTexture(x, y, 16, RenderTextureFormat.ARGB32);

                Camera mainCamera = UnityEngine.Camera.main;
                cameraObject = new GameObject("RenderCamera");
                camera = cameraObject.AddComponent<Camera>();
                camera.CopyFrom(mainCamera);
                camera.enabled = true;
                camera.orthographicSize = size;
                camera.aspect = (float)x / y;
                camera.rect = new Rect(0, 0, 1, 1);
                camera.clearFlags = CameraClearFlags.SolidColor;
                camera.backgroundColor = new Color(0, 0, 0, 1.0f);
                // near is negated for the clip plane, so near = -10 gives a near clip distance of
                // 10.
                camera.nearClipPlane = -near;
                camera.farClipPlane = 10000;
                camera.targetTexture = renderTexture;
            }
            else
            {
                camera = cameraObject.GetComponent<Camera>();
            }

            if (camera != null)
            {
                camera.Render();
                // Disabled after the one manual Render so the camera does not keep drawing into
                // the texture every frame.
                camera.enabled = false;
            }

            return true;
        }
    }
}
