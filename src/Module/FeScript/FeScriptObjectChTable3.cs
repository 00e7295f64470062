/*
 * A character table image: Initialize loads the ChListTable file named in the TABLE column, then
 * sets up the image. LoadImage follows an index array through the table to a variant name and
 * loads it, and GetMax counts the entries at that path.
 */
using System.Collections.Generic;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// キャラクタ表の画像 (CHTABLE3). TABLE の表 (ChListTable) を番号の列でたどって差分の名前を作り、その絵を出す.
	/// </summary>
	internal class FeScriptObjectChTable3 : FeScriptObjectImage
	{
		private ChListTable table = new ChListTable();
		/// <summary>
		/// Stays empty when the row has no TABLE column.
		/// </summary>
		private string tableFile = "";

		public FeScriptObjectChTable3(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.CHTABLE3;
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);
			for (int i = 0; i < head.Count && i < param.Count; i++)
			{
				if (head[i] == InitializeHead.TABLE)
				{
					tableFile = param[i].paramString;
				}
			}
		}

		public override void Initialize()
		{
			// The table is loaded before the base image setup.
			table.LoadTable(tableFile);
			base.Initialize();
		}

		/// <summary>
		/// 番号の列で選んだ差分 (例 "ch01,1,2") を読む.
		/// </summary>
		public void LoadImage(int[] id)
		{
			// When the path does not resolve, nothing is loaded and the current image stays.
			if (table.Get(out string dif, id))
			{
				LoadImage(dif);
			}
		}

		/// <summary>
		/// 番号の列でたどった先の差分の数.
		/// </summary>
		public int GetMax(int[] id)
		{
			return table.GetCount(id);
		}
	}
}
