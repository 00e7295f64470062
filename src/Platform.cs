/*
 * Keeps one process-wide platform value in a static field that callers write with Set and read
 * with Get, and reports whether that value counts as a Unity runtime. Until Set is called, the
 * field holds Windows, the enum's zero value.
 */
namespace DalraDor
{
    public class Platform
    {
        private static platform _platform;

        public enum platform
        {
            Windows,
            UnityEditor,
            UnityOSX,
            UnityWin,
            UnityLinux,
            UnityWii,
            UnityPS4,
            UnityXBoxOne,
            UnityIOS,
            UnityAndroid,
            UnityWebGL,
        }

        public static platform Get()
        {
            return _platform;
        }

        public static void Set(platform platform)
        {
            _platform = platform;
        }

        /// <summary>
        /// Returns false only for Windows. Every Unity member, and any integer cast to the enum
        /// that is outside its members (such as 99), falls to true.
        /// </summary>
        public static bool IsRunningOnUnity()
        {
            switch (_platform)
            {
                case platform.Windows:
                    return false;
                case platform.UnityEditor:
                case platform.UnityOSX:
                case platform.UnityWin:
                case platform.UnityLinux:
                case platform.UnityWii:
                case platform.UnityPS4:
                case platform.UnityXBoxOne:
                case platform.UnityIOS:
                case platform.UnityAndroid:
                case platform.UnityWebGL:
                    return true;
                default:
                    return true;
            }
        }
    }
}
