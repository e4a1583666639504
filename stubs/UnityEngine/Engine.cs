// Stand-in for the Unity engine's player loop (UnityEngine): it calls the scripts' messages as Unity does
// (Awake, Start, FixedUpdate, Update, coroutines, Invoke, Destroy at the end of the frame with OnDestroy, scene loading,
// OnApplicationQuit) on a fixed 0.02 s frame. No renderer, physics or animation: the host (Engine's public
// part) builds the scenes, feeds input and collisions, and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly HashSet<string> pressed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double nextFrameAt, fixedAccumulator;
        static int holdAwake, frameCount;
        internal static int? pendingScene;
        internal static bool quitRequested;

        /// <summary>Builds the scene of that build index (the host's scenes).</summary>
        public static Action<int> SceneBuilder;
        /// <summary>Frames wait for the wall clock, as a running game does.</summary>
        public static bool RealTime = true;
        public static bool HasQuit { get; private set; }
        public static int SceneIndex { get; private set; } = -1;
        /// <summary>Exceptions thrown by the scripts and errors they logged.</summary>
        public static readonly List<string> Errors = new List<string>();
        public static IEnumerable<GameObject> SceneObjects => objects.Where(o => !o.IsAsset);

        /// <summary>Empties the world: no objects, time at zero, no input.</summary>
        public static void Reset()
        {
            foreach (GameObject o in objects.ToList()) DestroyNow(o);
            behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroys.Clear(); pressed.Clear(); axes.Clear(); Errors.Clear();
            SceneManager.Clear();
            Time.now = Time.unscaledNow = fixedAccumulator = 0;
            Time.timeScale = 1; Time.deltaTime = 0;
            frameCount = 0; pendingScene = null; quitRequested = HasQuit = false; SceneIndex = -1;
            nextFrameAt = clock.Elapsed.TotalSeconds;
        }

        /// <summary>Marks a host-built object as an asset (prefab): no messages, no look-ups; Instantiate gives live copies.</summary>
        public static GameObject Asset(GameObject go)
        {
            go.isAsset = true;
            return go;
        }

        /// <summary>Unloads the current scene (but what is kept on load), builds the new one, then Awake and sceneLoaded.</summary>
        public static void LoadScene(int buildIndex)
        {
            pendingScene = null;
            foreach (GameObject root in objects.Where(o => o.transform.parent is null && !o.keepOnLoad).ToList()) DestroyNow(root);
            SceneIndex = buildIndex;
            holdAwake++;
            try { SceneBuilder(buildIndex); }
            finally { holdAwake--; }
            foreach (GameObject root in objects.Where(o => o.transform.parent is null).ToList()) AwakeTree(root);
            SceneManager.RaiseLoaded(new Scene(buildIndex));
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !HasQuit; i--) Frame();
        }

        /// <summary>Holds a key or button down for one frame.</summary>
        public static void Press(string name)
        {
            pressed.Add(name);
            Frame();
        }

        public static void SetAxis(string name, float value) => axes[name] = value;

        /// <summary>Sends OnCollisionEnter to each component of the hit object.</summary>
        public static void Collide(GameObject hit, GameObject other, Vector3 point) => SendMessage(hit, "OnCollisionEnter", new Collision(other, point));

        /// <summary>One frame: Start of new scripts, the host's input, FixedUpdate, Update, coroutines, Invoke, then the end of the frame.</summary>
        public static void Frame(Action input = null)
        {
            if (HasQuit) return;
            if (RealTime)
            {
                double wait = nextFrameAt - clock.Elapsed.TotalSeconds;
                if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
                nextFrameAt = Math.Max(nextFrameAt, clock.Elapsed.TotalSeconds) + FrameTime;
            }
            frameCount++;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.now += Time.deltaTime;
            Time.unscaledNow += FrameTime;

            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (!b.awoken || b.started || !Runs(b)) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
            }
            Guard(input);
            for (fixedAccumulator += Time.deltaTime; fixedAccumulator >= FrameTime - 1e-6; fixedAccumulator -= FrameTime)
                Each("FixedUpdate");
            Each("Update");

            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (frameCount >= co.resumeFrame && Time.now >= co.resumeTime - 1e-5 && Time.unscaledNow >= co.resumeRealtime - 1e-5 && (co.waitFor == null || co.waitFor.done))
                    Step(co);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var due in invokes.Where(i => i.time <= Time.now + 1e-5).ToList())
            {
                invokes.Remove(due);
                if (due.owner) Call(due.owner, due.method);
            }

            foreach (var due in pendingDestroys.Where(d => d.time <= Time.now + 1e-5).ToList())
            {
                pendingDestroys.Remove(due);
                DestroyNow(due.obj);
            }
            pressed.Clear();
            if (pendingScene.HasValue) LoadScene(pendingScene.Value);
            if (quitRequested)
            {
                foreach (MonoBehaviour b in behaviours.Where(b => b.gameObject.InScene).ToList()) Call(b, "OnApplicationQuit");
                HasQuit = true;
            }
        }

        static bool Runs(MonoBehaviour b) => b.IsAlive && b.enabled && b.gameObject.InScene;

        static void Each(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.started && Runs(b)) Call(b, message);
        }

        static void Guard(Action action)
        {
            try { action?.Invoke(); }
            catch (Exception e) { Report(e); }
        }

        static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Errors.Add(e.ToString());
            Console.Error.WriteLine(e);
        }

        internal static void LogError(string message)
        {
            Errors.Add(message);
            Console.WriteLine(message);
        }

        static MethodInfo Find(Type type, string name, int maxParameters)
        {
            if (methods.TryGetValue((type, name, maxParameters), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= maxParameters);
            return methods[(type, name, maxParameters)] = found;
        }

        static object Call(MonoBehaviour b, string name)
        {
            try { return Find(b.GetType(), name, 0)?.Invoke(b, null); }
            catch (Exception e) { Report(e); return null; }
        }

        /// <summary>Calls the named method on every script of the object, with the value when the method takes one.</summary>
        internal static void SendMessage(GameObject go, string name, object value)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo method = Find(b.GetType(), name, 1);
                if (method == null) continue;
                try { method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { value }); }
                catch (Exception e) { Report(e); }
            }
        }

        /// <summary>Awake, once, for every script of an active scene object in this tree.</summary>
        internal static void AwakeTree(GameObject go)
        {
            if (holdAwake > 0 || !go.InScene) return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken || !b.IsAlive) continue;
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (Transform child in go.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                co.resumeFrame = frameCount + 1;
                co.resumeTime = co.resumeRealtime = 0;
                co.waitFor = null;
                // WaitForEndOfFrame is not handled here, so it resumes next frame; in Unity it
                // resumes at the end of the current frame.
                switch (top.Current)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case WaitForSeconds wait: co.resumeTime = Time.now + wait.seconds; break;
                    case WaitForSecondsRealtime wait: co.resumeRealtime = Time.unscaledNow + wait.seconds; break;
                    case Coroutine other: co.waitFor = other; break;
                }
                return;
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!(obj is null)) pendingDestroys.Add((obj, (float)Time.now + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // A Transform passed alone is skipped silently here; Unity refuses to destroy it and
            // logs an error.
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                go.transform.parent?.children.Remove(go.transform);
                foreach (Component c in go.components) Forget(c);
                objects.Remove(go);
            }
            else if (obj is Transform) return;
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go is null)) go.keepOnLoad = true;
        }

        /// <summary>Instantiate: copies the tree, its components and their serialized fields; references into the tree point to the copies.</summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject CloneTree(GameObject from, Transform under)
            {
                GameObject copy = new GameObject(from.name, from.transform.GetType()) { tag = from.tag, activeSelfValue = from.activeSelfValue };
                Transform t = copy.transform, source = from.transform;
                t.localPosition = source.localPosition; t.localRotation = source.localRotation; t.localScale = source.localScale;
                if (t is RectTransform rect && source is RectTransform sourceRect)
                {
                    rect.anchorMin = sourceRect.anchorMin; rect.anchorMax = sourceRect.anchorMax; rect.anchoredPosition = sourceRect.anchoredPosition;
                }
                if (under != null) t.Attach(under);
                map[from] = copy; map[source] = t;
                foreach (Component c in from.components.Skip(1))
                {
                    Component to = (Component)Activator.CreateInstance(c.GetType());
                    to.gameObjectValue = copy;
                    copy.components.Add(to);
                    if (to is MonoBehaviour b) behaviours.Add(b);
                    map[c] = to;
                    pairs.Add((c, to));
                }
                foreach (Transform child in source.children) CloneTree(child.gameObject, t);
                return copy;
            }

            holdAwake++;
            GameObject root;
            try
            {
                root = CloneTree(original, parent);
                root.name = original.name + "(Clone)";
                if (parent == null)
                {
                    root.transform.localPosition = original.transform.position;
                    root.transform.localRotation = original.transform.rotation;
                }
                foreach (var (from, to) in pairs)
                    foreach (FieldInfo field in SerializedFields(from.GetType()))
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
            finally { holdAwake--; }
            AwakeTree(root);
            return root;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                // UnityEvents get a fresh empty instance, which drops their persistent listeners;
                // Unity's Instantiate copies them.
                case UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) listCopy.Add(CopyValue(item, map));
                    return listCopy;
                case string _: return value;
            }
            Type type = value.GetType();
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) ? typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null) : value;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        yield return field;
        }

        /// <summary>As Unity's deserialisation leaves them: no null strings, arrays, lists or serializable class fields.</summary>
        internal static void InitSerializedFields(Component component)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                if (field.GetValue(component) != null) continue;
                Type type = field.FieldType;
                if (type == typeof(string)) field.SetValue(component, "");
                else if (type.IsArray) field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                    && (type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) && type.GetConstructor(Type.EmptyTypes) != null)
                    field.SetValue(component, Activator.CreateInstance(type));
            }
        }
    }

    public static class Time
    {
        internal static double now, unscaledNow;
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed and read-only here; Unity lets scripts set fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameTime;
        public static float time => (float)now;
    }

    public enum KeyCode { C }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.pressed.Contains(key.ToString());
        /// <summary>
        /// An unknown key name gives false here; Unity throws an ArgumentException.
        /// </summary>
        public static bool GetKeyDown(string name) => Engine.pressed.Contains(name);
        /// <summary>
        /// An undefined button gives false here; Unity throws an ArgumentException.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => Engine.pressed.Contains(buttonName);
        /// <summary>
        /// An axis the host never set gives 0 here; Unity throws for an axis missing from its input
        /// settings.
        /// </summary>
        public static float GetAxis(string axisName) => Engine.axes.TryGetValue(axisName, out float value) ? value : 0;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    /// <summary>Editor drawing: nothing is drawn in a build.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Application
    {
        /// <summary>The engine finishes the frame, sends OnApplicationQuit and stops.</summary>
        public static void Quit() => Engine.quitRequested = true;
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame;
        internal double resumeTime, resumeRealtime;
        internal Coroutine waitFor;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForEndOfFrame { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int buildIndex) { this.buildIndex = buildIndex; }
        public int buildIndex { get; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        internal static void Clear() => sceneLoaded = null;

        /// <summary>Loads the scene at the end of the current frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}
