/*
 * Shows a captured render texture through a PlaneCaptureGameObject component added to the layer's
 * own GameObject. SetTexture hands the texture and an optional mask to that component under a
 * RenderMode. It also places the object at the texture's negated nearZ and keeps that depth in
 * Priority. UpdateStatus rebuilds the local position from Status with Y flipped and writes
 * Priority back as z, so status updates never lose the depth. Alpha, level, blur level and active
 * state are forwarded to the component, and Dispose tears everything down once.
 */
using System;
using DalraDor.Status;
using UnityEngine;

namespace DalraDor
{
    public class CsCapturePlane : CsPlaneBase
    {
        /// <summary>
        /// The mode is passed unchanged to PlaneCaptureGameObject.SetTexture, which decides how
        /// each value renders.
        /// </summary>
        public enum RenderMode
        {
            /// <summary>
            /// rdraw_xx
            /// </summary>
            Rdraw,
            /// <summary>
            /// rwipe_xxx
            /// </summary>
            Rwipe,
            /// <summary>
            /// rfmos モザイク
            /// </summary>
            RfmosMosaic,
            /// <summary>
            /// rfmos ブラー
            /// </summary>
            RfmosBlur,
            /// <summary>
            /// rwmos
            /// </summary>
            Rwmos,
        }

        public enum BlurMode
        {
            /// <summary>
            /// モザイク
            /// </summary>
            Mosaic,
            /// <summary>
            /// ブラー
            /// </summary>
            Blur,
        }

        public PlaneCaptureGameObject PlaneCaptureGameObject { get; private set; }
        /// <summary>
        /// Holds the depth between updates; SetTexture and SetPriority set it, and each
        /// UpdateStatus writes it into the local z.
        /// </summary>
        private float Priority;

        public CsCapturePlane()
        {
            LayerType = LayerType.CapturePlane;
            LayerId = new CsLayerId(this);
            Initialize();
        }

        ~CsCapturePlane()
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
            // The component is asked to rename itself; the name argument is not forwarded to it.
            PlaneCaptureGameObject?.SetName();
        }

        void Initialize()
        {
            BaseGameObject = new GameObject("CapturePlane");

            PlaneCaptureGameObject = BaseGameObject.AddComponent<PlaneCaptureGameObject>();
            PlaneCaptureGameObject.Initialize(this);
        }

        void DestroyObject()
        {
            // Each part is null-checked, so DestroyObject copes with a partly built or already
            // cleared state. Unity defers Object.Destroy to the end of the frame, so the component
            // is still alive when Dispose is called on it below.
            if (BaseGameObject != null)
            {
                UnityEngine.Object.Destroy(BaseGameObject);
                BaseGameObject = null;
            }

            if (PlaneCaptureGameObject != null)
            {
                PlaneCaptureGameObject.Dispose();
                PlaneCaptureGameObject = null;
            }
        }

        protected override void OnChangeParent(CsLayerBase parentLayer)
        {
            base.OnChangeParent(parentLayer);

            if (PlaneCaptureGameObject != null)
            {
                // Reparenting is left to the component's SetHierarchy instead of a SetParent call
                // here.
                PlaneCaptureGameObject.SetHierarchy();
            }
        }

        public override bool SetMotion(string[] param)
        {
            return MotionPlayer.SetPlaneMotion(VisualStatusSet, param);
        }

        public override void UpdateStatus()
        {
            // Once destroyed, the layer skips the transform and color work but also skips
            // base.UpdateStatus.
            if (PlaneCaptureGameObject == null)
            {
                return;
            }

            // The cast assumes Status is a PlaneVisualStatus; with the as operator, any other type
            // gives null and the next lines throw.
            var status = Status as PlaneVisualStatus;

            var transform = PlaneCaptureGameObject.transform;
            var position = status.Position.FlipY() + status.Shift.FlipY();
            // Any z coming from the status is discarded, so depth comes only from SetTexture or
            // SetPriority.
            position.z = Priority;

            transform.localPosition = position;
            transform.rotation = status.Quaternion;
            transform.localScale = status.Scale;

            {
                // カラー更新
                Color32 update;
                // The color is pushed only when GetUpdateColor reports a pending change.
                if (VisualStatusSet.GetUpdateColor(out update))
                {
                    PlaneCaptureGameObject?.SetColor(update);
                }
            }

            base.UpdateStatus();
        }

        public void SetTexture(RenderMode mode, CsGraphicCaptureTexture texture, Texture2D mask)
        {
            if (PlaneCaptureGameObject != null)
            {
                var status = Status;
                // A null texture returns early and leaves the previous texture and depth in place.
                if (texture == null)
                {
                    return;
                }

                PlaneCaptureGameObject.SetTexture(mode, texture.renderTexture, mask);

                var transform = PlaneCaptureGameObject.transform;
                var position = transform.position;
                // This sets the world z; for example, nearZ 5 gives -5, which Priority stores and
                // the next UpdateStatus writes as the local z.
                position.z = -texture.nearZ;
                Priority = position.z;
                transform.position = position;
            }
        }

        public void SetAlpha(float alpha)
        {
            if (PlaneCaptureGameObject != null)
            {
                PlaneCaptureGameObject.SetAlpha(alpha);
            }
        }

        public void SetLevel(float lv)
        {
            if (PlaneCaptureGameObject != null)
            {
                PlaneCaptureGameObject.SetLevel(lv);
            }
        }

        public void SetLevel(int lv)
        {
            if (PlaneCaptureGameObject != null)
            {
                // The value is clamped to 0–512 and then divided by 256: 256 gives 1.0, 512 gives
                // 2.0, 600 is clamped to 2.0, and -3 gives 0.
                var maxLv = Math.Max(0, Math.Min(512, lv)); // 0〜512
                var toFloatLv = maxLv / 256f;
                PlaneCaptureGameObject.SetLevel(toFloatLv);
            }
        }

        public void SetPriority(float z)
        {
            // PlaneCaptureGameObject must exist here, since it is used without the null check the
            // other setters make.
            var transform = PlaneCaptureGameObject.transform;
            var position = transform.position;
            position.z = z;
            transform.position = position;
            this.Priority = z;
        }

        public void SetBlurLevel(float level)
        {
            if (PlaneCaptureGameObject != null)
            {
                PlaneCaptureGameObject.SetBlurLevel(level);
            }
        }

        public void SetActive(bool active)
        {
            if (PlaneCaptureGameObject != null)
            {
                PlaneCaptureGameObject.SetActive(active);
            }
        }
    }
}
