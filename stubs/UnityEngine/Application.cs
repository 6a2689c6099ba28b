// Stand-in for UnityEngine.Application, PlayerPrefs, Screen, Input, QualitySettings and RenderSettings: settings kept for
// the run (PlayerPrefs in memory), Quit asks the frame loop to stop, OpenURL is only logged, no key or touch is ever down.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Arabic = 1, Chinese = 6, Dutch = 9, English = 10, French = 14, German = 15, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Thai = 36, Turkish = 37, Vietnamese = 39, Unknown = 42
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataDir;
        /// <summary>
        /// Fixed here, where Unity reports the device and build running the player: always Android,
        /// never the editor, one identifier and version, English, and a local network connection.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static string identifier => "com.standin.game";
        public static string version => "1.0";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Unity's folder lasts across runs of the app; this one is a new temp folder for each
        /// process, so files saved there don't outlive the run.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataDir == null) Directory.CreateDirectory(dataDir = Path.Combine(Path.GetTempPath(), "standin-" + Environment.ProcessId));
                return dataDir;
            }
        }

        public static void Quit() => StandIn.QuitRequested = true;
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value ?? "";
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
        public static void Save() { }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 here; Unity reports the current screen size.
        /// </summary>
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetKeyDown(KeyCode key) => false;
        public static float GetAxis(string axisName) => 0;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }
}
