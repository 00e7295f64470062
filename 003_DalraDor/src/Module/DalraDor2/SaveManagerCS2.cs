using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalraDor.File;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// セーブ: スロットごとのファイル (saveNNNN.sav) と全体のデータ (global.sav) を SaveFolderPath に
	/// SaveBuffer で書く. スロットはシーンの位置とページ、全体は既読と見た画像.
	/// </summary>
	public class SaveManagerCS2
	{
		private const string GlobalFile = "global.sav";

		//! 末尾に "/" を付けたフォルダ
		public string SaveFolderPath { get; set; } = "";

		string SlotPath(int no)
		{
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
			return Enumerable.Range(start, Math.Max(0, end - start + 1)).Where(IsExistSaveFile)
				.OrderByDescending(no => PreviewLoad(no)?.time ?? DateTime.MinValue).ToArray();
		}

		/// <summary>
		/// 一番新しく書いたスロット. 無ければ -1.
		/// </summary>
		public int GetNewestSaveFileNo(int start, int end)
		{
			int[] slots = SortTimeStump(start, end);
			return slots.Length > 0 ? slots[0] : -1;
		}

		public void DeleteSaveFile(int no)
		{
			System.IO.File.Delete(SlotPath(no));
		}

		/// <summary>
		/// 二つのスロットを入れ換える (片方が無ければ移すだけ).
		/// </summary>
		public void MoveSaveFile(int from, int to)
		{
			string temp = SlotPath(from) + ".tmp";
			MoveIfExists(SlotPath(from), temp);
			MoveIfExists(SlotPath(to), SlotPath(from));
			MoveIfExists(temp, SlotPath(to));
		}

		public void CopySaveFile(int from, int to)
		{
			if (IsExistSaveFile(from))
			{
				System.IO.File.Copy(SlotPath(from), SlotPath(to), true);
			}
		}

		static void MoveIfExists(string from, string to)
		{
			if (System.IO.File.Exists(from))
			{
				System.IO.File.Move(from, to);
			}
		}

		/// <summary>
		/// 今のシーンの位置とページをスロットに書く. シーンが無ければ false.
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
			buffer.SetString("time", DateTime.Now.Ticks.ToString());
			buffer.SetString("label", player.novelCommand.CurrentLabel);
			buffer.SetInt("line", player.novelCommand.CurrentLine);
			buffer.SetString("name", data.currentMessageName);
			buffer.SetString("message", data.messageWindow.currentMessage);
			buffer["thumbnail"] = data.saveThumbnail;
			Directory.CreateDirectory(SaveFolderPath.Length > 0 ? SaveFolderPath : ".");
			System.IO.File.WriteAllBytes(SlotPath(no), buffer.ToByteArray());
			return true;
		}

		/// <summary>
		/// スロットの位置とページへ戻す. スロットが無いか読めなければ false.
		/// </summary>
		public bool Load(int no)
		{
			SaveBuffer buffer = Read(SlotPath(no));
			Cs2Player player = ModuleDalraDor2.DalraDor2.cs2Player;
			if (buffer == null || player == null)
			{
				return false;
			}
			return player.novelCommand.Restore(buffer.GetString("label"), buffer.GetInt("line"), buffer.GetString("name"), buffer.GetString("message"));
		}

		public SaveDataCS2 PreviewLoad(int no)
		{
			SaveBuffer buffer = Read(SlotPath(no));
			if (buffer == null || !long.TryParse(buffer.GetString("time"), out long ticks))
			{
				return null;
			}
			return new SaveDataCS2
			{
				time = new DateTime(ticks),
				name = buffer.GetString("name"),
				message = buffer.GetString("message"),
				label = buffer.GetString("label"),
				thumbnail = buffer["thumbnail"],
			};
		}

		/// <summary>
		/// 既読 (ブロック名と行) と見た画像を書く.
		/// </summary>
		public bool SaveGlobal()
		{
			var global = GlobalData.Instance;
			var buffer = new SaveBuffer();
			buffer.SetString("read", string.Join("\n", global.readInformation.Select(p => p.Key + "\t" + p.Value)));
			buffer.SetString("viewed", string.Join("\n", global.alreadyViewedImageList.Names));
			try
			{
				Directory.CreateDirectory(SaveFolderPath.Length > 0 ? SaveFolderPath : ".");
				System.IO.File.WriteAllBytes(SaveFolderPath + GlobalFile, buffer.ToByteArray());
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		public void LoadGlobal()
		{
			SaveBuffer buffer = Read(SaveFolderPath + GlobalFile);
			if (buffer == null)
			{
				return;
			}
			var global = GlobalData.Instance;
			foreach (string line in Lines(buffer.GetString("read")))
			{
				string[] pair = line.Split('\t');
				if (pair.Length == 2 && int.TryParse(pair[1], out int read))
				{
					global.readInformation[pair[0]] = read;
				}
			}
			foreach (string name in Lines(buffer.GetString("viewed")))
			{
				global.alreadyViewedImageList.Regist(name);
			}
		}

		static IEnumerable<string> Lines(string text)
		{
			return (text ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		static SaveBuffer Read(string path)
		{
			return System.IO.File.Exists(path) ? SaveBuffer.FromByteArray(System.IO.File.ReadAllBytes(path)) : null;
		}
	}
}
