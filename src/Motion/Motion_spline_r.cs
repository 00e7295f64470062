/*
 * Rotates a visual status along a cubic spline through given angles. Initialize builds knot data
 * from the parameters, makes the knot values from index 1 onward relative to the rotation at
 * setup, and lets Spline compute the coefficients. Lerp evaluates the segment for the elapsed
 * time. The rotation offset already applied is kept in EndRotate, and only the difference is added
 * to TargetStatus.Rotate. EndTime is the last knot's time.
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
	/// 指定時間内に指定角度間の回転を行わせます。
	/// 三次平滑スプライン曲線で補完を行います。
	/// </summary>
	[ProtoContract]
	[ProtoInclude ( 313 , typeof( Motion_m2spline_r ) )]
	public class Motion_spline_r : CsMotionOneShot
	{
		/// <summary>
		/// Each knot carries its time in x[0], per-axis values in y[0..2], and the per-axis
		/// coefficients b, c and d of the segment beginning at that knot.
		/// </summary>
		[ProtoMember(1)]
		ParamSpline[] splineData;
		[ProtoMember(2)]
		Vector3 StartRotate;
		[ProtoMember(3)]
		Vector3 EndRotate;

		#region デフォルトコンストラクタ

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public Motion_spline_r ()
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
		public Motion_spline_r ( CommonVisualStatusSet status , string[] param ) : base( status , param )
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

			// Stop at the first knot whose time exceeds nowTime; the segment to evaluate begins
			// one knot earlier.
			for ( cnt = 0 ; cnt < splineData.Length ; cnt++ )
			{
				if ( nowTime < splineData[cnt].x[0] )
				{
					break;
				}
			}
			// Beyond the last knot, the time is pinned to it so the rotation holds its final
			// value. Example: knots at 0, 1, 2 and nowTime 5 leave cnt 2 after the decrement, with
			// d = 0.
			if ( cnt >= splineData.Length )
			{
				cnt = splineData.Length;
				nowTime = splineData[splineData.Length - 1].x[0];
			}
			// When nowTime precedes the first knot, cnt stays 0 and d comes out negative.
			if ( cnt > 0 )
			{
				cnt--;
			}

			// Example: knots at 0, 2, 4 and nowTime 3 break the loop at 2, so segment 1 is used
			// with d = 1; each axis is y + b*d + c*d^2 + d*d^3.
			float d = nowTime - splineData[cnt].x[0];
			float d2 = d * d;
			float d3 = d * d * d;
			Vector3 newRot;
			newRot.x = splineData[cnt].y[0] + ( splineData[cnt].b[0] * d ) + ( splineData[cnt].c[0] * d2 ) + ( splineData[cnt].d[0] * d3 );
			newRot.y = splineData[cnt].y[1] + ( splineData[cnt].b[1] * d ) + ( splineData[cnt].c[1] * d2 ) + ( splineData[cnt].d[1] * d3 );
			newRot.z = splineData[cnt].y[2] + ( splineData[cnt].b[2] * d ) + ( splineData[cnt].c[2] * d2 ) + ( splineData[cnt].d[2] * d3 );
			// Only the change since the previous call is added, so rotation changes made elsewhere
			// between calls are not overwritten.
			Vector3 diffRot = newRot - EndRotate;

			TargetStatus.Rotate += diffRot;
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
			if ( param.Length == 0 )
			{
				return false;
			}

			// The current rotation is captured first, and knots from index 1 on are reduced by it
			// so the curve describes an offset from that rotation; knot 0 is kept as
			// GetSplineDataForOneshot built it.
			StartRotate = TargetStatus.Rotate;
			splineData = GetSplineDataForOneshot ( param , TargetStatus.Rotate );
			for ( int cnt = 1 ; cnt < splineData.Length ; cnt++ )
			{
				splineData[cnt].y[0] -= StartRotate.x;
				splineData[cnt].y[1] -= StartRotate.y;
				splineData[cnt].y[2] -= StartRotate.z;
			}
			// Spline runs after the shift so its coefficients match the relative values; moving it
			// before the loop would fit the curve to the unshifted angles.
			Spline ( ref splineData );

			// The duration is the time of the final knot.
			EndTime = splineData[splineData.Length - 1].x[0];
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
			return Serializer.Deserialize<Motion_spline_r> ( stream );
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）シリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Serialize ( SerializeBuffer buffer )
		{
			base.Serialize ( buffer );
			buffer.Write ( StartRotate.ToArray() );
			buffer.Write ( EndRotate.ToArray() );
			// Fields are written as StartRotate, EndRotate, then the knot array; Deserialize and
			// DebugDeserialize read in the same sequence.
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
			StartRotate = VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() );
			EndRotate = VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() );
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
			text.Add ( string.Format( "{0} : {1}" , strStartRotate , VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() ) ) );
			text.Add ( string.Format( "{0} : {1}" , strEndRotate , VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() ) ) );
			// The knot array is consumed only to keep the buffer position aligned; it is not
			// printed.
			buffer.Read<ParamSpline[]> ();
			text.Add ( "spline params" );
		}

		#endregion
	}
}
