// Stand-in for UnityEngine.Application (the Unity engine is not here): level loading through
// FrameLoop's scene list, Quit, and the data paths of this console process.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        internal static string s_loadedLevelName = string.Empty;
        internal static int s_loadedLevel = -1;
        private static string s_persistent;

        public static string loadedLevelName { get { return s_loadedLevelName; } }
        public static int loadedLevel { get { return s_loadedLevel; } }
        public static int levelCount { get { return FrameLoop.Scenes.Count; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        /// <summary>
        /// This stub always reports LinuxPlayer, whatever machine runs it; Unity reports the
        /// platform the player is actually running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// This stub fixes reachability at local area network; Unity reports the device's current
        /// connection, which can be NotReachable.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate = -1;
        public static bool runInBackground;

        /// <summary>The folder that holds Resources/ (the repository root), found by walking up.</summary>
        public static string dataPath { get { return Resources.RootFolder; } }
        public static string streamingAssetsPath { get { return Path.Combine(Resources.RootFolder, "StreamingAssets"); } }

        /// <summary>A per-user folder for saved data (PlayerPrefs); UNITY_PERSISTENT_DATA overrides it.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_persistent == null)
                {
                    string dir = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA");
                    if (string.IsNullOrEmpty(dir))
                    {
                        dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Assembly-CSharp");
                    }
                    Directory.CreateDirectory(dir);
                    s_persistent = dir;
                }
                return s_persistent;
            }
            internal set { s_persistent = value; }
        }
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }

        public static bool CanStreamedLevelBeLoaded(string levelName) { return FrameLoop.SceneIndex(levelName) >= 0; }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) { return levelIndex >= 0 && levelIndex < FrameLoop.Scenes.Count; }

        /// <summary>Loads the level at the end of this frame: what is not kept by DontDestroyOnLoad goes.</summary>
        public static void LoadLevel(string name)
        {
            if (!CanStreamedLevelBeLoaded(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            FrameLoop.RequestLevel(name, null);
        }
        public static void LoadLevel(int index) { LoadLevel(FrameLoop.Scenes[index].Key); }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            if (!CanStreamedLevelBeLoaded(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            FrameLoop.RequestLevel(name, op);
            return op;
        }

        public static void Quit()
        {
            FrameLoop.s_quitRequested = true;
        }

        /// <summary>
        /// This stub only logs the address; Unity hands the URL to the system to open, for example
        /// in a browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("[Application.OpenURL] " + url);
        }
    }
}
