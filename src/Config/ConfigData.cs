/*
 * Loads and saves the program's settings as one singleton. Initialize reads game information,
 * system settings and the save location from packaged JSON under config/. For graphic, text and
 * effect settings it reads a packaged default plus a user copy from the save folder, and falls
 * back to the default when the user copy is absent; sound settings are only constructed. Call
 * order matters: the save folder is expanded from macros that read gameInformation, and the
 * graphic, text and effect loaders read that folder (graphics also reads systemSetting). Save
 * writes the user copies back to the same folder as JSON.
 */
using System;
using System.IO;
using UnityEngine;
using DalraDor.File;
using DalraDor.Sound;
using DalraDor.Devision;


namespace DalraDor.Config
{
	// システム設定データ
	[Serializable]
	public class ConfigData : SingletonClass<ConfigData>
	{
		public GameInformation		gameInformation;
		public SystemSetting		systemSetting;
		public GraphicConfig		Graphic;
		public SoundConfig			Sound				= null;
		public TextConfig			Text;
		public EffectConfig			Effect;
		/// <summary>
		/// InitializeSave replaces this with the expanded SavePath, and every user settings path in
		/// the load and save methods is built from it.
		/// </summary>
		public string SaveFolder { get; private set; }  = Application.persistentDataPath;

		/// <summary>
		/// Packaged defaults that the user copies receive through SetDefault, used whenever Reset
		/// is called on them.
		/// </summary>
		public GraphicConfig		DefaultGraphic;
		public TextConfig			DefaultText;
		public EffectConfig			DefaultEffect;
		public SaveConfig			SaveInfo;								// セーブファイルの置き場設定

		// 初期化
		public void Initialize()
		{
			// インスペクタでの設定で上書きされる
			InitializeGemeInformation();


			// インスペクタでの設定で上書きされる
			InitializeSystemSetting();


			// 保存先を決めているので最初に初期化
			InitializeSave();


			// These three loaders come after InitializeSave because they read the user copies from
			// SaveFolder.
			InitializeGraphic();

			InitializeText();

			InitializeEffect();

			InitializeSound();
		}


		// ゲーム固有情報
		private void InitializeGemeInformation()
		{
			// ファイルの分割読み込み
			{
				// A missing file or null text leaves gameInformation unset, and the check below
				// then builds a new instance.
				using(var file = PackageManager.Instance.SearchFile("config/GameInfo.json", true))
				{
					if(null != file)
					{
						var text = file.ReadString();
						if(null != text)
						{
							gameInformation = JsonUtility.FromJson<GameInformation>(text);
						}
					}
				}
			}


			// 失敗したら初期化
			if(null == gameInformation)
			{
				gameInformation = new GameInformation();
			}
		}


		// システム初期化
		private void InitializeSystemSetting()
		{
			// ファイルの分割読み込み
			{
				// Same read-then-fallback pattern as game information; systemSetting later
				// supplies the authored screen aspect used for window clamping.
				using( var file = PackageManager.Instance.SearchFile("config/SystemSetting.json", true))
				{
					if(null != file)
					{
						var text = file.ReadString();
						if(null != text)
						{
							systemSetting = JsonUtility.FromJson<SystemSetting>(text);
						}
					}
				}
			}


			// 失敗したら初期化
			if(null == systemSetting)
			{
				systemSetting = new SystemSetting();
			}
		}


		// グラフィック設定情報初期化
		private void InitializeGraphic()
		{
			{
				using(var file = PackageManager.Instance.SearchFile("config/GraphicConfig.json", true))
				{
					if(null != file)
					{
						var text = file.ReadString();
						if(null != text)
						{
							DefaultGraphic = JsonUtility.FromJson<GraphicConfig>(text);
						}
					}
				}
			}
			if(null == DefaultGraphic)
			{
				DefaultGraphic = new GraphicConfig();
			}


			// The user copy in the save folder takes precedence over the packaged default; its
			// values are deserialized directly.
			var filePath = SaveFolder + "/GraphicConfig.json";
			if(true == System.IO.File.Exists(filePath))
			{
				var json = System.IO.File.ReadAllText(filePath);
				Graphic = JsonUtility.FromJson<GraphicConfig>(json);
			}
			if(null == Graphic)
			{
				// 不存在
				Graphic = new GraphicConfig();


				// A fresh instance adopts the packaged defaults through Reset, which also syncs
				// WindowSize.
				Graphic.SetDefault(DefaultGraphic);
				Graphic.Reset();
			}
			else if(null != Graphic)
			{
				// A loaded user copy keeps its own values; the default is attached only for a
				// later Reset.
				Graphic.SetDefault(DefaultGraphic);
			}


			{
				// おかしな設定値があったら初期化
				// EmuEngineの起動時にアプリクラッシュしなくするための回避策
				var current = Screen.currentResolution;
				// Nothing to adjust when the stored window fits within the current display
				// resolution in both dimensions.
				if((Graphic.WindowWidth <= current.width) && (Graphic.WindowHeight <= current.height))
				{
					return;
				}


				// ウインドウサイズの調整
				// 製作時と実行環境のアスペクト比が異なったら調整する必要がある
				var current_aspect = (float)current.width / current.height;
				// Example: authored 1280x720 gives 1.778, and a 1024x768 display gives 1.333, so
				// the else branch sets width 1024 and height (int)(576 + 0.5) = 576, keeping the
				// authored aspect inside the screen.
				var gameWindow_aspect = (float)systemSetting.ScreenWidth / systemSetting.ScreenHeight;

				if(gameWindow_aspect < current_aspect)
				{
					// 作成環境より横長いので高さを基準とする
					Graphic.WindowHeight = current.height;
					// Example: a 2560x1080 display (2.370) is wider than 1.778, so height becomes
					// 1080 and width (int)(1920 + 0.5) = 1920; adding 0.5 before the cast rounds
					// to nearest.
					Graphic.WindowWidth = (int)((float)current.height * gameWindow_aspect + 0.5f);
				}
				else
				{
					// 作成環境より縦長いので幅を基準とする
					Graphic.WindowWidth = current.width;
					Graphic.WindowHeight = (int)((float)current.width / gameWindow_aspect + 0.5f);
				}


				// Changing the two ints does not run OnAfterDeserialize, so WindowSize is updated
				// here by hand.
				Graphic.WindowSize.Set(Graphic.WindowWidth, Graphic.WindowHeight);
			}
		}


		// テキスト設定情報初期化
		// ゲーム側で設定を指定していない場合はデフォルトを使用する
		// ゲーム側で設定を指定した場合はゲーム側設定を優先させる
		private void InitializeText()
		{
			{
				using(var file = PackageManager.Instance.SearchFile("config/TextConfig.json", true))
				{
					if(null != file)
					{
						var text = file.ReadString();
						if(null != text)
						{
							DefaultText = JsonUtility.FromJson<TextConfig>(text);
						}
					}
				}
			}
			if(null == DefaultText)
			{
				DefaultText = new TextConfig();
			}


			// Same default-plus-user-copy scheme as graphics, but with no resolution check.
			var filePath = SaveFolder + "/TextConfig.json";
			if(true == System.IO.File.Exists(filePath))
			{
				var json = System.IO.File.ReadAllText(filePath);
				Text = JsonUtility.FromJson<TextConfig>(json);
			}

			if(null == Text)
			{
				// 不存在
				Text = new TextConfig();


				Text.SetDefault(DefaultText);
				Text.Reset();
			}
			else
			{
				Text.SetDefault(DefaultText);
			}
		}


		// 演出設定情報初期化
		private void InitializeEffect()
		{
			{
				using(var file = PackageManager.Instance.SearchFile("config/EffectConfig.json", true))
				{
					if(null != file)
					{
						var text = file.ReadString();
						if(null != text)
						{
							DefaultEffect = JsonUtility.FromJson<EffectConfig>(text);
						}
					}
				}
			}
			if(null == DefaultEffect)
			{
				DefaultEffect = new EffectConfig();
			}


			// Effects follow the same default-plus-user-copy scheme.
			var filePath = SaveFolder + "/EffectConfig.json";
			if(true == System.IO.File.Exists(filePath))
			{
				var json = System.IO.File.ReadAllText(filePath);
				Effect = JsonUtility.FromJson<EffectConfig>(json);
			}

			if(null == Effect)
			{
				// 不存在
				Effect = new EffectConfig();


				Effect.SetDefault(DefaultEffect);
				Effect.Reset();
			}
			else
			{
				Effect.SetDefault(DefaultEffect);
			}
		}

		// サウンド設定情報初期化
		private void InitializeSound()
		{
			// Sound settings are not read from a file here; SoundController.CommandLoad later asks
			// this instance for mixers.
			Sound = new SoundConfig();
		}


		// 保存情報初期化
		private void InitializeSave()
		{
			// インスペクタでの設定で上書きされる
			{
				using(var file = PackageManager.Instance.SearchFile("config/SaveConfig.json", true))
				{
					if(null != file)
					{
						var text = file.ReadString();
						if(null != text)
						{
							SaveInfo = JsonUtility.FromJson<SaveConfig>(text);
						}
					}
				}
			}


			// Only a missing or unreadable package file falls back to SaveConfig.Default(); a
			// parsed file is used as is.
			if(null == SaveInfo)
			{
				SaveInfo = new SaveConfig();
				SaveInfo.Default();
			}
			// Macros such as %Brand% resolve through gameInformation, which is why game
			// information is initialized first.
			SaveFolder = ExpandPathMacro(SaveInfo.SavePath);
		}


		// 設定保存
		public void Save()
		{
			// Captures the live full-screen flag and window size before serializing, so the file
			// reflects the current window rather than the loaded values.
			Graphic.FullScreen = Screen.fullScreen;
			{
				var camera = Camera.main.GetComponent<AspectCamera>();
				// Without an AspectCamera on the main camera, the stored width and height stay as
				// they were.
				if(null != camera)
				{
					var size = camera.GetWindowSize();
					Graphic.WindowWidth = size.x;
					Graphic.WindowHeight = size.y;

					Graphic.WindowSize = size;
				}
			}


			// グラフィック設定
			SaveGraphic();

			// テキスト設定
			SaveText();

			// 演出設定
			SaveEffect();

			// 音声設定
			SaveSound();
		}

		// グラフィック設定情報保存
		private void SaveGraphic()
		{
			// WindowSize is NonSerialized, so only the flag, width and height are written; on load
			// it is rebuilt from them.
			var json = JsonUtility.ToJson(Graphic);
			var filePath = SaveFolder + "/GraphicConfig.json";
			System.IO.File.WriteAllText(filePath, json);
		}

		// テキスト設定情報保存
		private void SaveText()
		{
			var json = JsonUtility.ToJson(Text);
			var filePath = SaveFolder + "/TextConfig.json";
			System.IO.File.WriteAllText(filePath, json);
		}

		// 演出設定情報保存
		private void SaveEffect()
		{
			var json = JsonUtility.ToJson(Effect);
			var filePath = SaveFolder + "/EffectConfig.json";
			System.IO.File.WriteAllText(filePath, json);
		}

		// 音声設定情報保存
		private void SaveSound()
		{
			// Sound settings persist through SoundConfig's own Save rather than a JSON file
			// written here.
			Sound.Save();
		}

		// パス名拡張
		private string ExpandPathMacro(string src)
		{
			// Copies text outside %...% pairs and replaces each pair with GetPathMacro's result.
			// Example: "%APPDATA%/Saves" opens at 0, closes at 8, appends the macro value, sets
			// seek to 9, then copies "/Saves". An unpaired trailing % leaves seek before it, so
			// that remainder is copied verbatim.
			int length = src.Length;
			int begin = -1;
			int seek = 0;
			string text = "";
			for(int i = 0; i < length; i++)
			{
				if('%' == src[i])
				{
					if(-1 == begin)
					{
						begin = i;
						// コピー出力
						if(i != seek)
						{
							text += src.Substring(seek, i-seek);
						}
					}
					else
					{
						// val keeps both percent signs, matching the case labels in GetPathMacro.
						string val = src.Substring(begin, i-begin+1);
						text += GetPathMacro(val);
						seek = i + 1;
						begin = -1;
					}
				}
			}
			if(seek < length)
			{
				text += src.Substring(seek, length-seek);
			}
			return text;
		}
		// パスマクロ取得
		private string GetPathMacro(string macro)
		{
			// Unknown macros fall through to default and come back unchanged, percent signs
			// included.
			string text = macro;
			switch(macro)
			{
			case "%Brand%":
				// ブランド名
				text = gameInformation.Brand;
				break;

			case "%Title%":
				// ゲームのタイトル
				text = gameInformation.Title;
				break;

			case "%APP%":
				// パッケージ
				text = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf('/'));
				break;

			case "%APPDATA%":
				// ユーザデータ
				text = Application.persistentDataPath.Substring(0, Application.persistentDataPath.LastIndexOf('/'));
				break;

			case "%APPLOCAL%":
				// ユーザアプリケーションデータフォルダ
				text = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
				break;

			default:
				break;
			}
			return text;
		}
	}
}
