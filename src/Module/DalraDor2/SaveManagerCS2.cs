/*
 * Saves and restores game progress as files in SaveFolderPath: one file per numbered slot, plus
 * one shared global file. A slot file holds a preview header and the module data from
 * ModuleManager.OnModuleSave. That module data reaches SaveScene, which packs the current scene's
 * position, graphics, scene planes, sounds, camera, desync fes data and variables into named
 * streams. Load hands the stored module folder to ModuleManager.OnModuleLoad, which comes back
 * through LoadScene. LoadScene sets sceneLoaded, and Load reports it. The global file stores read
 * flags, viewed images, integer variables from 512 up and module global data as tab- and
 * newline-separated text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalraDor.File;
using DalraDor.Script;
using DalraDor.Sound;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// セーブ: スロットごとのファイル (saveNNNN.sav) と全体のデータ (global.sav) を SaveFolderPath に
	/// SaveBuffer で書く. スロットは見出し (時刻、ページ、シーン名、サムネイル) とモジュールのデータ
	/// (ModuleManager.OnModuleSave; シーンのモジュールは SaveScene の中身). 全体は既読、見た画像、
	/// グローバル変数とモジュールの全体データ.
	/// </summary>
	public class SaveManagerCS2
	{
		/// <summary>
		/// Name of the shared file, placed directly inside SaveFolderPath next to the slot files.
		/// </summary>
		private const string GlobalFile = "global.sav";

		//! スロットに入る整数変数は 0 から 511 (initialize_header と同じ). その先はグローバル変数
		public const int LocalVariableCount = 512;

		//! 末尾に "/" を付けたフォルダ
		public string SaveFolderPath { get; set; } = "";

		//! 最後の LoadScene でシーンが戻ったか
		private bool sceneLoaded;

		string SlotPath(int no)
		{
			// The "0000" format pads to at least four digits: slot 7 becomes "save0007.sav" and
			// slot 12345 becomes "save12345.sav".
			return SaveFolderPath + "save" + no.ToString("0000") + ".sav";
		}

		public bool IsExistSaveFile(int no)
		{
			return System.IO.File.Exists(SlotPath(no));
		}

		/// <summary>
		/// start から end までのあるスロットを、新しく書いた順に.
		/// </summary>
		public int[] SortTimeStump(int start, int end)
		{
			// Each existing slot is opened with PreviewLoad just to read its time. A slot whose
			// header has no parseable time sorts last as DateTime.MinValue. If end < start, the
			// count clamps to 0 and the result is empty; for example, start 0 and end 2 checks
			// slots 0, 1 and 2.
			return Enumerable.Range(start, Math.Max(0, end - start + 1)).Where(IsExistSaveFile)
				.OrderByDescending(no => PreviewLoad(no)?.time ?? DateTime.MinValue).ToArray();
		}

		/// <summary>
		/// start から end までで一番新しく書いたスロット. 無ければ -1.
		/// </summary>
		public int GetNewestSaveFileNo(int start, int end)
		{
			int[] sorted = SortTimeStump(start, end);
			// -1 means no slot in the range exists.
			return sorted.Length > 0 ? sorted[0] : -1;
		}

		public void DeleteSaveFile(int no)
		{
			System.IO.File.Delete(SlotPath(no));
		}

		/// <summary>
		/// 二つのスロットを入れ換える. 片方しか無ければ、もう片方へ移す.
		/// </summary>
		public void MoveSaveFile(int from, int to)
		{
			// The temporary name turns the swap into three moves. If both slots exist, from goes
			// to temp, to goes to from, and temp goes to to. If only from exists, the middle move
			// is skipped and from simply ends up at to.
			string temp = SlotPath(from) + ".tmp";
			Move(SlotPath(from), temp);
			Move(SlotPath(to), SlotPath(from));
			Move(temp, SlotPath(to));
		}

		static void Move(string from, string to)
		{
			// A missing source is skipped without an error, which is what lets MoveSaveFile handle
			// an empty slot on either side.
			if (System.IO.File.Exists(from))
			{
				System.IO.File.Move(from, to);
			}
		}

		/// <summary>
		/// from を to に写す (to は上書き). from が無ければ何もしない.
		/// </summary>
		public void CopySaveFile(int from, int to)
		{
			if (IsExistSaveFile(from))
			{
				// The final argument true overwrites an existing target slot.
				System.IO.File.Copy(SlotPath(from), SlotPath(to), true);
			}
		}

		/// <summary>
		/// 今のシーンをスロットに書く. シーンが無いか書けなければ false.
		/// </summary>
		public bool Save(int no)
		{
			Cs2Player player = ModuleDalraDor2.DalraDor2.cs2Player;
			if (player == null)
			{
				return false;
			}
			Cs2Data data = player.GetCs2Data();
			var buffer = new SaveBuffer();
			// The time is stored as a ticks string so that PreviewLoad can rebuild the exact
			// DateTime with long.TryParse.
			buffer.SetString("time", DateTime.Now.Ticks.ToString());
			buffer.SetString("name", data.currentMessageName);
			buffer.SetString("message", data.messageWindow.currentMessage);
			// シーン名はラベルのファイルの部分 ("scene01.2" なら scene01)
			buffer.SetString("title", player.GetLabelBlocks()?.CurrentBlockName?.Split(LabelBlocks.NameSeparator)[0]);
			// The thumbnail bytes are stored as they are and returned unchanged by PreviewLoad.
			buffer["thumbnail"] = data.saveThumbnail;
			// This module folder is the only part Load reads back; the header fields above serve
			// PreviewLoad only.
			buffer["module"] = ModuleManager.Instance.OnModuleSave()?.ToByteArray();
			return Write(SlotPath(no), buffer);
		}

		/// <summary>
		/// スロットのシーンへ戻す. スロットが無いか読めなければ何も変えず false.
		/// </summary>
		public bool Load(int no)
		{
			// A missing file or a missing "module" entry flows through the null-conditional as
			// null, so the method returns false before anything is touched.
			StreamFolder module = StreamFolder.FromByteArray(Read(SlotPath(no))?["module"]);
			if (module == null || ModuleDalraDor2.DalraDor2.cs2Player == null)
			{
				return false;
			}
			// The flag is reset first, because only a LoadScene that runs to its end sets it again
			// during OnModuleLoad.
			sceneLoaded = false;
			ModuleManager.Instance.OnModuleLoad(module);
			return sceneLoaded;
		}

		public SaveDataCS2 PreviewLoad(int no)
		{
			SaveBuffer buffer = Read(SlotPath(no));
			// A slot without a parseable "time" entry is treated as absent, so SortTimeStump and
			// list screens see null.
			if (buffer == null || !long.TryParse(buffer.GetString("time"), out long ticks))
			{
				return null;
			}
			return new SaveDataCS2
			{
				time = new DateTime(ticks),
				name = buffer.GetString("name"),
				message = buffer.GetString("message"),
				title = buffer.GetString("title"),
				thumbnail = buffer["thumbnail"],
			};
		}

		//================================================================================
		// シーンのモジュールのデータ (ModuleDalraDor2.OnModuleSave/OnModuleLoad)
		//================================================================================

		/// <summary>
		/// 位置とページ (NovelCommand)、絵、プレーン、鳴り続ける音、カメラ (動きはそれぞれの中)、保存するフェス (fesds)、
		/// 0 から 511 の整数変数、文字列変数、ルート.
		/// </summary>
		public void SaveScene(StreamFolder save)
		{
			Cs2Player player = ModuleDalraDor2.DalraDor2.cs2Player;
			if (player == null)
			{
				return;
			}
			Cs2Data data = player.GetCs2Data();
			var scene = new SaveBuffer();
			// The streams are written in a fixed set of names ("scene", "graphic", "plane",
			// "sound", "camera", "variable"). LoadScene requires every one of them.
			player.novelCommand.Save(scene);
			save.Streams["scene"] = scene.ToByteArray();

			var graphic = new SaveBuffer();
			graphic.OnSaveDataProcess(data.layerGroup, false);
			save.Streams["graphic"] = graphic.ToByteArray();

			// シーンのプレーンだけ (上のマスクや FeScript のプレーンは入れない)
			var plane = new SaveBuffer();
			// Every plane is saved first, then the keys whose name part (the text before ':') is
			// not one of the scene's first PlaneCount planes are set to null.
			plane.OnSaveDataProcess(PlaneManager.Instance, false);
			var scenePlanes = Enumerable.Range(0, data.PlaneCount).Select(i => PlaneManager.Instance.GetKeyString(i)).ToList();
			// Keys.ToList() copies the keys, so the buffer can be changed inside the loop.
			foreach (string key in plane.Keys.ToList().Where(k => !scenePlanes.Contains(k.Split(':')[0])))
			{
				plane[key] = null;
			}
			save.Streams["plane"] = plane.ToByteArray();

			var sound = new SaveBuffer();
			sound.OnSaveDataProcess(SoundManager.Instance, false);
			save.Streams["sound"] = sound.ToByteArray();
			// DesyncFes writes straight into the folder instead of through a SaveBuffer; LoadScene
			// reads it back last.
			DesyncFes.Save(save, data.desyncFes);

			var camera = new SaveBuffer();
			camera.OnSaveDataProcess(data.cs2Camera, false);
			save.Streams["camera"] = camera.ToByteArray();

			var values = new SerializeBuffer();
			var variable = GlobalData.Instance.globalVariableSet.intVariable;
			// Exactly LocalVariableCount integers are written (indices 0 to 511). Variables from
			// 512 up belong to the global file.
			values.Write(Enumerable.Range(0, LocalVariableCount).Select(i => variable[i]).ToArray());
			values.Write(StringVariable.Instance.Export());
			values.Write(data.routePathInfo.ExportRoute());
			values.Write(data.routePathInfo.ExportInitList());
			// The read order in LoadScene must match this write order: the int array, string
			// variables, route, then the init list.
			save.Streams["variable"] = values.ToArray();
		}

		/// <summary>
		/// SaveScene の逆. どれかが欠けていれば何も変えない.
		/// </summary>
		public void LoadScene(StreamFolder load)
		{
			Cs2Player player = ModuleDalraDor2.DalraDor2.cs2Player;
			SaveBuffer scene = Stream(load, "scene"), graphic = Stream(load, "graphic"), plane = Stream(load, "plane"), sound = Stream(load, "sound"), camera = Stream(load, "camera");
			// Thanks to ||, a missing stream stops the checks before novelCommand.Load runs.
			// novelCommand.Load is the last check, so a failed load changes nothing else.
			if (player == null || scene == null || graphic == null || plane == null || sound == null || camera == null
				|| !load.Streams.TryGetValue("variable", out byte[] variables) || !player.novelCommand.Load(scene))
			{
				return;
			}
			Cs2Data data = player.GetCs2Data();
			// 絵はプレーンへ名前でつなぎ直すので、プレーンが先
			PlaneManager.Instance.OnLoadData(plane);
			foreach (string key in plane.Keys)
			{
				// Plane keys can carry a ':' suffix, so only the name part looks up the plane.
				// Unknown names are skipped by ?.
				PlaneManager.Instance[key.Split(':')[0]]?.OnAfterLoad();
			}
			data.layerGroup.OnLoadData(graphic);
			foreach (string key in graphic.Keys)
			{
				GraphicManager.Instance[key]?.OnAfterLoad();
			}
			SoundManager.Instance.OnLoadData(sound);
			// The camera too, so that a scene with no camera line keeps no camera of the scene before
			camera.OnLoadDataProcess(data.cs2Camera);

			var values = new SerializeBuffer(variables);
			var variable = GlobalData.Instance.globalVariableSet.intVariable;
			// A missing array restores nothing. A shorter array restores only its first entries
			// and leaves the higher indices as they were.
			int[] ints = values.Read<int[]>() ?? new int[0];
			for (int i = 0; i < ints.Length; i++)
			{
				variable[i] = ints[i];
			}
			StringVariable.Instance.Import(values.Read<Dictionary<int, string>>() ?? new Dictionary<int, string>());
			data.routePathInfo.InportRoute(values.Read<List<SceneRoutePathInformation.RouteNode>>() ?? new List<SceneRoutePathInformation.RouteNode>());
			data.routePathInfo.InportInitList(values.Read<List<SceneRoutePathInformation.InitializeNode>>() ?? new List<SceneRoutePathInformation.InitializeNode>());
			DesyncFes.Load(load, data.desyncFes);
			// Set last so that Load can tell a complete restore from an early return.
			sceneLoaded = true;
		}

		static SaveBuffer Stream(StreamFolder folder, string name)
		{
			// A missing stream name yields null, which LoadScene treats as a failed load.
			return folder.Streams.TryGetValue(name, out byte[] data) ? SaveBuffer.FromByteArray(data) : null;
		}

		//================================================================================
		// 全体
		//================================================================================

		/// <summary>
		/// 既読 (ブロック名と行)、見た画像、512 から先の整数変数、モジュールの全体データを書く.
		/// </summary>
		public bool SaveGlobal()
		{
			var global = GlobalData.Instance;
			var buffer = new SaveBuffer();
			// Each read entry becomes a line "block<TAB>line", and the lines are joined with '\n';
			// LoadGlobal splits them back with Pairs.
			buffer.SetString("read", string.Join("\n", global.readInformation.Select(p => p.Key + "\t" + p.Value)));
			buffer.SetString("viewed", string.Join("\n", global.alreadyViewedImageList.Names));
			// Only variables from LocalVariableCount up are kept here; for example, variable 600
			// holding 3 is written as "600\t3".
			buffer.SetString("variable", string.Join("\n", global.globalVariableSet.intVariable.Items
				.Where(p => p.Key >= LocalVariableCount).Select(p => p.Key + "\t" + p.Value)));
			buffer["module"] = ModuleManager.Instance.OnModuleGlobalSave()?.ToByteArray();
			return Write(SaveFolderPath + GlobalFile, buffer);
		}

		public void LoadGlobal()
		{
			SaveBuffer buffer = Read(SaveFolderPath + GlobalFile);
			if (buffer == null)
			{
				return;
			}
			var global = GlobalData.Instance;
			// Loaded values are merged into the current data key by key and are not cleared first.
			// Lines that do not parse are dropped.
			foreach (var pair in Pairs(buffer.GetString("read")))
			{
				if (int.TryParse(pair[1], out int read))
				{
					global.readInformation[pair[0]] = read;
				}
			}
			foreach (string name in Lines(buffer.GetString("viewed")))
			{
				global.alreadyViewedImageList.Regist(name);
			}
			foreach (var pair in Pairs(buffer.GetString("variable")))
			{
				if (int.TryParse(pair[0], out int no) && int.TryParse(pair[1], out int value))
				{
					global.globalVariableSet.intVariable[no] = value;
				}
			}
			StreamFolder module = StreamFolder.FromByteArray(buffer["module"]);
			if (module != null)
			{
				ModuleManager.Instance.OnModuleGlobalLoad(module);
			}
		}

		static IEnumerable<string> Lines(string text)
		{
			// Null becomes empty, and empty lines are dropped, so an empty entry yields no items.
			return (text ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		//! "名前<TAB>値" の行
		static IEnumerable<string[]> Pairs(string text)
		{
			// A line with no tab, or with more than one tab, is dropped instead of being misread.
			return Lines(text).Select(line => line.Split('\t')).Where(pair => pair.Length == 2);
		}

		static SaveBuffer Read(string path)
		{
			// A missing file yields null, which every caller treats as no data.
			return System.IO.File.Exists(path) ? SaveBuffer.FromByteArray(System.IO.File.ReadAllBytes(path)) : null;
		}

		bool Write(string path, SaveBuffer buffer)
		{
			try
			{
				// The folder is created each time. An empty SaveFolderPath creates "." and leaves
				// the path relative to the working directory.
				Directory.CreateDirectory(SaveFolderPath.Length > 0 ? SaveFolderPath : ".");
				System.IO.File.WriteAllBytes(path, buffer.ToByteArray());
				return true;
			}
			catch (IOException)
			{
				// Only IOException becomes false; any other exception reaches the caller.
				return false;
			}
		}
	}
}
