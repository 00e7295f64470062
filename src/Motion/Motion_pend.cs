/*
 * Drives a pendulum-style rotation on a visual status. Initialize parses a duration, a repeat
 * count and a per-axis amplitude, and Lerp turns elapsed time into an angle offset through TriWave
 * and a sine. The offset already applied is kept in EndRotate, and only the change is added to
 * TargetStatus.Rotate, so other edits to that rotation between calls are kept. State is saved
 * either whole through protobuf-net or field by field through SerializeBuffer.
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
	/// ペンデュラム移動＆回転
	/// </summary>
	[ProtoContract]
	[ProtoInclude ( 305 , typeof( Motion_m2pend ) )]
	public class Motion_pend : CsMotionOneShot
	{
		/// <summary>
		/// ProtoMember tags 1 to 4 identify these fields in protobuf data; renumbering them makes
		/// previously saved streams load into the wrong fields.
		/// </summary>
		[ProtoMember(1)]
		float Repeat;
		[ProtoMember(2)]
		Vector3 Rotate;
		[ProtoMember(3)]
		Vector3 StartRotate;
		[ProtoMember(4)]
		Vector3 EndRotate;

		#region デフォルトコンストラクタ

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public Motion_pend ()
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
		public Motion_pend ( CommonVisualStatusSet status , string[] param ) : base( status , param )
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
			// Example: EndTime 2 and Repeat 4 give a period of 1.0 for TriWave.
			float period = EndTime * 2.0f / Repeat;
			// TriWave's result is scaled by π/2 before Sin, so a result of 1 gives sin(π/2) = 1
			// and the full amplitude in Rotate.
			float w = TriWave ( nowTime , period ) * ( Mathf.PI * 0.5f );
			Vector3 tmp = Rotate;

			tmp.x *= Mathf.Sin ( w );
			tmp.y *= Mathf.Sin ( w );
			tmp.z *= Mathf.Sin ( w );
			// tmp is the absolute offset wanted now; subtracting the offset already applied leaves
			// only this call's change.
			Vector3 diffRot = tmp - EndRotate;

			TargetStatus.Rotate += diffRot;
			// Afterwards EndRotate equals tmp, ready for the next call's difference.
			EndRotate += diffRot;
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
			// Fewer than three entries (time, repeat, then the amplitude read from index 2) make
			// initialization fail.
			if ( param.Length < 3 )
			{
				return false;
			}

			if ( !CalculateParamTime ( param[0] , out EndTime ) )
			{
				return false;
			}

			Repeat = CalculateParamFloatAt ( 1.0f , param[1] );
			// Each amplitude axis is scaled by ToRadian here, once, so Lerp can use Rotate
			// directly.
			Rotate = GetParamVector3 ( Vector3.zero , param , 2 , 3 );
			Rotate.x *= ToRadian;
			Rotate.y *= ToRadian;
			Rotate.z *= ToRadian;
			// StartRotate records the rotation at setup; Lerp does not read it, but it is saved
			// with the other fields.
			StartRotate = TargetStatus.Rotate;
			// Nothing has been applied yet, so the first Lerp adds the full offset.
			EndRotate = Vector3.zero;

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
			return Serializer.Deserialize<Motion_pend> ( stream );
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）シリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Serialize ( SerializeBuffer buffer )
		{
			// Fields are written as StartRotate, EndRotate, Rotate, Repeat; Deserialize and
			// DebugDeserialize read in exactly this order, so change all three together.
			base.Serialize ( buffer );
			buffer.Write ( StartRotate.ToArray() );
			buffer.Write ( EndRotate.ToArray() );
			buffer.Write ( Rotate.ToArray() );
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
			StartRotate = VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() );
			EndRotate = VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() );
			Rotate = VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() );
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
			text.Add ( string.Format( "{0} : {1}" , strStartRotate , VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() ) ) );
			text.Add ( string.Format( "{0} : {1}" , strEndRotate , VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() ) ) );
			text.Add ( string.Format( "{0} : {1}" , strRotate , VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() ) ) );
			text.Add ( string.Format( "{0} : {1}" , strRepeat , buffer.Read<float>() ) );
		}

		#endregion
	}
}
