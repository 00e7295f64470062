/*
 * Moves a visual status back and forth along DeltaPosition. Initialize reads a duration, a repeat
 * count and a displacement vector, and Lerp scales that vector by TriWave's result. The offset
 * already applied is held in EndPosition so that only the change reaches TargetStatus.Position; at
 * or after EndTime, the whole offset is removed. The SerializeBuffer methods write and read the
 * fields in one fixed order.
 */
using System.IO;
using UnityEngine;
using ProtoBuf;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// モーションクラス
	/// 描画オブジェクトに関するモーションのひとつで、
	/// 単振動による移動
	/// </summary>
	[ProtoContract]
	[ProtoInclude ( 311 , typeof( Motion_m2shake ) )]
	public class Motion_shake : CsMotionOneShot
	{
		/// <summary>
		/// ProtoMember tags identify fields in protobuf data and must stay stable for saved streams
		/// to load.
		/// </summary>
		[ProtoMember(1)]
		float Repeat;
		[ProtoMember(2)]
		Vector3 StartPosition;
		[ProtoMember(3)]
		Vector3 DeltaPosition;
		[ProtoMember(4)]
		Vector3 EndPosition;

		#region デフォルトコンストラクタ

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public Motion_shake ()
		{
			;
		}

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="status">ステータスへの参照</param>
		/// <param name="param">パラメータ</param>
		public Motion_shake ( CommonVisualStatusSet status , string[] param ) : base( status , param )
		{
			;
		}

		#endregion

		#region 補間関数(オーバーライド用)

		/// <summary>
		/// 補間関数
		/// 指定された経過時間に該当する値を対象のステータス情報に適用する
		/// </summary>
		/// <param name="nowTime">経過時間[秒]</param>
		protected override void Lerp ( float nowTime )
		{
			// Only times before EndTime produce movement; any later call resets the offset to
			// zero.
			if ( nowTime < EndTime )
			{
				// Example: EndTime 1 and Repeat 4 pass a period of 0.5 to TriWave, so a larger
				// Repeat gives a shorter period.
				float period = EndTime * 2.0f;
				float wave = TriWave ( nowTime % EndTime , period / Repeat );
				Vector3 newPos = DeltaPosition * wave;
				// Subtracting the previous offset turns the absolute target into this call's
				// change, so other edits to Position between calls survive.
				Vector3 diffPos = newPos - EndPosition;

				TargetStatus.Position += diffPos;
				EndPosition = newPos;
			}
			else
			{
				// Take back all of this motion's offset so the position ends where it would be
				// without the shake.
				Vector3 diffPos = Vector3.zero - EndPosition;

				TargetStatus.Position += diffPos;
				EndPosition = Vector3.zero;
			}
		}

		#endregion

		#region 初期化

		/// <summary>
		/// 初期化処理
		/// 引数に与えられるパラメータを分解してモーションに応じた形式で保持する
		/// </summary>
		/// <param name="param">パラメータ列</param>
		/// <returns>初期化が成功した場合は true を返す</returns>
		protected override bool Initialize ( string[] param )
		{
			// Only the time and repeat count are checked for; the displacement is read from index
			// 2, with Vector3.zero passed as the first argument.
			if ( param.Length < 2 )
			{
				return false;
			}

			if ( !CalculateParamTime ( param[0] , out EndTime ) )
			{
				return false;
			}

			// StartPosition is stored and saved, but Lerp does not read it.
			StartPosition = TargetStatus.Position;
			Repeat = CalculateParamFloatAt ( 0.0f , param[1] );
			DeltaPosition = GetParamVector3 ( Vector3.zero , param , 2 , 3 );
			// Nothing has been applied yet, so the first Lerp adds the full offset.
			EndPosition = Vector3.zero;

			return true;
		}

		#endregion

		#region シリアライズ

		/// <summary>
		/// モーションのインスタンスを表現したバイナリ配列を出力ストリームに流し込む (オーバーライド必須)
		/// </summary>
		/// <param name="stream">出力ストリーム</param>
		protected override void Serialize ( Stream stream )
		{
			Serializer.Serialize ( stream , this );
		}

		/// <summary>
		/// 一般型へコンバートして戻す(オーバーライド必須)
		/// サブクラスのデシリアライズをきちんと行う場合、その処理も記述すること
		/// </summary>
		/// <param name="stream">入力ストリーム</param>
		/// <returns>自インスタンスの参照</returns>
		protected override CsMotion Deserialize ( Stream stream )
		{
			// Returns a fresh instance built from the stream rather than filling this one.
			return Serializer.Deserialize<Motion_shake> ( stream );
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）シリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Serialize ( SerializeBuffer buffer )
		{
			// Fields are written as StartPosition, EndPosition, DeltaPosition, Repeat; Deserialize
			// and DebugDeserialize must read in this same order.
			base.Serialize ( buffer );
			buffer.Write ( StartPosition.ToArray() );
			buffer.Write ( EndPosition.ToArray() );
			buffer.Write ( DeltaPosition.ToArray() );
			buffer.Write ( Repeat );
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）デシリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Deserialize ( SerializeBuffer buffer )
		{
			base.Deserialize ( buffer );
			StartPosition = VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() );
			EndPosition = VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() );
			DeltaPosition = VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() );
			Repeat = buffer.Read<float> ();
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
			text.Add ( string.Format( "{0} : {1}" , strStartPosition , VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() ) ) );
			text.Add ( string.Format( "{0} : {1}" , strEndPosition , VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() ) ) );
			text.Add ( string.Format( "{0} : {1}" , strDeltaPosition , VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() ) ) );
			text.Add ( string.Format( "{0} : {1}" , strRepeat , buffer.Read<float>() ) );
		}

		#endregion
	}
}
