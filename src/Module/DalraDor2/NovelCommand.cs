/*
 * Plays a scene script line by line. Each Update first lets the current wait finish, then reads
 * lines of the current label block. Name and text lines build a page in the message window, and
 * blank lines and block ends close it into a Page wait. Other lines go through the command table,
 * and the model's exit and wait status decide whether reading goes on. A frame stops at a wait, at
 * a newly pushed flow, or at the line limit. Jump mode passes pages without waiting until it
 * reaches unread text or a log position, then brings graphics and sound up to date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DalraDor.Config;
using DalraDor.Controller;
using DalraDor.Develop;
using DalraDor.File;
using DalraDor.Script;
using DalraDor.Value;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// シーンスクリプトを一行ずつ読み、モデルを作ってすぐ再生する. 行は "@名前", ">本文",
	/// 空行 (ページの終わり)、"if 条件 コマンド"、"return"、それ以外はコマンド表のコマンド.
	/// 待ちがあれば次のフレームに持ち越す.
	/// </summary>
	public class NovelCommand
	{
		//! 一フレームで読む行の上限 (ジャンプ中は多く読む)
		private const int LinesPerFrame = 200;
		/// <summary>
		/// During a jump, pages don't wait, so many more lines can pass in one frame.
		/// </summary>
		private const int LinesPerJumpFrame = 5000;

		private Cs2Player cs2Player;
		/// <summary>
		/// Read through the player each time, so ChangePlayer also switches the data used here.
		/// </summary>
		private Cs2Data cs2Data { get { return cs2Player.GetCs2Data(); } }

		private LabelBlocks labelBlocks;
		//! 次に読む行
		private int currentLine;
		//! StepLine で読んだ行
		private string currentText = "";

		//! 今の待ち. WaitTime はフレーム数を数える
		private WaitStatus wait = new WaitStatus();
		/// <summary>
		/// Set from WaitStatus.WaitTime by StartWait. WaitTime and Particle count it down in frames
		/// (60 per second), while TagTick adds seconds to it.
		/// </summary>
		private float waitFrames;

		//! フロー (選択肢など) を積んで待っているコマンドの行. 無ければ -1
		private int flowLine = -1;

		//! call の戻り先 (ブロック名と行)
		private Stack<KeyValuePair<string, int>> callStack = new Stack<KeyValuePair<string, int>>();

		//! ページに本文があり、まだ送っていない
		private bool pageOpen;
		//! 次の本文で新しいページを始める
		private bool newPage = true;

		//! ログへ戻るときの行き先 (ブロック名と行)
		private string returnLabel;
		/// <summary>
		/// Target line for a log return; arrival is any closed page in returnLabel at or past this
		/// line.
		/// </summary>
		private int returnLine;

		//! 前の if の行で、続くコマンドを再生したあと先へ進むか
		private bool playing;
		//! このフレームのクリックやキーでもうページを送った
		private bool inputUsed;

		/// <summary>
		/// Set before the model's Action runs, so command procedures can change its wait or exit
		/// from inside; OnLoad clears it.
		/// </summary>
		public NovelCommandModel PlayingModel { get; private set; }

		//! 未読の位置まで飛ばしている (表示は後でまとめて整える)
		public bool modeJump { get; private set; }

		/// <summary>
		/// Voices of the open page, handed to the log in EndPage and cleared when a page is
		/// advanced or passed during a jump.
		/// </summary>
		public List<string> currentVoiceList { get; } = new List<string>();
		public bool IncludingVoice { get; set; }

		public NovelCommand(Cs2Player player)
		{
			cs2Player = player;
		}

		public void ChangePlayer(Cs2Player player)
		{
			cs2Player = player;
		}

		/// <summary>
		/// 別のスクリプトなら、その今のブロックの頭から読む. 同じなら位置を変えない.
		/// </summary>
		public void ChangeLabelBlocks(LabelBlocks blocks)
		{
			// Reference comparison: passing the same object again keeps the current line.
			if (blocks != labelBlocks)
			{
				StartBlock(blocks);
			}
		}

		/// <summary>
		/// 再開したとき (コンフィグやロードのあと): ウインドウを今の設定と組で置き直す.
		/// </summary>
		public void OnLoad()
		{
			PlayingModel = null;
			// The window is rebuilt for the player's current mode after a return from config or
			// load.
			cs2Data.messageWindow.ChangeWindow(cs2Player.GetCurrentMode(cs2Data));
		}

		/// <summary>
		/// 今の位置、call の戻り先、ページとウインドウを書く. 選択肢などのフローを積んだコマンドの
		/// 中なら、ロードでそのコマンドからやり直す.
		/// </summary>
		public void Save(SaveBuffer buffer)
		{
			buffer.SetString("label", labelBlocks?.CurrentBlockName);
			buffer.SetInt("line", flowLine >= 0 ? flowLine : currentLine);
			// Each call frame is written as name, tab, line, one per row, top of stack first.
			// Example: top ("a",5) over ("b",3) gives "a\t5\nb\t3", so Load reverses the rows
			// before pushing.
			buffer.SetString("calls", string.Join("\n", callStack.Select(p => p.Key + "\t" + p.Value)));
			buffer.SetString("name", cs2Data.currentMessageName);
			buffer.SetString("message", cs2Data.messageWindow.currentMessage);
			// A pending Page wait is stored only outside a flow, because inside one the loaded
			// game replays the command instead.
			buffer.SetInt("page", flowLine < 0 && wait.Status == WaitStatus.StatusType.Page ? 1 : 0);
			buffer.SetInt("open", pageOpen ? 1 : 0);
			buffer.SetInt("window", cs2Data.messageWindow.isDisplay ? 1 : 0);
		}

		/// <summary>
		/// Save で書いた位置とページへ戻す. ラベルが読めなければ false.
		/// </summary>
		public bool Load(SaveBuffer buffer)
		{
			string label = buffer.GetString("label");
			if (label == null || !LoadScene(label))
			{
				return false;
			}
			// Set after LoadScene, because StartBlock resets currentLine to 0.
			currentLine = buffer.GetInt("line");
			flowLine = -1;
			callStack.Clear();
			foreach (string call in (buffer.GetString("calls") ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Reverse())
			{
				string[] pair = call.Split('\t');
				callStack.Push(new KeyValuePair<string, int>(pair[0], int.Parse(pair[1])));
			}
			wait.Clear();
			// Clears the window and page flags before the saved name and message are put back.
			ClearDisplayMessage();
			ShowName(buffer.GetString("name") ?? "");
			cs2Data.messageWindow.SetMessage(buffer.GetString("message"));
			pageOpen = buffer.GetInt("open") != 0;
			// An open page keeps adding text after load; otherwise the next name or text line
			// clears the window first.
			newPage = !pageOpen;
			if (buffer.GetInt("page") != 0)
			{
				wait.Set(WaitStatus.StatusType.Page);
			}
			bool window = buffer.GetInt("window") != 0;
			cs2Data.messageWindow.Show(window);
			// The saved window visibility also sets full or zero alpha, so a hidden window doesn't
			// reappear faded.
			cs2Data.messageWindow.SetAlpha(window ? 255 : 0);
			return true;
		}

		public void ClearDisplayMessage()
		{
			cs2Data.messageWindow.SetName("");
			cs2Data.messageWindow.SetMessage("");
			pageOpen = false;
			newPage = true;
		}

		//================================================================================
		// 既読
		//================================================================================

		/// <summary>
		/// 今の行まで読んだことがあるか (ブロックごとに読んだ一番先の行を持つ).
		/// </summary>
		public bool IsReadCurrent()
		{
			string name = labelBlocks?.CurrentBlockName;
			// currentLine is the next line to read, so with a stored line of 12 the position
			// counts as read up to currentLine 12.
			return name != null && GlobalData.Instance.readInformation.TryGetValue(name, out int line) && currentLine <= line;
		}

		/// <summary>
		/// 今の行までを既読にする.
		/// </summary>
		public void IncrementReadInformation()
		{
			string name = labelBlocks?.CurrentBlockName;
			// Only raises the record: the stored line for a block never moves backward.
			if (name != null && !IsReadCurrent())
			{
				GlobalData.Instance.readInformation[name] = currentLine;
			}
		}

		//================================================================================
		// 行
		//================================================================================

		/// <summary>
		/// ブロックの次の行へ進む. ブロックの終わりなら false.
		/// </summary>
		public bool StepLine()
		{
			if (labelBlocks == null || currentLine >= labelBlocks.TextCount)
			{
				return false;
			}
			// Post-increment: currentLine already points past the line just read.
			currentText = labelBlocks.GetLine(currentLine++);
			return true;
		}

		/// <summary>
		/// StepLine で読んだ行を空白で区切ったもの.
		/// </summary>
		public string[] GetCurrentLine()
		{
			return Split(currentText);
		}

		static string[] Split(string text)
		{
			// Splits on spaces and tabs and drops empty pieces, so "bg  1" gives ["bg","1"].
			return text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		}

		public bool IsIfCommand(StringEnumerator e)
		{
			return e.Peek() == "if";
		}

		/// <summary>
		/// "if 条件" を読んで条件を返す. play なら、成り立つとき残りをコマンドとして再生する.
		/// </summary>
		public bool PlayIf(StringEnumerator e, bool play)
		{
			// Skips the "if" token; the condition is the next single token, so it cannot contain
			// spaces.
			e.Next();
			string condition = e.Next();
			var v = VariableData.Instance;
			bool hold = false;
			if (condition != null && v.CalcExpression(condition, out string result))
			{
				// A bool result is used as is; otherwise an int result counts as true when
				// non-zero.
				if (!v.ResultValue.GetBool(out hold) && v.ResultValue.GetInt(out int n))
				{
					hold = n != 0;
				}
			}
			if (hold && play)
			{
				// e.Remain is the rest of the line after the condition. Its result goes into
				// playing, so PlayLine can end the frame when that command breaks.
				playing = PlayCommand(Split(e.Remain));
			}
			return hold;
		}

		//================================================================================
		// ラベル
		//================================================================================

		/// <summary>
		/// ラベルのブロックの頭へ移る (別のファイルなら読む). 読めなければ false.
		/// </summary>
		public bool LoadScene(string label)
		{
			TaskCs2Scene task = cs2Player.GetTask();
			if (!task.ChangeLabel(label))
			{
				// The script model's errors are logged, and the current position is left
				// unchanged.
				Debug.Log(string.Join("\n", task.ScriptModel.Errors));
				return false;
			}
			StartBlock(task.LabelBlocks);
			return true;
		}

		/// <summary>
		/// 今の位置を覚えてラベルへ移る. return で戻る.
		/// </summary>
		public void CallLabel(string label)
		{
			// currentLine is already past the call line, so return continues at the line after it.
			var back = new KeyValuePair<string, int>(labelBlocks.CurrentBlockName, currentLine);
			// Pushed only when the jump succeeds, so a failed call leaves no frame to return to.
			if (LoadScene(label))
			{
				callStack.Push(back);
			}
		}

		/// <summary>
		/// call した行の次へ戻る. 戻り先が無ければ何もしない.
		/// </summary>
		private void Return()
		{
			if (callStack.Count == 0)
			{
				DalraDorMain.Instance.Develop.WriteLine("return without call: " + labelBlocks.CurrentBlockName, LogMessageType.Error);
				return;
			}
			var back = callStack.Pop();
			if (LoadScene(back.Key))
			{
				currentLine = back.Value;
			}
		}

		void StartBlock(LabelBlocks blocks)
		{
			labelBlocks = blocks;
			currentLine = 0;
			if (blocks?.CurrentBlock == null)
			{
				return;
			}
			// ルートはファイルとブロックの番号 ("scene01.2" なら scene01 の 2)
			string[] name = blocks.CurrentBlockName.Split(LabelBlocks.NameSeparator);
			// A name without a separator, or a part that isn't a number, gives step number 0.
			int.TryParse(name.Length > 1 ? name[1] : "0", out int number);
			cs2Data.routePathInfo.UpdateStep(name[0], number);
			FileCacheManager.Instance.LookAhead(blocks);
		}

		//================================================================================
		// 再生
		//================================================================================

		/// <summary>
		/// 待ちが終わっていれば、次の待ちか区切りまで行を再生する.
		/// </summary>
		public void Update(float deltaTime)
		{
			// Nothing is read without a block, or once EndScene has set the Wait mode.
			if (labelBlocks == null || cs2Data.GlobalMode.CheckStatus(GlobalMode.StatusType.Wait))
			{
				return;
			}
			// Reset each frame, so one press advances at most one page.
			inputUsed = false;
			// コマンドがフロー (ムービー、選択肢など) を積んだら、そちらが終わるまで読まない
			Cs2FlowManager.Flow flow = cs2Player.flowManager.GetCurrentFlow();
			int limit = modeJump ? LinesPerJumpFrame : LinesPerFrame;
			flowLine = -1;
			for (int i = 0; i < limit; i++)
			{
				// Only the first check sees the frame's time; later checks in the same frame pass
				// zero, so a timed wait counts down once per frame.
				if (!CheckWait(deltaTime))
				{
					return;
				}
				deltaTime = 0f;
				// Line index before StepLine moves past it, kept for flowLine.
				int line = currentLine;
				// At the block end, an open page is closed first and waits. The following pass
				// finds it closed and steps to the next label, ending the scene when there is
				// none.
				if (!StepLine())
				{
					// ブロックの終わりはページの終わり. 次のブロックへ続ける
					if (EndPage())
					{
						continue;
					}
					if (!labelBlocks.StepLabel(1))
					{
						EndScene(false);
						return;
					}
					StartBlock(labelBlocks);
					continue;
				}
				if (!PlayLine(currentText) || cs2Player.flowManager.GetCurrentFlow() != flow)
				{
					// Records the line of a command that pushed a flow, so Save can replay it; a
					// plain break records -1.
					flowLine = cs2Player.flowManager.GetCurrentFlow() != flow ? line : -1;
					return;
				}
			}
		}

		/// <summary>
		/// 一行を再生する. このフレームを区切るなら false.
		/// </summary>
		bool PlayLine(string line)
		{
			// A blank line closes the page. Reading continues, and the next loop's CheckWait holds
			// on the new Page wait.
			if (line.Length == 0)
			{
				EndPage();
				return true;
			}
			if (line[0] == '@')
			{
				SetName(line.Substring(1).Trim());
				return true;
			}
			if (line[0] == '>')
			{
				// Text lines have string variables replaced before they are shown.
				AddText(GlobalData.Instance.stringVariable.Convert(line.Substring(1)));
				return true;
			}
			var e = new StringEnumerator(line);
			if (IsIfCommand(e))
			{
				// Preset to true so a false condition, which plays no command, keeps reading.
				playing = true;
				PlayIf(e, true);
				return playing;
			}
			return PlayCommand(Split(line));
		}

		bool PlayCommand(string[] tokens)
		{
			if (tokens.Length == 0)
			{
				return true;
			}
			// return is handled here and never looked up in the command table.
			if (tokens[0] == "return")
			{
				Return();
				return true;
			}
			NovelCommandModel model = null;
			NovelMainCommand main = cs2Data.mainCommand;
			// An unknown command is logged and skipped, and reading goes on.
			if (main.TryGetCommand(tokens[0]))
			{
				main.CallCommand(this, tokens, out model);
			}
			else
			{
				DalraDorMain.Instance.Develop.WriteLine("unknown command: " + string.Join(" ", tokens), LogMessageType.Error);
			}
			if (model == null)
			{
				return true;
			}
			labelBlocks.CurrentBlock?.AddFiles(model.Files);
			PlayingModel = model;
			model.Action?.Invoke();
			// An exit status ends the scene and the frame. A break status ends only the frame,
			// with no wait. Otherwise the model's wait, if any, becomes current.
			if (!model.ExitStatus.IsNone)
			{
				EndScene(true);
				return false;
			}
			if (model.WaitStatus.IsBreakStatus())
			{
				return false;
			}
			StartWait(model.WaitStatus);
			return true;
		}

		/// <summary>
		/// シーンを終える. ExitStatus (次のシーンが無い) なら開発ログに残す.
		/// </summary>
		void EndScene(bool nothingScene)
		{
			if (nothingScene)
			{
				DalraDorMain.Instance.Develop.WriteLine("nothing scene: " + labelBlocks.CurrentBlockName, LogMessageType.Warning);
			}
			EndJump();
			// Set after EndJump, which would otherwise reset the mode to Normal.
			cs2Data.GlobalMode.Set(GlobalMode.StatusType.Wait);
			cs2Player.flowManager.PushFlow(Cs2FlowManager.Flow.Sleep);
			cs2Player.Quit();
		}

		//================================================================================
		// 名前と本文
		//================================================================================

		/// <summary>
		/// 名前の行. nametable.csv の名前か番号なら表の名前を出す. "表示＠名前" は＠の前を出す.
		/// </summary>
		void SetName(string name)
		{
			NameTable table = cs2Data.nameTable;
			// A number is looked up by id and other text by name; a negative table number keeps
			// the name as written.
			int no = int.TryParse(name, out int id) ? table.GetTableNo(id) : table.GetTableNo(name);
			if (no >= 0)
			{
				name = table.GetName(no);
			}
			OpenPage();
			ShowName(name);
		}

		void ShowName(string name)
		{
			cs2Data.currentMessageName = name;
			// The full name stays in currentMessageName for the log and save, while the window
			// shows only the part before the mark ("A＠B" shows "A").
			int mark = name.IndexOf("＠");
			cs2Data.messageWindow.SetName(mark >= 0 ? name.Substring(0, mark) : name);
		}

		void AddText(string text)
		{
			OpenPage();
			var window = cs2Data.messageWindow;
			// Each text line of a page is joined to the previous ones with a newline.
			window.SetMessage(window.currentMessage.Length == 0 ? text : window.currentMessage + "\n" + text);
			pageOpen = true;
		}

		/// <summary>
		/// 前のページを送ったあとの最初の名前か本文で、ページを空にする.
		/// </summary>
		void OpenPage()
		{
			if (!newPage)
			{
				return;
			}
			newPage = false;
			cs2Data.messageWindow.SetName("");
			cs2Data.messageWindow.SetMessage("");
			cs2Data.currentMessageName = "";
		}

		/// <summary>
		/// 送ったページの声を忘れる (次のページの声は送るまで VOICE で鳴らし直せる).
		/// </summary>
		void ClearVoice()
		{
			currentVoiceList.Clear();
			IncludingVoice = false;
		}

		/// <summary>
		/// ページの終わり: ログに残し、送りを待つ. 本文が無ければ何もせず false.
		/// </summary>
		bool EndPage()
		{
			if (!pageOpen)
			{
				return false;
			}
			pageOpen = false;
			newPage = true;
			var window = cs2Data.messageWindow;
			// The log records currentLine, which is the line after the closing blank line; log
			// returns aim at this position.
			cs2Data.logInfo.Add(cs2Data.currentMessageName, window.currentMessage, currentVoiceList, labelBlocks.CurrentBlockName, currentLine);
			if (modeJump)
			{
				// During a log return, arrival means reaching the target block at or past the
				// stored line; during a plain jump, it means the first page not yet read.
				bool arrived = returnLabel != null ? labelBlocks.CurrentBlockName == returnLabel && currentLine >= returnLine : !IsReadCurrent();
				if (!arrived)
				{
					ClearVoice();
					// Pages passed during a jump get no wait, and their voices are dropped.
					return true;
				}
				EndJump();
			}
			if (cs2Data.modeAutoNext)
			{
				// In auto mode the wait time is computed from the length of the page's text.
				cs2Player.CalcAutoModeTime(window.currentMessage.Length);
			}
			wait.Set(WaitStatus.StatusType.Page);
			return true;
		}

		//================================================================================
		// 待ち
		//================================================================================

		void StartWait(WaitStatus status)
		{
			if (status.IsNone)
			{
				return;
			}
			// A clone of the model's wait becomes the current one, and waitFrames starts from its
			// WaitTime.
			wait = status.Clone();
			waitFrames = status.WaitTime;
		}

		/// <summary>
		/// 待ちが無いか終わったら true.
		/// </summary>
		bool CheckWait(float deltaTime)
		{
			// Skipping covers both jump mode and the player's skip mode.
			bool skip = modeJump || cs2Player.GetSkipStatus();
			bool done;
			switch (wait.Status)
			{
				case WaitStatus.StatusType.None:
					return true;
				case WaitStatus.StatusType.Page:
				case WaitStatus.StatusType.Key:
					// Key waits share the page input, but only a Page wait marks the page read and
					// clears its voice in Next.
					done = CheckPage(deltaTime, wait.Status == WaitStatus.StatusType.Page);
					break;
				case WaitStatus.StatusType.WaitTime:
					waitFrames -= deltaTime * 60f;
					done = skip || waitFrames <= 0f;
					break;
				case WaitStatus.StatusType.Particle:
					// wait pt [time]: パーティクルが終わるまで (時間があればその時間まで)
					waitFrames -= deltaTime * 60f;
					// A negative WaitTime means no time limit, so only the end of the particles
					// finishes the wait.
					done = skip || !cs2Data.globalMotionManager.IsPlayingParticle() || (wait.WaitTime >= 0f && waitFrames <= 0f);
					break;
				case WaitStatus.StatusType.Effect:
					// Skipping ends one-shot motions at once; full-screen motions are not ended
					// here, so the wait still holds until they finish.
					if (skip)
					{
						SingletonClass<GraphicController>.Instance.TerminateOneshotMotion();
						SingletonClass<PlaneController>.Instance.TerminateOneshotMotion();
						SingletonClass<RelativeStatusController>.Instance.TerminateOneshotMotion();
						SingletonClass<SoundController>.Instance.TerminateOneshotMotion();
					}
					done = SingletonClass<GraphicController>.Instance.IsTerminateOneshotMotion()
						&& SingletonClass<PlaneController>.Instance.IsTerminateOneshotMotion()
						&& SingletonClass<RelativeStatusController>.Instance.IsTerminateOneshotMotion()
						&& !cs2Data.globalMotionManager.IsPlaying();
					break;
				case WaitStatus.StatusType.Se:
					done = skip || !IsSoundPlaying(SoundType.Se);
					break;
				case WaitStatus.StatusType.Pcm:
					done = skip || !IsSoundPlaying(SoundType.Pcm);
					break;
				case WaitStatus.StatusType.TagTick:
					// A tag of the tagged sound counts on its play position; an unknown tag counts from the wait
					waitFrames += deltaTime;
					// Counts on the sound's play position only when the tag name is set and the
					// sound tag finds it.
					bool tagged = !string.IsNullOrEmpty(cs2Data.waitPcmTagName) && cs2Data.soundTag.FindTag(cs2Data.waitPcmTagName, -1f) >= 0f;
					done = skip || (tagged ? SingletonClass<SoundController>.Instance.GetElapsedTime() : waitFrames) >= cs2Data.waitPcmTagTime;
					break;
				default:
					done = true;
					break;
			}
			if (done)
			{
				// Clearing here makes later lines in this frame see no wait.
				wait.Clear();
			}
			return done;
		}

		/// <summary>
		/// wait se N / wait pcm N: スロット N (-1 は全部) が鳴っているか.
		/// </summary>
		bool IsSoundPlaying(SoundType type)
		{
			var sound = SingletonClass<SoundController>.Instance;
			// Param[0] picks the slot; a missing or non-numeric value checks every slot of the
			// type.
			int no = wait.Param != null && int.TryParse(wait.Param[0], out int n) ? n : -1;
			return no < 0 ? sound.CommandIsPlay(type) : sound.CommandIsPlay(type.NameString() + " " + no);
		}

		/// <summary>
		/// ページ送りとキー待ち. スキップ、オート、クリックやキーで送る.
		/// </summary>
		bool CheckPage(float deltaTime, bool page)
		{
			var text = ConfigData.Instance.Text;
			// Skip mode advances without input, except that read skip stops on an unread Page wait
			// unless unread skipping is enabled or the skip input is held.
			if (cs2Player.GetSkipStatus())
			{
				// 既読スキップは未読で止まる (キーを押している間は止まらない)
				if (page && cs2Data.modeReadSkip && !IsReadCurrent() && !text.EnableSkipUnreadMessage && !cs2Player.InputIsSkip())
				{
					cs2Player.ChangePlayMode(Cs2Player.PlayMode.Normal);
					return false;
				}
				return Next(page);
			}
			if (cs2Data.modeAutoNext)
			{
				if (cs2Player.InputCancelAuto())
				{
					cs2Player.ChangePlayMode(Cs2Player.PlayMode.Normal);
					return false;
				}
				cs2Data.remainAutoTime -= deltaTime;
				// With WaitPcmAtAuto, auto advance also holds while this page's voice is playing.
				bool voice = text.WaitPcmAtAuto && IncludingVoice && SingletonClass<SoundController>.Instance.CommandIsPlay(SoundType.Pcm);
				if (cs2Data.remainAutoTime <= 0f && !voice)
				{
					return Next(page);
				}
			}
			if (cs2Data.modeReadSkip && cs2Player.InputCancelSkip())
			{
				cs2Player.ChangePlayMode(Cs2Player.PlayMode.Normal);
				return false;
			}
			// At most one advance per frame, since inputUsed is reset only at the start of Update.
			if (inputUsed || !cs2Player.InputIsNext())
			{
				return false;
			}
			cs2Player.PressNext();
			// inputUsed takes whether PressNext left the press valid, and preInput is cleared so
			// the press counts once.
			inputUsed = cs2Player.preInput;
			cs2Player.preInput = false;
			return inputUsed && Next(page);
		}

		/// <summary>
		/// ページを送る: 既読にし、声を止める設定なら止める.
		/// </summary>
		bool Next(bool page)
		{
			if (page)
			{
				ClearVoice();
				IncrementReadInformation();
				if (ConfigData.Instance.Text.StopPcmNextMessage)
				{
					// With StopPcmNextMessage set, every voice slot is cleared when a page is
					// advanced.
					SingletonClass<SoundController>.Instance.CommandClearAll(SoundType.Pcm);
				}
			}
			return true;
		}

		//================================================================================
		// ジャンプ
		//================================================================================

		/// <summary>
		/// 未読の位置まで飛ばし始める. 画面と音は飛ばし終えてから整える.
		/// </summary>
		public void StartJump()
		{
			modeJump = true;
			returnLabel = null;
			// The pending wait is dropped, so reading resumes at once.
			wait.Clear();
			cs2Data.GlobalMode.Set(GlobalMode.StatusType.Jump);
			// Remembers the window's current display so EndJump can restore it through
			// ApplyPreShow.
			cs2Data.messageWindow.PreShow(cs2Data.messageWindow.isDisplay);
		}

		/// <summary>
		/// ラベルの頭から、ログの位置 (ブロック名と行) まで飛ばす.
		/// </summary>
		public bool StartLogReturn(string startLabel, string label, int line)
		{
			if (!LoadScene(startLabel))
			{
				return false;
			}
			StartJump();
			// StartJump has just set Jump; LogReturn replaces it, so this must come after.
			cs2Data.GlobalMode.Set(GlobalMode.StatusType.LogReturn);
			// Reading restarts from the start label, so old return points no longer apply.
			callStack.Clear();
			returnLabel = label;
			returnLine = line;
			return true;
		}

		/// <summary>
		/// 飛ばし終える. 止めた位置の絵と音を出し、ウインドウを飛ばす前の指定に戻す.
		/// </summary>
		public void EndJump()
		{
			if (!modeJump)
			{
				return;
			}
			modeJump = false;
			returnLabel = null;
			cs2Data.GlobalMode.Set(GlobalMode.StatusType.Normal);
			// Graphics and sound held back during the jump are brought up to date at the position
			// where it stopped.
			cs2Player.UpdateGraphic();
			cs2Player.UpdateSound();
			cs2Data.messageWindow.ApplyPreShow();
		}
	}
}
