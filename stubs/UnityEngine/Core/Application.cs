// Stand-in for UnityEngine.Application: scene loads go through the stand-in engine's loop and the host's scene table.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        internal static string s_loadedLevelName = "";
        static string s_persistentDataPath;

        /// <summary>Addresses the game asked the platform to open, newest last.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static string loadedLevelName
        {
            get { return s_loadedLevelName; }
        }

        public static bool isLoadingLevel
        {
            get { return EngineLoop.IsLoading; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>
        /// Settable here and Android until set; in Unity it is read-only and names the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    // Unity picks a per-platform app folder; this stub uses GAME_DATA_PATH or a
                    // folder in the user's home, creating it.
                    string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gunfinger");
                    }
                    Directory.CreateDirectory(path);
                    s_persistentDataPath = path;
                }
                return s_persistentDataPath;
            }
        }

        /// <summary>Forgets the data folder so that the next use reads GAME_DATA_PATH again.</summary>
        public static void ResetDataPath()
        {
            s_persistentDataPath = null;
        }

        public static void LoadLevel(string name)
        {
            EngineLoop.RequestLoad(name, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            EngineLoop.RequestLoad(name, true);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return EngineLoop.RequestLoad(name, false, true);
        }

        public static bool CanStreamedLevelBeLoaded(string name)
        {
            return EngineLoop.SceneKnown != null && EngineLoop.SceneKnown(name);
        }

        public static void OpenURL(string url)
        {
            // Only logs and records the address; Unity hands it to the system to open.
            Debug.Log("OpenURL " + url);
            OpenedURLs.Add(url);
        }

        public static void Quit()
        {
            EngineLoop.Quit();
        }
    }
}
