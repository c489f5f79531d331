/*
 * Stand-in for UnityEngine's Application, Debug, PlayerPrefs, Screen, Input, Resources and
 * Caching. The host sets the paths, version, screen and input; OpenURL and Quit are logged and
 * kept for it to read; PlayerPrefs live in one file under the data folder, read on first use and
 * written by Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { Android, IPhonePlayer }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum KeyCode { None, Escape }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static string persistentDataPath { get; internal set; }
        public static string dataPath { get; internal set; }
        public static string version { get; internal set; } = "1.0";
        public static string identifier { get; internal set; } = "com.example.app";
        public static RuntimePlatform platform { get; internal set; }

        internal static readonly List<string> openedUrls = new List<string>();
        internal static bool quitRequested;

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit");
        }

        internal static void Log(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
            // Listeners get an empty stack trace in this stub, where Unity passes the trace of the
            // logging call.
            logMessageReceived?.Invoke(text, "", type);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            openedUrls.Clear();
            quitRequested = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message, LogType.Log); }
        public static void LogWarning(object message) { Application.Log(message, LogType.Warning); }
        public static void LogError(object message) { Application.Log(message, LogType.Error); }
        public static void LogException(Exception exception) { Application.Log(exception, LogType.Exception); }
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which shows the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        }

        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

        internal static void Reset() { values = null; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] frameTouches = new Touch[0];
        internal static KeyCode keyUp;
        internal static bool mouseUp;
        public static Vector3 mousePosition { get; internal set; }

        public static Touch[] touches { get { return frameTouches.ToArray(); } }
        public static int touchCount { get { return frameTouches.Length; } }
        public static Touch GetTouch(int index) { return frameTouches[index]; }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && keyUp == key; }
        /// <summary>
        /// Only button 0 is reported in this stub, while Unity also reports the right and middle
        /// buttons, 1 and 2.
        /// </summary>
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        internal static void EndFrame()
        {
            frameTouches = new Touch[0];
            keyUp = KeyCode.None;
            mouseUp = false;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Nothing is unloaded in this stub, unlike Unity, which frees assets that nothing
        /// references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
    }
}
