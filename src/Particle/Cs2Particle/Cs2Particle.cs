/*
 * Hosts one built-in particle effect as a Unity component: Create builds the GameObject and its
 * material, Initialize picks the effect by name, loads its texture and builds one mesh per
 * particle, and Play starts it. Each Update then runs the effect once through Init and afterwards
 * through Exec with a 60-per-second frame count. After either call it pushes the particle state
 * and the current alpha into every mesh and draws it. The init and exec parameter structs are
 * filled once in Initialize and handed to the effect on each call. SetEmit and
 * UpdateAttachPlaneStatus write straight into the effect, so they need a successful Initialize
 * first.
 */
using System;
using UnityEngine;
using DalraDor.File;
using DalraDor.Particle.Cs2Particle.Detail;

namespace DalraDor.Particle.Cs2Particle
{
	/// <summary>
	/// Cs2パーティクル.
	/// </summary>
	class Cs2Particle : MonoBehaviour
	{
		/// <summary>
		/// パーティクル表示時、実行モードかのフラグ.
		/// </summary>
		/// <value><c>true</c> if is execute; otherwise, <c>false</c>.</value>
		public bool isExecute { get; set; }
		
		/// <summary>
		/// Effect chosen by name in Initialize; it stays null for an unknown name, which keeps
		/// Update idle and makes IsEnd report true.
		/// </summary>
		private Cs2ParticleBase particleBase;
		private INITPARAM initParam;
		
		private float fWidth;
		private float fHeight;
		private Material material;
		private Texture2D particleTexture;

		/// <summary>
		/// Both parameter structs hold the same param array and are filled once in Initialize; Init
		/// receives the first, each later Exec the second.
		/// </summary>
		private Cs2ParticleBase.INITPARAM ptInitParam;
		private Cs2ParticleBase.EXECPARAM ptExecParam;

		/// <summary>
		/// One mesh per requested particle; the particle of each mesh also becomes an entry of the
		/// effect's lpParticle list.
		/// </summary>
		private Cs2ParticleMesh[] particleMeshes;
		
		/// <summary>
		/// Set once the effect's Init has run, so the next Update switches to Exec.
		/// </summary>
		private bool isInitialize;
		/// <summary>
		/// Seconds since Init, summed from Time.deltaTime and converted to 60-per-second frames.
		/// </summary>
		private double passTime;
		private int frameBefore;
		private int frameNow;

		/// <summary>
		/// 生成.
		/// </summary>
		/// <returns>The create.</returns>
		public static Cs2Particle Create()
		{
			GameObject obj = new GameObject();
			var particle = obj.AddComponent<Cs2Particle>();
			// The material is made here so Initialize only has to assign the texture to it.
			Shader shader = Resources.Load("Materials/Shader/Cs2ParticleShader") as Shader;
			particle.material = new Material(shader);
			return particle;
		}
		
		/// <summary>
		/// 破棄.
		/// </summary>
		public void Dispose()
		{
			// The material is not part of the GameObject, so it is destroyed separately.
			UnityEngine.Object.Destroy( this.gameObject );
			UnityEngine.Object.Destroy( material );
		}

		private void Start()
		{
		}

		/// <summary>
		/// Camera position shifted by the resolution offset, with z taken from the priority; every
		/// mesh is created with it.
		/// </summary>
		private Vector3 parentPosition = new Vector3();

		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update()
		{
			// Nothing runs until Play sets isExecute, Active has not hidden it, and Initialize
			// found an effect.
			if( isExecute && isActive && particleBase != null )
			{
				// The first frame that passes these checks only calls Init and draws; no time is
				// counted for that frame.
				if( !isInitialize )
				{
					frameBefore = 0;
					frameNow = 0;
					passTime = 0;
					particleBase.Init(ptInitParam);
					isInitialize = true;
				}else
				{
					passTime += Time.deltaTime;
					// Elapsed time becomes a frame count at 60 per second: after 0.05 s in total
					// frameNow is 3, so Exec gets frames 0 to 3 and frameBefore becomes 3 for the
					// next call.
					frameNow = (int)(passTime * 60.0);
					particleBase.Exec(ptExecParam , frameBefore , frameNow );
					frameBefore = frameNow;
				}
				

				if ( particleMeshes != null )
				{
					foreach ( var mesh in particleMeshes )
					{
						// Each mesh takes its state from the effect after Init or Exec and applies
						// the alpha from SetAlpha before drawing.
						mesh.UpdateParticle(particleBase,particleAlpha);
						mesh.Draw();
					}
				}

			}
		}

		/// <summary>
		/// パーティクルの読み込み.
		/// </summary>
		/// <returns>The load.</returns>
		/// <param name="particleName">Particle name.</param>
		private Cs2ParticleBase Load(string particleName)
		{
			// ビルトインリソースのパーティクル
			Cs2ParticleBase particle = null;
			// Names must match exactly, case included; any other name gives null.
			switch( particleName )
			{
			case "sakura":
				particle = new Sakura();
				break;
			case "em_question":
				particle = new em_question();
				break;
			case "em_common":
				particle = new em_common();
				break;
			case "em_exclamation":
				particle = new em_exclamation();
				break;
			case "em_double":
				particle = new em_double();
				break;
			case "em_note":
				particle = new em_note();
				break;
			case "em_sweat":
				particle = new em_sweat();
				break;
			case "em_angry":
				particle = new em_angry();
				break;
			case "em_oko":
				particle = new em_oko();
				break;
			case "em_suprise":
				particle = new em_suprise();
				break;
			case "em_sigh":
				particle = new em_sigh();
				break;
			case "em_dis":
				particle = new em_dis();
				break;
			case "kirakira":
				particle = new kirakira();
				break;
			case "ohanaburst":
				particle = new ohanaburst();
				break;
			case "asease":
				particle = new asease();
				break;
			case "warukira":
				particle = new warukira();
				break;
			case "em_notice":
				particle = new em_notice();
				break;
			case "em_kyupin":
				particle = new em_kyupin();
				break;
			case "em_down":
				particle = new em_down();
				break;
			case "em_shy":
				particle = new em_shy();
				break;
			case "em_silent":
				particle = new em_silent();
				break;
			default:
				break;
			}

			return particle;
		}

		/// <summary>
		/// 指定のパーティクルテクスチャの読み込み.
		/// </summary>
		/// <returns>The texture.</returns>
		/// <param name="name">Name.</param>
		private Texture2D LoadTexture( string name )
		{
			// Reads from the PARTICLETEX group; a null result is handled by Initialize.
			return FileManager.Instance.ReadTexture2D( "PARTICLETEX", name , true );
		}


		/// <summary>
		/// パーティクルの初期化処理.
		/// </summary>
		/// <returns>true/false.</returns>
		/// <param name="nameParticle">パーティクル種類の名前</param>
		/// <param name="nameTexture">テクスチャ名</param>
		/// <param name="particleCount">パーティクルの個数</param>
		/// <param name="priority">優先順位</param>
		/// <param name="attachPl">UIレイヤーと同期させるか.</param>
		/// <param name="param">パーティクルの効果を調整する任意パラメータ.</param>
		public bool Initialize(string nameParticle , string nameTexture , int particleCount,float priority ,int attachPl, float[] param ) 
		{
			initParam.szPlugin = nameParticle;
			initParam.szTexture = nameTexture;
			initParam.dwNum = particleCount;
			initParam.fPriority = priority;
			// The same array object goes into both parameter structs.
			ptInitParam.param = param;
			ptExecParam.param = param;
			
			Vector3 pos = DalraDorMain.Instance.MainCamera.transform.position;
			pos.x += SystemData.Instance.ResolutionOffset.x;
			pos.y += SystemData.Instance.ResolutionOffset.y;

			// Priority replaces the camera's z: priority 1000 gives (65000 - 1000) / 100 = 640.
			pos.z = PlanePriorityToZ( priority );
			
			parentPosition = pos;
			
			// レンダラのロード
			particleBase = Load( initParam.szPlugin );
			// Returning here leaves meshes, texture and parameters unset, so Update stays idle.
			if ( particleBase == null )
			{
				return false;
			}
			
			// GameObjectに名前を付ける
			gameObject.name = "Cs2Particle : " + nameParticle;

			// テクスチャの幅と高さ
			fWidth = fHeight = 16;
			
			// パーティクルテクスチャの読み込み
			particleTexture = LoadTexture( nameTexture );
			// Without a texture the size stays at 16 by 16 and the material gets no texture.
			if( particleTexture != null )
			{
				fWidth = particleTexture.width;
				fHeight = particleTexture.height;
			}
			material.mainTexture = particleTexture;


			// new particle meshes
			particleMeshes = new Cs2ParticleMesh[particleCount];
			
			// A particleCount of zero gives an empty mesh array, so nothing is drawn.
			for ( int i = 0; i < particleCount; ++i )
			{
				particleMeshes[i] = new Cs2ParticleMesh( material, particleBase , parentPosition );
			}
			
			// particleBase param
			SetParticleBaseParam(attachPl);
			
			// Count, sprite size and screen resolution are set after the meshes are built; Exec
			// then sees the same values as Init.
			ptInitParam.count = initParam.dwNum;
			ptInitParam.width = fWidth;
			ptInitParam.height = fHeight;
			ptInitParam.screen_width = SystemData.Instance.ScreenResolution.x;
			ptInitParam.screen_height = SystemData.Instance.ScreenResolution.y;

			ptExecParam.count = ptInitParam.count;
			ptExecParam.width = ptInitParam.width;
			ptExecParam.height = ptInitParam.height;
			ptExecParam.screen_width = ptInitParam.screen_width;
			ptExecParam.screen_height = ptInitParam.screen_height;
			
			return true;
		}

		/// <summary>
		/// meshの表示設定のアクセサ.
		/// </summary>
		bool isActive = true;
		
		/// <summary>
		/// パーティクルが全て消えて、もう生まれないか.
		/// </summary>
		public bool IsEnd { get { return particleBase == null || particleBase.IsEnd; } }

		/// <summary>
		/// 生まれるフレーム数と1回に生まれる数 (0 以下 = 効果の既定). Initialize の後に呼ぶ.
		/// </summary>
		public void SetEmit( int frames, int points )
		{
			// Writes straight into the effect, so particleBase must already be set by Initialize.
			particleBase.nEmitFrame = frames;
			particleBase.nEmitPoints = points;
		}

		/// <summary>
		/// 再生開始.
		/// </summary>
		public void Play()
		{
			isExecute = true;
		}

		/// <summary>
		/// 表示設定
		/// </summary>
		/// <param name="active"></param>
		public void Active( bool active )
		{
			isActive = active;
		}

		/// <summary>
		/// meshにパーティクル情報を引き渡す.
		/// </summary>
		/// <param name="attachPl"></param>
		void SetParticleBaseParam( int attachPl )
		{
			// Only fills the list when the effect has none yet: one entry per mesh, taken from
			// that mesh's particle, and the attach setting is stored in the same step.
			if ( particleBase.lpParticle == null )
			{
				particleBase.lpParticle = new Cs2ParticleBase.PARTICLE[particleMeshes.Length];
				for ( int i = 0; i < particleMeshes.Length; ++i )
				{
					particleBase.lpParticle[i] = particleMeshes[i].particle;
				}
				particleBase.nAttachPL = attachPl;
			}
			
		}
		
		/// <summary>
		/// 優先順位をZ座標の値に変換
		/// </summary>
		float PlanePriorityToZ( float pri )
		{
			
			// Higher priority gives a smaller z; priority 65000 gives 0.
			return (65000 - pri) / 100.0f; 
		}
		
		/// <summary>
		/// Passes the attached plane's anchor, position and visibility to the effect; needs
		/// Initialize first.
		/// </summary>
		public void UpdateAttachPlaneStatus(Vector3 anchor , Vector3 position , bool disp)
		{
			particleBase.vAttachPLBase = anchor;
			particleBase.vAttachPLPos = position;
			particleBase.bAttachPLDisp = disp;
		}

		/// <summary>
		/// アルファを設定.
		/// </summary>
		/// <param name="alpha">Alpha.</param>
		byte particleAlpha = byte.MaxValue;
		/// <summary>
		/// The stored alpha starts at 255 and is applied to every mesh on each Update.
		/// </summary>
		public void SetAlpha( byte alpha )
		{
			particleAlpha = alpha;
		}
		
		/// <summary>
		/// 初期化に必要なパラメータ.
		/// </summary>
		private struct INITPARAM
		{
			public string	szPlugin;						// プラグイン名
			public string	szTexture;						// 利用テクスチャ名
			public int		dwNum;							// パーティクルの個数
			public float	fPriority;						// 優先順位
		}


	}
}
