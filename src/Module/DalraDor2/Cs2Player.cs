/*
 * Drives one novel scene frame by frame: Play syncs global variables, sets the message window's
 * buttons from the current flow, updates global motion, runs the flow manager, then ticks the
 * background script banks. Button clicks and keys come in through ReceiveMessage and InputAction
 * and become play-mode changes, pushed flows, saves, loads or voice playback. All runtime state
 * sits in one static Cs2Data that the first Initialize creates and later players reuse until
 * Dispose clears it, so Initialize must run before StartScript, StartLoadScript or Load. Quit
 * stops further Play calls, while Dispose tears the shared state down and ends the scene task.
 */
using DalraDor.Controller;
using DalraDor.Module.DalraDor2;
using DalraDor.Script;
using DalraDor.Sound;
using UnityEngine;
using DalraDor.Config;
using System;
using DalraDor.Value;
using DalraDor.Module.FeScript;
using DalraDor.Status;
using DalraDor.File;
using DalraDor.Develop;
using System.Collections.Generic;

namespace DalraDor.Module.DalraDor2 {

	public class Cs2Player {

		/// <summary>
		/// Command codes that ReceiveMessage compares against; InputAction sends MSG_CLICK itself
		/// to act like a button press.
		/// </summary>
		private const uint MSG_VIEW_LOG_VOICE = 0xFFFE0000;
		private const uint MSG_VIEW_TEXT_LOG = 0xFFFE0001;
		private const uint MSG_CLICK = 0xFFFF0003;

		public enum PlayMode{
			Normal,
			Auto,
			Skip,
		}

		/// <summary>
		/// Values arrive as the lParam of MSG_CLICK. Unassigned members count up from the last
		/// explicit value: SKIP 13 gives AUTO 14 through QLOAD 22, while HIDE is 3 and CONFIG is
		/// 23. EX01 to EX04 are 100 to 103, and FORCE_SAVE to FORCE_LOG are 1000 to 1005.
		/// </summary>
		public enum CommandMessageID
		{
			SKIP = 13,
			AUTO,
			LOG,
			JUMP,
			BACK,
			VOICE,
			SAVE,
			LOAD,
			QSAVE,
			QLOAD,
			HIDE = 3,
			CONFIG = 23,

			EX01 = 100,
			EX02,
			EX03,
			EX04,

			FORCE_SAVE = 1000,
			FORCE_LOAD,
			FORCE_QSAVE,
			FORCE_QLOAD,
			FORCE_CONFIG,
			FORCE_LOG,
		}

		/// <summary>
		/// 親タスク
		/// </summary>
		public ScriptTask parentTask { get; private set; }

		/// <summary>
		/// フローを管理します
		/// </summary>
		public Cs2FlowManager flowManager { get; private set; }

		/// <summary>
		/// ノベル関連のコマンドを処理します
		/// </summary>
		public NovelCommand novelCommand { get; private set; }

		private TaskCs2Scene taskScene;
		/// <summary>
		/// Static, so it outlives one player: Initialize builds it only while it is null and
		/// rebinds it to the newest player, and only Dispose clears it.
		/// </summary>
		private static Cs2Data cs2Data;

		public bool isQuit { get; private set; }

    public struct SelectParam
		{
			public int no;
			public string next;
			public string str;
		}


    public string playMovieFileName;
    public int playMovieCancelFlag;
    public string playFesFileName;

    public List<SelectParam> selectParam;
    public CsSound[] logPcmSound { get; set; }

		/// <summary>
		/// Set or cleared by PressNext, depending on play mode, window visibility and the key-skip
		/// setting.
		/// </summary>
		public bool preInput;

    //----------------------------------------------------------

    public Cs2Player(TaskCs2Scene task)
		{
			// Only stores the task; Initialize must follow before the player can run or take
			// input.
			taskScene = task;
		}

		/// <summary>
		/// 回想モードにする
		/// </summary>
		public void ChangeKaisouMode()
		{
			// Needs Initialize to have created cs2Data first. While this flag is set,
			// CheckMessageWindowButton turns off save, load, quick save and quick load in the
			// Scene flow.
			cs2Data.playModeKaisou = true;
		}

		public void Initialize()
		{
			// Existing shared data is reused, so whatever it holds carries over from the previous
			// player.
			if(cs2Data == null)
				cs2Data = new Cs2Data(this);

			// Rebinds the shared data to this instance before its command and flow objects are
			// copied out, so each new player works on the same flow stack.
			cs2Data.SetPlayer(this);

			novelCommand = cs2Data.novelCommand;
			flowManager = cs2Data.flowManager;
			// Global registration; Dispose sets it back to null.
			ModuleDalraDor2.DalraDor2.cs2Player = this;
		}

		public void Dispose()
		{
			// Order of teardown: stop all sound commands, clear the shown message, release the
			// shared data, clear the flow stack, unregister, then end the task. Each step checks
			// for null, so parts already released are skipped.
			if(SoundController.Instance != null)
				SoundController.Instance.CommandClearAll();

			if(novelCommand != null)
			{
				novelCommand.ClearDisplayMessage();
				novelCommand = null;
			}

			if(cs2Data != null)
			{
				cs2Data.Dispose();
				cs2Data = null;
			}
			if(flowManager != null)
			{
				flowManager.Clear();
				flowManager = null;
			}
			ModuleDalraDor2.DalraDor2.cs2Player = null;

			taskScene.EndTask();
		}

		public void Play(float deltaTime)
		{
			// Nothing runs until Initialize has set flowManager, and nothing runs after Quit.
			if(flowManager == null)
			{
				return;
			}

			if(isQuit)
			{
				return;
			}

			// Global variables are pushed into the variable data every frame before the flow runs,
			// so script commands see current values.
			VariableSet variableSet = GlobalData.Instance.globalVariableSet;
			VariableData.Instance.Data.SetVariable(variableSet);

			// Buttons are set from the flow as it stands before Exec, so a flow pushed during Exec
			// changes them only on the next frame.
			CheckMessageWindowButton();

			if(cs2Data.globalMotionManager != null)
			{
				cs2Data.globalMotionManager.Update(deltaTime);
			}

			flowManager.Exec(deltaTime);


			// Background script banks tick after the main flow has run.
			PlayDesyncTask();
		}

		public LabelBlocks GetLabelBlocks()
		{
			return taskScene.LabelBlocks;
		}
		public ScriptModel GetScriptModel()
		{
			return taskScene.ScriptModel;
		}

		public void Quit()
		{
			// Play checks this flag first, so the scene stops advancing from the next frame on;
			// the task itself is not ended here.
			isQuit = true;

			//終了コード
			taskScene.SetExitCode(0);
		}

		/// <summary>
		/// Ends the scene task without the sound, flow and shared-data cleanup that Dispose does.
		/// </summary>
		public void EndTask()
		{
			taskScene.EndTask();
		}

		/// <summary>
		/// 非同期フェスタスク更新
		/// </summary>
		private void PlayDesyncTask()
		{
			// Null banks are skipped. A running bank ends its own task once that task's exit code
			// is no longer -1.
			foreach(var fes in cs2Data.desyncFes)
			{
				if(fes != null)
					fes.Update();
			}
		}

		public void StartScript(ScriptTask parent)
		{
			this.parentTask = parent;
			// Label blocks are refreshed from the scene task before any flow runs. Scene is pushed
			// only when the stack is empty, so on a restart the flows already stacked are kept.
			novelCommand.ChangeLabelBlocks(GetLabelBlocks());

			//フローが無い
			if(flowManager.GetFlowStackCount() == 0)
			{
				//初回起動
				flowManager.PushFlow(Cs2FlowManager.Flow.Scene);
			}
		}

		public void StartLoadScript(ScriptTask parent)
		{
			this.parentTask = parent;
			novelCommand.ChangeLabelBlocks(GetLabelBlocks());

			//フローが無い
			if(flowManager.GetFlowStackCount() == 0)
			{
				//初回起動
				flowManager.PushFlow(Cs2FlowManager.Flow.Scene);
			}

			// Pushed after Scene, so the start-load flow sits on top of the scene on the stack.
			flowManager.PushFlow(Cs2FlowManager.Flow.StartLoad);
		}

		/// <summary>
		/// 指定ナンバーをロードする
		/// </summary>
		public void LoadData(int no)
		{
			// The slot number reaches the load flows only through cs2Data.loadDataNo; PushFlow
			// takes no slot number.
			cs2Data.loadDataNo = no;

			//再開時はシーンに戻る
			flowManager.PushFlow(Cs2FlowManager.Flow.Scene);
			//ロード( フェードはしない )
			flowManager.PushFlow(Cs2FlowManager.Flow.LoadNoFade);
		}

		/// <summary>
		/// コンフィグから再開時に呼ばれます
		/// </summary>
		public void Load(ScriptTask parent)
		{
			// Unlike StartScript, pushes no flow: it only rebinds the labels and lets the novel
			// command restore itself.
			this.parentTask = parent;
			novelCommand.ChangeLabelBlocks(GetLabelBlocks());
			novelCommand.OnLoad();
		}

		/// <summary>
		/// グラフィックモーションを削除
		/// </summary>
		public void ClearMotion()
		{
			cs2Data.layerGroup.ClearMotion();
		}

		/// <summary>
		/// CS2Dataを返す
		/// </summary>
		/// <returns>The cs2 data.</returns>
		public Cs2Data GetCs2Data()
		{
			return cs2Data;
		}

		public TaskCs2Scene GetTask()
		{
			return taskScene;
		}

		/// <summary>
		/// メッセージウインドウからのメッセージを受け取ります
		/// </summary>
		public void ReceiveMessage(uint command, int wParam, int lParam)
		{
			switch(command)
			{
				// lParam is a log row counted from the oldest entry, which PlayLogVoice converts.
				case MSG_VIEW_LOG_VOICE:		PlayLogVoice(lParam);break;

				case MSG_CLICK:
					{
						// lParam carries a CommandMessageID. IDs with no case here, such as BACK
						// and the EX and FORCE values, do nothing.
						switch(lParam)
						{
							//■透過
							case (int)CommandMessageID.SKIP:
								ChangePlayMode(PlayMode.Skip);
								break;

							//■オート
							case (int)CommandMessageID.AUTO:
								ChangePlayMode(PlayMode.Auto);
								break;

							//■ログ
							case (int)CommandMessageID.LOG:
								flowManager.PushFlow(Cs2FlowManager.Flow.OpenLog);
								break;

							//■ジャンプ
							case (int)CommandMessageID.JUMP:
								// Jump works only when the current text has already been read, the
								// same test that enables the JUMP button in
								// CheckMessageWindowButton.
								if(cs2Data.novelCommand.IsReadCurrent())
								{
									flowManager.PushFlow(Cs2FlowManager.Flow.Jump);
								}
								break;

							//■ボイスリピート
							case (int)CommandMessageID.VOICE:
								ReplayVoice();
								break;

							//■セーブ
							case (int)CommandMessageID.SAVE:
								// The thumbnail is captured now, before the save flow is pushed
								// and run, so it shows the scene as it currently is.
								CreateSaveThumbnail();
								flowManager.PushFlow(Cs2FlowManager.Flow.OpenSave);
								break;

							//■ロード
							case (int)CommandMessageID.LOAD:
								flowManager.PushFlow(Cs2FlowManager.Flow.OpenLoad);
								break;

							//■クイックセーブ
							case (int)CommandMessageID.QSAVE:
								QuickSave();
								break;

							//■クイックロード
							case (int)CommandMessageID.QLOAD:
								QuickLoad();
								break;

							//■ウインドウ表示消す
							case (int)CommandMessageID.HIDE:
								// Toggles the window: a shown window is hidden and a hidden one is
								// shown.
								cs2Data.messageWindow.Show(!cs2Data.messageWindow.isDisplay);
								break;

							//■コンフィグ
							case (int)CommandMessageID.CONFIG:
								flowManager.PushFlow(Cs2FlowManager.Flow.Config);
								break;
						}
					}
					break;
				case MSG_VIEW_TEXT_LOG:
					{
						// wParam picks the log row and lParam the string variable number.
						// Everything up to and including the first full-width ＠ is cut off, so
						// "A＠B" is stored as "B". A name without ＠ is kept as it is, and a missing
						// entry stores an empty string.
						string name = GetLogName(wParam);
						int index = name.IndexOf("＠");
						if(index >= 0)
						{
							name = name.Remove(0, index + 1);
						}
						GlobalData.Instance.stringVariable.SetVariable(lParam, name);
					}
					break;
			}
		}

		public bool Save(int no)
		{
			// Global data is written whether or not the slot save succeeded; only the slot result
			// is returned.
			bool result = ModuleDalraDor2.DalraDor2.SaveData(no);
			ModuleDalraDor2.DalraDor2.SaveGlobalData();
			return result;
		}

		/// <summary>
		/// Quick saves go to the slot named by nextQuickNo. The counter moves on only after a
		/// successful write, so a failed save tries the same slot again next time.
		/// </summary>
		private bool QuickSave()
		{
			//クイックセーブ
			int no = ModuleDalraDor2.DalraDor2.saveInformation.nextQuickNo;
			CreateSaveThumbnail();
			bool result = ModuleDalraDor2.DalraDor2.SaveData(no);
			if(result)
			{
				ModuleDalraDor2.DalraDor2.saveInformation.IncrementQuickNo();
			}
			ModuleDalraDor2.DalraDor2.SaveGlobalData();

			// Refreshes canQLoad, which decides the QLOAD button in the Scene flow.
			cs2Data.CheckCanQLoad();

			return result;
		}

		/// <summary>
		/// オートセーブ: オートの輪の次のスロットへ書く (選択肢を出すとき).
		/// </summary>
		public bool AutoSave()
		{
			// Follows the same steps as QuickSave but with the auto counter, and does not refresh
			// canQLoad.
			var info = ModuleDalraDor2.DalraDor2.saveInformation;
			CreateSaveThumbnail();
			bool result = ModuleDalraDor2.DalraDor2.SaveData(info.nextAutoNo);
			if(result)
			{
				info.IncrementAutoNo();
			}
			ModuleDalraDor2.DalraDor2.SaveGlobalData();
			return result;
		}

		private bool QuickLoad()
		{
			//最新のクイックセーブナンバーを得る
			int newestNo = ModuleDalraDor2.DalraDor2.saveInformation.NewestQuickSaveNo();
			// -1 means no quick save exists. The newest slot is also checked on disk before Load
			// is pushed, and both failures return false without pushing a flow; loadDataNo is
			// already updated when the disk check fails.
			if(newestNo == -1) return false;

			cs2Data.loadDataNo = newestNo;

			if(!ModuleDalraDor2.DalraDor2.SaveManager.IsExistSaveFile(cs2Data.loadDataNo))	return false;

			//LOADシーケンスを起動
			flowManager.PushFlow(Cs2FlowManager.Flow.Load);
			return true;
		}

		public bool InputIsSkip()
		{
			bool skip = false;
			var config = ConfigData.Instance;

			// Key skip On and Control both read the skip key; Off never does.
			switch(cs2Data.KeySkip)
			{
				case KeySkipStatus.Off:		break;
				case KeySkipStatus.On:		skip = Cs2InputManager.Instance.IsSkip();break;
				case KeySkipStatus.Control:	skip = Cs2InputManager.Instance.IsSkip();break;
			}

			return skip;
		}
		public bool InputIsCancel()
		{
			return Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.CANCEL);
		}
		public bool InputIsDecide()
		{
			return Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.DECIDE);
		}
		public bool InputIsNext()
		{
			// A forward press is decide, scroll down, or any active skip.
			return InputIsDecide()||InputIsScrollDown()||GetSkipStatus();
		}
		public bool InputIsScrollUp()
		{
			return Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.SCROLLUP);
		}

		public bool InputIsScrollDown()
		{
			return Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.SCROLLDOWN);
		}

		/// <summary>
		/// 自動読みの解除
		/// </summary>
		/// <returns><c>true</c>, if auto was canceled, <c>false</c> otherwise.</returns>
		public bool InputCancelAuto()
		{
			// PressNext treats decide as a forward press during auto when PressDecideToNextAtAuto
			// is on, so with that setting only cancel stops auto; without it, decide stops auto
			// too.
			var result = false;

			//システム設定による
			if(ConfigData.Instance.Text.PressDecideToNextAtAuto)
				result = InputIsCancel();
			else
				result = InputIsCancel()||InputIsDecide();

			return result;
		}

		/// <summary>
		/// 既読スキップの解除
		/// </summary>
		/// <returns><c>true</c>, if skip was canceled, <c>false</c> otherwise.</returns>
		public bool InputCancelSkip()
		{
			return InputIsCancel()||InputIsDecide();
		}

		/// <summary>
		/// スキップ状態を得る
		/// </summary>
		/// <returns><c>true</c>, if skip status was gotten, <c>false</c> otherwise.</returns>
		public bool GetSkipStatus()
		{
			var skip = false;
			// Read-skip mode counts only while key skip is not Off. The skip key is ORed in,
			// though InputIsSkip also returns false when key skip is Off.
			if(cs2Data.KeySkip != KeySkipStatus.Off)
			{
				skip = cs2Data.modeReadSkip;
			}

			skip |= this.InputIsSkip();

			return skip;
		}

		/// <summary>
		/// 送りキー
		/// </summary>
		public void PressNext()
		{
			var config = ConfigData.Instance;

			// In auto mode the press is remembered only if decide advances during auto; otherwise
			// preInput is left unchanged.
			if(cs2Data.modeAutoNext)
			{
				if(config.Text.PressDecideToNextAtAuto)
				{
					preInput = true;
				}
			}
			else
			{
				// With the window visible, the press is remembered only when key skip is On;
				// otherwise preInput is left unchanged.
				if(cs2Data.messageWindow.isDisplay)
				{
					if(cs2Data.KeySkip == KeySkipStatus.On)
					{
						preInput = true;
					}
				}
				else
				{
					// With the window hidden while text is being drawn, the press only brings the
					// window back and clears any pending input.
					if(cs2Data.messageWindow.isDrawText)
					{
						preInput = false;
						cs2Data.messageWindow.Show(true);
					}
					else
					{
						// With the window hidden and no text being drawn, the press is remembered
						// unless key skip is Off.
						if(cs2Data.KeySkip != KeySkipStatus.Off)
						{
							preInput = true;
						}
						else
						{
							preInput = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// ユーザー操作を処理します
		/// </summary>
		public void InputAction()
		{
			// Cancel takes priority over scroll up in the same frame. Each one goes through
			// ReceiveMessage as a MSG_CLICK, and only while the matching button is enabled, so
			// keys follow the same flow rules as the buttons.
			if(InputIsCancel())
			{
				//戻る
				if(cs2Data.messageWindow.IsEnableButton(Cs2MessageWindow.BUTTON.HIDE))
				{
					ReceiveMessage(MSG_CLICK, 0, (int)Cs2Player.CommandMessageID.HIDE);
				}
			}
			else if(InputIsScrollUp())
			{
				//ログ
				if(cs2Data.messageWindow.IsEnableButton(Cs2MessageWindow.BUTTON.LOG))
				{
					ReceiveMessage(MSG_CLICK, 0, (int)Cs2Player.CommandMessageID.LOG);
				}
			}
		}

		public void ChangePlayMode(PlayMode mode)
		{
			switch(mode)
			{
				// The auto and skip flags never stay on together: each mode sets one and clears
				// the other, and Normal clears both. Auto also restarts the timer from the current
				// message length.
				case PlayMode.Normal:		cs2Data.modeAutoNext = false;cs2Data.modeReadSkip = false;cs2Data.messageWindow.ChangeMode(Cs2MessageWindow.Mode.Normal);break;
				case PlayMode.Auto:			cs2Data.modeAutoNext = true;cs2Data.modeReadSkip = false;CalcAutoModeTime(cs2Data.messageWindow.currentMessage.Length);cs2Data.messageWindow.ChangeMode(Cs2MessageWindow.Mode.Auto);break;
				case PlayMode.Skip:			cs2Data.modeAutoNext = false;cs2Data.modeReadSkip = true;cs2Data.messageWindow.ChangeMode(Cs2MessageWindow.Mode.Skip);break;
			}
		}

		public Cs2MessageWindow.Mode GetCurrentMode(Cs2Data cs2data)
		{
			Cs2MessageWindow.Mode mode = Cs2MessageWindow.Mode.Normal;

			// Auto is checked first, so Auto would win if both flags were set. Reads the data
			// passed in, not the static field.
			if(cs2data.modeAutoNext)
				mode = Cs2MessageWindow.Mode.Auto;
			else if(cs2data.modeReadSkip)
				mode = Cs2MessageWindow.Mode.Skip;

			return mode;
		}

		/// <summary>
		/// メッセージ表示速度から、自動操作のモードの残り時間を計算する
		/// </summary>
		public void CalcAutoModeTime(int messageLength, bool reset = true)
		{
			// With reset, the remaining time and the counted length start again from zero. Without
			// reset, this message's time is added to what is left.
			if(reset)
			{
				cs2Data.remainAutoTime = 0;
				cs2Data.calculatedAutoMessageLength = 0;
			}

			// Example with length 20, AutoModeSpeedChar 5 and AutoModeSpeedBase 10: 20*5*60/100 =
			// 60, plus 10*60/10 = 60, gives 120. Integer division truncates each term.
			int autoTime = messageLength * ConfigData.Instance.Text.AutoModeSpeedChar * 60/100;//WAIT制御
			autoTime += ConfigData.Instance.Text.AutoModeSpeedBase * 60/10;
			// Floored at 1, so a zero or negative total still adds some time.
			if(autoTime <= 0) autoTime = 1;

			//オーバーしていた場合は0にしてしまう
			if(cs2Data.remainAutoTime < 0)
				cs2Data.remainAutoTime = 0;

			// A negative remainder from the previous message is first reset to 0, so it does not
			// shorten the new wait. The total is divided by 60 before it is added: 120 adds 2.0.
			cs2Data.remainAutoTime += ( float )autoTime / 60;
			// Lengths add up when reset is false, so messages appended one after another are all
			// counted.
			cs2Data.calculatedAutoMessageLength += messageLength;
		}

		public void PauseEnter()
		{
			// PauseEnter pushes a flow and PauseExit pops the top one, so each PauseEnter must be
			// matched by one PauseExit with no other flow left above it.
			Cs2InputManager.Instance.EnableHideCursor(false);
			flowManager.PushFlow(Cs2FlowManager.Flow.Pause);
		}
		public void PauseExit()
		{
			Cs2InputManager.Instance.EnableHideCursor(true);
			flowManager.PopFlow();
		}
		public void CreateSaveThumbnail()
		{
			// Thumbnail width and height are each rounded up to a power of two, and the larger one
			// becomes the square capture size: 200x150 gives 256 and 256, so 256.
			int tmpWidth = 1;
			while(tmpWidth < ConfigData.Instance.SaveInfo.ThumbnailWidth)
				tmpWidth <<= 1;

			int tmpHeight = 1;
			while(tmpHeight < ConfigData.Instance.SaveInfo.ThumbnailHeight)
				tmpHeight <<= 1;

			int textureSize = (tmpWidth >= tmpHeight)? tmpWidth: tmpHeight;

			//ScreenのResolutionを元にCaptureのWorld座標を算出する
			Vector2 resolution = SystemData.Instance.ScreenResolution;
			// The screen width is rounded up the same way, so 1280 becomes 2048.
			tmpWidth = 1;
			while(tmpWidth < resolution.x)
				tmpWidth <<= 1;

			// With a 1280x720 screen, thumbnail height 150 and tmpWidth 2048, this is 360 * 4.8 *
			// 0.625 = 1080. The resolution is a float vector, so these divisions do not truncate.
			float pixelSize = (((resolution.y/2)*(resolution.y/ConfigData.Instance.SaveInfo.ThumbnailHeight))*(resolution.x/tmpWidth));

			float cameraZ = cs2Data.PlanePriorityToZ(45000);//最前面+1

			CsGraphicCaptureTexture captureTexture = new CsGraphicCaptureTexture();
			captureTexture.Capture(cameraZ, textureSize, textureSize, pixelSize);

			int captureWidth = ConfigData.Instance.SaveInfo.ThumbnailWidth;
			int captureHeight = ConfigData.Instance.SaveInfo.ThumbnailHeight;
			// These offsets centre the thumbnail in the square texture: (256-200)/2 = 28 and
			// (256-150)/2 = 53.
			int PX = (textureSize - captureWidth)/2;
			int PY = (textureSize - captureHeight)/2;

			Texture2D texture = new Texture2D(textureSize, textureSize, TextureFormat.RGB24, false);
			// The buffer is filled with Color.clear and uploaded so that the texture starts from a
			// known fill before the read.
			Color32[] colors = new Color32[textureSize*textureSize];
			int n = 0;
			foreach(Color32 c32 in colors)
			{
				colors[n++] = Color.clear;
			}
			texture.SetPixels32(colors);
			texture.Apply();

			// ReadPixels copies from the active RenderTexture, so the capture target is made
			// active for the read and the previous target is restored right after.
			RenderTexture prev = RenderTexture.active;
			RenderTexture.active = captureTexture.renderTexture;
			texture.ReadPixels(new Rect(PX, PY, captureWidth, captureHeight), 0, 0);
			texture.Apply();

			RenderTexture.active = prev;

			// Only the PNG bytes are kept in cs2Data; the texture and the capture are released
			// straight away.
			cs2Data.saveThumbnail = texture.EncodeToPNG();

			UnityEngine.Object.Destroy(texture);
			captureTexture.Dispose();
		}

		public void UpdateGraphic()
		{
			//グラフィック
			foreach(CsGraphic graphic in GraphicManager.Instance.Values)
			{
				// Graphics whose status set is not a GraphicVisualStatusSet are skipped.
				var v = (graphic.VisualStatusSet as GraphicVisualStatusSet);
				//●位置更新が必要かチェック
				if(v != null)
				{
					// Only graphics flagged for a manual update are refreshed, and the flag is
					// cleared afterwards, so each change is applied once.
					if(v.IsManualUpdate)
					{
						graphic.UpdateStatus();
						graphic.SetLinkPlane();
						// A referenceId of -1 means no face link; any other id passes the graphic
						// to the message window as that face.
						if(graphic.referenceId != -1)
						{
							Debug.Log("Set Face");
							cs2Data.messageWindow.SetFace(graphic.referenceId, graphic);
						}
						v.IsManualUpdate = false;
					}
				}
			}
		}

		public void UpdateSound()
		{
			//プレロード
			foreach(CsSound sound in SoundManager.Instance.Values)
			{
				// Every sound marked preLoad is queued on the sound controller for loading and
				// then playing.
				if(sound.preLoad)
				{
					SoundController.Instance.CommandLoad(sound.KeyName, sound.soundFile, sound.loopSound);
					SoundController.Instance.CommandPlay(sound.KeyName);
				}
			}
		}

		public void PlayLogVoice(int index)
		{
			// Stops queued PCM sounds and any earlier log voice so the new one plays alone. This
			// happens even when the log entry turns out to be missing.
			SoundController.Instance.CommandClearAll(SoundType.Pcm);

			CloseLogVoice();

			AudioManager audioManager = AudioManager.Instance;
			if(cs2Data.logInfo != null)
			{
				// Index counts from the oldest entry. With 10 entries, index 0 reads node 9.
				index = (cs2Data.logInfo.Log.Count - index - 1);
				Cs2LogInfo.LogNode node = cs2Data.logInfo.GetNode(index);
				if(node != null)
				{
					if(node.pcmlist != null)
					{
						// All files of the entry are opened and played together. They are kept in
						// logPcmSound so that CloseLogVoice can close them later.
						logPcmSound = new CsSound[node.pcmlist.Count];
						for(var i = 0; i < node.pcmlist.Count; i++)
						{
							logPcmSound[i] = new CsSound();
							var id   = audioManager.Open(node.pcmlist[i], "pcm", false);
							logPcmSound[i].SetLoaded(id, node.pcmlist[i]);
							audioManager.Play(id, true);
						}
					}
				}
			}
		}
		public void CloseLogVoice()
		{
			AudioManager audioManager = AudioManager.Instance;
			// Each sound's audio id is closed before its wrapper is disposed. The array is dropped
			// afterwards, so a second call does nothing.
			if(logPcmSound != null)
			{
				for(var i = 0; i < logPcmSound.Length; i++)
				{
					if((logPcmSound != null)&&(logPcmSound[i] != null))
					{
						audioManager.Close(logPcmSound[i].soundID);
						logPcmSound[i].Dispose();
					}
				}

				logPcmSound = null;
			}
		}

		public bool CanPlayVoiceRepeat()
		{
			// Voice repeat needs at least one voice in the current message; the same test enables
			// the VOICE button.
			if(novelCommand.currentVoiceList.Count == 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		public void ReplayVoice()
		{
			// Same steps as PlayLogVoice, but uses the current message's voice list instead of a
			// log entry.
			if(!CanPlayVoiceRepeat())
			{
				return;
			}

			SoundController.Instance.CommandClearAll(SoundType.Pcm);
			CloseLogVoice();

			AudioManager audioManager = AudioManager.Instance;
			logPcmSound = new CsSound[novelCommand.currentVoiceList.Count];
			for(var i = 0; i < novelCommand.currentVoiceList.Count; i++)
			{
				logPcmSound[i] = new CsSound();
				var id   = audioManager.Open(novelCommand.currentVoiceList[i], "pcm", false);
				logPcmSound[i].SetLoaded(id, novelCommand.currentVoiceList[i]);
				audioManager.Play(id, true);
			}
		}

		/// <summary>
		/// ログ情報から、名前テキストを返す
		/// </summary>
		/// <returns>The log name.</returns>
		/// <param name="index">ログ番号(&#x30ed;&#x30b0;&#x753b;&#x9762;&#x3092;&#x5f15;&#x304d;&#x6027;&#x3044;&#x3066;&#x3044;&#x308b;&#x3001;&#x67a0;&#x756a;&#x53f7;&#x3002;)</param>
		public string GetLogName(int index)
		{
			// Returns an empty string when there is no log or no entry at that row.
			string name = "";
			if(cs2Data.logInfo != null)
			{
				// Same indexing as PlayLogVoice.
				index = (cs2Data.logInfo.Log.Count - index - 1);
				Cs2LogInfo.LogNode node = cs2Data.logInfo.GetNode(index);
				if(node != null)
				{
					name = node.name;
				}
			}

			return name;
		}

		/// <summary>
		/// ボタン表示親レイヤー優先度ベース値設定
		/// </summary>
		/// <param name="pri">優先度。</param>
		public void SetParentBgButtonPriority(int pri)
		{
			cs2Data.parentBgButtonPriority = pri;
		}

		/// <summary>
		/// 現在のラベルを得る
		/// </summary>
		/// <returns>ラベルが無い場合は空文字かnull.</returns>
		public string GetCurrentLabel()
		{
			if(taskScene == null)
				return "";

			return taskScene.LabelName;
		}

		//=========================================================
		// Private Method
		//=========================================================

		/// <summary>
		/// フローの状態に合わせてメッセージウインドウのボタンの状態を変更する
		/// </summary>
		private void CheckMessageWindowButton()
		{
			// Flows not listed below leave the buttons as they were, and SetState is applied at
			// the end in every case.
			Cs2FlowManager.Flow currentFlow = flowManager.GetCurrentFlow();

			switch(currentFlow)
			{
				// Sleep, Movie, FeScript and all the overlay, load and transition flows below turn
				// off every button.
				case Cs2FlowManager.Flow.Sleep:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
					}
					break;
				case Cs2FlowManager.Flow.Movie:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
					}
					break;
				case Cs2FlowManager.Flow.FeScript:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				// During a choice, skip, auto and jump are off while back is on, and voice depends
				// on CanPlayVoiceRepeat.
				case Cs2FlowManager.Flow.Select:
					{
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SKIP, false);
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.AUTO, false);
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.LOG, true);
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.JUMP, false);
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.BACK, true);
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.CONFIG, true);
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SAVE, true);
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.LOAD, true);
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.HIDE, true);
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.VOICE, CanPlayVoiceRepeat());
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QSAVE, true);
						cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QLOAD, true);
						break;
					}
				case Cs2FlowManager.Flow.Scene:
					{
						// While read-skip, auto or the skip key is active, the else branch turns
						// off every button.
						if(!cs2Data.modeReadSkip && !cs2Data.modeAutoNext && !InputIsSkip())
						{
							bool canJump = cs2Data.novelCommand.IsReadCurrent();
							// Skip is offered on unread text only when EnableSkipUnreadMessage
							// allows it; otherwise it depends on the read state, like JUMP.
							if(ConfigData.Instance.Text.EnableSkipUnreadMessage)
							{
								cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SKIP, true);
							}
							else
							{
								cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SKIP, canJump);
							}

							// While playModeKaisou is set, all save and load buttons are off.
							// Otherwise QLOAD also needs canQLoad.
							if(cs2Data.playModeKaisou)
							{
								cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SAVE, false);
								cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.LOAD, false);
								cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QSAVE, false);
								cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QLOAD, false);
							}
							else
							{
								cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SAVE, true);
								cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.LOAD, true);
								cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QSAVE, true);
								cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QLOAD, cs2Data.canQLoad);
							}
							cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.AUTO, true);
							cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.LOG, true);
							cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.JUMP, canJump);
							// BACK is enabled only in the Select flow.
							cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.BACK, false);
							cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.CONFIG, true);
							cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.HIDE, true);
							cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.VOICE,CanPlayVoiceRepeat());
						}
						else
						{
							foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
							{
								cs2Data.messageWindow.EnableButton(button, false);
							}
						}
						break;
					}
				case Cs2FlowManager.Flow.FrameOff:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				case Cs2FlowManager.Flow.FrameOn:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				case Cs2FlowManager.Flow.Config:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				case Cs2FlowManager.Flow.OpenSave:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				case Cs2FlowManager.Flow.OpenLoad:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				case Cs2FlowManager.Flow.OpenLog:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				case Cs2FlowManager.Flow.Load:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				case Cs2FlowManager.Flow.StartLoad:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				case Cs2FlowManager.Flow.LoadNoFade:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				case Cs2FlowManager.Flow.Pause:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				case Cs2FlowManager.Flow.Jump:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
				case Cs2FlowManager.Flow.LogRet:
					{
						foreach(Cs2MessageWindow.BUTTON button in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
						{
							cs2Data.messageWindow.EnableButton(button, false);
						}
						break;
					}
			}

			cs2Data.messageWindow.SetState();
		}

		/// <summary>
		/// ブラー画像が含まれているか
		/// </summary>
		/// <returns><c>true</c>, if blur image was containd, <c>false</c> otherwise.</returns>
		public bool IsContainBlurImage()
		{
			bool contain = false;

			foreach(var graphic in GraphicManager.Instance.Values)
			{
				// True as soon as one graphic has a blur level above 1.0; a level of exactly 1.0
				// does not count.
				if(graphic.GetBlurLevel() > 1.0f)
				{
					contain = true;
					break;
				}
			}

			return contain;
		}
	}
}
