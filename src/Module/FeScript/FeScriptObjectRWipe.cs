/*
 * Runs a masked wipe over a captured copy of the screen. Start captures into a texture at the
 * depth given by a plane priority, loads a mask texture by name, shows both on a plane under the
 * default 2D layer set's root at level 0, and turns the motion on. Each ExecMotion call adds
 * elapsed time and raises the plane's level linearly from 0 to 2 over fadeTime. When the wipe
 * ends, or on TerminateMotion, the object flags itself for destruction. Dispose releases the
 * texture and plane before the base.
 */
using System.Collections.Generic;
using DalraDor;
using DalraDor.File;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
    class FeScriptObjectRWipe : FeScriptObject
    {
        private CsGraphicCaptureTexture captureTexture;
        private CsCapturePlane capturePlane;

        /// <summary>
        /// Wipe length in frames, counted at 60 per second; fadeTime holds the same length in
        /// seconds.
        /// </summary>
        private float fadeFrame;        // 指定フレーム数
        private float fadeTime;         // 経過フレーム時間
        private float passTime;         // 経過時間
        private bool execMotion;        // モーション中?

        // コンストラクタ
        public FeScriptObjectRWipe(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = FeScriptObject.ObjectType.RWIPE;

            // Default length: 30 frames, which SetFrame turns into 0.5 seconds.
            SetFrame(30);
        }

        // デストラクタ
        ~FeScriptObjectRWipe()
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
        public void Start(float near, string maskname)
        {
            float prio = PlanePriorityToZ(near);

            captureTexture = new CsGraphicCaptureTexture();
            captureTexture.Capture(prio, 0, 0, 0);

            capturePlane = new CsCapturePlane();
            Texture2D mask = LoadMask(maskname);
            capturePlane.SetTexture(CsCapturePlane.RenderMode.Rwipe, captureTexture, mask);
            // The wipe starts at level 0, the start of the 0-to-2 range that ExecMotion runs
            // through.
            capturePlane.SetLevel(0);
            capturePlane.SetParentLayer(KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer);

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
                    // Clamping to fadeTime makes the ratio exactly 1, so the last call sets level
                    // 2.
                    passTime = fadeTime;
                    execMotion = false;
                    isDestroy = true;
                }

                // Example: with fadeTime 0.5 and passTime 0.25, the level is 1.
                float level = Mathf.Lerp(0, 2, passTime / fadeTime);
                capturePlane.SetLevel(level);
            }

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
            // Stops the wipe at its current level and flags the object for destruction.
            execMotion = false;
            isDestroy = true;
        }


        // マスク読み込み
        private Texture2D LoadMask(string name)
        {
            // Reads the mask from the FileManager's "WIPE" group by name.
            return SingletonClass<FileManager>.Instance.ReadTexture2D("WIPE", name, true);
        }
    }
}
