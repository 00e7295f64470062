/*
 * Reads one save slot's header for a slot screen. IsExistSaveData asks the save manager whether
 * the slot exists, Open loads the header into the shared field, and the getters read from it.
 * While no header is loaded, the getters return DateTime.MinValue, an empty string or null.
 * GetThumbnail decodes the stored image bytes into a texture and wraps a corner of it in a
 * drawable graphic.
 */
using System;
using UnityEngine;
using DalraDor.Module.DalraDor2;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// セーブスロットを読む側 (FeScript の画面). スロットのファイルは SaveManagerCS2 が持ち、
	/// Open で見出し (SaveDataCS2) を読む. 無いスロットの値は空.
	/// </summary>
	public class SaveData
	{
		private SaveDataCS2 data;

		public static bool IsExistSaveData(int no)
		{
			return ModuleDalraDor2.DalraDor2.SaveManager.IsExistSaveFile(no);
		}

		public void Open(int no)
		{
			data = ModuleDalraDor2.DalraDor2.SaveManager.PreviewLoad(no);
		}

		public DateTime GetFileTime()
		{
			return data?.time ?? DateTime.MinValue;
		}

		public string GetMessage()
		{
			return data?.message ?? "";
		}

		//	シーンの名前 (セーブした位置のラベルのファイルの部分)
		public string GetSceneTitle()
		{
			return data?.title ?? "";
		}

		/// <summary>
		/// サムネイルの絵. dx, dy が 0 でなければその大きさに縮める. 無ければ null.
		/// </summary>
		public CsGraphic GetThumbnail(int dx, int dy)
		{
			if (data?.thumbnail == null)
			{
				return null;
			}
			// The 2x2 size is only a starting point, since LoadImage resizes the texture to the
			// decoded image.
			var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			if (!texture.LoadImage(data.thumbnail))
			{
				return null;
			}
			// 撮った絵は正方形のテクスチャの左下、サムネイルの大きさの所だけ
			var info = Config.ConfigData.Instance.SaveInfo;
			// The area is clamped to the texture, so a 160x90 thumbnail setting on a 128x128
			// texture gives 128x90.
			var area = new Rect(0, 0, Math.Min(info.ThumbnailWidth, texture.width), Math.Min(info.ThumbnailHeight, texture.height));
			var mesh = new CsGraphicMeshContainer();
			mesh.CreateFromTexture(texture, area);
			// 入れ物だけでは描かれないので、まとめて描く絵に入れる
			var graphic = new CsGraphicMeshPacking();
			graphic.AddMesh(0, 0f, mesh);
			graphic.UpdateKeyName("thumbnail");
			if (dx != 0 && dy != 0)
			{
				// Scaling happens only when both sizes are nonzero; dx 80 and dy 45 on a 160x90
				// area give a scale of 0.5 on each axis.
				graphic.Status.Scale = new Vector3(dx / area.width, dy / area.height, 1f);
			}
			return graphic;
		}
	}
}
