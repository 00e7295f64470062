/*
 * Shows a video on a single quad centered on this object. The quad's material uses a RenderTexture
 * that is also set as the VideoPlayer's target. ReadVideo loads the file, starts preparation and
 * marks the mesh dirty. While the size follows the video, Update waits until the player is
 * prepared and then builds the quad at the video's dimensions; SetSize fixes the size instead.
 * PlayVideo and VideoLoopEvent together implement a play count. The displayed alpha stays at zero
 * until the player's started event fires. Initialize must run first because the other members use
 * videoPlayer.
 */
namespace DalraDor
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Video;

    public class PlaneVideoGameObject : CsMeshRenderer
    {
        private CsVideoPlane OwnerPlane = null;

        private List<Vector3> Vertices = new List<Vector3>();

        private List<Vector2> UVs = new List<Vector2>();

        public List<Material> Materials = new List<Material>();

        private Color32 Color = new Color32(255, 255, 255, 255);

        /// <summary>
        /// Quad size in pixels. It starts at 640x360 and is replaced by the video's dimensions or
        /// by SetSize.
        /// </summary>
        private Vector2Int plSize = new Vector2Int(640, 360);

        private VideoPlayer videoPlayer = null;
        public VideoPlayer VideoPlayer { get { return videoPlayer; } }

        private RenderTexture renderTexture = null;

        /// <summary>
        /// True until SetSize is called. After that the video's own dimensions are ignored.
        /// </summary>
        private bool useVideoSize = true;

        private bool isUpdateMesh = false;

        /// <summary>
        /// Play count: 0 loops endlessly, n &gt; 1 plays n times, and 1 plays once.
        /// </summary>
        private int playCount = 1;

        private CsPlaneBase.BlendMode blendMode = CsPlaneBase.BlendMode.Normal;

        private bool isOpen = false;
        private bool isPlay = false;

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            if (isUpdateMesh == true)
            {
                if (useVideoSize == true)
                {
                    // If the player is not yet prepared, the rebuild is skipped but isUpdateMesh
                    // stays set, so it is retried next frame.
                    if (videoPlayer.isPrepared == false)
                    {
                        base.Update();
                        return;
                    }

                    plSize.x = (int)videoPlayer.width;
                    plSize.y = (int)videoPlayer.height;
                }

                UpdateMesh();
                isUpdateMesh = false;
            }

            base.Update();
        }

        public void Initialize(CsVideoPlane plane)
        {
            OwnerPlane = plane;

            // The render texture is a fixed 2048x2048 regardless of the video's size.
            renderTexture = new RenderTexture(2048, 2048, 32);

            // VideoPlayerコンポーネント設定
            videoPlayer = this.gameObject.AddComponent<VideoPlayer>();
            videoPlayer.isLooping = false;
            videoPlayer.renderMode = VideoRenderMode.MaterialOverride;
            videoPlayer.targetTexture = renderTexture;

            videoPlayer.loopPointReached += VideoLoopEvent;
            videoPlayer.started += videoPlayEvent;

            // The player waits until the first frame is ready before it starts playback.
            videoPlayer.waitForFirstFrame = true;

            SetColor(Color);
        }

        public void SetName()
        {
            this.name = "PlaneVideo : " + OwnerPlane.KeyName;
        }

        public void SetHierarchy()
        {
            var container = OwnerPlane.ParentLayer.BaseGameObject.gameObject;
            this.gameObject.transform.SetParent(container.transform, false);
        }

        /// <summary>
        /// Stops playback, schedules this game object for destruction, and releases the render
        /// texture.
        /// </summary>
        public void Dispose()
        {
            if (videoPlayer != null && videoPlayer.isPlaying)
            {
                videoPlayer.Stop();
            }

            Destroy(this.gameObject);
            ReleaseTexture();
        }

        private void ReleaseTexture()
        {
            if (renderTexture != null)
            {
                renderTexture.Release();
                Destroy(renderTexture);
                renderTexture = null;
            }
        }

        public bool ReadVideo(string fileName)
        {
            // FileManager receives the "MOVIE" category, the file name and the player to load
            // into.
            bool isRead = SingletonClass<File.FileManager>.Instance.ReadVideo("MOVIE", fileName, videoPlayer);

            if (isRead == true)
            {
                isOpen = true;

                // Prepare completes asynchronously, and Update polls isPrepared until the mesh can
                // be built.
                videoPlayer.Prepare();
                isUpdateMesh = true;
            }
            else
            {
                isOpen = false;
            }

            return isRead;
        }

        public void PlayVideo(int count)
        {
            if (isOpen)
            {
                // Looping is enabled for 0 (endless) and for counts above 1. A count of 1 or a
                // negative count plays once.
                if (count == 0 || 1 < count)
                {
                    videoPlayer.isLooping = true;
                }
                else
                {
                    videoPlayer.isLooping = false;
                }

                videoPlayer.Play();
                isPlay = true;
                playCount = count;
            }
        }

        public void StopVideo()
        {
            videoPlayer.Stop();
            isPlay = false;
        }

        public void SetVolume(float vol)
        {
            // Sets the volume of audio track 0.
            videoPlayer.SetDirectAudioVolume(0, vol);
        }

        private void UpdateMesh()
        {
            Materials = new List<Material>();
            UVs = new List<Vector2>();
            Vertices = new List<Vector3>();

            var material = Object.Instantiate(Resources.Load("Materials/PlaneMaterial") as Material);

            // RenderTextureをセット
            material.mainTexture = renderTexture;
            Materials.Add(material);

            // The quad is centered on the origin, and integer division is used. For 640x360, x
            // runs from -320 to 320 and y from -180 to 180. An odd width such as 641 gives x from
            // -320 to 321. Unlike the VRAM planes, Y is not negated here.
            float PX1 = (-plSize.x / 2);
            float PY1 = (-plSize.y / 2);
            float PX2 = PX1 + plSize.x;
            float PY2 = PY1 + plSize.y;

            float U1 = 0;
            float V1 = 0;
            float U2 = 1;
            float V2 = 1;

            Vector3 posA = new Vector3(PX1, PY1, 0);
            Vector3 posB = new Vector3(PX2, PY1, 0);
            Vector3 posC = new Vector3(PX1, PY2, 0);
            Vector3 posD = new Vector3(PX2, PY2, 0);

            // The UVs cover the whole render texture. posC (top-left) gets uvC (0,1) and posA
            // (bottom-left) gets uvA (0,0), so the image is upright.
            Vector2 uvA = new Vector2(U1, 1f - V2);
            Vector2 uvB = new Vector2(U2, 1f - V2);
            Vector2 uvC = new Vector2(U1, 1f - V1);
            Vector2 uvD = new Vector2(U2, 1f - V1);

            Vertices.Add(posC);
            Vertices.Add(posA);
            Vertices.Add(posB);
            Vertices.Add(posD);

            UVs.Add(uvC);
            UVs.Add(uvA);
            UVs.Add(uvB);
            UVs.Add(uvD);

            int materialLength = Materials.Count;

            SetMaterials(Materials.ToArray());
            SetVertices(Vertices.ToArray());
            SetUVs(UVs.ToArray());
            SetColor(Color);

            // A single submesh 0 uses the same two-triangle pattern as the plane renderer.
            int[] triangles = new int[6];
            int i = 0;
            int v = i * 4;

            triangles[0] = triangles[5] = v;
            triangles[2] = triangles[3] = v + 2;
            triangles[1] = v + 1;
            triangles[4] = v + 3;

            SetTriangles(triangles, i);

            SetBlendMode(blendMode);
        }

        public void SetSize(Vector2Int size)
        {
            plSize = size;
            isUpdateMesh = true;
            useVideoSize = false;
        }

        public override void SetColor(Color32 color)
        {
            Color = color;


            // The cached Color keeps the requested alpha, but the displayed alpha is forced to 0
            // while the player is not playing. videoPlayEvent reapplies the color once playback
            // starts. The color is also written to each material's _Color property.
            if (!videoPlayer.isPlaying) color.a = 0;
            base.SetColor(color);
            foreach (var mat in Materials)
            {
                mat.SetColor("_Color", (Color)color);
            }
        }

        public void SetAlpha(byte alpha)
        {
            // Only the cached alpha changes; the same rule hides the video while it is not
            // playing.
            this.Color.a = alpha;

            Color32 color = Color;

            if (!videoPlayer.isPlaying) color.a = 0;
            base.SetColor(color);
            foreach (var mat in Materials)
            {
                mat.SetColor("_Color", (Color)color);
            }
        }

        /// <summary>
        /// Uses the same blend-factor table as the plane renderer. The mode is stored so UpdateMesh
        /// can reapply it to the new material.
        /// </summary>
        public void SetBlendMode(CsPlaneBase.BlendMode mode)
        {
            float SrcFactor = 0;
            float DstFactor = 0;
            switch (mode)
            {
                case CsPlaneBase.BlendMode.Normal:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                    break;
                case CsPlaneBase.BlendMode.Add1:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.One;
                    break;
                case CsPlaneBase.BlendMode.Add2:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.One;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                    break;
                case CsPlaneBase.BlendMode.Multiple:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.Zero;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.SrcColor;
                    break;
                case CsPlaneBase.BlendMode.Inversion:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.OneMinusDstColor;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.Zero;
                    break;
                case CsPlaneBase.BlendMode.Double:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.DstColor;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.One;
                    break;

                default:
                    SrcFactor = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                    DstFactor = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                    break;
            }

            foreach (var mat in Materials)
            {
                mat.SetFloat("_SrcFactor", SrcFactor);
                mat.SetFloat("_DstFactor", DstFactor);
            }

            blendMode = mode;
        }

        /// <summary>
        /// Runs at each loop end. Example: playCount 3 drops to 2, then to 1, at which point
        /// looping is turned off, so the video plays three times in all. Counts of 0 and 1 are left
        /// unchanged.
        /// </summary>
        private void VideoLoopEvent(VideoPlayer vp)
        {
            if (1 < playCount)
            {
                playCount--;
                if (playCount == 1)
                {
                    vp.isLooping = false;
                }
            }
        }

        private void videoPlayEvent(VideoPlayer vp)
        {
            // Playback has begun, so the cached color, including its alpha, is applied without the
            // hiding rule.
            SetColor(Color);
        }
    }
}
