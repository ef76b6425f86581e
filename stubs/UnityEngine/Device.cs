// Stand-in for Unity's device access (Input, Touch, Screen, PlayerPrefs): the host sets what the
// player does; PlayerPrefs keeps its values in the file that PLAYERPREFS_PATH names
// (playerprefs.txt in the working folder by default).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 acceleration;
        public static Touch[] touches = new Touch[0];
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>
    /// Only three touch phases exist here; Unity also has Moved and Stationary.
    /// </summary>
    public enum TouchPhase { Began, Ended, Canceled }

    public enum KeyCode { Escape = 27 }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string loadedPath;

        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.txt";

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedPath != Path)
                {
                    loadedPath = Path;
                    values.Clear();
                    if (File.Exists(Path))
                        foreach (string[] line in File.ReadAllLines(Path).Select(l => l.Split('=')))
                            values[line[0]] = line[1];
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => HasKey(key) ? int.Parse(values[key], CultureInfo.InvariantCulture) : 0;
        public static float GetFloat(string key) => HasKey(key) ? float.Parse(values[key], CultureInfo.InvariantCulture) : 0;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        static void Set(string key, string value)
        {
            Values[key] = value;
            // The whole file is rewritten on every set here, while Unity keeps changes in memory
            // until Save or quit.
            File.WriteAllLines(Path, values.Select(p => p.Key + "=" + p.Value));
        }
    }
}
