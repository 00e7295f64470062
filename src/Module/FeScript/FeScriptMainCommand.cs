/*
 * Maps the command words of the FeScript language to handler methods and implements those handlers
 * for the script player. _Initialize fills FeScriptCommands with name-to-method pairs; each
 * handler receives the running FeScriptPlayer, an object list and the parsed CommandParam, whose
 * arguments start at index 1 after the command word. Handlers act through the player (global
 * variables, child script tasks, buttons, objects) and through shared singletons such as
 * VariableData, GlobalData, ConfigData and the DalraDor2 module's save manager. Each handler
 * returns a WaitStatus: emptyWaitStatus to go on, Break to stop the current run, or a waiting
 * status from wait. Some commands rely on an earlier one: cgreg_t and cgregnum read the table
 * cgreg_init loads, endfes and endkcs end children started by execfes and execkcs, and
 * exitgameobject ends what execgameobject started.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using DalraDor.File;
using DalraDor.Script;
using DalraDor.Value;
using DalraDor.Config;
using DalraDor.Module.DalraDor2;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// FeScriptのメインコマンド
	/// </summary>
	public class FeScriptMainCommand : FeScriptCommandTable<FeScriptMainCommand>
	{
		/// <summary>
		/// Runs the base initialization first and then assigns a brand-new table, so whatever
		/// FeScriptCommands held before is replaced, not merged. The collection initializer calls
		/// Dictionary.Add for each pair, so listing a key twice throws ArgumentException as soon as
		/// the table is built.
		/// </summary>
		protected override void _Initialize()
		{
			base._Initialize();

			// The dictionary uses the default string comparer, so a key matches only with exact
			// case and spelling; to_number, for example, is reached only through the key
			// Command_to_number.
			this.FeScriptCommands = new Dictionary<string, FeScriptCommandDelegate>()
			{
				{ "if", Command_if },
				{ "else", Command_else },
				{ "endif", Command_endif },
				{ "wait", Command_wait },
				{ "next", Command_next },
				{ "keyskip", Command_keyskip },
				{ "exit", Command_exit },
				{ "execfes", Command_execfes },
				{ "endfes", Command_endfes },
				{ "reset_frame", Command_reset_frame },
				{ "baseimg", Command_baseimg },
				{ "execkcs", Command_execkcs },
				{ "endkcs", Command_endkcs },
				{ "cgreg_init", Command_cgreg_init },
				{ "cgreg", Command_cgreg },
				{ "cgreg_t", Command_cgreg_t },
				{ "cgregnum", Command_cgregnum },
				{ "cgregmax", Command_cgregmax },
				{ "cgregtbl", Command_cgregtbl },
				{ "saveexist", Command_saveexist },
				{ "call", Command_call },
				{ "datasave", Command_datasave },
				{ "config_open", Command_config_open },
				{ "automove", Command_automove },
				{ "restoremove", Command_restoremove },
				{ "react", Command_react },
				{ "checktitle", Command_checktitle },
				{ "break", Command_break },
				{ "config", Command_config },
				{ "rand", Command_rand },
				{ "randtbl", Command_randtbl },
				{ "basebtnpri", Command_basebtnpri },
				{ "send", Command_send },
				{ "fileexist", Command_fileexist },
				{ "sysvoice", Command_sysvoice },
				{ "strvar", Command_strvar },
				{ "setstbl", Command_setstbl },
				{ "getstbl", Command_getstbl },
				{ "getconf", Command_getconf },
				{ "setconf", Command_setconf },
				{ "resetactive", Command_resetactive },
				{ "result", Command_result },
				{ "deletebgbutton", Command_deletebgbutton },
				{ "rettitle", Command_rettitle },
				{ "opensite", Command_opensite },
				{ "clipboard", Command_clipboard },
				{ "savedelete", Command_savedelete },
				{ "saveexchg", Command_saveexchg },
				{ "savecopy", Command_savecopy },
				{ "getweek", Command_getweek },
				{ "newsave", Command_newsave },
				{ "lockactive", Command_lockactive },
				{ "decode", Command_decode },
				{ "input_text", Command_input_text },
				{ "saveapend_str", Command_saveapend_str },
				{ "saveget_str", Command_saveget_str },
				{ "messagebox", Command_messagebox },
				{ "messagebox8", Command_messagebox8 },
				{ "setexvar", Command_setexvar },
				{ "getexvar", Command_getexvar },
				{ "debug", Command_debug },
				{ "dbgtime", Command_dbgtime },
				{ "maketask", Command_maketask },
				{ "deletetask", Command_deletetask },
				{ "fontcom", Command_fontcom },
				{ "sendbtn", Command_sendbtn },
				{ "rdraw", Command_rdraw },
				{ "rwipe", Command_rwipe },
				{ "xchgcursor", Command_xchgcursor },
				{ "force_redraw", Command_force_redraw },
				{ "wndmenu", Command_wndmenu },
				{ "baseimg_pri", Command_baseimg_pri },
				{ "wbreak", Command_wbreak },
				{ "dic_find", Command_dic_find },
				{ "dic_appear", Command_dic_appear },
				{ "dic_title", Command_dic_title },
				{ "dic_ind", Command_dic_ind },
				{ "dic_max_appear", Command_dic_max_appear },
				{ "dic_update", Command_dic_update },
				{ "dic_update_clear", Command_dic_update_clear },
				{ "dic_id", Command_dic_id },
				{ "dbgstr", Command_dbgstr },
				{ "dbgstru8", Command_dbgstru8 },
				{ "bitcount", Command_bitcount },
				{ "btnsimulate", Command_btnsimulate },
				{ "automoveex", Command_automoveex},
				{ "rwmos", Command_rwmos},
				{ "rfmos", Command_rfmos},
				{ "sortsave", Command_sortsave },
				{ "sortsave2", Command_sortsave2 },
				{ "enablebgbutton", Command_enablebgbutton },
				{ "fps_enable", Command_fps_enable },
				{ "fps_get", Command_fps_get },
				{ "vram_get", Command_vram_get },
				{ "isdebug", Command_isdebug },
				{ "_redirect", Command__redirect },
				{ "_redirect_erase", Command__redirect_erase },
				{ "_redirect_clear", Command__redirect_clear },
				{ "gettime", Command_gettime },
				{ "touch_kill", Command_touch_kill },
				{ "touch_enable", Command_touch_enable },
				{ "check_install", Command_check_install },
				{ "exit_boot", Command_exit_boot },
				{ "strcmp", Command_strcmp },
				{ "getsndconfex", Command_getsndconfex },
				{ "setsndconfex", Command_setsndconfex },
				{ "sysvoiceex", Command_sysvoiceex },
				{ "psversion", Command_psversion },
				{ "cursormove", Command_cursormove},
				{ "opensiteenc", Command_opensiteenc },
				{ "saveget_date", Command_saveget_date },
				{ "inputdevice", Command_inputdevice },
				{ "replacespace", Command_replacespace },

				{ "steam_init", Command_steam_init },
				{ "steam_achievement", Command_steam_achievement},
				{ "steam_achievement_reset", Command_steam_achievement_reset},
				{ "steam_isbroadcast", Command_steam_isbroadcast },
				{ "steam_isenable", Command_steam_isenable},
				{ "steam_enablescreenshot", Command_steam_enablescreenshot},

				{ "cgreg_getlist", Command_cgreg_getlist},
				{ "clearstrvar", Command_clearstrvar},
				{ "strvar_beta", Command_strvar_beta},

				{"tts_setting", Command_tts_setting},

				{ "Command_to_number", Command_to_number },

				{ "execjs", Command_execjs },
				{ "endjs", Command_endjs },
				{ "calljs", Command_calljs },

				{ "m2_getconf", Command_m2_getconf },
				{ "m2_setconf", Command_m2_setconf },
				{ "m2_resetview", Command_m2_resetview },
				{ "m2_waiteff", Command_m2_waiteff },

				{ "execgameobject", Command_execgameobject },
				{ "exitgameobject", Command_exitgameobject },

			};
		}

		/// <summary>
		/// if文
		/// </summary>
		public WaitStatus Command_if(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// A bare if with no condition token returns at once and leaves the player's if/else
			// state untouched.
			if (param.Length <= 1) return emptyWaitStatus;

			// The condition counts as false unless the expression both evaluates and gives a true
			// bool or a non-zero int, so an expression that fails or yields another type takes the
			// false branch.
			bool result = false;
			string anyValue;
			if (VariableData.Instance.CalcExpression(param.GetString(1), out anyValue))
			{
				bool value;
				// A bool result is used as it stands; an int is tried only when the result is not
				// a bool, so 0 is false and 5 is true.
				if (VariableData.Instance.ResultValue.GetBool(out value))
				{
					result = value;
				}
				else
				{
					int intValue;
					if (VariableData.Instance.ResultValue.GetInt(out intValue))
					{
						result = (intValue != 0);
					}
				}
			}

			if(result)
			{
				// Tokens after the condition form a one-line body: for the tokens if, c, wait, 30
				// the body is wait 30, joined with single spaces from index 2 and played at once.
				if(param.Length >= 3)
				{
					var command = param.Join(" ", 2, param.Length - 2);
					fesCommand.PlayCommand(command);
				}
				// SeekIf receives the outcome only after any inline body has run; the false branch
				// passes false and never runs the inline body.
				fesCommand.SeekIf(true);
			}
			else
			{
				fesCommand.SeekIf(false);
				return emptyWaitStatus;
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// else文
		/// </summary>
		public WaitStatus Command_else(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// SeekElse decides this else; only when it returns false are the tokens after else,
			// joined with spaces from index 1, played as an inline command.
			if (!fesCommand.SeekElse())
			{
				if (param.Length >= 2)
				{
					string command = param.Join(" ", 1, param.Length - 1);
					fesCommand.PlayCommand(command);
				}
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// endif文
		/// </summary>
		public WaitStatus Command_endif(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			fesCommand.ResetIfElseCondition();
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定した秒数の間、処理を待機する
		/// 何もテキストが表示されていない空行を出した時と同じ句切り扱い
		/// </summary>
		/// <returns>The wait.</returns>
		public WaitStatus Command_wait(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// With no argument the result is an Effect wait of 0, not a timed wait.
			if (param.Length <= 1)
			{
				return new WaitStatus(WaitStatus.StatusType.Effect, 0);
			}

			// The argument is tried as an object name first and read as a number only when
			// FindObjects returns null. Assigning objects here changes only the local parameter,
			// not the caller's list.
			objects = fesCommand.FindObjects(param.GetString(1));
			if (objects != null)
			{
				return new WaitStatus(objects);
			}

			// The wait target is relative to the player's frame count: wait 30 while
			// deltaFrameCount is 120 yields a WaitTime status of 150.
			int waitTime = VariableData.Instance.GetParamInt(1, param.GetString(1));
			return new WaitStatus(WaitStatus.StatusType.WaitTime, waitTime + fesCommand.deltaFrameCount);
		}

		/// <summary>
		/// 指定したタグまでジャンプする
		/// </summary>
		public WaitStatus Command_next(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Without a tag name nothing happens.
			if (param.Length <= 1) return emptyWaitStatus;

			fesCommand.JumpCurrentTag(param.GetString(1));

			// Inside a handler the jump is followed by Break, so the handler's remaining commands
			// stop; outside one, execution simply goes on from the new tag.
			if (fesCommand.InHandler())
			{
				return new WaitStatus(WaitStatus.StatusType.Break);
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// キースキップの設定を変更する
		/// </summary>
		public WaitStatus Command_keyskip(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// No argument and any word other than on, off or ctrl both reset the key skip setting;
			// note that off maps to SkipMode.None.
			if (param.Length <= 1)
			{
				fesCommand.KeySkipStatus.Reset();
			}
			else
			{
				switch (param.GetString(1))
				{
					case "on":
						fesCommand.KeySkipStatus.Set(KeySkipStatus.SkipMode.On);
						break;
					case "off":
						fesCommand.KeySkipStatus.Set(KeySkipStatus.SkipMode.None);
						break;
					case "ctrl":
						fesCommand.KeySkipStatus.Set(KeySkipStatus.SkipMode.Ctrl);
						break;
					default:
						fesCommand.KeySkipStatus.Reset();
						break;
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// FeScript などを終了します。
		/// </summary>
		public WaitStatus Command_exit(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// The argument is a full expression whose int result becomes the exit code; 0 is used
			// when no argument is given. The code goes to the script task and this command does
			// not itself stop execution.
			int exitCode = 0;
			if (param.Length >= 2)
			{
				string temp;
				VariableData.Instance.CalcExpression(param.GetString(1), out temp);

				VariableData.Instance.ResultValue.GetInt(out exitCode);
			}
			fesCommand.scriptTask.SetExitCode(exitCode);

			return emptyWaitStatus;
		}

		/// <summary>
		/// 同時処理モジュールを開始します。
		/// </summary>
		public WaitStatus Command_execfes(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Argument 1 is the script name; every further argument becomes one int in the array
			// handed to the child, and with no extra arguments null is passed instead of an empty
			// array.
			if (param.Length >= 2)
			{
				int variableNameLength = param.Length - 2;
				int[] variable = null;
				if (variableNameLength > 0)
				{
					variable = new int[variableNameLength];

					for (int i = 0; i < variableNameLength; i++)
					{
						// 引数を int にしたものを渡す仕様のため
						variable[i] = param.GetInt(i + 2);
					}
				}
				// BoolChildFeScript gets the first chance with the same name and values; a new
				// task is loaded only if childScriptTask is still null afterwards, so an existing
				// child is kept and a second execfes starts nothing new.
				fesCommand.BoolChildFeScript(param.GetString(1), variable);
				if (fesCommand.childScriptTask == null)
				{
					fesCommand.childScriptTask = ModuleFeScript.FeScript.LoadScript(param.GetString(1), variable);
					if (fesCommand.childScriptTask != null)
					{
						// The parent link is set before StartChild so the child is attached to
						// this script task when it starts; a failed load is only written to the
						// develop log.
						fesCommand.childScriptTask.SetParent(fesCommand.scriptTask);
						fesCommand.StartChild((TaskFeScript)fesCommand.childScriptTask);
					}
					else
					{
						SingletonMonoBehaviour<DalraDorMain>.Instance.Develop.WriteLine("execfesエラー : " + param.GetString(1));
					}
				}
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// 実行中の同時処理モジュールを終了します。
		/// </summary>
		public WaitStatus Command_endfes(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			fesCommand.ExitChildFesTask();

			return emptyWaitStatus;
		}

		/// <summary>
		/// 現在再生中のFEスクリプトモジュールの経過時間をリセットします。
		/// </summary>
		public WaitStatus Command_reset_frame(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			fesCommand.ResetFrameCounter();
			return emptyWaitStatus;
		}

		/// <summary>
		/// ベース画像を作る
		/// </summary>
		public WaitStatus Command_baseimg(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// show and hide only toggle visibility of the existing base image; any other word
			// creates it, and no argument at all destroys it.
			if (param.Length >= 2)
			{
				switch (param.GetString(1))
				{
					case "show":
						GlobalData.Instance.baseImage.Show(true);
						break;
					case "hide":
						GlobalData.Instance.baseImage.Show(false);
						break;
					default:
						GlobalData.Instance.baseImage.Create();
						break;
				}
			}
			else
			{
				GlobalData.Instance.baseImage.Destroy();
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// 委譲実行(系統はだいたいはmsgboxなんだけど)
		/// </summary>
		public WaitStatus Command_execkcs(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Runs only when this player has no child task yet, and only the sscript form is
			// handled; any other first argument does nothing.
			if (param.Length >= 2 && fesCommand.childScriptTask == null)
			{
				if (param.GetString(1) == "sscript")
				{
					// Global variable 512 selects the source: a negative number picks a scene by
					// file name, while zero or more opens a new scene and loads the save data with
					// that number.
					int sceneSelectFileId = fesCommand.GetGlobalVariable(512);
					if (sceneSelectFileId < 0)
					{
						string fileName = null;
						// -1 and -2 both take the name from string variable 200, -10 reuses the
						// stored sceneSelectFile, and any other negative number leaves the name
						// null so the command returns without loading.
						switch (sceneSelectFileId)
						{
							case -1:
								fileName = GlobalData.Instance.stringVariable.GetVariable(200);
								break;
							case -2:
								fileName = GlobalData.Instance.stringVariable.GetVariable(200);
								break;
							case -10:	// 再描画？
								fileName = GlobalData.Instance.sceneSelectFile;
								break;
						}
						
                        if (fileName == null)
                        {
                            return emptyWaitStatus;
                        }
						// The name is stored before loading; this stored value is what the -10
						// case reads back on a later call.
						GlobalData.Instance.sceneSelectFile = fileName;
						fesCommand.childScriptTask = ModuleDalraDor2.DalraDor2.LoadScene(fileName);
						if (fesCommand.childScriptTask == null)
						{
							Debug.Log("Load scene error : " + fileName);
						}
						else
						{
							TaskCs2Scene taskScene = fesCommand.childScriptTask as TaskCs2Scene;
							if (taskScene != null)
							{
								// OnLabelChanged runs right after a successful load, before the
								// shared steps further down set the parent link.
								taskScene.OnLabelChanged();
							}
						}
						
						// -2 additionally switches the scene player into ChangeKaisouMode and
						// hands it the background button priority.
						if (sceneSelectFileId == -2)
						{
							TaskCs2Scene taskScene = fesCommand.childScriptTask as TaskCs2Scene;
							if (taskScene != null)
							{
								Cs2Player player = taskScene.GetPlayer();
								player.ChangeKaisouMode();

								// bgbuttonのパラメータを子スクリプトのplayerに渡す
								player.SetParentBgButtonPriority(fesCommand.GetBGButtonPriority());
							}
						}
					}
					else
					{
						// childScriptTask is cleared first so that after CreateScene it holds
						// either the new scene or null.
						fesCommand.childScriptTask = null;
						Debug.Log(string.Format("Start load scene : {0}", sceneSelectFileId));
						// 番号指定のCs2ファイルを開く
						fesCommand.childScriptTask = (ModuleDalraDor2.DalraDor2.CreateScene());
						if (fesCommand.childScriptTask == null)
						{
							Debug.Log(string.Format("Load scene error : {0}", sceneSelectFileId));
						}
						else
						{
							// On success the top mask plane is set to opaque black and shown.
							CsColorPlane topMask = ModuleDalraDor2.DalraDor2.planeTopMask;
							if (topMask != null)
							{
								topMask.SetStatusColor(new Color32(0, 0, 0, 255));
								topMask.SetStatusDisplay(true);
							}
						}
					}
					// Steps shared by both paths: the scene becomes a child of this script task; a
					// negative id then starts the scene player's loading with this task, zero or
					// more loads save data by that number, and in both cases the background button
					// priority is passed on.
					if(fesCommand.childScriptTask != null)
					{
						fesCommand.childScriptTask.SetParent(fesCommand.scriptTask); // Cs2をMsgboxの子に
						TaskCs2Scene taskScene = fesCommand.childScriptTask as TaskCs2Scene;
						if (taskScene != null)
						{
							Cs2Player player = taskScene.GetPlayer();
							if (sceneSelectFileId < 0)
							{
								// メッセージボックスの場合、独自Fesを実行する
								player.StartLoadScript(fesCommand.scriptTask);
							}
							else
							{
								// データを読み込ませる
								player.LoadData(sceneSelectFileId);
							}

							// bgbuttonのパラメータを子スクリプトのplayerに渡す
							player.SetParentBgButtonPriority(fesCommand.GetBGButtonPriority());
						}
					}
				}
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// 委譲実行の終了
		/// </summary>
		public WaitStatus Command_endkcs(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			fesCommand.ExitChildKcsTask();

			return emptyWaitStatus;
		}

		/// <summary>
		/// CG/画像回想テーブルの初期化
		/// </summary>
		public WaitStatus Command_cgreg_init(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 4)
			{
				string typeStr = param.GetString(1);
				int type = param.GetInt(2);
				string registFile = param.GetString(3);

				// Each call discards the previous table and loads a new one from the file named in
				// argument 3, so counts read later by cgreg_t and cgregnum come from that file
				// only.
				fesCommand.imageRegistTable = new ImageRegistTable();
				fesCommand.imageRegistTable.LoadTable(registFile);
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// CG/画像回想テーブルの登録
		/// </summary>
		public WaitStatus Command_cgreg(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定タイプの登録数を調べて変数へ代入
		/// </summary>
		public WaitStatus Command_cgreg_t(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 3)
			{
				// Argument order here is output variable then type; cgregnum below takes type then
				// variable. Without a loaded table the variable receives 0.
				int variableNo = param.GetInt(1);
				int type = param.GetInt(2);

				int regCount = 0;
				if (fesCommand.imageRegistTable != null)
				{
					regCount = fesCommand.imageRegistTable.GetRegistCount(type);
				}
				fesCommand.SetGlobalVariable(variableNo, regCount);
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定タイプの登録数を調べて変数へ代入
		/// </summary>
		public WaitStatus Command_cgregnum(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 3)
			{
				// Same as cgreg_t with the two arguments swapped: type first, then the output
				// variable.
				int type = param.GetInt(1);
				int variableNo = param.GetInt(2);

				int regCount = 0;
				if (fesCommand.imageRegistTable != null)
				{
					regCount = fesCommand.imageRegistTable.GetRegistCount(type);
				}
				fesCommand.SetGlobalVariable(variableNo, regCount);
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// CG/画像回想テーブル中の指定タイプの最大値を取得
		/// </summary>
		public WaitStatus Command_cgregmax(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// CG/画像回想テーブル中の指定タイプの登録されている段を取得
		/// </summary>
		public WaitStatus Command_cgregtbl(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}


		/// <summary>
		/// 指定セーブファイルが存在しているか調べる
		/// (今の仕組みだと完全な前方一致だから確実に取れる)
		/// </summary>
		public WaitStatus Command_saveexist(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			//saveexist, 0, p$524, 0, 0
			if(param.Length >= 3)
			{
				int headKeyNo = param.GetInt(1);
				int outputNo = param.GetInt(2);
				int saveType = param.GetInt(3);
				int fileType = param.GetInt(4);

				// Argument 1 is the save key given to IsExistSaveData and argument 2 the output
				// variable, which receives 1 when that save exists and 0 otherwise.
				bool result = SaveData.IsExistSaveData(headKeyNo);
				fesCommand.SetGlobalVariable(outputNo, result ? 1 : 0);
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定したタグのスクリプトを呼び出す
		/// </summary>
		public WaitStatus Command_call(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 2)
			{
				fesCommand.CallTag(param.GetString(1), null);
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// データの保存を行う
		/// </summary>
		public WaitStatus Command_datasave(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if(param.Length >= 2)
			{
				// The save is made by the parent task, not by this script: only when the parent is
				// a TaskCs2Scene does its player save under the given number; any other parent, or
				// none, makes the command do nothing.
				int saveHeadNo = param.GetInt(1);

				// Cs2ScriptのplayerTaskへ保存を命令する
				ScriptTask upperTask = fesCommand.scriptTask.ParentScriptTask;
				if(upperTask != null)
				{
					TaskCs2Scene taskScene = upperTask as TaskCs2Scene;
					if (taskScene != null)
					{
						taskScene.GetPlayer().Save(saveHeadNo);
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// コンフィグ画面を表示します
		/// </summary>
		public WaitStatus Command_config_open(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// ボタンを自動でカーソル移動させます
		/// </summary>
		public WaitStatus Command_automove(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 自動カーソル移動を解除します
		/// </summary>
		public WaitStatus Command_restoremove(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			fesCommand.RestoreCursorPosition();
			return emptyWaitStatus;
		}

		/// <summary>
		/// ボタンを無効化します
		/// </summary>
		public WaitStatus Command_react(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Clears the button manager through Reset, the same call resetactive makes.
			fesCommand.fesButtonManager.Reset();
			return emptyWaitStatus;
		}
		
		/// <summary>
		/// コンフィグ画面内のタイトルへ戻るの代わり
		/// </summary>
		public WaitStatus Command_checktitle(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 閉じ括弧
		/// </summary>
		public WaitStatus Command_break(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Pops the player's current entry through PopCurrent and then continues; it does not
			// return a Break status.
			fesCommand.PopCurrent();
			return emptyWaitStatus;
		}

		/// <summary>
		/// システムコンフィグタスクを表示?
		/// </summary>
		public WaitStatus Command_config(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定した数値の範囲内でランダムな数値を出力
		/// </summary>
		public WaitStatus Command_rand(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 2)
			{
				int minValue = int.MinValue;
				int maxValue = int.MaxValue;

				// An argument that cannot be read as an int gives -1, and any negative variable
				// number makes the command do nothing.
				int variableNo = param.GetInt(1, -1);

				if (variableNo >= 0)
				{
					if (param.Length >= 3)
					{
						minValue = param.GetInt(2, -1);
					}
					if (param.Length >= 4)
					{
						maxValue = param.GetInt(3, -1);
					}

					// The int overload of Random.Range excludes the maximum: rand, 5, 1, 7 stores
					// a value from 1 to 6 in variable 5. Missing bounds default to int.MinValue
					// and int.MaxValue, while an unreadable bound becomes -1.
					fesCommand.SetGlobalVariable(variableNo, UnityEngine.Random.Range(minValue, maxValue));
				}
			}
			return emptyWaitStatus;
		}

		///<summary>
		/// 指定した数値の範囲内でランダムな数値を出力（テーブル）
		///</summary>
		public WaitStatus Command_randtbl(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 4)
			{
				int begin = param.GetInt(1, 0);
				int end = param.GetInt(2, 0);
				int firstValue = param.GetInt(3, 0);

				// The variables from begin to end - 1 receive a shuffled run of firstValue,
				// firstValue + 1 and so on. For example, begin 10, end 13 and firstValue 1 put 1, 2
				// and 3 into variables 10 to 12 in random order. end must be greater than begin.
				int count = end - begin;
				int[] table = new int[count];
				for(int i = 0; i < count; i++)
				{
					table[i] = i + firstValue;
				}
				// Each of the 1000 passes swaps two randomly chosen slots, which may be the same
				// slot, so the table always stays a permutation of the starting run.
				for (int i = 0; i < 1000; i++)
				{
					int from = UnityEngine.Random.Range(0, count);
					int to = UnityEngine.Random.Range(0, count);

					int temp = table[to];
					table[to] = table[from];
					table[from] = temp;
				}

				for(int i = 0; i < count; i++)
				{
					// Variable begin + i receives slot i, so only variables from begin up to end -
					// 1 change.
					fesCommand.SetGlobalVariable( i + begin, table[i]);
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// BGウインドウの優先度をAで指定した値にする（戻り値が入った変数指定）
		/// </summary>
		public WaitStatus Command_basebtnpri(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 2)
			{
				// An unreadable priority falls back to 0.
				int priority = param.GetInt(1, 0);

				// Every object found under the background button name is checked, and only those
				// that are FeScriptObjectBgButton receive the new priority; when none are found
				// nothing changes.
				var bgButtonObjects = fesCommand.FindObjects(fesCommand.nameBackGroundButton);
				if (bgButtonObjects != null)
				{
					foreach (var obj in bgButtonObjects)
					{
						var bgButton = obj as FeScriptObjectBgButton;
						if(bgButton != null)
						{
							bgButton.ChangePriority(priority);
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// 他のモジュールにメッセージを送る
		/// 汎用
		/// </summary>
		public WaitStatus Command_send(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			//send, 200, 1970367572, 16777255, 0
			if (param.Length >= 2)
			{
				// The key is reinterpreted as uint, so a negative int such as -1 becomes
				// 4294967295; missing parameters default to 0.
				uint key = (uint)param.GetInt(1, 0);
				int param1 = param.GetInt(2, 0);
				int param2 = param.GetInt(3, 0);

				// Cs2ScriptのplayerTaskへメッセージを送る
				ScriptTask upperTask = fesCommand.scriptTask.ParentScriptTask;
				if (upperTask != null)
				{
					TaskCs2Scene taskScene = upperTask as TaskCs2Scene;
					if (taskScene != null)
					{
						taskScene.GetPlayer().ReceiveMessage(key, param1, param2);
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// ファイル名が存在するかどうかを判定する
		/// </summary>
		public WaitStatus Command_fileexist(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// システムボイス再生
		/// </summary>
		public WaitStatus Command_sysvoice(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{

			return emptyWaitStatus;
		}
		
		/// <summary>
		/// 文字列変数を操作する
		/// </summary>
		public WaitStatus Command_strvar(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// This first step runs on every call: when argument 1 reads as a number other than -1,
			// argument 2 is stored into that string variable as it stands, before the get and
			// format forms below are checked.
			int outputNo = param.GetInt(1, -1);
			if(outputNo != -1)
			{
				GlobalData.Instance.stringVariable.SetVariable(outputNo, param.GetString(2) );
			}
			// With only the command word nothing more happens.
			if (param.Length < 2) return emptyWaitStatus;

			// get copies string variable argument 3 into string variable argument 2; either number
			// being negative or unreadable stops the command.
			if(param.GetString(1) == "get")
			{
				int selfStrVarNo = param.GetInt(2, -1);
				if(selfStrVarNo < 0) return emptyWaitStatus;
                int strVarNo = param.GetInt(3, -1);
                if(strVarNo < 0) return emptyWaitStatus;

				GlobalData.Instance.stringVariable.SetVariable(selfStrVarNo, GlobalData.Instance.stringVariable.GetVariable(strVarNo) );
				return emptyWaitStatus;
			}

			int selfStrVarNo2 = param.GetInt(1);
			string format = param.GetString(2);
			if (format == null) return emptyWaitStatus;
			// Up to four numbers after the format are read; parameterNum ends as the count
			// actually present, and a fifth or later argument is ignored.
			int parameterNum = 0;
			int[] intParamList = new int[4];
			for (int param_i = 0; param_i < 4; param_i++)
			{
				if (param.Length <= param_i + 3) break;
				intParamList[param_i] = param.GetInt(param_i + 3);
				parameterNum = param_i + 1;
			}

			string createString;
			// With format {0}-{1} and arguments 3 and 7 the result is 3-7; with no numbers the
			// format text is stored unchanged and its braces are not processed.
			switch (parameterNum)
			{
				case 1:
					createString = string.Format(format, intParamList[0]);
					break;

				case 2:
					createString = string.Format(format, intParamList[0], intParamList[1]);
					break;

				case 3:
					createString = string.Format(format, intParamList[0], intParamList[1], intParamList[2]);
					break;

				case 4:
					createString = string.Format(format, intParamList[0], intParamList[1], intParamList[2], intParamList[3]);
					break;

				default:
					createString = format;
					break;
			}

			// This result overwrites whatever the first step stored when argument 1 is a number.
			GlobalData.Instance.stringVariable.SetVariable(selfStrVarNo2, createString);
			return emptyWaitStatus;
		}
		
		/// <summary>
		/// 文字列テーブルに文字列をセットする
		/// </summary>
		public WaitStatus Command_setstbl(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 文字列テーブルから文字列を取得する
		/// </summary>
		public WaitStatus Command_getstbl(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// configの許可状態を取得する
		/// </summary>
		public WaitStatus Command_getconf(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Argument 1 is the output variable and argument 2 the setting name; a name not listed
			// leaves result at 0.
			if(param.Length < 3) return emptyWaitStatus;
			int outputNo = param.GetInt(1);
			string type = param.GetString(2);

			int result = 0;

			var config = ConfigData.Instance;

			switch (type)
			{
				case "wndframe": // メッセージウインドウを表示
					// wndframe always reports 1, whatever the config holds.
					result = 1;
					break;

				case "wndcolor": // メッセージウインドウの透明度
					// The window alpha is returned in the top byte: an alpha of 128 gives
					// 0x80000000, which as an int is -2147483648; setconf wndcolor shifts it back
					// down.
					result = config.Text.MessageWindowAlpha << 24;
					break;

				case "messpd": // メッセージの表示速度
					result = config.Text.MessageScrollSpeed;
					break;

				case "autospd": // 自動再生時の進行速度
					result = config.Text.AutoModeSpeed;
					break;

				case "autospd_b": // 自動再生時の進行速度
					result = config.Text.AutoModeSpeedBase;
					break;

				case "autospd_c": // 自動再生時の進行速度
					result = config.Text.AutoModeSpeedChar;
					break;

				case "contvoice":	// メッセージ切り替え時にボイスを止める
					// contvoice is inverted: it reports 1 when StopPcmNextMessage is false, and
					// setconf contvoice sets the flag to true for 0, so the two commands
					// round-trip.
					result = config.Text.StopPcmNextMessage ? 0 : 1;
					break;

				case "fullskip":    // 未読部分をスキップ
					result = config.Text.EnableSkipUnreadMessage ? 1 : 0;
					break;

				case "stillread":   // 「まだ読んでいない」箇所になっても、文字送りを止めない
					result = config.Text.SkipScrollReadMessage ? 1 : 0;
					break;

				case "contauto":    // コンフィグから戻ったときに自動再生を止めない
					result = config.Text.ContinueAutoAfterSelected ? 1 : 0;
					break;

				case "contskip":    // コンフィグから戻ったときにスキップを止めない
					result = config.Text.ContinueSkipAfterSelected ? 1 : 0;
					break;

				case "waitpcm":
					result = config.Text.WaitPcmAtAuto ? 1 : 0;
					break;

				case "autocur":
					result = config.Effect.CursorAutoMove ? 1 : 0;
					break;

				case "autodel":
					result = config.Effect.CursorAutoHide ? 1 : 0;
					break;

				case "dorama":
					result = config.Effect.EnableDramaticMode ? 1 : 0;
					break;

				case "effcut":
					result = config.Effect.SkipScreenEffect ? 1 : 0;
					break;

				case "screen":
					// screen reads the current fullscreen state of the Unity Screen rather than
					// the config; setconf has no screen case, and wndmenu changes it instead.
					if (Screen.fullScreen)
						result = 1;
					else
						result = 0;
					break;
			}

			fesCommand.SetGlobalVariable(outputNo, result);

			return emptyWaitStatus;
		}

		/// <summary>
		/// configの許可状態を設定する
		/// </summary>
		public WaitStatus Command_setconf(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length < 3) return emptyWaitStatus;
			// Argument 1 is the value to apply. Non-zero means true for the flag
			// settings.
			int value = param.GetInt(1);
			// Names not handled below, such as wndframe, autospd_b, autospd_c and screen, change
			// nothing, but UpdateConfig still runs.
			string type = param.GetString(2);

			var config = ConfigData.Instance;

			switch (type)
			{

				case "wndframe":
					break;

				case "wndcolor":
					// Only the top byte of the value is kept: 0x80000000 (-2147483648 as an int)
					// becomes alpha 128, matching what getconf wndcolor returns.
					uint colorAlpha = (uint)value >> 24;
					config.Text.MessageWindowAlpha = (int)colorAlpha;
					break;

				case "messpd":
					config.Text.MessageScrollSpeed = value;
					break;

				case "autospd":
					config.Text.AutoModeSpeed = value;
					break;
				case "contvoice":
					config.Text.StopPcmNextMessage = value == 0 ? true : false;
					break;

				case "fullskip":
					config.Text.EnableSkipUnreadMessage = value == 0 ? false : true;
					break;

				case "stillread":
					config.Text.SkipScrollReadMessage = value == 0 ? false : true;
					break;

				case "contauto":
					config.Text.ContinueAutoAfterSelected = value == 0 ? false : true;
					break;

				case "contskip":
					config.Text.ContinueSkipAfterSelected = value == 0 ? false : true;
					break;

				case "waitpcm":
					config.Text.WaitPcmAtAuto = value == 0 ? false : true;
					break;

				case "autocur":
					config.Effect.CursorAutoMove = value == 0 ? false : true;
					break;

				case "autodel":
					config.Effect.CursorAutoHide = value == 0 ? false : true;
					break;

				case "dorama":
					config.Effect.EnableDramaticMode = value == 0 ? false : true;
					break;

				case "effcut":
					config.Effect.SkipScreenEffect = value == 0 ? false : true;
					break;
			}

			// UpdateConfig is called after every setconf that passes the length check, whether or
			// not the name matched a case.
			fesCommand.UpdateConfig();

			return emptyWaitStatus;
		}

		/// <summary>
		/// ボタンの優先順位を設定する
		/// </summary>
		public WaitStatus Command_resetactive(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			fesCommand.fesButtonManager.Reset();
			return emptyWaitStatus;
		}

		/// <summary>
		/// set result text
		/// </summary>
		public WaitStatus Command_result(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}
		
		/// <summary>
		/// GetBGWinodwで登録されたボタンを削除します
		/// </summary>
		public WaitStatus Command_deletebgbutton(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Background buttons are disabled with Enable(false), not removed, so enablebgbutton
			// can turn them back on later.
			var bgButtonObjects = fesCommand.FindObjects(fesCommand.nameBackGroundButton);
			if (bgButtonObjects != null)
			{
				foreach (var obj in bgButtonObjects)
				{
					var bgButton = obj as FeScriptObjectBgButton;
					if (bgButton != null)
					{
						bgButton.Enable(false);
					}
				}
			}

			return emptyWaitStatus;
		}
		
		/// <summary>
		/// タイトルに戻る
		/// </summary>
		public WaitStatus Command_rettitle(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Only a flag on the main object is set here; the Break status stops this script's
			// current run.
			SingletonMonoBehaviour<DalraDorMain>.Instance.returnTitle = true;
			return new WaitStatus(WaitStatus.StatusType.Break);
		}

		/// <summary>
		/// ブラウザを開く
		/// </summary>
		public WaitStatus Command_opensite(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if(param.Length >= 2)
			{
				string url = param.GetString(1);
				url += "://";
				for (int i = 2; i < param.Length; i++)
				{
					url += param.GetString(i);
				}
				Application.OpenURL(url);
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// クリップボードに複写する
		/// </summary>
		public WaitStatus Command_clipboard(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if(param.Length >= 2)
			{
				// The text goes to the system clipboard through GUIUtility.systemCopyBuffer.
				GUIUtility.systemCopyBuffer = param.GetString(1);
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定したセーブファイルを削除する
		/// </summary>
		public WaitStatus Command_savedelete(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			var manager = ModuleDalraDor2.DalraDor2.SaveManager;
			// A missing or unreadable save number defaults to 0 and is passed on as such.
			int headNo = param.GetInt(1, 0);
			manager.DeleteSaveFile(headNo);

			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定したセーブファイル間でセーブファイルをスワップする
		/// </summary>
		public WaitStatus Command_saveexchg(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			var manager = ModuleDalraDor2.DalraDor2.SaveManager;
			int from = param.GetInt(1, 0);
			int to = param.GetInt(2, 0);

			// The two numbers go to MoveSaveFile in argument order, from then to; each defaults to
			// 0 when missing.
			manager.MoveSaveFile(from, to);

			return emptyWaitStatus;
		}

		/// <summary>
		/// セーブファイルをコピーする
		/// </summary>
		public WaitStatus Command_savecopy(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			var manager = ModuleDalraDor2.DalraDor2.SaveManager;
			int from = param.GetInt(1, 0);
			int to = param.GetInt(2, 0);

			// CopySaveFile receives source then destination, each defaulting to 0.
			manager.CopySaveFile(from, to);

			return emptyWaitStatus;
		}

		/// <summary>
		/// Y/M/Dから曜日を求める
		/// </summary>
		public WaitStatus Command_getweek(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 5)
			{
				int outputNo = param.GetInt(1, 0);
				int year = param.GetInt(2, 0);
				int month = param.GetInt(3, 0);
				int day = param.GetInt(4, 0);

				// January and February are counted as months 14 and 15 of the previous year, and
				// every other month is raised by one, so March becomes 4 before the month term is
				// computed.
				if (month <= 2)
				{
					year--;
					month = month + 13;
				}
				else
				{
					month++;
				}

				// Each term is truncated to int: year * 365.25 and month * 30.6 are cut down, year
				// / 400 is added, year / 100 and the constant 429 are subtracted, and the day is
				// added.
				int yearResult = (int)(year * 365.25);
				int monthResult = (int)(month * 30.6);
				int changeCorrectResult = year / 400;
				int doubleDateTransferResult = year / 100;
				int result = yearResult + monthResult + changeCorrectResult + day - doubleDateTransferResult - 429;
				// result - (result / 7 * 7) equals result % 7 for a non-negative sum; adding 1 and
				// taking % 7 again shifts it, so a sum of 20 gives 6, then 7, then 0, and the
				// stored value lies in 0 to 6.
				result = result - (result / 7 * 7) + 1;
				result %= 7;
				fesCommand.SetGlobalVariable(outputNo, result);
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定ファイルグループの最新ファイルの番号を取得する
		/// </summary>
		public WaitStatus Command_newsave(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			/// 移行前の実装がわからないので…
			var manager = ModuleDalraDor2.DalraDor2.SaveManager;
			// All three arguments default to 0; the number GetNewestSaveFileNo finds for the key
			// range from keyStart to keyEnd goes straight into the output variable.
			int outputNo = param.GetInt(1, 0);
			int keyStart = param.GetInt(2, 0);
			int keyEnd = param.GetInt(3, 0);

			int result = manager.GetNewestSaveFileNo(keyStart, keyEnd);

			fesCommand.SetGlobalVariable(outputNo, result);
			return emptyWaitStatus;
		}

		/// <summary>
		/// フォーカスがないボタンを無効化できないようにする
		/// </summary>
		public WaitStatus Command_lockactive(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// No argument, 0, or an unreadable value turn the lock off; any other number turns it
			// on.
			bool value = false;
			if (param.Length >= 2)
			{
				value = param.GetInt(1, 0) != 0;
			}

			fesCommand.fesButtonManager.IsLockActive = value;

			return emptyWaitStatus;
		}

		/// <summary>
		/// 追加で1回動作させます
		/// </summary>
		public WaitStatus Command_decode(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Sets playOneMore on the player and then returns Break, which ends the current run.
			fesCommand.playOneMore = true;
			return new WaitStatus(WaitStatus.StatusType.Break);
		}

		/// <summary>
		/// テキスト入力ダイアログです
		/// </summary>
		public WaitStatus Command_input_text(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// セーブ文字列に文字を追加できます
		/// </summary>
		public WaitStatus Command_saveapend_str(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{

			return emptyWaitStatus;
		}

		/// <summary>
		/// セーブ文字列を取得できます
		/// </summary>
		public WaitStatus Command_saveget_str(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{

			return emptyWaitStatus;
		}

		/// <summary>
		/// メッセージのダイアログです
		/// </summary>
		public WaitStatus Command_messagebox(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length < 4) return emptyWaitStatus;

			// Arguments 1 and 2 default to 0 when unreadable; message and title come from
			// arguments 3 and 4 and go to the player's MessageBox unchanged.
			int boxType = param.GetInt(1, 0);
			int style = param.GetInt(2, 0);
			string message = param.GetString(3);
			string title = param.GetString(4);

			fesCommand.MessageBox(boxType, style, message, title);

			return emptyWaitStatus;
		}

		/// <summary>
		/// メッセージのダイアログです
		/// </summary>
		public WaitStatus Command_messagebox8(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// messagebox8 is handled exactly like messagebox, with the same arguments.
			return Command_messagebox(fesCommand, objects, param);
		}

		/// <summary>
		/// 拡張変数へデータを保存する
		/// </summary>
		public WaitStatus Command_setexvar(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 拡張変数からデータを読み込む
		/// </summary>
		public WaitStatus Command_getexvar(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// debug
		/// </summary>
		public WaitStatus Command_debug(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if(param.Length >= 2)
			{
				string temp;
				// The argument is evaluated as an expression and its int result is written to the
				// Unity log; whether the evaluation succeeded is not checked.
				VariableData.Instance.CalcExpression(param.GetString(1), out temp);

				int value;
				VariableData.Instance.ResultValue.GetInt(out value);
				Debug.Log(value);
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// dbgtime
		/// </summary>
		public WaitStatus Command_dbgtime(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Logs the Elapsed value of the player's DebugTime.
			Debug.Log(string.Format("Elapsed : {0}", fesCommand.DebugTime.Elapsed));

			return emptyWaitStatus;
		}

		/// <summary>
		/// maketask
		/// </summary>
		public WaitStatus Command_maketask(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// deletetask
		/// </summary>
		public WaitStatus Command_deletetask(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// fontcom
		/// </summary>
		public WaitStatus Command_fontcom(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// sendbtn
		/// </summary>
		public WaitStatus Command_sendbtn(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}
		
		/// <summary>
		/// 中心から広がるワイプ効果
		/// </summary>
		public WaitStatus Command_rdraw(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// The effect object is created under the name $ and then fetched back as index 0 of
			// that name; if creation fails or the object is not a FeScriptObjectRDraw, nothing
			// starts.
			if (fesCommand.objectManager.CreateObject("RDRAW", "$"))
			{
				var obj = fesCommand.objectManager.GetObject("$", 0) as FeScriptObjectRDraw;
				if (obj != null)
				{
					// Defaults are 30 frames and priority 45000; argument 1 sets the frame count
					// and argument 2 the priority, both read as ints and passed on as floats.
					float frame = 30;
					float priority = 45000;
					if (param.Length >= 2)
					{
						frame = param.GetInt(1, 30);
					}
					if (param.Length >= 3)
					{
						priority = param.GetInt(2, 10);
					}
					// The frame count is handed over first and Start then receives the priority.
					obj.SetFrame(frame);
					obj.Start(priority);
				}
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// 円状に広がるワイプ効果
		/// </summary>
		public WaitStatus Command_rwipe(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (fesCommand.objectManager.CreateObject("RWIPE", "$"))
			{
				var obj = fesCommand.objectManager.GetObject("$", 0) as FeScriptObjectRWipe;
				if (obj != null)
				{
					float frame = 30;
					float priority = 45000;

					// Unlike rdraw, argument 1 is the wipe graphic name, which moves frame and
					// priority to arguments 2 and 3; with no argument Start receives a null
					// graphic.
					string wipeGraphic = null;
					if (param.Length >= 2)
					{
						wipeGraphic = param.GetString(1);
					}

					if (param.Length >= 3)
					{
						frame = param.GetInt(2, 30);
					}
					if (param.Length >= 4)
					{
						priority = param.GetInt(3, 10);
					}
					obj.SetFrame(frame);
					obj.Start(priority, wipeGraphic);
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// カーソル画像を変更する
		/// </summary>
		public WaitStatus Command_xchgcursor(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 即座に再描画を有効にする
		/// </summary>
		public WaitStatus Command_force_redraw(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// ウインドメニューを操作
		/// </summary>
		public WaitStatus Command_wndmenu(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length < 2) return emptyWaitStatus;

			// Only 10 and 11 act: 10 switches to fullscreen and 11 to windowed, each only when the
			// screen is not already in that state; other numbers are ignored.
			switch (param.GetInt(1))
			{
				case 10:
					if (!Screen.fullScreen) Screen.fullScreen = true;
					break;

				case 11:
					if (Screen.fullScreen) Screen.fullScreen = false;
					break;
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// ベース画像の描画優先度を変更する
		/// </summary>
		public WaitStatus Command_baseimg_pri(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// wbreak
		/// </summary>
		public WaitStatus Command_wbreak(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定したインデックスの存在確認を行う
		/// </summary>
		public WaitStatus Command_dic_find(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定したインデックスが存在するかを調べる
		/// </summary>
		public WaitStatus Command_dic_appear(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定したインデックスのタイトルを文字列変数に格納する
		/// </summary>
		public WaitStatus Command_dic_title(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定したインデックスが存在するかを調べる
		/// </summary>
		public WaitStatus Command_dic_ind(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定したインデックスの数を調べる
		/// </summary>
		public WaitStatus Command_dic_max_appear(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// インデックスを登録する
		/// </summary>
		public WaitStatus Command_dic_update(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// インデックスを削除する
		/// </summary>
		public WaitStatus Command_dic_update_clear(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// インデックスに表示する台詞を登録する
		/// </summary>
		public WaitStatus Command_dic_id(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// console.log
		/// </summary>
		public WaitStatus Command_dbgstr(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 2)
			{
				Debug.Log(param.GetString(1));
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// console.log
		/// </summary>
		public WaitStatus Command_dbgstru8(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return Command_dbgstr(fesCommand, objects, param);
		}

		/// <summary>
		/// 引数で指定された数値が、数値として何ビットを必要とするか求め、その結果を SystemVariableList[ 512 ] に格納する
		/// </summary>
		public WaitStatus Command_bitcount(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// ボタンシミュレートを行う
		/// </summary>
		public WaitStatus Command_btnsimulate(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// attaccaの自動移動エフェクト
		/// </summary>
		public WaitStatus Command_automoveex(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// フォーカスなしのボタンを無効にできないようにする（永続フラグ）
		/// </summary>
		public WaitStatus Command_rwmos(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 通常の設定に戻す
		/// 
		/// cmd:result
		/// </summary>
		public WaitStatus Command_rfmos(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// セーブデータを更新日時順にソートする
		/// </summary>
		public WaitStatus Command_sortsave(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length < 4) return emptyWaitStatus;

			// Argument 1 is the first output variable and arguments 2 and 3 the save range; a
			// reversed range stops the command.
			int timestr = param.GetInt(1, 0);
			int fileStart = param.GetInt(2, 0);
			int fileEnd = param.GetInt(3, 0);

			if (fileStart > fileEnd) return emptyWaitStatus;

			int[] result = ModuleDalraDor2.DalraDor2.SaveManager.SortTimeStump(fileStart, fileEnd);
            for (int i = 0; i < result.Length; i++)
            {
                // Entry i of the sorted array goes to variable timestr + i, so the number of
                // variables written equals the length of the array SortTimeStump returns.
                fesCommand.SetGlobalVariable( timestr + i, result[i]);
            }

			return emptyWaitStatus;
		}

		/// <summary>
		/// セーブデータを2つ比較して比較結果を返す
		/// </summary>
		public WaitStatus Command_sortsave2(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 引数で指定した値でbgbuttonの有効/無効を切り替える
		/// </summary>
		public WaitStatus Command_enablebgbutton(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Without an argument the buttons are enabled; with one, 0 disables them and any other
			// number enables them.
			bool value = true;

			if (param.Length >= 2)
			{
				value = param.GetInt(1, 0) != 0;
			}

			var bgButtonObjects = fesCommand.FindObjects(fesCommand.nameBackGroundButton);
			if (bgButtonObjects != null)
			{
				foreach (var obj in bgButtonObjects)
				{
					var bgButton = obj as FeScriptObjectBgButton;
					if (bgButton != null)
					{
						bgButton.Enable(value);
					}
				}
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// FPSを表示させるかを指定する
		/// </summary>
		public WaitStatus Command_fps_enable(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// FPSを取得する
		/// </summary>
		public WaitStatus Command_fps_get(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// VRAMのサイズを取得
		/// </summary>
		public WaitStatus Command_vram_get(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// デバッグ設定がどうか(未実装)
		/// </summary>
		public WaitStatus Command_isdebug(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 画面に表示される文字列の出力先を変更する
		/// </summary>
		public WaitStatus Command__redirect(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 一部のボタンを無効化する
		/// </summary>
		public WaitStatus Command__redirect_erase(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 変更したボタンの設定をもとに戻す
		/// </summary>
		public WaitStatus Command__redirect_clear(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 実行日時を取得する
		/// </summary>
		public WaitStatus Command_gettime(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Each extra argument names one more output variable in the fixed order year, month,
			// day, day of week, hour, minute, second, so gettime, 10, 11 stores only year and
			// month.
			if (param.Length >= 2)
			{
				int output_no = param.GetInt(1, 0);
				fesCommand.SetGlobalVariable(output_no, DateTime.Now.Year);
			}
			if (param.Length >= 3)
			{
				int output_no = param.GetInt(2, 0);
				fesCommand.SetGlobalVariable(output_no, DateTime.Now.Month);
			}
			if (param.Length >= 4)
			{
				int output_no = param.GetInt(3, 0);
				fesCommand.SetGlobalVariable(output_no, DateTime.Now.Day);
			}
			if (param.Length >= 5)
			{
				int output_no = param.GetInt(4, 0);
				// DayOfWeek is stored as its enum value, 0 for Sunday up to 6 for Saturday.
				fesCommand.SetGlobalVariable(output_no, (int)DateTime.Now.DayOfWeek);
			}
			if (param.Length >= 6)
			{
				int output_no = param.GetInt(5, 0);
				fesCommand.SetGlobalVariable(output_no, DateTime.Now.Hour);
			}
			if (param.Length >= 7)
			{
				int output_no = param.GetInt(6, 0);
				fesCommand.SetGlobalVariable(output_no, DateTime.Now.Minute);
			}
			if (param.Length >= 8)
			{
				int output_no = param.GetInt(7, 0);
				fesCommand.SetGlobalVariable(output_no, DateTime.Now.Second);
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// タップ対応
		/// </summary>
		public WaitStatus Command_touch_kill(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// タップ対応
		/// </summary>
		public WaitStatus Command_touch_enable(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 特定のインストールディレクトリ下にファイルが存在しているかを調べる
		/// </summary>
		public WaitStatus Command_check_install(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// ゲーム本体の起動を抑止するために使う
		/// </summary>
		public WaitStatus Command_exit_boot(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 2つの文字列を比較して同じなら0をインデックスで指定した変数に代入する、異なる場合は0以外の値
		/// </summary>
		public WaitStatus Command_strcmp(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 3)
			{
				int variableNo = param.GetInt(1, 0);
				string compareWord = param.GetString(2);

				string toWord = "";
				if (param.Length >= 4)
				{
					toWord = param.GetString(3);
				}

				// string.Compare gives 0 for equal strings and a negative or positive number
				// otherwise, using the current culture's comparison rather than ordinal order;
				// with no argument 3 the first string is compared with an empty string.
				int result = string.Compare(compareWord, toWord);
				fesCommand.SetGlobalVariable(variableNo, result);
			}

			return emptyWaitStatus;
		}

		/// <summary>
		/// サウンドの設定を取得する要らない機能だとは思うので簡易実装
		/// </summary>
		public WaitStatus Command_getsndconfex(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Argument 1 is the output variable and argument 2 the query; the listed unsupported
			// queries, and any query whose target argument is absent, store 0.
			if (param.Length < 3) return emptyWaitStatus;
			int outputNo = param.GetInt(1);
			string type = param.GetString(2);

			int result = 0;

			var sound = ConfigData.Instance.Sound;

			switch (type)
			{
				case "voicebgm_id":
				case "volume_type":
				case "play_type":
				case "sysplay_type":
				case "mute_type":
				case "voicebgm_type":
					//サポートしてないのはなぜか0
					break;

				case "volume":// ボイスやBGMなどの音声の大きさ
					if (param.Length < 4) break;
					string targetVolume = param.GetString(3);
					// Volumes are floats scaled by 100 and truncated, so 0.756 reads as 75.
					result = (int)(sound.GetVolume(targetVolume) * 100f);
					break;

				case "play":
					if (param.Length < 4) break;
					string soundPlay = param.GetString(3);
					result = sound.GetPlay(soundPlay) ? 1 : 0;
					break;

				case "voicebgm": // BGMによるボイス音量の下げ幅
					if (param.Length < 4) break;
					string voiceBgm = param.GetString(3);
					// voicebgm reports volume times the voice playing ratio, so a volume of 0.8
					// with a ratio of 0.5 reads as 40.
					result = (int)(sound.GetVolume(voiceBgm) * sound.GetVoicePlayingRatio(voiceBgm) * 100f);
					break;

				case "volume_id":
					if (param.Length < 4) break;
					// The _id forms pass every argument from index 3 onward as one int array, so
					// volume_id with three ids builds an array of length three.
					int[] targetVolumeId = new int[param.Length - 3];
					for (int i = 0; i < targetVolumeId.Length; i++)
					{
						targetVolumeId[i] = param.GetInt(i + 3);
					}
					result = (int)(sound.GetVolume(targetVolumeId) * 100f);
					break;

				case "play_id":
				case "sysplay_id":
					if (param.Length < 4) break;
					int[] playId = new int[param.Length - 3];
					for(int i = 0; i < playId.Length; i++)
					{
						playId[i] = param.GetInt(i + 3);
					}
					// play_id and sysplay_id share this path and both read through GetPlay with
					// the id array.
					result = sound.GetPlay(playId) ? 1 : 0;
					break;

				case "mute_id":
					if (param.Length < 4) break;
					int[] muteId = new int[param.Length - 3];
					for (int i = 0; i < muteId.Length; i++)
					{
						muteId[i] = param.GetInt(i + 3);
					}
					result = sound.GetMute(muteId) ? 1 : 0;
					break;
			}

			fesCommand.SetGlobalVariable(outputNo, result);

			return emptyWaitStatus;
		}

		/// <summary>
		/// サウンドの設定を行う
		/// 
		/// ※コンフィグ関連だからコンフィグセーブ時に適用すれば良いやと思って、ひとまず強制セーブボタンを作った
		/// このままだと移植前と同じく本編側のスクリプトでコンフィグをセーブしている場合正常に作動しない
		/// </summary>
		public WaitStatus Command_setsndconfex(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Argument 1 is the value and argument 2 the setting, whereas getsndconfex puts the
			// output variable first.
			if (param.Length < 3) return emptyWaitStatus;
			int value = param.GetInt(1);
			string type = param.GetString(2);

			var sound = ConfigData.Instance.Sound;

			switch (type)
			{
				case "volume":// ボイスやBGMなどの音声の大きさ
					if (param.Length < 4) break;
					string targetVolume = param.GetString(3);
					// The value is a percentage: 75 stores 0.75.
					sound.SetVolume(targetVolume, (float)value / 100);
					break;

				case "play":
				case "sysplay":
					if (param.Length < 4) break;
					string soundPlay = param.GetString(3);
					// play and sysplay share one path through SetPlay; any non-zero value means
					// on.
					sound.SetPlay(soundPlay, value == 0 ? false : true);
					break;

				case "mute":
					if (param.Length < 4) break;
					string soundMute = param.GetString(3);
					sound.SetMute(soundMute, value == 0 ? false : true);
					break;

				case "voicebgm": // BGMによるボイス音量の下げ幅
					if (param.Length < 4) break;
					string voiceBgm = param.GetString(3);
					// The ratio is stored relative to the current volume, so that getsndconfex
					// "voicebgm" (volume * ratio * 100) returns the number set here. With a volume
					// of 0.8 and a value of 40, the ratio is 0.5, and reading it back gives 0.8 *
					// 0.5 * 100 = 40. At volume 0 no ratio gives that number, and the ratio is kept.
					if (sound.GetVolume(voiceBgm) == 0) break;
					float ratio = ((float)value / 100) / sound.GetVolume(voiceBgm);
					sound.SetVoicePlayingRatio(voiceBgm, ratio);
					break;

				case "volume_id":
					if (param.Length < 4) break;
					int[] targetVolumeId = new int[param.Length - 3];
					for (int i = 0; i < targetVolumeId.Length; i++)
					{
						targetVolumeId[i] = param.GetInt(i + 3);
					}
					// The same percentage scaling applies to every id in the array.
					sound.SetVolume(targetVolumeId, (float)value / 100);
					break;

				case "play_id":
				case "sysplay_id":
					if (param.Length < 4) break;
					int[] playId = new int[param.Length - 3];
					for (int i = 0; i < playId.Length; i++)
					{
						playId[i] = param.GetInt(i + 3);
					}
					sound.SetPlay(playId, value == 0 ? false : true);
					break;

				case "mute_id":
					if (param.Length < 4) break;
					int[] muteId = new int[param.Length - 3];
					for (int i = 0; i < muteId.Length; i++)
					{
						muteId[i] = param.GetInt(i + 3);
					}
					sound.SetMute(muteId, value == 0 ? false : true);
					break;

				case "reset":
					// reset and reset_id take their targets from argument 3 onward, a single name
					// for reset and an int array for reset_id.
					string resetTarget = param.GetString(3);
					sound.Reset(resetTarget);
					break;

				case "reset_id":
					int[] resetTargetId = new int[param.Length - 3];
					for (int i = 0; i < resetTargetId.Length; i++)
					{
						resetTargetId[i] = param.GetInt(i + 3);
					}
					sound.Reset(resetTargetId);
					break;
			}

			// updateSoundConfig is set after every call that passes the length check, whether or
			// not the setting name matched a case.
			fesCommand.updateSoundConfig = true;

			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定したIDのシステムボイス格納先ディレクトリを指定する
		/// </summary>
		public WaitStatus Command_sysvoiceex(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// poseidon_fesバム概要で使われている
		/// </summary>
		public WaitStatus Command_psversion(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// カーソル指定 Fes側で使うこれ単体じゃ役に立たない
		/// 0-objectExtract,1-keyWord,2-outIndex,3-outArray,4-chooseIndex,5-percentIndex1,6-percentIndex2,7-percentIndex3,8-percentIndex4
		/// </summary>
		public WaitStatus Command_cursormove(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// openSiteKeyを使用してURLを開きます。
		/// </summary>
		public WaitStatus Command_opensiteenc(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// セーブにセーブ時刻がないときに、セーブファイルの更新時刻からセーブ時刻を取得するために使用します。
		/// </summary>
		public WaitStatus Command_saveget_date(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 入力デバイスの設定を行います。
		/// </summary>
		public WaitStatus Command_inputdevice(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定した文字列置き換える
		/// </summary>
		public WaitStatus Command_replacespace(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Steam用：実績
		/// </summary>
		public WaitStatus Command_steam_init(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Steam用：実績
		/// </summary>
		public WaitStatus Command_steam_achievement(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Steam用：実績
		/// </summary>
		public WaitStatus Command_steam_achievement_reset(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Steam用:スクリーンショットのブロードキャスト状態確認
		/// </summary>
		public WaitStatus Command_steam_isbroadcast(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Steam用：実績or統計情報有効状態確認
		/// </summary>
		public WaitStatus Command_steam_isenable(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Steam用：スクリーンショット許可有効化/無効化
		/// </summary>
		public WaitStatus Command_steam_enablescreenshot(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 指定した回想タイプの文字列リストを取得する
		/// </summary>
		public WaitStatus Command_cgreg_getlist(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 文字列変数をクリアする
		/// </summary>
		public WaitStatus Command_clearstrvar(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Stores null, not an empty string, in the string variable named by argument 1; -1 or
			// an unreadable number does nothing.
			int outputNo = param.GetInt(1, -1);
			if(outputNo != -1)
			{
				GlobalData.Instance.stringVariable.SetVariable(outputNo, null);
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// 文字列変数を操作する ゲーム側で定義されているから本実装を行う
		/// </summary>
		public WaitStatus Command_strvar_beta(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// The same first step as strvar: a numeric argument 1 other than -1 receives argument
			// 2 before the get form is checked.
			int outputNo = param.GetInt(1, -1);
			if (outputNo != -1)
			{
				GlobalData.Instance.stringVariable.SetVariable(outputNo, param.GetString(2));
			}

			if (param.Length < 2) return emptyWaitStatus;

			// get copies string variable argument 3 into string variable argument 2, stopping on
			// any negative or unreadable number.
			if (param.GetString(1) == "get")
			{
				int selfStrVarNo = param.GetInt(2, -1);
				if (selfStrVarNo < 0) return emptyWaitStatus;
				int strVarNo = param.GetInt(3, -1);
				if (strVarNo < 0) return emptyWaitStatus;

				GlobalData.Instance.stringVariable.SetVariable(selfStrVarNo, GlobalData.Instance.stringVariable.GetVariable(strVarNo));
				return emptyWaitStatus;
			}

			int selfStrVarNo2 = param.GetInt(1);

			// Instead of formatting, every token from argument 2 on is joined with single spaces,
			// so strvar_beta, 4, hello, world stores hello world in string variable 4.
			string createOutput = param.Join(" ", 2, param.Length - 2);
			GlobalData.Instance.stringVariable.SetVariable(selfStrVarNo2, createOutput);

			return emptyWaitStatus;
		}

		/// <summary>
		/// 読み上げの設定を行う
		/// </summary>
		public WaitStatus Command_tts_setting(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 整数値から数値型に変換し、指定された整数値変数に格納する
		/// </summary>
		public WaitStatus Command_to_number(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if(param.Length >= 2)
			{
				// Copies the int of argument 2 into the variable named by argument 1; an argument
				// 2 that is absent or unreadable stores 0.
				int outputNo = param.GetInt(1, 0);
				fesCommand.SetGlobalVariable(outputNo, param.GetInt(2, 0));
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Javascriptを実行する
		/// </summary>
		public WaitStatus Command_execjs(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Javascriptを終了する
		/// </summary>
		public WaitStatus Command_endjs(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Javascriptの関数を呼べる
		/// </summary>
		public WaitStatus Command_calljs(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 拡大操作に関するパラメータを取得します
		/// </summary>
		public WaitStatus Command_m2_getconf(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 拡大操作に関するパラメータを設定します。
		/// </summary>
		public WaitStatus Command_m2_setconf(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// 拡大操作に関するパラメータのリセットを行います。
		/// </summary>
		public WaitStatus Command_m2_resetview(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// ウィンドウサイズ設定エフェクトの終了を待つ命令
		/// </summary>
		public WaitStatus Command_m2_waiteff(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// GameObjectのスクリプトを実行する
		/// </summary>
		public WaitStatus Command_execgameobject(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 2)
			{
				// The target is looked up by Transform.Find under the scene object named AddOn; a
				// missing root or child ends the command with nothing changed.
				var addonRoot = GameObject.Find("AddOn");
				if (addonRoot == null) return emptyWaitStatus;

				var trans = addonRoot.transform.Find(param.GetString(1));
				if (trans == null) return emptyWaitStatus;

				var targetObj = trans.gameObject;
				if(targetObj != null)
				{
					// childGameObject is assigned before the check, so a target without an
					// AddOnGameObject component leaves it null and a later exitgameobject does
					// nothing.
					fesCommand.childGameObject = targetObj.GetComponent<global::DalraDor.AddOn.AddOnGameObject>();
					if (fesCommand.childGameObject != null)
					{
						string[] args = null;

						// With arguments 2 and 3 present, length string variables starting at
						// number startInt become the arguments, so 5 and 3 pass variables 5, 6 and
						// 7; otherwise a single empty string is passed, so Initialize is never
						// given null here.
						if (param.Length >= 4)
						{
							int startInt = param.GetInt(2);
							int length = param.GetInt(3);
							args = new string[length];
							for (int i = 0; i < length; i++)
							{
								args[i] = GlobalData.Instance.stringVariable.GetVariable(startInt + i);
							}
						}

						if (args == null)
						{
							args = new string[1];
							args[0] = "";
						}

						fesCommand.childGameObject.Initialize(args);
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// GameObjectのスクリプトを終了する
		/// </summary>
		public WaitStatus Command_exitgameobject(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Exit is called on the last component stored by execgameobject; the reference is kept
			// afterwards, so a second exitgameobject calls Exit on it again.
			if (fesCommand.childGameObject != null)
			{
				fesCommand.childGameObject.Exit();
			}

			return emptyWaitStatus;
		}
	}
}
