/*
 * Boots the engine from a MonoBehaviour singleton and then drives it once a frame. Awake sets the
 * platform, opens any packages under the streaming assets folder, reads the folder table and the
 * config, and applies the screen settings. It then builds the camera, font, audio, VRAM root,
 * world map area, layer sets and input, registers two modules and starts the title FeScript.
 * Update moves the frame counter and calls input, modules, scripts, statuses, sound and the key
 * managers in a fixed order. It then restarts the title on request, or quits once the title task
 * reports an exit code.
 */
using System.IO;
using UnityEngine;
using DalraDor.File;
using DalraDor.Config;
using DalraDor.Controller;
using DalraDor.Devision;
using DalraDor.Develop;
using DalraDor.Module;
using DalraDor.Module.DalraDor2;
using DalraDor.Module.FeScript;
using DalraDor.Script;
using DalraDor.Script.Load;
using DalraDor.Text;

namespace DalraDor
{
	//	エンジン本体 シーンの GameObject "DalraDor" に付けて起動する
	public class DalraDorMain : SingletonMonoBehaviour<DalraDorMain>
	{
		//	フォルダ情報テーブル
		public const string FolderInfoFile = "folderinfo.json";
		//	パッケージ（.dat / AssetBundle）を置くフォルダ
		public const string PackageFolder = "package";
		//	VRAM を置くワールドの範囲（画面の下、y は下向き）
		public const float WorldMapTop = 4096;
		/// <summary>
		/// Awake uses these two to set the world map area: x runs from 0 to 8192 and y from 4096 to
		/// 4096 + 8192 = 12288.
		/// </summary>
		public const float WorldMapSize = 8192;
		//	最初に実行する FeScript（タイトル）
		public const string TitleScript = "title";

		//	SystemData.Instance と同じもの
		public SystemData SystemData => SystemData.Instance;

		//	フレーム数
		public int FrameCount { get; private set; }

		//	メインカメラ
		public Camera MainCamera { get; private set; }

		//	VRAM のルート（CsVram はこの下に作られる）
		public GameObject VramGameObject { get; private set; }

		//	組み込みリソース
		public DalraDorResource Resource { get; private set; }

		//	開発ログ
		public DevelopLog Develop { get; } = new DevelopLog();

		//	今のスクリプトモデル
		public ScriptModel SelectScriptModel { get; private set; }

		public void SetSelectScriptModel( ScriptModel model )
		{
			SelectScriptModel = model;
		}

		//	タイトルへ戻る（FeScript の rettitle）
		public bool returnTitle;

		//	タイトルの FeScript のタスク
		public ScriptTask TitleTask { get; private set; }

		//	起動
		private void Awake()
		{
			// ToPlatform maps Unity's runtime value, and an unlisted platform falls back to
			// UnityLinux.
			Platform.Set( ToPlatform( Application.platform ) );

			//	パッケージ
			var dataPath = Application.streamingAssetsPath;
			// The manager is initialised with the streaming assets path whether or not packages
			// exist.
			PackageManager.InitializeInstance( dataPath );
			// Packages open only when the package subfolder is present, so a build without it runs
			// with no packages.
			if( Directory.Exists( dataPath + "/" + PackageFolder ) )
			{
				PackageManager.Instance.OpenPackages( PackageFolder, dataPath );
			}

			//	フォルダ情報と設定
			if( !FileManager.Instance.ReadInfoTable( FolderInfoFile ) )
			{
				// A missing table is only logged, and startup goes on.
				Debug.LogError( "DalraDor : " + FolderInfoFile + " can not read." );
			}
			ConfigData.Instance.Initialize();
			//	保存先フォルダを作り、ユーザーの画面設定を画面に渡す
			Directory.CreateDirectory( ConfigData.Instance.SaveFolder );
			var graphic = ConfigData.Instance.Graphic;
			// The window gets the user's size and mode, while SystemData gets the config's
			// ScreenSize, which is a separate value.
			Screen.SetResolution( graphic.WindowWidth, graphic.WindowHeight, graphic.FullScreen );
			SystemData.SetResolution( ConfigData.Instance.systemSetting.ScreenSize );

			// CreateMainCamera sizes the camera from SystemData.ScreenResolution, so it runs after
			// the resolution is handed over above.
			MainCamera = CreateMainCamera();
			CreateDefaultFont();

			//	サウンド（sound/LoopPoint.json はパッケージが開いてから読む）
			AudioManager.Instance.Initialize();
			//	描画と入力: VRAM のルートとワールドマップ、既定のレイヤーセット、入力
			Resource = new DalraDorResource();
			// The VRAM root is a child of this object, named so it can be found in the hierarchy.
			VramGameObject = gameObject.CreateChild();
			VramGameObject.name = "VRAM";
			WorldMapManager.Instance.SetArea( new WorldMapArea( new Vector2( 0, WorldMapTop ), new Vector2( WorldMapSize, WorldMapTop + WorldMapSize ) ) );
			KeyManager<LayerSetManager, CsLayerSet>.Instance.Initialize( transform );
			// The input manager gets its own child object, named "Input".
			gameObject.CreateChild().AddComponent<Cs2InputManager>().name = "Input";

			//	スクリプトとモジュール
			TextLoader.Current = new TextLoaderUnity();
			// The instance is not kept; only its constructor runs.
			new ScriptSetup();
			ModuleManager.Instance.Add( new ModuleDalraDor2() );
			ModuleManager.Instance.Add( new ModuleFeScript() );
			// Initialize is called only after both modules are added.
			ModuleManager.Instance.Initialize();

			// Last, because StartTitle reaches ModuleFeScript.FeScript, which exists only once the
			// modules are set up.
			StartTitle();
		}

		//	毎フレーム: モジュールの前処理、スクリプトのタスク、モジュールの更新
		private void Update()
		{
			// Counts from 0, so the first Update sees 1.
			FrameCount++;
			// Releases queued by finalizers run first, on the main thread, before anything else
			// touches engine objects this frame.
			FinalizeQueue.Run();
			// Input is read before modules and scripts so they see this frame's state.
			LayerInputManager.Instance.Update();
			//	場面が FeScript の画面を出している間は、そのフローが音を進める（このフレームで進むのは今一番上のフロー）
			var flows = ModuleDalraDor2.DalraDor2?.cs2Player?.flowManager;
			// This is checked before the modules update, and any missing link in the chain gives
			// false, so SoundController runs.
			bool flowMovesSound = flows != null && flows.CurrentFlowUpdatesSound();
			ModuleManager.Instance.BeforeUpdate();
			ScriptModel.UpdateTasks( Time.deltaTime );
			ModuleManager.Instance.Update( Time.deltaTime );
			RelativeStatusController.Instance.Update( Time.deltaTime );
			// While the top FeScript flow advances sound, both the SoundController update and its
			// auto close are skipped for this frame.
			if( !flowMovesSound )
			{
				SoundController.Instance.Update( Time.deltaTime );
				SoundController.Instance.CheckAutoClose();
			}
			KeyManager<LayerSetManager, CsLayerSet>.Instance.Update( Time.deltaTime );
			KeyManager<VramManager, CsVram>.Instance.Update();

			//	タイトルへ戻る: タイトル（とその子のシーン）を終えてやり直す. タイトルが終われば終了
			if( returnTitle )
			{
				// The flag is cleared first, so one request restarts the title once, and the old
				// task ends before StartTitle replaces TitleTask.
				returnTitle = false;
				TitleTask?.EndTask();
				StartTitle();
			}
			else if( TitleTask != null && TitleTask.ExitCode != -1 )
			{
				TitleTask.EndTask();
				TitleTask = null;
				Application.Quit();
			}
		}

		//	タイトルの FeScript を始める. シーンはそこから execkcs で始まる
		void StartTitle()
		{
			// If the load gives null, TitleTask stays null, and Update then neither quits nor ends
			// a task on its own.
			TitleTask = ModuleFeScript.FeScript.LoadScript( TitleScript );
			if( TitleTask is TaskFeScript task )
			{
				task.fesPlayer.Initialize( SystemData.ReferenceVram.Game, 1000 );
				task.fesPlayer.Start();
			}
			else
			{
				Develop.WriteLine( "DalraDor : no title FeScript " + TitleScript, LogMessageType.Error );
			}
		}

		/// <summary>
		/// An orthographic size is half the visible height in world units, so a ScreenResolution y
		/// of 720 gives 360 and shows 720 units top to bottom.
		/// </summary>
		Camera CreateMainCamera()
		{
			var go = new GameObject( "Main Camera" );
			// The MainCamera tag lets Camera.main find this camera.
			go.tag = "MainCamera";
			go.transform.SetParent( transform, false );
			var camera = go.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = SystemData.ScreenResolution.y / 2;
			go.AddComponent<AspectCamera>();
			return camera;
		}

		//	シーンに置く TextMeshPro の既定フォント
		void CreateDefaultFont()
		{
			var go = new GameObject( "Font" );
			go.transform.SetParent( transform, false );
			var font = go.AddComponent<TextMeshProFont>();
			font.Asset = Resources.Load<TMPro.TMP_FontAsset>( "Fonts/Default" );
			font.FontName = font.Asset.name;
		}

		/// <summary>
		/// All three editors map to UnityEditor, and any runtime not listed, including a Linux
		/// player, gives UnityLinux.
		/// </summary>
		static Platform.platform ToPlatform( RuntimePlatform platform )
		{
			switch( platform )
			{
			case RuntimePlatform.WindowsPlayer:
				return Platform.platform.UnityWin;
			case RuntimePlatform.OSXPlayer:
				return Platform.platform.UnityOSX;
			case RuntimePlatform.IPhonePlayer:
				return Platform.platform.UnityIOS;
			case RuntimePlatform.Android:
				return Platform.platform.UnityAndroid;
			case RuntimePlatform.WebGLPlayer:
				return Platform.platform.UnityWebGL;
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.LinuxEditor:
				return Platform.platform.UnityEditor;
			default:
				return Platform.platform.UnityLinux;
			}
		}
	}
}
