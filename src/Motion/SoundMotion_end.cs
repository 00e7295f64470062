using UnityEngine;
using ProtoBuf;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// 音響のモーション
	/// パラメータを渡される
	/// 時間[秒] で フェードアウトし、ボリュームが 0 になると対象の音を閉じる
	/// </summary>
	public class SoundMotion_end : CsSoundMotion
	{
		float StartVolume;
		float EndVolume;

		#region コンストラクタ

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public SoundMotion_end ()
		{
			;
		}

		/// <summary>
		/// コンストラクタ
		/// 指定のパラメータで指定の処理を行うように初期化する
		/// </summary>
		/// <param name="status"></param>
		/// <param name="param"></param>
		public SoundMotion_end ( SoundStatusSet status , string[] param ) : base( status , param )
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
			// Mathf.Lerp clamps t to [0, 1]. For example, a start volume of 0.8, EndTime 2 and
			// nowTime 0.5 give 0.8 * 0.75 = 0.6.
			TargetSoundStatus.Volume = Mathf.Lerp ( StartVolume , EndVolume , EndTime == 0f ? 1f : nowTime / EndTime );
			// Reaching zero asks for the sound to be closed. This happens at the end of the fade,
			// or on the first update if the start volume is already 0.
			if ( TargetSoundStatus.Volume <= 0.0f )
			{
				TargetSoundStatus.autoClose = true;
			}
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
			// A missing or unparseable time falls back to 0.5 s, so initialization of this motion
			// never fails.
			if ( param.Length < 1 )
			{
				EndTime = 0.5f;
			}
			else
			{
				if ( !CalculateParamTime ( param[0] , out EndTime ) )
				{
					EndTime = 0.5f;
				}
			}

			// The fade starts from whatever volume the sound has when the motion is created.
			StartVolume = TargetSoundStatus.Volume;
			EndVolume = 0.0f;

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
