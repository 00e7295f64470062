/*
 * Shakes a visual status through a list of timed position offsets. Initialize parses each
 * parameter as a comma-separated duration and x, y, z, and Lerp picks the entry whose time slot
 * contains the elapsed time. The applied offset is kept in EndPosition, and only the difference is
 * added to TargetStatus.Position; once the motion is terminated, the whole offset is taken back.
 * The SerializeBuffer methods write and read the fields in one matching order.
 */
using System;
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
	/// 定期的に揺らす
	/// </summary>
	[ProtoContract]
	[ProtoInclude ( 310 , typeof( Motion_m2quake ) )]
	public class Motion_quake : CsMotionOneShot
	{
		/// <summary>
		/// Each entry holds a duration and the absolute offset shown during that duration, in
		/// sequence.
		/// </summary>
		[ProtoMember(1)]
		ParamQuake[] ParamNode;
		[ProtoMember(2)]
		Vector3 EndPosition;

		#region デフォルトコンストラクタ

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public Motion_quake ()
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
		public Motion_quake ( CommonVisualStatusSet status , string[] param ) : base( status , param )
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
			// When terminated, subtract everything this motion added so the position returns to
			// where it would be without the shake.
			if ( IsTerminate )
			{
				Vector3 diffPos = Vector3.zero - EndPosition;

				TargetStatus.Position += diffPos;
				EndPosition = Vector3.zero;

				return;
			}

			float total = 0.0f;
			int idx;

			// Walk the running total of durations, stopping at the first entry whose end is past
			// nowTime. Example: durations 0.1, 0.2, 0.1 and nowTime 0.25 give totals 0.1, then
			// 0.3, stopping at idx 1. An entry with zero duration is never chosen.
			for ( idx = 0 ; idx < ParamNode.Length ; idx++ )
			{
				total += ParamNode[idx].time;
				if ( total > nowTime )
				{
					break;
				}
			}

			// If nowTime is at or past the sum of all durations, idx equals the length and the
			// current offset is left as it is.
			if ( idx < ParamNode.Length )
			{
				Vector3 diffPos = ParamNode[idx].vec - EndPosition;

				TargetStatus.Position += diffPos;
				EndPosition += diffPos;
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
			int cnt = param.Length;

			// An empty list fails; otherwise every entry produces a node, whatever its text.
			if ( cnt == 0 )
			{
				return false;
			}

			ParamNode = new ParamQuake[cnt];
			EndTime = 0f;
			for ( int idx = 0 ; idx < cnt ; idx++ )
			{
				ParamQuake node;
				node.time = 0f;
				node.vec = Vector3.zero;

				// Fields missing after the split keep their zero defaults; for example, "0.1,2"
				// sets only the duration and x.
				string[] prm = param[idx].Split ( ',' );
				if ( prm.Length >= 1 )
				{
					node.time = CalculateParamFloatAt ( 0.0f , prm[0] );
					// Negative durations are clamped to zero before ConvertTime is applied.
					if ( node.time < 0.0f )
					{
						node.time = 0.0f;
					}
					node.time = ConvertTime ( node.time );
				}
				if ( prm.Length >= 2 )
				{
					node.vec.x = CalculateParamFloatAt ( 0.0f , prm[1] );
				}
				if ( prm.Length >= 3 )
				{
					node.vec.y = CalculateParamFloatAt ( 0.0f , prm[2] );
				}
				if ( prm.Length >= 4 )
				{
					node.vec.z = CalculateParamFloatAt ( 0.0f , prm[3] );
				}

				ParamNode[idx] = node;
				// EndTime is the sum of the converted durations, the same totals Lerp walks.
				EndTime += node.time;
			}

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
			return Serializer.Deserialize<Motion_quake> ( stream );
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）シリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Serialize ( SerializeBuffer buffer )
		{
			base.Serialize ( buffer );
			// The order is ParamNode, then EndPosition, and both readers below follow it.
			ParamQuake.SerializeArray ( buffer , ParamNode );
			buffer.Write ( EndPosition.ToArray() );
		}

		/// <summary>
		/// （全てのアクセスするフィールドへの）デシリアライザ
		/// (さらなる派生クラス用、特に記述することはない)
		/// </summary>
		/// <param name="buffer">参照先のバイナリ配列</param>
		protected override void Deserialize ( SerializeBuffer buffer )
		{
			base.Deserialize ( buffer );
			ParamNode = ParamQuake.DeserializeArray ( buffer );
			EndPosition = VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() );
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
			// The array is read only to move the buffer past it, so that the EndPosition read
			// below lines up; its contents are not printed.
			ParamQuake.DeserializeArray ( buffer );
			text.Add ( "quake params" );
			text.Add ( string.Format( "{0} : {1}" , strEndPosition , VectorExtention.FromArray ( new Vector3() , buffer.Read<float[]>() ) ) );
		}

		#endregion
	}
}
