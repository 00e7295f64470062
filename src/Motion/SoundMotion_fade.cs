using UnityEngine;
using ProtoBuf;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// 音響のモーション
	/// パラメータを渡される
	/// 指定時間[秒]で、開始ボリューム[%]から目標のボリューム[%] まで
	/// 線形補間していく
	/// </summary>
	public class SoundMotion_fade : CsSoundMotion
	{
		float StartVolume;
		float EndVolume;

		#region コンストラクタ

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public SoundMotion_fade ()
		{
			;
		}

		/// <summary>
		/// コンストラクタ
		/// 指定のパラメータで指定の処理を行うように初期化する
		/// </summary>
		/// <param name="status"></param>
		/// <param name="param"></param>
		public SoundMotion_fade ( SoundStatusSet status , string[] param ) : base( status , param )
		{
			;
		}

		#endregion

		#region 更新

		/// <summary>
		/// 各種更新
		/// </summary>
		/// <param name="nowTime">経過時間</param>
		protected override void Lerp ( float nowTime )
		{
			// Mathf.Lerp clamps t to [0, 1]. For example, fading from 100 to 20 percent over 2 s
			// gives 0.6 at 1 s.
			TargetSoundStatus.Volume = Mathf.Lerp ( StartVolume , EndVolume , EndTime == 0f ? 1f : nowTime / EndTime );
		}

		#endregion

		#region 初期化関数

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="param">パラメータ列</param>
		/// <returns>成功なら true</returns>
		protected override bool Initialize ( string[] param )
		{
			// The time, start volume and end volume are all required. Otherwise initialization
			// fails, and the base constructor marks the motion terminated.
			if ( param.Length < 3 )
			{
				return false;
			}
			if ( !CalculateParamTime ( param[0] , out EndTime ) )
			{
				return false;
			}

			StartVolume = TargetSoundStatus.Volume;
			EndVolume = TargetSoundStatus.Volume;

			// Volumes are given as integer percent, with 0 passed as the default. Both come from
			// the parameters, not from the sound's current volume.
			StartVolume = CalculateParamIntAt ( 0 , param[1] ) * 0.01f;
			EndVolume = CalculateParamIntAt ( 0 , param[2] ) * 0.01f;

			return true;
		}

		#endregion

		#region シリアライズ

		/// <summary>
		/// （全てのアクセスするフィールドへの）シリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Serialize ( SerializeBuffer buffer )
		{
			base.Serialize ( buffer );
			// The write order must match Deserialize and DebugDeserialize.
			buffer.Write ( StartVolume );
			buffer.Write ( EndVolume );
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）デシリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Deserialize ( SerializeBuffer buffer )
		{
			base.Deserialize ( buffer );
			StartVolume = buffer.Read<float> ();
			EndVolume = buffer.Read<float> ();
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）デシリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// このバッファは現在このクラスの地点での位置を示す
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		/// <param name="text">書き込むテキスト配列</param>
		protected override void DebugDeserialize ( SerializeBuffer buffer , SaveDebugText text )
		{
			base.DebugDeserialize ( buffer , text );
			text.Add ( string.Format( "{0} : {1}" , strStartVolume , buffer.Read<float> () ) );
			text.Add ( string.Format( "{0} : {1}" , strEndVolume , buffer.Read<float> () ) );
		}

		#endregion
	}
}
