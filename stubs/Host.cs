/*
 * The host's part, which Unity's player and Vuforia's camera play in the real app: reset the
 * engine, build a scene (Awake and OnEnable once it is read in), make prefabs, run frames, set the
 * data folder, version, platform, screen and input, start or pause the camera, report a target's
 * status and register the content of bundle files. Tests share this static state: run them one at
 * a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia;

namespace Stubs
{
    public static class Host
    {
        public static List<string> Logs { get; } = new List<string>();
        public static List<string> OpenedUrls { get { return Application.openedUrls; } }
        public static bool QuitRequested { get { return Application.quitRequested; } }

        public static void Reset(string dataFolder, string version = "1.0", RuntimePlatform platform = RuntimePlatform.Android)
        {
            Engine.Reset();
            Application.Reset();
            Application.logMessageReceived += (text, stack, type) => Logs.Add(text);
            Logs.Clear();
            // Set by the host here, while in Unity persistentDataPath, dataPath, version and
            // platform are read-only values that the player supplies.
            Application.persistentDataPath = dataFolder;
            Application.dataPath = Path.Combine(dataFolder, "Assets");
            Application.version = version;
            Application.platform = platform;
            Directory.CreateDirectory(dataFolder);
            PlayerPrefs.Reset();
            AssetBundle.Reset();
            SceneManager.Reset();
            Input.EndFrame();
            UnityEngine.Random.source = new System.Random(0);
            SetScreen(1080, 1920);
            UltimateJoystick.joysticks.Clear();
            TrackerManager.Reset();
            VuforiaARController.Reset();
            VuforiaUnity.Reset();
            VuforiaConfiguration.Reset();
            CameraDevice.Reset();
        }

        /// <summary>
        /// Awake and OnEnable for everything build created run together once build returns; Unity's
        /// AddComponent at runtime calls Awake at once.
        /// </summary>
        public static void Scene(Action build)
        {
            Engine.suspend++;
            try
            {
                build();
            }
            finally
            {
                Engine.suspend--;
            }
            Engine.AwakenPending();
        }

        public static GameObject Prefab(string name) { return new GameObject(name) { m_isAsset = true }; }

        public static void Frame() { Engine.Frame(); }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames = 2000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Engine.Frame();
            return condition();
        }

        public static void RunSeconds(float seconds) { Run((int)Math.Ceiling(seconds / Time.deltaTime - 1e-3)); }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void Touch(params UnityEngine.Touch[] touches) { Input.frameTouches = touches; }
        public static void KeyUp(KeyCode key) { Input.keyUp = key; }

        public static void MouseUp(Vector3 position)
        {
            Input.mouseUp = true;
            Input.mousePosition = position;
        }

        public static void StartCamera() { VuforiaARController.Instance.StartCamera(); }
        public static void PauseCamera(bool paused) { VuforiaARController.Instance.Pause(paused); }

        public static void ReportStatus(string trackableName, TrackableBehaviour.Status status)
        {
            UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>().First(t => t.TrackableName == trackableName).Report(status);
        }

        public static void RegisterBundle(string fileName, string bundleName, params UnityEngine.Object[] assets)
        {
            AssetBundle.registry[fileName] = (bundleName, assets);
        }
    }
}
