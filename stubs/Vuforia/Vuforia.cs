/*
 * Stand-in for the Vuforia engine, written from this project's calls. The host starts or pauses
 * the camera and reports a target's status; DataSet.Load reads the target names of a Vuforia
 * dataset XML (and needs its .dat beside it); ActivateDataSet makes one `new GameObject()` with a
 * TrackableBehaviour per target, its uniform scale the larger side of the target's `size`, as
 * Vuforia sizes a target's object (1 without a size). Hints, the configuration and the focus mode
 * keep their values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class Trackable
    {
        public string Name { get; internal set; }
        internal float size = 1;
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { UNDEFINED, UNKNOWN, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED, NO_POSE, LIMITED }

        private readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public Trackable Trackable { get; internal set; }
        public string TrackableName { get { return Trackable.Name; } }
        public Status CurrentStatus { get; private set; } = Status.NO_POSE;

        public void RegisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler) { handlers.Add(trackableEventHandler); }

        internal void Report(Status status)
        {
            Status previous = CurrentStatus;
            CurrentStatus = status;
            foreach (ITrackableEventHandler handler in handlers.ToArray()) handler.OnTrackableStateChanged(previous, status);
        }
    }

    public class TurnOffBehaviour : MonoBehaviour { }

    public class DataSet
    {
        internal readonly List<Trackable> trackables = new List<Trackable>();

        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            // Only the presence of the .dat file is checked and its contents are never read,
            // unlike Vuforia, which loads the target data from it.
            if (!File.Exists(path) || !File.Exists(Path.ChangeExtension(path, ".dat"))) return false;
            try
            {
                foreach (XElement target in XDocument.Load(path).Descendants().Where(e => e.Name.LocalName.EndsWith("Target")))
                    if (target.Attribute("name") != null)
                        trackables.Add(new Trackable
                        {
                            Name = target.Attribute("name").Value,
                            size = target.Attribute("size")?.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                                .Max(v => float.Parse(v, CultureInfo.InvariantCulture)) ?? 1
                        });
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        public bool Contains(Trackable trackable) { return trackables.Contains(trackable); }
    }

    public class ObjectTracker
    {
        private readonly List<DataSet> active = new List<DataSet>();

        public DataSet CreateDataSet() { return new DataSet(); }
        public IEnumerable<DataSet> GetActiveDataSets() { return active.ToArray(); }
        /// <summary>
        /// No camera or tracking is started in this stub, and the call always reports success. Real
        /// tracking begins only when the Vuforia engine runs.
        /// </summary>
        public bool Start() { return true; }
        /// <summary>
        /// Stopping does nothing in this stub. Vuforia's ObjectTracker.Stop halts tracking.
        /// </summary>
        public void Stop() { }
        public bool DeactivateDataSet(DataSet dataSet) { return active.Remove(dataSet); }
        /// <summary>
        /// Nothing is destroyed and true comes back even for an active dataset, unlike Vuforia,
        /// where an active dataset must be deactivated before it can be destroyed.
        /// </summary>
        public bool DestroyDataSet(DataSet dataSet, bool destroyTrackables) { return true; }

        public bool ActivateDataSet(DataSet dataSet)
        {
            if (active.Contains(dataSet)) return false;
            active.Add(dataSet);
            foreach (Trackable trackable in dataSet.trackables)
            {
                var target = new GameObject();
                target.transform.localScale = Vector3.one * trackable.size;
                target.AddComponent<TrackableBehaviour>().Trackable = trackable;
            }
            return true;
        }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() { return UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>(); }

        public void DestroyTrackableBehavioursForTrackable(Trackable trackable, bool destroyGameObject)
        {
            foreach (TrackableBehaviour behaviour in GetTrackableBehaviours().Where(b => b.Trackable == trackable))
                UnityEngine.Object.Destroy(destroyGameObject ? (UnityEngine.Object)behaviour.gameObject : behaviour);
        }
    }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; private set; } = new TrackerManager();
        private readonly ObjectTracker tracker = new ObjectTracker();
        private readonly StateManager stateManager = new StateManager();

        public T GetTracker<T>() where T : class { return tracker as T; }
        public StateManager GetStateManager() { return stateManager; }
        internal static void Reset() { Instance = new TrackerManager(); }
    }

    public class VuforiaARController
    {
        public static VuforiaARController Instance { get; private set; } = new VuforiaARController();
        private readonly List<Action> startedCallbacks = new List<Action>();
        private readonly List<Action<bool>> pauseCallbacks = new List<Action<bool>>();
        private bool started;

        public void RegisterVuforiaStartedCallback(Action callback)
        {
            startedCallbacks.Add(callback);
            if (started) callback();
        }

        public void RegisterOnPauseCallback(Action<bool> callback) { pauseCallbacks.Add(callback); }

        internal void StartCamera()
        {
            started = true;
            foreach (Action callback in startedCallbacks.ToArray()) callback();
        }

        internal void Pause(bool paused)
        {
            foreach (Action<bool> callback in pauseCallbacks.ToArray()) callback(paused);
        }

        internal static void Reset() { Instance = new VuforiaARController(); }
    }

    public static class VuforiaUnity
    {
        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
        public enum VuforiaHint { HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, HINT_MAX_SIMULTANEOUS_OBJECT_TARGETS }

        public static readonly Dictionary<VuforiaHint, int> hints = new Dictionary<VuforiaHint, int>();

        public static bool SetHint(VuforiaHint hint, int value)
        {
            hints[hint] = value;
            return true;
        }

        internal static void Reset() { hints.Clear(); }
    }

    public class VuforiaConfiguration
    {
        public class GenericVuforiaConfiguration
        {
            public int MaxSimultaneousImageTargets { get; set; } = 4;
        }

        public static VuforiaConfiguration Instance { get; private set; } = new VuforiaConfiguration();
        public GenericVuforiaConfiguration Vuforia { get; } = new GenericVuforiaConfiguration();
        internal static void Reset() { Instance = new VuforiaConfiguration(); }
    }

    public class CameraDevice
    {
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }

        public static CameraDevice Instance { get; private set; } = new CameraDevice();
        public FocusMode focusMode { get; private set; }

        public bool SetFocusMode(FocusMode mode)
        {
            focusMode = mode;
            return true;
        }

        internal static void Reset() { Instance = new CameraDevice(); }
    }
}
