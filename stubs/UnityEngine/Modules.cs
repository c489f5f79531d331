/*
 * Stand-in for UnityEngine.SceneManagement (scene loads end the frame), UnityEngine.Video's
 * VideoPlayer (plays a url whose file exists, raising started and then prepareCompleted as Unity
 * does, else raises errorReceived) and the Android bridge (AndroidJavaObject and AndroidJavaClass
 * keep what is set on them; startActivity logs the intent).
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene active;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation();
        }

        internal static void Loaded(string sceneName)
        {
            active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = default(Scene);
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event ErrorEventHandler errorReceived;

        public string url { get; set; }
        /// <summary>
        /// Nothing here sets this back to false. In Unity it turns false when playback stops or a
        /// non-looping clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (!File.Exists(url))
            {
                errorReceived?.Invoke(this, "Cannot read file " + url);
                return;
            }
            isPlaying = true;
            started?.Invoke(this);
            prepareCompleted?.Invoke(this);
        }
    }
}

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string description;
        private readonly List<string> calls = new List<string>();

        public AndroidJavaObject(string className, params object[] args)
        {
            description = className + (args.Length > 0 ? "(" + string.Join(", ", args) + ")" : "");
        }

        /// <summary>
        /// No Java runs here. The call is only recorded, and the result is this object when T is
        /// AndroidJavaObject, else default(T). In Unity the result is what the Java method returns.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            calls.Add(methodName + "(" + string.Join(", ", args) + ")");
            if (methodName == "startActivity") Debug.Log("startActivity " + args[0]);
        }

        public T CallStatic<T>(string methodName, params object[] args) { return (T)(object)new AndroidJavaObject(description + "." + methodName, args); }

        public T GetStatic<T>(string fieldName)
        {
            string name = description + "." + fieldName;
            return typeof(T) == typeof(string) ? (T)(object)name : (T)(object)new AndroidJavaObject(name);
        }

        public override string ToString() { return description + (calls.Count > 0 ? " {" + string.Join(", ", calls) + "}" : ""); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
