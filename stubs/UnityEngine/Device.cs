// Stand-in for the device side of Unity (Time, Input, Handheld, PlayerPrefs, Application,
// SystemInfo, Debug): fed by the start and by the tests instead of a phone.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();

        /// <summary>
        /// Game time: the frames run so far at a fixed 1/60 s.
        /// </summary>
        public static float time { get { return (float)(PlayerLoop.s_frame / 60.0); } }

        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
    }

    public static class Input
    {
        private static int s_mouseUpFrame = -1;

        /// <summary>
        /// Fingers on the screen, set by whoever feeds the device.
        /// </summary>
        public static int touchCount { get; set; }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_mouseUpFrame == PlayerLoop.s_frame;
        }

        /// <summary>
        /// A click: the left button is up during the next frame only.
        /// </summary>
        public static void ReleaseMouseButton()
        {
            s_mouseUpFrame = PlayerLoop.s_frame + 1;
        }

        internal static void Reset()
        {
            touchCount = 0;
            s_mouseUpFrame = -1;
        }
    }

    public static class Handheld
    {
        public static int VibrateCount { get; internal set; }

        public static void Vibrate()
        {
            VibrateCount++;
            Debug.Log("[Handheld] Vibrate");
        }
    }

    /// <summary>
    /// Kept in one JSON file, so that progress survives a restart.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string s_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityPlayer", "PlayerPrefs.json");
        private static Dictionary<string, int> s_values;

        public static string FilePath
        {
            get { return s_path; }
            set { s_path = value; s_values = null; }
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = File.Exists(s_path)
                        ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(s_path))
                        : new Dictionary<string, int>();
                }
                return s_values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_path)));
            File.WriteAllText(s_path, JsonSerializer.Serialize(Values));
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    public static class Application
    {
        internal static readonly RuntimePlatform s_machinePlatform =
            OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer :
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate;

        /// <summary>
        /// This machine's; a test may set another.
        /// </summary>
        public static RuntimePlatform platform = s_machinePlatform;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return Environment.MachineName; } }
    }

    /// <summary>
    /// Writes to the console as it happens.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogWarning(object message) { Log("[Warning] " + message); }

        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }

        public static void LogError(object message) { Log("[Error] " + message); }

        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception) { Log("[Exception] " + exception); }
    }
}
