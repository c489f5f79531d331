/*
 * Stand-in for the Unity player loop: the life cycle of MonoBehaviours (Awake, OnEnable, Start,
 * FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), coroutines with simulated time,
 * end-of-frame destruction, scene loads and Instantiate. Time, YieldInstruction, WaitForSeconds,
 * WaitForEndOfFrame and Coroutine stand in for their UnityEngine namesakes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double waitUntil;
        internal int yieldFrame;
        internal bool yieldAtEnd, done;
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        /// <summary>
        /// Fixed at 0.02 seconds on every frame in this stub, unlike Unity, where it is the
        /// measured length of the last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.DeltaTime; } }
    }

    internal static class Engine
    {
        internal const float DeltaTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int suspend, frame;
        internal static double time;
        internal static string pendingScene;
        private static bool endPass;

        internal static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
            }
            objects.Clear();
            startQueue.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            suspend = frame = 0;
            time = 0;
            pendingScene = null;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static GameObject[] SceneObjects() { return objects.Where(go => !go.m_destroyed).ToArray(); }

        private static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform) list.Add(child.gameObject);
            return list;
        }

        internal static object Call(MonoBehaviour mb, string message)
        {
            var key = (mb.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = mb.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null) return null;
            try
            {
                return method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_awake || suspend > 0) return;
            mb.m_awake = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb.m_destroyed) Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            Call(mb, "OnEnable");
            if (mb.m_started || mb.m_startQueued) return;
            mb.m_startQueued = true;
            startQueue.Add(mb);
        }

        // Awake and OnEnable for every active component that has not had them, in creation order:
        // what Unity does once a scene or an instantiated hierarchy has been read in.
        internal static void AwakenPending()
        {
            if (suspend > 0) return;
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.m_components.ToArray())
                    if (go.activeInHierarchy) Awaken(c);
        }

        internal static void ChangeActivation(GameObject go, Action change)
        {
            if (suspend > 0)
            {
                change();
                return;
            }
            List<GameObject> tree = Subtree(go);
            bool[] was = tree.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                if (was[i] == tree[i].activeInHierarchy) continue;
                foreach (MonoBehaviour mb in tree[i].m_components.OfType<MonoBehaviour>().ToArray())
                {
                    if (was[i])
                    {
                        if (mb.m_awake && mb.enabled) Call(mb, "OnDisable");
                        StopCoroutines(mb, null);
                    }
                    else if (!mb.m_awake) Awaken(mb);
                    else if (mb.enabled) Enable(mb);
                }
            }
        }

        internal static void Frame()
        {
            frame++;
            time += DeltaTime;
            for (int guard = 0; startQueue.Count > 0 && guard < 100; guard++)
            {
                MonoBehaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.m_startQueued = false;
                    if (mb.m_destroyed || !mb.isActiveAndEnabled || mb.m_started) continue;
                    mb.m_started = true;
                    if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
                }
            }
            // Exactly one FixedUpdate runs per frame here, while Unity runs it zero or several
            // times, as many fixed steps as fit into the elapsed time.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            RunCoroutines(false);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            Object[] dying = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in dying) DestroyNow(o);
            if (pendingScene != null) LoadScene();
            Input.EndFrame();
        }

        private static void Broadcast(string message)
        {
            foreach (GameObject go in SceneObjects())
                foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToArray())
                    if (mb.m_started && !mb.m_destroyed && mb.isActiveAndEnabled) Call(mb, message);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            // A method name makes this call do nothing in this stub, whereas Unity's StopCoroutine
            // with a name stops the coroutines started under that name; only a null name stops all
            // of the owner's coroutines.
            if (methodName != null) return;
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        private static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return;
            }
            object yielded = c.routine.Current;
            if (yielded is IEnumerator nested) yielded = StartCoroutine(c.owner, nested);
            c.wait = yielded;
            c.yieldFrame = frame;
            c.yieldAtEnd = endPass;
            if (yielded is WaitForSeconds w) c.waitUntil = time + w.m_Seconds - 1e-6;
        }

        private static bool Ready(Coroutine c)
        {
            if (c.wait is WaitForEndOfFrame) return endPass && (frame > c.yieldFrame || !c.yieldAtEnd);
            if (endPass || frame <= c.yieldFrame) return false;
            if (c.wait is WaitForSeconds) return time >= c.waitUntil;
            if (c.wait is Coroutine child) return child.done;
            return true;
        }

        private static void RunCoroutines(bool atEnd)
        {
            endPass = atEnd;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.m_destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            endPass = false;
        }

        internal static void ScheduleDestroy(Object o)
        {
            if (!Object.IsNull(o) && !destroyQueue.Contains(o)) destroyQueue.Add(o);
        }

        /// <summary>
        /// A Transform falls to the last branch and is only marked destroyed, unlike Unity, which
        /// refuses Destroy on a Transform with an error and leaves it in place.
        /// </summary>
        private static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.m_components.ToArray()) DestroyComponent(c);
                go.transform.Detach();
                go.m_destroyed = true;
                objects.Remove(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.m_components.Remove(c);
            }
            else o.m_destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.m_awake)
            {
                if (mb.isActiveAndEnabled) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
                StopCoroutines(mb, null);
            }
            c.m_destroyed = true;
        }

        private static void LoadScene()
        {
            string scene = pendingScene;
            pendingScene = null;
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.m_dontDestroy && !go.m_isAsset) DestroyNow(go);
            SceneManagement.SceneManager.Loaded(scene);
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            suspend++;
            try
            {
                GameObject clone = CloneTree(source, null, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component && !(pair.Key is Transform)) Remap(pair.Value, map);
            }
            finally
            {
                suspend--;
            }
            AwakenPending();
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { tag = source.tag };
            clone.m_activeSelf = source.m_activeSelf;
            if (source.transform is RectTransform) clone.AddComponent<RectTransform>();
            clone.transform.CopyLocal(source.transform);
            if (parent != null) clone.transform.SetParent(parent, false);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.m_components.Skip(1))
            {
                Component copy = (Component)c.ShallowCopy();
                if (copy is MonoBehaviour mb) mb.m_awake = mb.m_startQueued = mb.m_started = false;
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform) CloneTree(child.gameObject, clone.transform, map);
            return clone;
        }

        private static void Remap(Object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized) continue;
                    object value = f.GetValue(target);
                    object copy = RemapValue(value, map);
                    if (!ReferenceEquals(value, copy)) f.SetValue(target, copy);
                }
        }

        internal static object RemapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case UnityEventBase e:
                    return e.Copy(map);
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++) array.SetValue(RemapValue(array.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(RemapValue(item, map));
                    return copy;
                default:
                    return value;
            }
        }
    }
}
