/*
 * Runs one background script bank beside the main flow. Boot loads a script by name, parents it to
 * the scene task, seeds its player and starts it. Update ends the task once its exit code is no
 * longer -1, and Initialize ends any running task and resets the bank. Save and Load write and
 * read every bank in array order as script name, VRAM choice and values in the "fesds" stream, so
 * both need the same bank count and order.
 */
using DalraDor.File;
using DalraDor.Script;
using DalraDor.Module;
using DalraDor.Module.FeScript;
using DalraDor.Develop;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 非同期フェスタクラス
	/// </summary>
	public class DesyncFes
	{
		private string script;
		private ScriptTask task;
		private bool save;
		private SystemData.ReferenceVram refVram;
		/// <summary>
		/// Fixed at 16 values; Boot copies the caller's array into it, and that copy throws if the
		/// array is longer.
		/// </summary>
		private int[] prm = new int[16];
		private Cs2Data cs2Data;

		//-------------------------------------------------------

		/// <summary>
		/// フィールド初期化
		/// </summary>
		public void Initialize(Cs2Data cs2)
		{
			script = "";
			if(task != null)
			{
				//タスク終了処理
				var fesTask = task as TaskFeScript;
				if(fesTask != null)
				{
					fesTask.EndTask();
				}
			}
			task = null;
			save = false;
			refVram = SystemData.ReferenceVram.Game;
			for(var i = 0;i < prm.Length;i++)
			{
				prm[i] = 0;
			}
			cs2Data = cs2;
		}

		/// <summary>
		/// スクリプト名を指定して非同期フェスをブートする
		/// </summary>
		/// <param name="script">Script.</param>
		/// <param name="vram">VRAMモード(TEMP = ゲーム開始時にリセットされる、GAME = ゲーム時に参照するVRAM)</param>
		/// <param name="prm">Parameter.</param>
		public bool Boot(string script, bool save, SystemData.ReferenceVram vram, int[] prm)
		{
			// One task per bank: Boot fails while a task is running, so Initialize must come
			// first.
			if(task != null)
			{
				return false;
			}

			// スクリプト呼び出し
			var scriptTask = ModuleFeScript.FeScript.LoadScript(script, null);

			//正常にスクリプトが読み込めた
			if(scriptTask != null)
			{
				scriptTask.SetParent((ScriptTask)cs2Data.cs2Player.GetTask());
				var fesTask = scriptTask as TaskFeScript;
				if(fesTask != null)
				{
					fesTask.fesPlayer.Initialize(vram, 1000);
					fesTask.fesPlayer.SetInitializeVariable(prm);
					fesTask.fesPlayer.Start();
				}
				task = scriptTask;
				this.script = script;
				this.save = save;
				this.refVram = vram;
				prm.CopyTo(this.prm, 0);
				return true;
			}

			//失敗
			SingletonMonoBehaviour<DalraDorMain>.Instance.Develop.WriteLine("DesyncFes起動エラー : "+script, LogMessageType.Error);
			return false;
		}

		public void Update()
		{
			if(task != null)
			{
				// -1 means the task is still running.
				if(task.ExitCode != -1)
				{
					task.EndTask();
					task = null;
				}
			}
		}

		/// <summary>
		/// 保存の印の付いた動いているフェス (fesds の SAVE) を、バンクごとにスクリプト名、VRAM と値で
		/// スロットのモジュールのデータに書く. 他のバンクは空の名前.
		/// </summary>
		public static void Save(StreamFolder save, DesyncFes[] banks)
		{
			var buffer = new SerializeBuffer();
			foreach(var fes in banks)
			{
				// The name is written only for a running bank marked for saving. VRAM and values
				// are written for every bank, so the layout stays fixed.
				buffer.Write(fes.task != null && fes.save ? fes.script : "");
				buffer.Write((int)fes.refVram);
				buffer.Write(fes.prm);
			}
			save.Streams["fesds"] = buffer.ToArray();
		}

		/// <summary>
		/// Save の逆: どのバンクも初期化し、書いてあるフェスをその値で起こし直す.
		/// </summary>
		public static void Load(StreamFolder load, DesyncFes[] banks)
		{
			if(!load.Streams.TryGetValue("fesds", out byte[] data))
			{
				return;
			}
			var buffer = new SerializeBuffer(data);
			foreach(var fes in banks)
			{
				string script = buffer.Read<string>();
				var vram = (SystemData.ReferenceVram)buffer.Read<int>();
				int[] prm = buffer.Read<int[]>();
				// Reuses the bank's own cs2Data, so the banks must already be initialized before
				// loading. Restored banks are always booted as saved ones.
				fes.Initialize(fes.cs2Data);
				if(!string.IsNullOrEmpty(script))
				{
					fes.Boot(script, true, vram, prm);
				}
			}
		}
  }
}
