/*
 * Window settings loaded from and saved to JSON by ConfigData; FullScreen, width and height are
 * serialized, while WindowSize is a runtime copy kept in sync from them.
 */
using System;
using UnityEngine;
using DalraDor.Devision;


namespace DalraDor.Config
{
	// 画面設定
	[Serializable]
	public class GraphicConfig : ISerializationCallbackReceiver
	{
		public bool				FullScreen;											// フルスクリーン


		// 解像度は外部参照が多いのでシリアライズしてそのまま使う
		// CSではSetResolutionが使用できない
		[SerializeField]
		public int				WindowWidth					= 1280;						// ウインドウ横幅
		public int				WindowHeight				= 720;						// ウインドウ縦幅

		// CS以降の実装では解像度を固定するのでシリアライズせずに内部で使用する
		[NonSerialized]
		public Vector2			WindowSize					= new Vector2(1280,720);	// ウインドウサイズ


		private GraphicConfig defaultConfing;


		// 初期化コールバック
		public void OnBeforeSerialize()
		{
		}

		// 初期化コールバック
		public void OnAfterDeserialize()
		{
			// Runs after a JSON load and from Reset, keeping WindowSize equal to the serialized
			// width and height.
			WindowSize.x = WindowWidth;
			WindowSize.y = WindowHeight;
		}

		// 設定の初期化
		public void SetDefault(GraphicConfig defaultValue)
		{
			defaultConfing = defaultValue;
		}

		// 設定をデフォルトに戻す
		public void Reset()
		{
			if(null != defaultConfing)
			{
				FullScreen = defaultConfing.FullScreen;
				WindowWidth = defaultConfing.WindowWidth;
				WindowHeight = defaultConfing.WindowHeight;
			}

			// Called even when no default is set, so WindowSize still matches the current width
			// and height.
			OnAfterDeserialize();
		}
	}
}
