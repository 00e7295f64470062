/*
 * Holds the effect toggles that ConfigData reads from JSON and writes back, plus a reference to
 * the packaged default copy that Reset restores from.
 */
using System;
using UnityEngine;
using DalraDor.Devision;


namespace DalraDor.Config
{
	// 演出設定
	[Serializable]
	public class EffectConfig : ISerializationCallbackReceiver
	{
		[SerializeField]
		public bool			CursorAutoMove			= true;							// カーソル自動移動
		public bool			CursorAutoHide			= true;							// カーソル自動非表示

		public bool			SkipScreenEffect;										// 画面効果スキップ
		public bool			EnableDramaticMode;										// 演出効果使用


		/// <summary>
		/// Kept out of the JSON so saved files hold only the four toggles.
		/// </summary>
		[NonSerialized]
		private EffectConfig defaultConfing;


		// 初期化コールバック
		public void OnBeforeSerialize()
		{
		}

		// 初期化コールバック
		public void OnAfterDeserialize()
		{
		}

		// 設定の初期化
		public void SetDefault(EffectConfig defaultValue)
		{
			defaultConfing = defaultValue;
		}

		// 設定をデフォルトに戻す
		public void Reset()
		{
			// Does nothing until SetDefault has been called.
			if(null != defaultConfing)
			{
				CursorAutoMove = defaultConfing.CursorAutoMove;
				CursorAutoHide = defaultConfing.CursorAutoHide;

				SkipScreenEffect = defaultConfing.SkipScreenEffect;
				EnableDramaticMode = defaultConfing.EnableDramaticMode;
			}
		}
	}
}
