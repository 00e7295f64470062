/*
 * Base for command tables that map a command name to a procedure producing a NovelCommandModel. A
 * subclass fills NovelCommands in _Initialize. NovelCommand calls TryGetCommand to select a
 * procedure, then CallCommand, which stores the caller and the tokens before invoking it, so the
 * procedure reads its arguments through the Get...Param helpers. The two calls must come in that
 * order.
 */
using System.Collections.Generic;
using DalraDor.Controller;
using DalraDor.Value;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// シーンのコマンド表 (FeScriptCommandTable と同じ作り). 派生した表が _Initialize で
	/// NovelCommands を埋め、TryGetCommand で選んだ手続きを CallCommand が呼ぶ.
	/// param[0] はコマンド名、引数は param[1] から.
	/// </summary>
	public class NovelCommandTable<T> where T : class, new()
	{
		/// <summary>
		/// 引数は param に置いてから呼ぶ. モデルを作らなければ null.
		/// </summary>
		protected delegate NovelCommandModel NovelCommandDelegate();

		/// <summary>
		/// Filled only by subclasses, from _Initialize during construction.
		/// </summary>
		protected Dictionary<string, NovelCommandDelegate> NovelCommands = new Dictionary<string, NovelCommandDelegate>();

		protected NovelCommandDelegate commandDelegate;

		//! 今のコマンドの引数
		protected string[] param { get; set; } = new string[0];
		/// <summary>
		/// Token count including the command name at index 0.
		/// </summary>
		protected int paramLength { get; set; }

		protected Cs2Player cs2Player { get; private set; }
		protected Cs2Data cs2Data { get { return cs2Player?.GetCs2Data(); } }

		//! コマンドを読んでいる NovelCommand
		public NovelCommand NovelCommand { get; protected set; }

		//! 再生中のモデル (Action の中から待ちや終わり方を変える)
		protected NovelCommandModel PlayingModel { get { return NovelCommand.PlayingModel; } }

		protected GraphicManager graphicManager { get { return KeyManager<GraphicManager, CsGraphic>.Instance; } }
		protected PlaneManager planeManager { get { return KeyManager<PlaneManager, CsPlaneBase>.Instance; } }
		protected GraphicController graphicController { get { return SingletonClass<GraphicController>.Instance; } }
		protected PlaneController planeController { get { return SingletonClass<PlaneController>.Instance; } }
		protected RelativeStatusController cameraController { get { return RelativeStatusController.Instance; } }

		public NovelCommandTable()
		{
			// 基底のコンストラクタから呼ぶので、派生のコンストラクタ本体より先に走る.
			_Initialize();
		}

		protected virtual void _Initialize()
		{
		}

		public void SetPlayer(Cs2Player player)
		{
			cs2Player = player;
		}

		/// <summary>
		/// 次の CallCommand が呼ぶ手続きを選ぶ. 見つからなければ外す.
		/// </summary>
		public bool TryGetCommand(string command)
		{
			commandDelegate = null;
			// The selection is cleared first, so a failed lookup leaves no earlier procedure for
			// CallCommand.
			return command != null && NovelCommands.TryGetValue(command, out commandDelegate);
		}

		/// <summary>
		/// 選んだ手続きを引数 p で呼ぶ. 選んでいなければ model は null.
		/// </summary>
		public void CallCommand(NovelCommand novelCommand, string[] p, out NovelCommandModel model)
		{
			NovelCommand = novelCommand;
			param = p;
			paramLength = p.Length;
			// A procedure may return null when the command produces no model; NovelCommand then
			// just reads on.
			model = commandDelegate == null ? null : commandDelegate();
		}

		protected NovelCommandModel CreateModel()
		{
			return new NovelCommandModel();
		}

		//--------------------------------------------------------------------------------
		// 引数
		//--------------------------------------------------------------------------------

		/// <summary>
		/// 文字列変数 ($strNN) を置き換えた引数. 無ければ null.
		/// </summary>
		protected string GetStringParam(int no)
		{
			return GetStringParam(no, null);
		}

		protected string GetStringParam(int no, string def)
		{
			// Out-of-range indices, including index 0's place when no tokens exist, give the
			// default.
			if (no < 0 || no >= paramLength)
			{
				return def;
			}
			return GetStringParam(param[no]);
		}

		/// <summary>
		/// 取っておいた引数を、再生するときに置き換える.
		/// </summary>
		protected string GetStringParam(string raw)
		{
			return raw == null ? null : GlobalData.Instance.stringVariable.Convert(raw);
		}

		/// <summary>
		/// 数、変数、式の引数. 無ければ def.
		/// </summary>
		protected int GetIntParam(int no, int def)
		{
			if (no < 0 || no >= paramLength)
			{
				return def;
			}
			// The default goes to GetParamInt along with the token.
			return VariableData.Instance.GetParamInt(def, param[no]);
		}

		/// <summary>
		/// 時間の引数. スクリプトの時間はフレーム (60 で 1 秒) のまま返す.
		/// </summary>
		protected void GetTimeParam(int no, out float time, float def)
		{
			// Parsed as an int with def cut to an int, so "30" gives 30 frames, half a second, and
			// fractions aren't kept.
			time = no >= 0 && no < paramLength ? VariableData.Instance.GetParamInt((int)def, param[no]) : def;
		}

		/// <summary>
		/// start から count 個 (4 まで) の数. 書いていない成分と "_" は持たない. 一つも無ければ null.
		/// </summary>
		protected VectorMask GetVectorParam(int start, int count)
		{
			if (start >= paramLength)
			{
				return null;
			}
			var values = new float?[4];
			// Example: "10 _ 5" with count 3 gives x 10, no y, z 5 and no w.
			for (int i = 0; i < count && i < 4 && start + i < paramLength; i++)
			{
				if (param[start + i] != "_")
				{
					values[i] = GetIntParam(start + i, 0);
				}
			}
			return new VectorMask(values[0], values[1], values[2], values[3]);
		}

		/// <summary>
		/// キーの並び: "0", "0,2", "1-3" (1,2,3). 範囲の両端は数のときだけ.
		/// </summary>
		protected List<string> NormalizeKey(string key)
		{
			var keys = new List<string>();
			foreach (string part in key.Split(','))
			{
				// The search starts at index 1, so a leading minus is not read as a range: "-3"
				// stays one key.
				int dash = part.IndexOf('-', 1 < part.Length ? 1 : 0);
				if (dash > 0 && int.TryParse(part.Substring(0, dash), out int from) && int.TryParse(part.Substring(dash + 1), out int to))
				{
					// A reversed range such as "3-1" adds no keys, and non-numeric ends keep the
					// part as one key.
					for (int i = from; i <= to; i++)
					{
						keys.Add(i.ToString());
					}
				}
				else if (part.Length > 0)
				{
					keys.Add(part);
				}
			}
			return keys;
		}

		/// <summary>
		/// キー ("cg $10" など) の最後の語の変数を、今の値に置き換える.
		/// </summary>
		protected string ExpansionVariableKey(string key)
		{
			int space = key.LastIndexOf(' ');
			// With no space, space is -1, so the whole key counts as the last word.
			string last = key.Substring(space + 1);
			if (last.IndexOf('$') < 0)
			{
				return key;
			}
			// "cg $10" becomes "cg " followed by the variable's value, with -1 given as the
			// default to GetParamInt.
			return key.Substring(0, space + 1) + VariableData.Instance.GetParamInt(-1, last);
		}
	}
}
