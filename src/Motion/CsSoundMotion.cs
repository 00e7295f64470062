using System;
using UnityEngine;
using ProtoBuf;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// 音響への処理を行うモーションの基本クラス
	/// キーと[パラメータ列]、もしくはシリアライズに使用する
	/// </summary>
	public class CsSoundMotion : CsMotion
	{
		/// <summary>
		/// モーション終了時の動作を、終了点にするか(true) 経過時間指定があるなら経過時間にするか(false) 指定
		/// </summary>
		protected bool TerminateOnEndPoint = true;

		#region コンストラクタ

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public CsSoundMotion ()
		{
			;
		}

		/// <summary>
		/// ワンショットモーション用コンストラクタ
		/// </summary>
		/// <param name="status">制御対象となるステータス</param>
		/// <param name="param">パラメータ列</param>
		public CsSoundMotion ( SoundStatusSet status , string[] param )
		{
			Type = MotionType.OneShot;

			// The target is assigned before Initialize, because the overrides read the target's
			// volume.
			TargetSoundStatusSet = status;

			// A failed initialization marks the motion terminated, so its first Update ends it.
			if ( !Initialize ( param ) )
			{
				IsTerminate = true;
			}
		}

		#endregion

		#region モーションの更新

		/// <summary>
		/// モーションを更新し、描画を行う
		/// </summary>
		/// <param name="timeSecond">経過時間[秒]</param>
		/// <param name="terminate">強制的に終了させるか</param>
		/// <returns>更新を継続するなら true を返す</returns>
		public override bool Update ( float timeSecond , bool terminate = false )
		{
			// Start runs only once, before the first time step is added.
			if ( !IsStart )
			{
				Start ();
				IsStart = true;
			}

			NowTime += timeSecond;
			// Termination is sticky. The comparison is strict, so at exactly EndTime the motion
			// still updates normally and ends on the next call.
			IsTerminate |= ( terminate || EndTime < NowTime );

			if ( IsTerminate )
			{
				// This jumps to the end value through End.
				if ( TerminateOnEndPoint )
				{
					NowTime = EndTime;
					End ();
				}
				else
				{
					// This keeps the value at the current time, clamped to EndTime, and does not
					// jump to the end.
					if ( EndTime < NowTime )
					{
						NowTime = EndTime;
					}
					Lerp ( NowTime );
				}
			}
			else
			{
				Lerp ( NowTime );
			}

			// Once this returns false, the motion is finished and will not continue.
			return !IsTerminate;
		}

		/// <summary>
		/// 補完関数 オーバーライド処理用
		/// </summary>
		/// <param name="nowTime">経過時間[秒]</param>
		protected virtual void Lerp ( float nowTime )
		{
			;
		}

		/// <summary>
		/// 開始時に一度だけ行う処理 オーバーライド処理用
		/// </summary>
		protected virtual void Start ()
		{
			;
		}

		/// <summary>
		/// 終了時に一度だけ行う処理 オーバーライド処理用
		/// </summary>
		protected virtual void End ()
		{
			// This applies the final value at EndTime before marking the motion finished.
			Lerp ( EndTime );
			IsTerminate = true;
		}

		#endregion

		#region 初期化関数

		/// <summary>
		/// 初期化処理
		/// モーションに応じた形式の引数を与える必要がある
		/// </summary>
		/// <param name="param"></param>
		/// <returns>成功なら true</returns>
		protected virtual bool Initialize ( string[] param )
		{
			return true;
		}

		#endregion

		#region 解放

		/// <summary>
		/// 解放処理
		/// </summary>
		public override void Dispose ()
		{
			// The null check means End runs only on the first Dispose. Later calls do nothing.
			if ( TargetSoundStatusSet != null )
			{
				End ();
				TargetSoundStatusSet = null;
			}
		}

		#endregion

		#region ターゲットの変更

		/// <summary>
		/// 制御対象となるステータスを変更する
		/// </summary>
		/// <param name="status">制御対象となるステータス</param>
		public void ChangeTargetStatus ( SoundStatusSet status )
		{
			// Only the target changes. Values captured in Initialize, such as a start volume, are
			// kept.
			TargetSoundStatusSet = status;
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
			// This is written after the base fields. Deserialize and DebugDeserialize read it back
			// in the same position.
			buffer.Write ( TerminateOnEndPoint );
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）デシリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Deserialize ( SerializeBuffer buffer )
		{
			base.Deserialize ( buffer );
			TerminateOnEndPoint = buffer.Read<bool> ();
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
			text.Add ( string.Format ( "{0} : {1}" , strEndPoint , buffer.Read<bool> () ) );
		}

		#endregion
	}
}
