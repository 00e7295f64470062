/*
 * Runs one FeScript task as a list of execution frames, where the last frame is the one that
 * executes. Start creates the background button and every object defined by the lines at the top
 * of the first block, initialises those objects and pushes the main frame. Each Play first
 * advances motions and objects, tidies finished child tasks and updates buttons. It then runs
 * lines from the last frame until a wait, a break, the line limit or an exit code stops it. Calls
 * are pushed on top. Handlers are inserted below earlier queued handlers so they run in call
 * order. Variables, if/else state and child tasks are shared through the player's fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using DalraDor.AddOn;
using DalraDor.Config;
using DalraDor.Develop;
using DalraDor.Script;
using DalraDor.Value;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// FeScript を一つ実行する. 最初のブロックの先頭のオブジェクト定義を作ってから、行を順に実行する.
	/// 行は命令 (FeScriptMainCommand)、"オブジェクト名 サブコマンド …" (FeScriptObjectCommand)、
	/// 定義 ("型 名前[数] 列…" と "=名前 値…")、空行 (wait と同じ) のどれか.
	/// ブロックの終わりで呼び出し (call、ハンドラ) から戻り、本筋はハンドラを待って止まる.
	/// </summary>
	public class FeScriptPlayer
	{
		//	一つの実行位置 (本筋、call、ハンドラ)
		class Frame
		{
			/// <summary>
			/// The block whose lines this frame runs, and the index of the next line to run.
			/// </summary>
			public LabelBlocks.Block block;
			public int line;
			//	ハンドラ (とその中の call) か、ハンドラの初めの位置か
			public bool handler;
			/// <summary>
			/// Marks the first frame of a handler. Leaving a handler removes this frame and every
			/// frame above it.
			/// </summary>
			public bool root;
			//	ハンドラのオブジェクトの番号 (始めるときに変数 0 に置く)
			public int dim = -1;
			/// <summary>
			/// A clone of the status that stopped this frame; null while the frame can run.
			/// </summary>
			public WaitStatus wait;
			/// <summary>
			/// Frames left for a time wait, reduced at 60 per second of deltaTime. It can go below
			/// zero, and the overrun becomes deltaFrameCount.
			/// </summary>
			public float waitFrames;
		}

		//	一フレームに実行する行の上限 (待ちの無いループで止まらないように)
		const int MaxLinesPerPass = 10000;

		static readonly char[] Separator = { ' ', '\t' };

		public ScriptTask scriptTask { get; private set; }
		public FeScriptObjectManager objectManager { get; private set; }
		public FeScriptButtonManager fesButtonManager { get; private set; }
		public CsLayerSet fesLayerSet { get; private set; }
		public SystemData.ReferenceVram referenceVram { get; private set; } = SystemData.ReferenceVram.Game;
		public ImageRegistTable imageRegistTable { get; set; }
		public KeySkipStatus KeySkipStatus { get; } = new KeySkipStatus();

		//	全画面の背景ボタンの名前
		public string nameBackGroundButton { get; } = "_bgbutton_";

		//	子のタスク (execfes の FeScript は並んで動き、execkcs のシーンの間はこちらが止まる)
		public ScriptTask childScriptTask { get; set; }
		public AddOnGameObject childGameObject { get; set; }

		//	もう一度実行する (decode)
		public bool playOneMore;
		//	音声の設定を反映して保存する (setsndconfex)
		public bool updateSoundConfig;
		//	時間待ちの超過分 (フレーム、0 以下). 次の時間待ちに足す
		public int deltaFrameCount;
		public Stopwatch DebugTime { get; } = new Stopwatch();

		private ImageFileManager imageFileManager = new ImageFileManager();
		private FeScriptIfElseStateManager ifElseState;
		private List<Frame> frames = new List<Frame>();
		private Frame runFrame;
		private int runLine;
		private bool enterElse;
		private bool leaveHandler;
		private int bgButtonPriority;
		/// <summary>
		/// Values for variables 0 and up. They are written at Start and again before the first
		/// pass, then cleared.
		/// </summary>
		private int[] initializeVariable;
		private bool started;
		private bool disposed;

		public FeScriptPlayer(ScriptTask task)
		{
			scriptTask = task;
			objectManager = new FeScriptObjectManager(this);
			fesButtonManager = new FeScriptButtonManager();
		}

		//================================================================================
		// 起動と終了
		//================================================================================

		/// <summary>
		/// 使う VRAM と背景ボタンの優先度 (このスクリプトのボタンの基準) を決める.
		/// </summary>
		public void Initialize(SystemData.ReferenceVram vram, int bgButtonPriority)
		{
			referenceVram = vram;
			this.bgButtonPriority = bgButtonPriority;
			fesButtonManager.BasePriority = bgButtonPriority;
			// Buttons of this player take the background button's priority as their base.
			fesLayerSet = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultFesLayerSet;
		}

		/// <summary>
		/// Start で変数 0 から順に置く値.
		/// </summary>
		public void SetInitializeVariable(int[] variable)
		{
			initializeVariable = variable;
		}

		/// <summary>
		/// 背景ボタンと最初のブロックの定義を作って初期化し、最初の命令から実行を始める.
		/// </summary>
		public void Start()
		{
			var blocks = scriptTask.LabelBlocks;
			// Start runs only once, and nothing starts when the task has no label blocks.
			if (started || blocks == null)
			{
				return;
			}
			started = true;
			DebugTime.Restart();
			// Without an earlier Initialize call, the defaults apply: Game VRAM and background
			// priority 0.
			if (fesLayerSet == null)
			{
				Initialize(referenceVram, bgButtonPriority);
			}
			PutInitializeVariable();
			ifElseState = new FeScriptIfElseStateManager(blocks);

			// The background button is created before the definition lines are read.
			objectManager.CreateObject(FeScriptObject.ObjectType._BGBUTTON_, nameBackGroundButton, 1);
			var head = blocks.CurrentBlock;
			int line = 0;
			// Definition lines are read from the top of the first block until Define rejects a
			// line. The main frame starts at that line, and definitions further down are skipped
			// by Exec.
			while (line < head.Lines.Count && Define(Split(head.Lines[line])))
			{
				line++;
			}
			// Objects are initialised only after all definition and '=' parameter lines have been
			// read.
			objectManager.InitializeObject();
			frames.Add(new Frame { block = head, line = line });
		}

		public void Dispose()
		{
			if (disposed)
			{
				return;
			}
			disposed = true;
			// Children are ended before this player's objects, buttons and images are released.
			// The disposed flag makes a second call do nothing.
			ExitChildFesTask();
			ExitChildKcsTask();
			objectManager.DeleteAllObject();
			fesButtonManager.Dispose();
			imageFileManager.ReleaseAll();
			frames.Clear();
		}

		//================================================================================
		// 毎フレーム
		//================================================================================

		public void Play(float deltaTime)
		{
			if (!started || disposed)
			{
				return;
			}
			//	動きで終わった (isDestroy) ものは同じフレームの Update で外す. 次の行が同じ名前で作れるように
			objectManager.PlayMotion(deltaTime);
			objectManager.Update(deltaTime);

			//	終わった子を片付ける. シーンの子の間はこちらの入力と行が止まる
			if (childScriptTask != null && (childScriptTask.IsEnd || childScriptTask.ExitCode != -1))
			{
				//	子の FeScript の終了の求め (-2) は親が受け継ぐ
				if (childScriptTask is TaskFeScript && childScriptTask.ExitCode == -2)
				{
					scriptTask.SetExitCode(-2);
				}
				childScriptTask.EndTask();
				childScriptTask = null;
			}
			// Only a child that is not a FeScript (a scene) pauses this player; a child FeScript
			// runs beside it.
			bool delegated = childScriptTask != null && !(childScriptTask is TaskFeScript);
			// Buttons are also turned off once an exit code is set. The early return that follows
			// then skips all waits and lines for this frame.
			fesButtonManager.IsActive = !delegated && scriptTask.ExitCode == -1;
			fesButtonManager.Update();
			if (!fesButtonManager.IsActive)
			{
				return;
			}

			foreach (var frame in frames)
			{
				if (frame.wait != null)
				{
					// Every waiting frame counts down, not only the top one. For example,
					// deltaTime 0.05 removes 3 frames.
					frame.waitFrames -= deltaTime * 60f;
				}
			}
			//	起動時の値は最初のパスの前にもう一度置く (起動した親のハンドラが $0 を書き直すため)
			if (initializeVariable != null)
			{
				PutInitializeVariable();
				initializeVariable = null;
			}
			RunPass();
			// A command that sets playOneMore runs another full pass in the same frame. Repeats
			// stop once an exit code is set.
			while (playOneMore && scriptTask.ExitCode == -1)
			{
				playOneMore = false;
				RunPass();
			}

			if (updateSoundConfig)
			{
				updateSoundConfig = false;
				AudioManager.Instance.ApplyConfigVolume();
				ConfigData.Instance.Sound.Save();
			}
		}

		//	起動時の値を小さい番号の変数に置く
		void PutInitializeVariable()
		{
			// Index i goes straight to variable number i, which lives in the same global integer
			// variables.
			for (int i = 0; initializeVariable != null && i < initializeVariable.Length; i++)
			{
				SetLocalVariable(i, initializeVariable[i]);
			}
		}

		//	待ちで止まるか、Break か、行が尽きるまで実行する
		void RunPass()
		{
			// Each iteration runs at most one line or drops one frame. A pass ends after 10000
			// iterations, when no frames remain, or when an exit code is set.
			for (int count = 0; count < MaxLinesPerPass && frames.Count > 0 && scriptTask.ExitCode == -1; count++)
			{
				// Only the last frame runs; frames below it wait until the ones above are gone.
				var frame = frames[frames.Count - 1];
				if (frame.wait != null && !IsWaitEnd(frame))
				{
					return;
				}
				frame.wait = null;
				// At the end of its block, a call or handler frame is dropped so the frame below
				// resumes; the main frame simply ends.
				if (frame.line >= frame.block.Lines.Count)
				{
					//	呼び出しは戻り、本筋は止まる
					frames.Remove(frame);
					continue;
				}
				runFrame = frame;
				// dim is written to variable 0 when the handler first runs, not when it is queued,
				// so queued handlers each see their own index.
				if (frame.dim >= 0)
				{
					SetLocalVariable(0, frame.dim);
					frame.dim = -1;
				}
				// The line index advances before Exec, so a jump or if/else seek that sets
				// frame.line is not undone afterwards.
				runLine = frame.line++;
				var status = Exec(frame.block.Lines[runLine]);
				if (leaveHandler)
				{
					//	ハンドラの中の next: ハンドラを終えて本筋が移った先へ
					leaveHandler = false;
					int root = frames.FindLastIndex(f => f.root);
					// Removes the handler's root frame and every call above it. The frame below
					// the handler, which the jump already moved, then runs.
					frames.RemoveRange(root, frames.Count - root);
					continue;
				}
				//	Break か、シーンに任せたら (execkcs) このパスを終える
				if (status.Status == WaitStatus.StatusType.Break || (childScriptTask != null && !(childScriptTask is TaskFeScript)))
				{
					return;
				}
				// Any other non-empty status becomes this frame's wait. Only WaitTime carries a
				// frame count; other waits start at 0.
				if (!status.IsNone)
				{
					var wait = (WaitStatus)status.Clone();
					frame.wait = wait;
					frame.waitFrames = wait.Status == WaitStatus.StatusType.WaitTime ? wait.WaitTime : 0f;
				}
			}
		}

		bool IsWaitEnd(Frame frame)
		{
			var wait = frame.wait;
			// A skip ends any kind of wait at once, finishes the motions the wait lists and drops
			// the time overrun.
			if (KeySkipStatus.IsSkip())
			{
				objectManager.TerminateMotion(wait.Objects);
				deltaFrameCount = 0;
				return true;
			}
			switch (wait.Status)
			{
				case WaitStatus.StatusType.WaitTime:
					if (frame.waitFrames > 0f)
					{
						return false;
					}
					//	超過分を次の時間待ちで取り戻す
					deltaFrameCount = (int)frame.waitFrames;
					return true;
				case WaitStatus.StatusType.Effect:
					// Without an object list, the wait lasts while any motion in the manager runs;
					// with a list, only those objects count.
					if (wait.Objects == null)
					{
						return !objectManager.IsExecMotion();
					}
					return !wait.Objects.Exists(obj => obj.IsExecMotion());
			}
			// Other status types end immediately.
			return true;
		}

		//================================================================================
		// 行
		//================================================================================

		static string[] Split(string line)
		{
			// Splits on spaces and tabs and drops empty entries, so runs of blanks count as one
			// separator.
			return line.Split(Separator, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// 一行を実行する. if の中の命令 ("if 条件 next tag") もここを通る.
		/// </summary>
		public WaitStatus PlayCommand(string line)
		{
			return Exec(line);
		}

		WaitStatus Exec(string line)
		{
			var param = Split(line);
			if (param.Length == 0)
			{
				// A blank line returns an Effect wait, the same as a plain wait.
				return new WaitStatus(WaitStatus.StatusType.Effect);
			}
			var main = FeScriptMainCommand.Instance;
			// Main commands are tried first, so a first word that is a main command never reaches
			// the object commands.
			if (main.TryGetCommand(param[0]))
			{
				return main.PlayCommand(this, param);
			}
			var objects = FindObjects(param[0]);
			var objectCommand = FeScriptObjectCommand.Instance;
			// Object commands need existing objects named by the first word and a known
			// sub-command as the second. The object name is dropped before the words are passed
			// on.
			if (objects != null && param.Length >= 2 && objectCommand.TryGetCommand(param[1]))
			{
				var subParam = new string[param.Length - 1];
				Array.Copy(param, 1, subParam, 0, subParam.Length);
				return objectCommand.PlayCommand(this, objects, subParam);
			}
			//	定義は始めに作ってある
			if (IsDefinition(param))
			{
				return new WaitStatus();
			}
			// An unknown line is logged with its block name and skipped without waiting.
			DalraDorMain.Instance.Develop.WriteLine(string.Format("FeScript {0}: unknown command: {1}", runFrame?.block.Name, line), LogMessageType.Error);
			return new WaitStatus();
		}

		//	定義の行 ("=名前 値…" か、大文字の型名の行)
		static bool IsDefinition(string[] param)
		{
			// A leading '=' marks a parameter line. Other definitions need two or more words and a
			// first word made only of upper-case letters, digits and underscores, such as "PLANE
			// back".
			if (param[0][0] == '=')
			{
				return true;
			}
			if (param.Length < 2)
			{
				return false;
			}
			foreach (char c in param[0])
			{
				if (!char.IsUpper(c) && !char.IsDigit(c) && c != '_')
				{
					return false;
				}
			}
			return true;
		}

		//	定義を作る. 定義の行でなければ false
		bool Define(string[] param)
		{
			if (param.Length == 0)
			{
				// Blank lines count as definitions, so they do not end the definition section.
				return true;
			}
			if (param[0][0] == '=')
			{
				var values = new string[param.Length - 1];
				Array.Copy(param, 1, values, 0, values.Length);
				// The remaining words become values for the object named after the '='.
				objectManager.SetInitializeParam(param[0].Substring(1), values);
				return true;
			}
			// The definition section ends when the line is not a definition or the object cannot
			// be created.
			if (!IsDefinition(param) || !objectManager.CreateObject(param[0], param[1]))
			{
				return false;
			}
			// The words after the type and name are passed to the manager as the object's heads.
			var head = new string[param.Length - 2];
			Array.Copy(param, 2, head, 0, head.Length);
			objectManager.SetInitializeObjectHead(head);
			return true;
		}

		//================================================================================
		// 流れ
		//================================================================================

		/// <summary>
		/// if の結果. 偽なら対応する else か endif の行へ移る.
		/// </summary>
		public void SeekIf(bool result)
		{
			if (result)
			{
				return;
			}
			// GetNext gives the line of the matching else or endif. A negative result leaves the
			// flow where it is.
			int next = ifElseState.GetNext(runFrame.block.Name, runLine);
			if (next < 0)
			{
				return;
			}
			runFrame.line = next;
			//	else の行から else の中へ入る
			enterElse = next < runFrame.block.Lines.Count && Split(runFrame.block.Lines[next]) is var words
				&& words.Length > 0 && words[0] == "else";
		}

		/// <summary>
		/// else の行. if が偽で来たなら false (else の中を実行)、if の中から来たなら endif へ移って true.
		/// </summary>
		public bool SeekElse()
		{
			// enterElse is used up by one else line. Jumps and ResetIfElseCondition also clear it.
			if (enterElse)
			{
				enterElse = false;
				return false;
			}
			// Reaching else from inside the if body skips to the matching endif.
			int next = ifElseState.GetNext(runFrame.block.Name, runLine);
			if (next >= 0)
			{
				runFrame.line = next;
			}
			return true;
		}

		public void ResetIfElseCondition()
		{
			enterElse = false;
		}

		LabelBlocks.Block FindBlock(string label)
		{
			var block = scriptTask.LabelBlocks[label];
			// A missing label is logged, and callers then do nothing.
			if (block == null)
			{
				DalraDorMain.Instance.Develop.WriteLine("FeScript: no label " + label, LogMessageType.Error);
			}
			return block;
		}

		/// <summary>
		/// ラベルへ移る. ハンドラの中からは本筋を移し、ハンドラは Break で終わる.
		/// </summary>
		public void JumpCurrentTag(string label)
		{
			var block = FindBlock(label);
			if (block == null)
			{
				return;
			}
			var frame = runFrame;
			// From inside a handler, the jump moves the frame just below the lowest handler, and
			// RunPass removes the handler frames after this line.
			if (InHandler())
			{
				leaveHandler = true;
				int index = HandlerBase() - 1;
				if (index < 0)
				{
					//	本筋が終わっていれば作り直す
					frames.Insert(0, new Frame());
					index = 0;
				}
				frame = frames[index];
			}
			frame.block = block;
			frame.line = 0;
			// Clearing the pending wait lets the moved frame start its new block on the next
			// iteration.
			frame.wait = null;
			// enterElse is reset because the if that set it is left behind.
			enterElse = false;
		}

		/// <summary>
		/// ラベルを呼ぶ. ブロックの終わりか break で戻る.
		/// </summary>
		public void CallTag(string label, FeScriptObject obj)
		{
			var block = FindBlock(label);
			if (block != null)
			{
				// A call made inside a handler is also marked as a handler, so a jump from inside
				// it leaves the whole handler.
				frames.Add(new Frame { block = block, handler = InHandler() });
			}
		}

		/// <summary>
		/// オブジェクトのハンドラ ("名前.FOCUS" など) を呼ばれた順に実行する. 無ければ何もしない.
		/// ハンドラが始まるとき、変数 0 にオブジェクトの配列の番号を置く.
		/// </summary>
		public void CallHandler(string label, FeScriptObject obj, int dim, object extra = null)
		{
			var block = scriptTask.LabelBlocks?[label];
			if (block == null || disposed)
			{
				return;
			}
			// For example, frames [main, H1] become [main, H2, H1], so H1 finishes before H2
			// starts.
			frames.Insert(HandlerBase(), new Frame { block = block, handler = true, root = true, dim = dim });
		}

		public bool InHandler()
		{
			return runFrame != null && runFrame.handler;
		}

		//	一番下のハンドラの位置 (無ければ frames.Count)
		int HandlerBase()
		{
			int index = frames.FindIndex(f => f.handler);
			return index < 0 ? frames.Count : index;
		}

		/// <summary>
		/// 今の呼び出しから戻る. 本筋なら止まる.
		/// </summary>
		public void PopCurrent()
		{
			if (runFrame != null)
			{
				frames.Remove(runFrame);
			}
		}

		public void ResetFrameCounter()
		{
			// Drops the time-wait overrun, so the next time wait starts without catching up.
			deltaFrameCount = 0;
			DebugTime.Restart();
		}

		//================================================================================
		// オブジェクトと画像
		//================================================================================

		public List<FeScriptObject> FindObjects(string name)
		{
			return objectManager.GetObjects(name);
		}

		public int GetBGButtonPriority()
		{
			return bgButtonPriority;
		}

		public AtxImage GetImage(string file)
		{
			return imageFileManager.ReadAtxImage(file);
		}

		/// <summary>
		/// 画像の属性 id の位置. 無ければ (0, 0).
		/// </summary>
		public Vector2 GetImagePos(string file, int id)
		{
			var attr = GetImageAttribute(file, id);
			return attr == null ? Vector2.zero : new Vector2(attr.x, attr.y);
		}

		public Vector2 GetImageSize(string file, int id)
		{
			var attr = GetImageAttribute(file, id);
			return attr == null ? Vector2.zero : new Vector2(attr.width, attr.height);
		}

		LayoutInfo.AttributeInfo GetImageAttribute(string file, int id)
		{
			var image = GetImage(file);
			// Looks up the first attribute with the given id. A missing image or id gives null,
			// which the callers turn into (0, 0).
			return image?.layoutInfo.Attribute.Find(a => a.id == id);
		}

		/// <summary>
		/// 参照番号 (referenceId) の画像. 無ければ null.
		/// </summary>
		public CsGraphic GetReferenceGraphic(int id)
		{
			// Scans every graphic and returns the first whose reference id matches.
			foreach (var graphic in KeyManager<GraphicManager, CsGraphic>.Instance.Values)
			{
				if (graphic != null && graphic.referenceId == id)
				{
					return graphic;
				}
			}
			return null;
		}

		//================================================================================
		// 変数
		//================================================================================

		public void SetGlobalVariable(int no, int value)
		{
			VariableData.Instance.Data.IntVariable[no] = value;
		}

		public int GetGlobalVariable(int no)
		{
			return VariableData.Instance.Data.IntVariable[no];
		}

		/// <summary>
		/// FeScript の変数は一つの組で、ローカル変数は小さい番号 (ハンドラの番号、起動時の値).
		/// </summary>
		public void SetLocalVariable(int no, int value)
		{
			SetGlobalVariable(no, value);
		}

		//================================================================================
		// 子のタスク
		//================================================================================

		/// <summary>
		/// execfes の前に、終わった子を片付ける. 動いている子はそのまま残る.
		/// </summary>
		public void BoolChildFeScript(string script, int[] variable)
		{
			// A finished child is ended first. A FeScript child that is still running is only
			// logged and kept.
			if (childScriptTask != null && (childScriptTask.IsEnd || childScriptTask.ExitCode != -1))
			{
				childScriptTask.EndTask();
				childScriptTask = null;
			}
			if (childScriptTask is TaskFeScript)
			{
				DalraDorMain.Instance.Develop.WriteLine("execfes: a child FeScript still runs: " + script);
			}
		}

		//	execfes で子になった FeScript の準備
		public void StartChild(TaskFeScript task)
		{
			// The child's buttons get a base priority 100 higher than this player's. Start runs
			// immediately after Initialize.
			task.fesPlayer.Initialize(referenceVram, bgButtonPriority + 100);
			task.fesPlayer.Start();
		}

		public void ExitChildFesTask()
		{
			if (childScriptTask is TaskFeScript)
			{
				childScriptTask.EndTask();
				childScriptTask = null;
			}
		}

		public void ExitChildKcsTask()
		{
			// Only a scene child is ended here; a FeScript child is left to ExitChildFesTask.
			if (childScriptTask != null && !(childScriptTask is TaskFeScript))
			{
				childScriptTask.EndTask();
				childScriptTask = null;
			}
		}

		//================================================================================
		// そのほか
		//================================================================================

		/// <summary>
		/// メッセージボックス. 画面のダイアログは無いので開発ログに出す.
		/// </summary>
		public void MessageBox(int type, int style, string message, string title)
		{
			DalraDorMain.Instance.Develop.WriteLine(string.Format("[{0}] {1} (type {2}, style {3})", title, message, type, style));
		}

		/// <summary>
		/// カーソルの自動移動を戻す: フォーカスを外し、カーソルの下のボタンからやり直す.
		/// </summary>
		public void RestoreCursorPosition()
		{
			fesButtonManager.Reset();
		}

		/// <summary>
		/// setconf の後: 設定を保存する.
		/// </summary>
		public void UpdateConfig()
		{
			ConfigData.Instance.Save();
		}
	}
}
