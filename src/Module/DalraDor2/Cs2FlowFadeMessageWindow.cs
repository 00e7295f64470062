/*
 * Fades the message window in or out over cs2Data.timeFadeWindow seconds and then pops itself from
 * the flow manager. The constructor picks the direction. Showing makes the window visible at alpha
 * 0 and starts FadeOn; hiding starts FadeOff. Each Exec clamps the elapsed time and sets an alpha
 * from 0 to 255. When the time is up or the player is skipping, it jumps to the end state, and in
 * jump mode the whole fade completes on the first call.
 */
using UnityEngine;

using DalraDor.Controller;


namespace DalraDor.Module.DalraDor2 {
    
    // メッセージウィンドウのフェード処理
    internal class Cs2FlowFadeMessageWindow : Cs2FlowBase {
        // 内部フロー
        private enum LocalFlow {
            InitializeOff, // フェードオフ初期化
            FadeOff,       // フェードオフ処理
            InitializeOn,  // フェードオン初期化
            FadeOn,        // フェードオン処理
            Exit,          // 終了処理をして抜ける
        }
        
        // 環境変数
        private LocalFlow     localFlow;

        /// <summary>
        /// Direction chosen at construction; true means fade in.
        /// </summary>
        bool     targetShow;
        float    passTime;
        
        public Cs2FlowFadeMessageWindow(
            Cs2FlowManager manager
            , Cs2FlowManager.Flow flow
            , TaskCs2Scene task
            , bool show
        ) : base(manager, flow, task) {
            targetShow = show;
            passTime   = 0.0f;

            if (targetShow) {
                cs2Data.messageWindow.Show(true);
                // Made visible at alpha 0 first so the fade-in starts from invisible.
                cs2Data.messageWindow.SetAlpha(0);
                localFlow = LocalFlow.FadeOn;
            } else {
                localFlow = LocalFlow.FadeOff;
            }
        }

        public override void Exec(float deltaTime) {
            // In jump mode the flow pops at once, leaving the window opaque and shown or hidden.
            if (cs2Data.novelCommand.modeJump) {
                // フェードスキップ
                cs2Data.messageWindow.SetAlpha(255);
                cs2Data.messageWindow.Show(targetShow);
                flowManager.PopFlow();
                return;
            }
            
            passTime += deltaTime;

            // Clamping keeps the Lerp ratio at no more than 1.
            if (passTime > cs2Data.timeFadeWindow) {
                passTime = cs2Data.timeFadeWindow;
            }

            // While skipping, the fade finishes on this frame.
            bool skip = cs2Player.GetSkipStatus();

            switch (localFlow) {
                case LocalFlow.FadeOn:
                    // フェードオン
                    float al = Mathf.Lerp(0f, 1f, passTime / cs2Data.timeFadeWindow);
                    if (passTime >= cs2Data.timeFadeWindow || skip) {
                        // 全て反映して終了
                        cs2Data.messageWindow.SetAlpha(255);
                        localFlow = LocalFlow.Exit;
                    } else {
                        cs2Data.messageWindow.SetAlpha((int)(al * 255));
                    }
                    break;
                
                case LocalFlow.FadeOff:
                    // フェードオフ
                    float dal = 1 - Mathf.Lerp(0f, 1f, passTime / cs2Data.timeFadeWindow);
                    
                    if (passTime >= cs2Data.timeFadeWindow || skip) {
                        // Alpha goes back to 255 before the window is hidden, so a later Show
                        // starts opaque.
                        cs2Data.messageWindow.SetAlpha(255);
                        cs2Data.messageWindow.Show(false);
                        localFlow = LocalFlow.Exit;
                    } else {
                        cs2Data.messageWindow.SetAlpha((int)(dal * 255));
                    }
                    break;
                
                case LocalFlow.Exit:
                    // Reaching Exit pops the flow one frame after the final alpha was set.
                    flowManager.PopFlow();
                    break;
            }
        }
    }
}
