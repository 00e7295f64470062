using UnityEngine;

namespace DalraDor.Particle.Cs2Particle
{
	/// <summary>
	/// Cs2パーティクルの効果の基底. Positions are screen pixels from the top-left, y down.
	/// The effect's parameters: param[0], param[1] its place, param[2] its size in percent
	/// (0 = 100).
	/// </summary>
	public abstract class Cs2ParticleBase
	{
		/// <summary>
		/// 初期化パラメータ.
		/// </summary>
		public struct INITPARAM
		{
			public float[]	param;			// 効果の任意パラメータ
			public int		count;			// パーティクルの個数
			public float	width;			// テクスチャの幅
			public float	height;			// テクスチャの高さ
			public float	screen_width;	// 画面の幅
			public float	screen_height;	// 画面の高さ
		}

		/// <summary>
		/// 実行パラメータ.
		/// </summary>
		public struct EXECPARAM
		{
			public float[]	param;
			public int		count;
			public float	width;
			public float	height;
			public float	screen_width;
			public float	screen_height;
		}

		/// <summary>
		/// パーティクル1個. A class, so the mesh and lpParticle share it.
		/// </summary>
		public class PARTICLE
		{
			public bool		bExist;			// 生存中
			public Vector3	vPos;			// 位置
			public Vector3	vSpeed;			// 1フレームの移動量
			public Vector3	vAccel;			// 1フレームの速度の変化
			public float	fScale = 1;		// 大きさ (1 = テクスチャの大きさ)
			public float	fRot;			// 回転 (ラジアン)
			public float	fRotSpeed;		// 1フレームの回転量
			public float	fAlpha = 1;		// 不透明度 0..1
			public int		nAge;			// 経過フレーム
			public int		nLife;			// 寿命フレーム
			public int		nNo;			// 生まれた順番
		}

		public PARTICLE[] lpParticle;
		public int nAttachPL;
		public Vector3 vAttachPLBase;
		public Vector3 vAttachPLPos;
		public bool bAttachPLDisp;
		// 生まれるフレーム数と1回に生まれる数 (0 以下 = 効果の既定)
		public int nEmitFrame;
		public int nEmitPoints;

		protected float[] param;
		public float fWidth { get; private set; }
		public float fHeight { get; private set; }
		protected float fScreenWidth;
		protected float fScreenHeight;

		// Init からのフレーム数と生まれた数
		protected int nFrame;
		protected int nBorn;

		// 生まれる間隔と1回の数、フェードイン/アウトのフレーム
		protected int nInterval = 1;
		protected int nBirthNum = 1;
		protected int nFadeIn = 8;
		protected int nFadeOut = 16;
		// 生まれるフレーム数の既定 (負 = 止めるまで)
		protected int nDefaultEmit = -1;

		protected Vector3 Place { get { return new Vector3( Param( 0 ), Param( 1 ), 0 ); } }
		protected float Size { get { return Param( 2 ) > 0 ? Param( 2 ) / 100f : 1f; } }
		int EmitFrames { get { return nEmitFrame > 0 ? nEmitFrame : nDefaultEmit; } }

		/// <summary>
		/// 全て消えて、もう生まれない.
		/// </summary>
		public bool IsEnd
		{
			get
			{
				if( EmitFrames < 0 || nFrame < EmitFrames ) return false;
				foreach( var p in Particles() ) if( p.bExist ) return false;
				return true;
			}
		}

		protected float Param( int i )
		{
			return param != null && i < param.Length ? param[i] : 0;
		}

		PARTICLE[] Particles()
		{
			return lpParticle ?? new PARTICLE[0];
		}

		public virtual void Init( INITPARAM initParam )
		{
			param = initParam.param;
			fWidth = initParam.width;
			fHeight = initParam.height;
			fScreenWidth = initParam.screen_width;
			fScreenHeight = initParam.screen_height;
			nFrame = 0;
			nBorn = 0;
			foreach( var p in Particles() ) p.bExist = false;
		}

		/// <summary>
		/// frameBefore から frameNow まで1フレームずつ進める.
		/// </summary>
		public virtual void Exec( EXECPARAM execParam, int frameBefore, int frameNow )
		{
			param = execParam.param;
			for( int f = frameBefore; f < frameNow; ++f )
			{
				foreach( var p in Particles() )
				{
					if( p.bExist ) Step( p );
				}
				if( ( EmitFrames < 0 || nFrame < EmitFrames ) && nFrame % nInterval == 0 )
				{
					Emit();
				}
				++nFrame;
			}
		}

		void Step( PARTICLE p )
		{
			if( ++p.nAge >= p.nLife )
			{
				p.bExist = false;
				return;
			}
			p.vSpeed += p.vAccel;
			p.vPos += p.vSpeed;
			p.fRot += p.fRotSpeed;
			p.fAlpha = Mathf.Clamp( System.Math.Min( (float)p.nAge / nFadeIn, (float)( p.nLife - p.nAge ) / nFadeOut ), 0, 1 );
			Move( p );
		}

		void Emit()
		{
			int n = 0;
			foreach( var p in Particles() )
			{
				if( n >= ( nEmitPoints > 0 ? nEmitPoints : nBirthNum ) ) break;
				if( p.bExist ) continue;
				p.bExist = true;
				p.nAge = 0;
				p.nNo = nBorn++;
				p.vPos = Place;
				p.vSpeed = p.vAccel = Vector3.zero;
				p.fScale = Size;
				p.fRot = p.fRotSpeed = 0;
				p.fAlpha = 0;
				p.nLife = 60;
				Birth( p );
				++n;
			}
		}

		/// <summary>
		/// 生まれたパーティクルの設定 (位置は場所、大きさは Size、寿命 60 フレームで来る).
		/// </summary>
		protected abstract void Birth( PARTICLE p );

		/// <summary>
		/// 毎フレームの移動の後の効果ごとの動き.
		/// </summary>
		protected virtual void Move( PARTICLE p )
		{
		}

		protected static float Rand( float min, float max )
		{
			return Random.Range( min, max );
		}
	}
}
