/*
 * Fades out a captured copy of the screen. Start captures into a texture at the depth given by a
 * plane priority, shows it on a plane under the default 2D layer set's root, and turns the motion
 * on. Each ExecMotion call adds elapsed time and lowers the plane's alpha linearly from 1 to 0
 * over fadeTime. When the fade ends, or on TerminateMotion, the object flags itself for
 * destruction. Dispose releases the texture and plane before the base.
 */
using System.Collections.Generic;
using DalraDor;
using DalraDor.File;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
    class FeScriptObjectRDraw : FeScriptObject
    {
        private CsGraphicCaptureTexture captureTexture;
        private CsCapturePlane capturePlane;

        /// <summary>
        /// Fade length in frames, counted at 60 per second; fadeTime holds the same length in
        /// seconds.
        /// </summary>
        private float fadeFrame;        // 指定フレーム数
        private float fadeTime;         // 経過フレーム時間
        private float passTime;         // 経過時間
        private bool execMotion;        // モーション中?

        // コンストラクタ
        public FeScriptObjectRDraw(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = FeScriptObject.ObjectType.RDRAW;

            // Default length: 30 frames, which SetFrame turns into 0.5 seconds.
            SetFrame(30);
        }

        // デストラクタ
        ~FeScriptObjectRDraw()
        {
        }

        // 解放処理
        public override void Dispose()
        {
            // The null checks cover an object disposed without Start having run.
            if (captureTexture != null)
            {
                captureTexture.Dispose();
            }
            if (capturePlane != null)
            {
                capturePlane.Dispose();
            }

            base.Dispose();
        }

        // 準備
        public void Start(float near)
        {
            float prio = PlanePriorityToZ(near);

            captureTexture = new CsGraphicCaptureTexture();
            captureTexture.Capture(prio, 0, 0, 0);

            capturePlane = new CsCapturePlane();
            capturePlane.SetTexture(CsCapturePlane.RenderMode.Rdraw, captureTexture, null);
            capturePlane.SetParentLayer(KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer);

            // ExecMotion does nothing until this flag is set, so Start must run before the fade
            // advances.
            execMotion = true;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
        }

        public override void Initialize()
        {
            // Only resets the elapsed time; the base Initialize is not called.
            passTime = 0f;
        }

        //-------------
        // ＳＥＴ/ＧＥＴ
        public void SetFrame(float frame)
        {
            fadeFrame = frame;
            // Converts frames at 60 per second to seconds, for example 30 frames to 0.5 s.
            fadeTime = frame / 60f;
        }

        //==============================
        // モーション系

        // モーションを実行する(オーバーライド)
        public override bool ExecMotion(float deltaTime)
        {
            if (execMotion)
            {
                passTime += deltaTime;

                // フェード終了
                if (passTime >= fadeTime)
                {
                    // Clamping to fadeTime makes the ratio exactly 1, so the last call sets alpha
                    // 0.
                    passTime = fadeTime;
                    execMotion = false;
                    isDestroy = true;
                }

                // Example: with fadeTime 0.5 and passTime 0.2, alpha is 1 - 0.4 = 0.6.
                float alpha = Mathf.Lerp(1, 0, passTime / fadeTime);
                capturePlane.SetAlpha(alpha);
            }

            // Returns false on the call that ends the fade.
            return execMotion;
        }

        // モーション処理中かを取得する(オーバーライド)
        public override bool IsExecMotion()
        {
            return execMotion;
        }

        // モーション処理を強制終了する(オーバーライド)
        public override void TerminateMotion()
        {
            // Stops the fade where it is without changing the alpha, and flags the object for
            // destruction.
            execMotion = false;

            isDestroy = true;
        }
    }
}
