// Stand-in for the Unity engine's platform services: Time, Input (state set by the host for each
// frame), KeyCode, PlayerPrefs (kept in PlayerPrefs.txt in the working directory), Application and
// Debug.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;

        public static float deltaTime { get; internal set; }

        public static float time => (float)now;
    }

    public enum KeyCode
    {
        None,
        A,
        M
    }

    public static class Input
    {
        static bool mouse;
        static bool mouseBefore;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();

        /// <summary>Set by the host: the pointer in screen units.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Set by the host: whether the left button is held during the next frame.</summary>
        public static void SetMouseButton(bool held) => mouse = held;

        /// <summary>Set by the host: whether the key is held during the next frame.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        public static bool GetMouseButton(int button) => button == 0 && mouse;

        public static bool GetMouseButtonDown(int button) => button == 0 && mouse && !mouseBefore;

        public static bool GetMouseButtonUp(int button) => button == 0 && !mouse && mouseBefore;

        public static bool GetKey(KeyCode key) => keys.Contains(key);

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !keysBefore.Contains(key);

        internal static void EndFrame()
        {
            mouseBefore = mouse;
            keysBefore.Clear();
            keysBefore.UnionWith(keys);
        }
    }

    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FileName))
                    {
                        foreach (string line in File.ReadAllLines(FileName))
                        {
                            string[] parts = line.Split('\t', 2);
                            values[parts[0]] = parts[1];
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : defaultValue;
        }

        public static void SetInt(string key, int value) => Values[key] = value.ToString();

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) => Values[key] = value;

        public static void DeleteAll() => values = new Dictionary<string, string>();

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            File.WriteAllLines(FileName, lines);
        }
    }

    public static class Application
    {
        /// <summary>The build's package id, set by the host.</summary>
        public static string identifier { get; set; } = string.Empty;

        public static int targetFrameRate { get; set; }

        /// <summary>Read by the host: Quit was called, so it stops after this frame.</summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit() => quitRequested = true;

        public static void OpenURL(string url) => Console.WriteLine("open url: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
