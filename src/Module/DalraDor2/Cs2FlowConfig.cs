/*
 * Two flows that run an fe-script on top of the current scene and pop themselves from
 * Cs2FlowManager when they finish. Cs2FlowConfig is a per-frame state machine. It hides the
 * message window and scene buttons, fades a black top mask in over fadeTime, hides planes and
 * graphics, and starts the config script. When the script's exit code arrives, it restores the
 * planes, fades the mask out and brings the window back. Cs2FlowFeScript runs the script named in
 * cs2Data.playFesFileName with no fades, optionally with initial variables from SetInitParam, and
 * updates the sound controller on every Exec. Both end a still-running child task in Dispose.
 */
using UnityEngine;

using DalraDor.Controller;
using DalraDor.Module.FeScript;
using DalraDor.Script;

namespace DalraDor.Module.DalraDor2 {
    /// <summary>
    /// Each Exec call advances at most one LocalFlow step. State saved in Initialize, such as
    /// whether the message window was shown, is restored in Exit.
    /// </summary>
    internal class Cs2FlowConfig : Cs2FlowBase {
        // 内部フロー
        private enum LocalFlow {
            Initialize,         // 初期化
            StartFadeOut,       // fade処理開始
            FadeOut,            // fade処理中
            BootConfig,       // fe_script起動
            Wait,               // fe_script終了待ち
            ClearVram,          // vram初期化
            StartFadeIn,        // fade戻し処理開始
            FadeIn,             // fade戻し処理中
            Exit,               // 終了処理をして抜ける
            Sleep,              // 段待ち(なにもしない)
        }
        
        // 環境変数
        private LocalFlow            localFlow;
        /// <summary>
        /// The running config script. It is null before BootConfig, after the script has been
        /// ended, or when LoadScript returned null.
        /// </summary>
        private ScriptTask           childScriptTask;

        /// <summary>
        /// Whether the message window was visible at start, so that Exit shows it again only in
        /// that case.
        /// </summary>
        private bool showMessageWindow;
        /// <summary>
        /// Seconds elapsed in the current fade; it is reset to 0 at the start of each fade.
        /// </summary>
        private double passTime;
        /// <summary>
        /// Plane taken from cs2Data and used as a full-screen black overlay; its alpha carries both
        /// fades.
        /// </summary>
        private CsColorPlane topMask;
            
        private const double fadeTime = 0.5;    // f/e各FADE時間
        
        public Cs2FlowConfig(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task)
        : base(manager, flow, task) {
            localFlow = LocalFlow.Initialize;
            topMask = cs2Data.planeTopMask;
        }

        /// <summary>
        /// Ends a script that is still running if the flow is torn down early. After Exit the field
        /// is already null, so nothing more happens.
        /// </summary>
        public override void Dispose() {
            if (childScriptTask != null) {
                childScriptTask.EndTask();
            }

            childScriptTask = null;
        }

        public override void Exec(float deltaTime) {
            switch (localFlow) {
                case LocalFlow.Initialize:
                    Initialize();
                    localFlow = LocalFlow.StartFadeOut;
                    break;

                case LocalFlow.StartFadeOut:
                    // fade処理開始
                    passTime = 0.0;

                    topMask.SetStatusDisplay(true);
                    // The mask starts fully transparent so the fade-out begins from the current
                    // picture.
                    topMask.SetStatusColor(new Color32(0, 0, 0, 0));
                    localFlow = LocalFlow.FadeOut;

                    break;

                case LocalFlow.FadeOut:
                    passTime += deltaTime;
                    // Alpha ramps from 0 to 255 over fadeTime. With deltaTime 0.1, after three
                    // frames passTime is 0.3, the ratio is 0.6 and alpha is 153. Mathf.Lerp clamps
                    // the ratio at 1, so overshooting on the last frame still gives 255.
                    int fade = (int)Mathf.Lerp(0, 255, (float)(passTime / fadeTime));
                    topMask.SetStatusColor(new Color32(0, 0, 0, (byte)fade));
                    if (passTime >= fadeTime) {
                        // Global motion stops only once the screen is fully black; ClearVram
                        // restarts it.
                        cs2Data.globalMotionManager.Active(false);

                        localFlow = LocalFlow.BootConfig;
                    }

                    break;

                case LocalFlow.BootConfig:
                    // fescript呼び出し
                    BootConfig();
                    localFlow = LocalFlow.Wait;
                    break;

                case LocalFlow.Wait:
                    // コンフィグ終了待ち
                    if (childScriptTask == null) {
                        localFlow = LocalFlow.ClearVram;
                    } else {
                        // ExitCode -1 means still running. -2 quits the application, and any other
                        // code ends the child and moves on to restoring the screen.
                        if (childScriptTask.ExitCode == -2) {
                            // アプリケーション終了
                            childScriptTask.EndTask();
                            childScriptTask = null;
                            Application.Quit();
                            // In Sleep, Exec does nothing, so no restore steps run while the
                            // application is quitting.
                            localFlow       = LocalFlow.Sleep;
                        } else if (childScriptTask.ExitCode != -1) {
                            childScriptTask.EndTask();
                            childScriptTask = null;
                            localFlow = LocalFlow.ClearVram;
                        }
                    }

                    break;

                case LocalFlow.ClearVram:
                    ClearVram();
                    localFlow = LocalFlow.StartFadeIn;
                    break;

                case LocalFlow.StartFadeIn:
                    // The mask is already opaque black from ClearVram, so only the timer needs
                    // resetting.
                    passTime = 0.0;

                    localFlow = LocalFlow.FadeIn;
                    break;

                case LocalFlow.FadeIn:
                    passTime += deltaTime;

                    // This is the inverse of the fade-out. At passTime 0.25 the ratio is 0.5, Lerp
                    // gives 127.5, which truncates to 127, so alpha is 128.
                    fade = 255 - (int)Mathf.Lerp(0, 255, (float)(passTime / fadeTime));
                    topMask.SetStatusColor(new Color32(0, 0, 0, (byte)fade));
                    if (passTime >= fadeTime) {
                        localFlow = LocalFlow.Exit;
                    }

                    break;

                case LocalFlow.Exit:
                    Exit();
                    // Exit restores the saved state before the flow removes itself from the
                    // manager.
                    flowManager.PopFlow();
                    break;

                case LocalFlow.Sleep: break;
            }
        }

        // 初期化
        private void Initialize() {
            // Visibility is saved before the window is hidden so that Exit can put back the same
            // state.
            showMessageWindow = cs2Data.messageWindow.isDisplay;
            if (cs2Data.messageWindow.isDisplay) cs2Data.messageWindow.Show(false);

            // Scene buttons stay disabled until Exit re-enables them.
            SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(false);
        }

        // Config
        private void BootConfig() {
            // The message window stays paused while the config runs; Exit unpauses it.
            cs2Data.messageWindow.Pause(true);

            // boot頭位置に仮非表示設定を行う
            SingletonClass<PlaneController>.Instance.TemporaryHideAll(true);
            SingletonClass<GraphicController>.Instance.TemporaryHideAll(true);
            SingletonClass<PlaneController>.Instance.InvalidateAll();

            // The config script name comes from a static on Cs2Data, whereas Cs2FlowFeScript reads
            // an instance field.
            childScriptTask = ModuleFeScript.FeScript.LoadScript(Cs2Data.scriptConfig, null);
            // Only a TaskFeScript gets a parent, a VRAM target and a Start call. Any other task
            // type is kept without being started, and the Wait step then depends on its ExitCode.
            if (childScriptTask is TaskFeScript task) {
                task.SetParent(cs2Task);
                task.fesPlayer.Initialize(
                    SystemData.ReferenceVram.Game,
                    cs2Data.parentBgButtonPriority + 100
                );
                task.fesPlayer.Start();
            }

            // The black mask is hidden while the script is on screen. ClearVram shows it again at
            // full black before the fade-in.
            topMask.SetStatusDisplay(false);
        }

        // VRAM初期化
        private void ClearVram() {
            // Planes and graphics hidden in BootConfig come back behind a fully black mask, and
            // planes are invalidated after that.
            SingletonClass<PlaneController>.Instance.TemporaryHideAll(false);
            SingletonClass<GraphicController>.Instance.TemporaryHideAll(false);

            topMask.SetStatusDisplay(true);
            topMask.SetStatusColor(new Color32(0, 0, 0, 255));

            SingletonClass<PlaneController>.Instance.InvalidateAll();

            cs2Data.globalMotionManager.Active(true);
        }

        // 終了
        private void Exit() {
            // The message window's config is applied before the window is unpaused and shown
            // again.
            UpdateConfig();

            if (childScriptTask != null) {
                childScriptTask.EndTask();
            }
            childScriptTask = null;

            topMask.SetStatusDisplay(false);
            cs2Data.messageWindow.Pause(false);
            if (showMessageWindow) cs2Data.messageWindow.Show(true);

            SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(true);
        }

        private void UpdateConfig() {
            cs2Data.messageWindow.ChangeConfig();
        }
    }
    // fe-script呼び出しクラス
    internal class Cs2FlowFeScript : Cs2FlowBase {
        // 内部フロー
        private enum LocalFlow {
            Initialize,         // 初期化
            Wait,               // fe_script終了待ち
            ClearVram,          // vram初期化
            Exit,               // 終了処理をして抜ける
        }
        
        // 環境変数
        private LocalFlow            localFlow;
        private ScriptTask           childScriptTask;

        /// <summary>
        /// Optional initial variables for the script. They are read only once, in the Initialize
        /// step, so SetInitParam must run before the first Exec.
        /// </summary>
        private int[]  initParam;

        public Cs2FlowFeScript(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task) {
            localFlow        = LocalFlow.Initialize;
        }

       public override void Dispose() {
            if (childScriptTask != null) {
                childScriptTask.EndTask();
            }

            childScriptTask = null;
        }

        public override void Exec(float deltaTime) {
            switch (localFlow) {
                case LocalFlow.Initialize:
                    Initialize();
                    localFlow = LocalFlow.Wait;
                    break;

                case LocalFlow.Wait:
                    // FeScript終了待ち
                    if (childScriptTask == null) {
                        localFlow = LocalFlow.ClearVram;
                    } else {
                        // Unlike the config flow, exit code -2 gets no special case here. Any code
                        // other than -1 ends the wait, and the child task is ended later in Exit.
                        if (childScriptTask.ExitCode != -1) {
                            localFlow = LocalFlow.ClearVram;
                        }
                    }

                    break;

                case LocalFlow.ClearVram:
                    ClearVram();
                    localFlow = LocalFlow.Exit;
                    break;

                case LocalFlow.Exit:
                    Exit();
                    flowManager.PopFlow();
                    break;
            }

            // The sound update runs on every frame whatever the step, including the frame that
            // pops the flow.
            CheckSound(deltaTime);
        }

        // 初期化
        private void Initialize() {
            // FeScript呼び出し
            SingletonClass<PlaneController>.Instance.TemporaryHideAll(true);
            SingletonClass<GraphicController>.Instance.TemporaryHideAll(true);

            // The script name is read from cs2Data at the first Exec.
            childScriptTask = ModuleFeScript.FeScript.LoadScript(cs2Data.playFesFileName, null);
            if (childScriptTask is TaskFeScript task) {
                task.SetParent(cs2Task);
                task.fesPlayer.Initialize(
                    SystemData.ReferenceVram.Game,
                    cs2Data.parentBgButtonPriority + 100
                );

                // Variables are set only when SetInitParam supplied an array; when it is null the
                // call is skipped.
                if (initParam != null) {
                    task.fesPlayer.SetInitializeVariable(initParam);
                }

                task.fesPlayer.Start();
            }

            SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(false);
        }
        
        // VRAM初期化 
        private void ClearVram() {
            // Only invalidates planes here; the hidden planes and graphics are shown again in
            // Exit.
            SingletonClass<PlaneController>.Instance.InvalidateAll();
        }

        // 終了
        private void Exit() {
            if (childScriptTask != null) {
                childScriptTask.EndTask();
            }
            childScriptTask = null;
            
            SingletonClass<PlaneController>.Instance.TemporaryHideAll(false);
            SingletonClass<GraphicController>.Instance.TemporaryHideAll(false);

            SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(true);
        }

        /// <summary>
        /// Stores the array reference itself. It takes effect only if called before the Initialize
        /// step runs.
        /// </summary>
        public void SetInitParam(int[] param) {
            initParam = param;
        }
        
        // 配下処理
        private void CheckSound(float deltaTime) {
            // Drives the sound controller's update and auto-close with this flow's delta time.
            var soundController = SingletonClass<SoundController>.Instance;
            soundController.Update(deltaTime);
            soundController.CheckAutoClose();
        }
    }
}
