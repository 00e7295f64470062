/*
 * Builds a two-part mask on Awake: child objects named Camera and Mask holding a
 * MaskCameraGameObject and a MaskGameObject, and it exposes the camera's render texture. SetDraw
 * and SetWipe activate both children, passing the time only to the mask object. Initialize only
 * records the owning CsLayerSet and is separate from Awake, so OwnerLayerSet stays null until it
 * is called.
 */
using System;
using UnityEngine;

namespace DalraDor
{
    public class CsMask : MonoBehaviour
    {
        public MaskCameraGameObject CameraGameObject { get; private set; }

        public MaskGameObject MaskGameObject { get; private set; }

        /// <summary>
        /// This is null while no camera component exists, thanks to the null-conditional access.
        /// </summary>
        public RenderTexture RenderTexture { get { return CameraGameObject?.RenderTexture; } }

        public CsLayerSet OwnerLayerSet { get; private set; }

        private Vector2 resolution;

        void Awake()
        {
            // The resolution is read once at Awake; later changes in SystemData are not picked up
            // here.
            resolution = SystemData.Instance.ScreenResolution;

            var baseGameObject = gameObject;
            baseGameObject.name = "Transition";
            // カメラ
            var cameraObject = baseGameObject.CreateChild();
            // AddComponent runs the component's Awake right away on an active object, so the
            // camera and its texture already exist before Initialize(this).
            CameraGameObject = cameraObject.AddComponent<MaskCameraGameObject>();
            CameraGameObject.Initialize(this);
            cameraObject.name = "Camera";
            // マスク表示
            var maskObject = baseGameObject.CreateChild();
            MaskGameObject = maskObject.AddComponent<MaskGameObject>();
            MaskGameObject.Initialize(this);
            maskObject.name = "Mask";
        }

        public void SetDraw(float time)
        {
            // The camera deactivates itself in OnPostRender after one render, so each SetDraw or
            // SetWipe produces a single captured frame.
            CameraGameObject.SetDraw();

            MaskGameObject.SetDraw(time);
        }

        public void SetWipe(float time, CsGraphic wipeGraphic)
        {
            CameraGameObject.SetWipe();

            MaskGameObject.SetWipe(time);
        }

        public void Initialize(CsLayerSet ownerLayerSet)
        {
            OwnerLayerSet = ownerLayerSet;
        }

        void SetCamera()
        {
            var targetTextureSize = Math.Max(resolution.y, CameraGameObject.TextureSize / 2);

            CameraGameObject.gameObject.SetActive(true);
        }

        void SetWipeGraphic(CsGraphic wipeGraphic)
        {
            var going = wipeGraphic.BaseGameObject;
        }
    }
}
