using UnityEngine;

namespace DalraDor
{
	//	システム共通データ（画面解像度と参照する VRAM）
	//	SystemData.Instance と DalraDorMain.Instance.SystemData は同じもの
	public class SystemData : SingletonClass<SystemData>
	{
		//	VRAM モード（System = システム用、Game = ゲーム時に参照する VRAM）
		public enum ReferenceVram
		{
			System,
			Game,
		}

		//	ゲーム画面の解像度
		public Vector2 ScreenResolution { get; private set; } = new Vector2( 1280, 720 );

		//	スクリプト座標（左上原点）から画面中心原点への補正
		public Vector2 ResolutionOffset { get; private set; } = new Vector2( -640, 360 );

		//	ゲーム時に参照する VRAM とシステム用の VRAM（VramManager の "game" と "system"）
		public CsVram CurrentVram { get; set; }
		public CsVram SystemVram { get; set; }

		//	設定から解像度を決める
		public void SetResolution( Vector2 resolution )
		{
			ScreenResolution = resolution;
			ResolutionOffset = new Vector2( -resolution.x / 2, resolution.y / 2 );
		}
	}
}
