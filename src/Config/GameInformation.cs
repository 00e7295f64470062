/*
 * Plain serializable record of brand, title, package name and version numbers read from packaged
 * JSON; ConfigData uses Brand and Title to expand %Brand% and %Title% in the save path.
 */
using System;
using UnityEngine;
using DalraDor.Devision;


namespace DalraDor.Config
{
	// TournolyのGame.txtに相当
	[Serializable]
	public class GameInformation : ISerializationCallbackReceiver
	{
		[SerializeField]
		public string			Brand						= "ブランド名";				// ブランド名
		public string			Title						= "ゲームタイトル";			// ゲーム名
		public string			Package						= "パッケージ名";			// パッケージ名
		public int				GameVersion					= 100;						// ゲームバージョン
		public int				SaveVersion					= 100;						// セーブバージョン


		// 初期化コールバック
		public void OnBeforeSerialize()
		{
		}

		// 初期化コールバック
		public void OnAfterDeserialize()
		{
		}
	}
}
