// Stand-in for the Unity engine: the application's folders (set by the Player), its platform and Quit.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
	}

	public static class Application
	{
		public static string dataPath { get; set; } = ".";
		public static string streamingAssetsPath { get; set; } = ".";
		public static string persistentDataPath { get; set; } = ".";
		public static bool isQuitting { get; private set; }

		public static RuntimePlatform platform
		{
			get
			{
				if( System.OperatingSystem.IsWindows() ) return RuntimePlatform.WindowsPlayer;
				if( System.OperatingSystem.IsMacOS() ) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static void Quit()
		{
			isQuitting = true;
		}

		// No browser here: the address is logged
		public static void OpenURL( string url )
		{
			Debug.Log( "OpenURL: " + url );
		}

		internal static void Reset()
		{
			isQuitting = false;
		}
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}
}
