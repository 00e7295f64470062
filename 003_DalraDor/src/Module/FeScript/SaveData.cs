namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// セーブスロットを読む側 (FeScript の画面). スロットのファイルは SaveManagerCS2 が持つ.
	/// </summary>
	public class SaveData
	{
		public static bool IsExistSaveData(int no)
		{
			return ModuleDalraDor2.DalraDor2.SaveManager.IsExistSaveFile(no);
		}
	}
}
