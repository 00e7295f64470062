using UnityEngine;
using ProtoBuf;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// 指定時間が経過した時に、対象のボリュームを指定値に変更するモーション
	/// </summary>
	public class SoundMotion_blend : CsSoundMotion
	{
		/// <summary>
		/// This class is not a ProtoContract. Volume is saved only through the SerializeBuffer
		/// overrides below.
		/// </summary>
		float Volume;

		#region コンストラクタ

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public SoundMotion_blend ()
		{
			;
		}

		/// <summary>
		/// コンストラクタ
		/// 指定のパラメータで指定の処理を行うように初期化する
		/// </summary>
		/// <param name="status"></param>
		/// <param name="param"></param>
		public SoundMotion_blend ( SoundStatusSet status , string[] param ) : base( status , param )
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
			// The same value is set on every update, independent of nowTime. End applies it once
			// more at EndTime.
			TargetSoundStatus.Volume = Volume;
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
			if ( param.Length > 0 )
			{
				// The volume is given as an integer percent, with 100 passed as the default, so 50
				// becomes 0.5. With no parameter at all, the volume is full, 1.0.
				Volume = CalculateParamIntAt ( 100 , param[0] ) * 0.01f;
			}
			else
			{
				Volume = 1.0f;
			}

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
			buffer.Write ( Volume );
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）デシリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Deserialize ( SerializeBuffer buffer )
		{
			base.Deserialize ( buffer );
			Volume = buffer.Read<float> ();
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
			text.Add ( string.Format( "{0} : {1}" , strVolume , buffer.Read<float> () ) );
		}

		#endregion
	}
}
