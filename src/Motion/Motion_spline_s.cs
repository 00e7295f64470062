/*
 * Scales a visual status along a cubic spline through given scale values. Initialize builds knot
 * data from the parameters, subtracts the scale at setup from the knots from index 1 onward, and
 * has Spline compute the coefficients. Lerp evaluates the segment matching the elapsed time. The
 * scale offset already applied is stored in EndScale, and only the difference is added to
 * TargetStatus.Scale. EndTime equals the final knot's time.
 */
using System.IO;
using UnityEngine;
using ProtoBuf;
using DalraDor.Status;
using DalraDor.File;

namespace DalraDor.Motion
{
	/// <summary>
	/// モーションクラス
	/// 描画オブジェクトに関するモーションのひとつで、
	/// 指定時間内に指定スケール間の拡縮を行わせます。
	/// 三次平滑スプライン曲線で補完を行います。
	/// </summary>
	[ProtoContract]
	[ProtoInclude ( 314 , typeof( Motion_m2spline_s ) )]
	public class Motion_spline_s : CsMotionOneShot
	{
		/// <summary>
		/// Each knot stores its time in x[0], per-axis values in y[0..2], and per-axis coefficients
		/// b, c and d for the segment that starts at it.
		/// </summary>
		[ProtoMember(1)]
		ParamSpline[] splineData;
		[ProtoMember(2)]
		Vector3 StartScale;
		[ProtoMember(3)]
		Vector3 EndScale;

		#region デフォルトコンストラクタ

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public Motion_spline_s ()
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
		public Motion_spline_s ( CommonVisualStatusSet status , string[] param ) : base( status , param )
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
			int cnt;

			// Locate the first knot later than nowTime; evaluation uses the segment starting one
			// knot before.
			for ( cnt = 0 ; cnt < splineData.Length ; cnt++ )
			{
				if ( nowTime < splineData[cnt].x[0] )
				{
					break;
				}
			}
			// After the last knot, the time is fixed at that knot so the scale stays at its final
			// value. Example: knots at 0, 1, 2 and nowTime 2.5 end with cnt 2 and d = 0.
			if ( cnt >= splineData.Length )
			{
				cnt = splineData.Length;
				nowTime = splineData[splineData.Length - 1].x[0];
			}
			// If nowTime is earlier than the first knot, cnt remains 0 and d is negative.
			if ( cnt > 0 )
			{
				cnt--;
			}

			// Example: knots at 0, 1, 2 and nowTime 0.25 break the loop at 1, so segment 0 is used
			// with d = 0.25; each axis is y + b*d + c*d^2 + d*d^3.
			float d = nowTime - splineData[cnt].x[0];
			float d2 = d * d;
			float d3 = d * d * d;
			Vector3 newScale;
			newScale.x = splineData[cnt].y[0] + ( splineData[cnt].b[0] * d ) + ( splineData[cnt].c[0] * d2 ) + ( splineData[cnt].d[0] * d3 );
			newScale.y = splineData[cnt].y[1] + ( splineData[cnt].b[1] * d ) + ( splineData[cnt].c[1] * d2 ) + ( splineData[cnt].d[1] * d3 );
			newScale.z = splineData[cnt].y[2] + ( splineData[cnt].b[2] * d ) + ( splineData[cnt].c[2] * d2 ) + ( splineData[cnt].d[2] * d3 );
			// Adding just the change since the last call keeps scale changes made elsewhere
			// between calls.
			Vector3 diffScale = newScale - EndScale;

			TargetStatus.Scale += diffScale;
			EndScale += diffScale;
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
			if ( param.Length == 0 )
			{
				return false;
			}

			// The setup scale is captured first, and knots from index 1 on are lowered by it so
			// the spline describes an additive offset; knot 0 stays as GetSplineDataForOneshot
			// produced it.
			StartScale = TargetStatus.Scale;
			splineData = GetSplineDataForOneshot ( param , TargetStatus.Scale );
			for ( int cnt = 1 ; cnt < splineData.Length ; cnt++ )
			{
				splineData[cnt].y[0] -= StartScale.x;
				splineData[cnt].y[1] -= StartScale.y;
				splineData[cnt].y[2] -= StartScale.z;
			}
			// Spline must follow the shift so the coefficients describe the relative values;
			// swapping the two would fit the curve to unshifted scales.
			Spline ( ref splineData );

			// The motion ends at the final knot's time.
			EndTime = splineData[splineData.Length - 1].x[0];
			EndScale = Vector3.zero;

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
			return Serializer.Deserialize<Motion_spline_s> ( stream );
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）シリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Serialize ( SerializeBuffer buffer )
		{
			base.Serialize ( buffer );
			buffer.Write ( StartScale.ToArray() );
			buffer.Write ( EndScale.ToArray() );
			// Fields are written as StartScale, EndScale, then the knot array; both readers below
			// must keep this order.
			buffer.Write ( splineData );
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）デシリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Deserialize ( SerializeBuffer buffer )
		{
			base.Deserialize ( buffer );
			StartScale = VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() );
			EndScale = VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() );
			splineData = buffer.Read<ParamSpline[]> ();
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
			text.Add ( string.Format( "{0} : {1}" , strStartScale , VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() ) ) );
			text.Add ( string.Format( "{0} : {1}" , strEndScale , VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() ) ) );
			// The knot array is read only to move past it in the buffer; nothing from it is
			// printed.
			buffer.Read<ParamSpline[]> ();
			text.Add ( "spline params" );
		}

		#endregion
	}
}
