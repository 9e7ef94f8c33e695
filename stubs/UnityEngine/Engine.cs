// Stand-in for the engine's player loop: scenes, frames, messages, coroutines and destruction, with
// the small API the host program uses to drive it (register scenes, run frames, set the input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum LogType { Error, Log, Exception }

    public static class Engine
    {
        // Objects made while this is set are assets (prefabs): outside every scene, kept across loads.
        public static bool AssetMode;
        public static Touch[] Touches = new Touch[0];
        public static string TypedText;
        public static readonly List<KeyValuePair<Rect, string>> Labels = new List<KeyValuePair<Rect, string>>();
        public static event Action<LogType, string> Logged;
        public static event Action<string> UrlOpened;

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Action> posted = new List<Action>();
        static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly List<Component> toWake = new List<Component>();
        static readonly Dictionary<int, string> layerNames = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" }
        };
        static int? pendingLoad;
        static bool loading;
        static float fixedLeft;

        internal static float time, deltaTime, fixedDeltaTime = 0.02f, timeScale = 1, realtime, levelStart;
        internal static bool inFixedStep;
        internal static int frameCount, loadedLevel = -1;
        internal static int screenWidth = 800, screenHeight = 480;

        public static string LoadedSceneName
        {
            get { return scenes.ContainsKey(loadedLevel) ? scenes[loadedLevel].Key : string.Empty; }
        }

        public static IEnumerable<GameObject> SceneObjects
        {
            get { return sceneObjects.Where(g => !g.destroyed).ToList(); }
        }

        public static void RegisterScene(int index, string name, Action build)
        {
            scenes[index] = new KeyValuePair<string, Action>(name, build);
        }

        public static void NameLayer(int layer, string name)
        {
            layerNames[layer] = name;
        }

        internal static int LayerOf(string name)
        {
            foreach (var pair in layerNames)
                if (pair.Value == name)
                    return pair.Key;
            return -1;
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
        }

        // One frame of the given length: load, Start, fixed steps, Update, coroutines, animation,
        // LateUpdate, OnGUI, visibility, and the destruction asked for during the frame.
        public static void Frame(float seconds)
        {
            frameCount++;
            realtime += seconds;
            if (pendingLoad.HasValue)
                LoadNow(pendingLoad.Value);
            RunStarts();
            float scaled = seconds * timeScale;
            fixedLeft += scaled;
            float frameTime = time + scaled;
            // Nothing limits the number of steps one frame can run here. Unity instead caps the
            // time a frame can add with Time.maximumDeltaTime, a third of a second by default.
            // Here a 1-second frame at timeScale 1 runs 50 steps of 0.02.
            while (fixedDeltaTime > 0 && fixedLeft >= fixedDeltaTime * 0.999f)
            {
                fixedLeft -= fixedDeltaTime;
                time = Math.Min(time + fixedDeltaTime, frameTime);
                inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics.Step();
                inFixedStep = false;
            }
            time = frameTime;
            deltaTime = scaled;
            var calls = posted.ToList();
            posted.Clear();
            foreach (var call in calls)
                Guard(call);
            Broadcast("Update");
            RunCoroutines();
            foreach (Animation a in FindComponents(typeof(Animation)))
                if (a.enabled)
                    a.Advance(deltaTime);
            Broadcast("LateUpdate");
            Labels.Clear();
            // OnGUI is sent once per frame here, unlike Unity, which calls it at least twice a
            // frame, for the layout and repaint events, and again for each input event.
            Broadcast("OnGUI");
            TypedText = null;
            Renderer.UpdateVisibility();
            DestroyQueued();
            Touches = new Touch[0];
        }

        internal static void Post(Action call)
        {
            posted.Add(call);
        }

        internal static void RequestLoad(int index)
        {
            if (!scenes.ContainsKey(index))
                Log(LogType.Error, "Level " + index + " couldn't be loaded because it has not been added to the build settings.");
            else
                pendingLoad = index;
        }

        internal static void RequestLoad(string name)
        {
            foreach (var pair in scenes)
                if (pair.Value.Key == name)
                {
                    pendingLoad = pair.Key;
                    return;
                }
            Log(LogType.Error, "Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
        }

        static void LoadNow(int index)
        {
            pendingLoad = null;
            foreach (var g in sceneObjects.ToList())
                if (!g.destroyed && g.transform.parent == null)
                    DestroyNow(g);
            sceneObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Physics.Clear();
            loadedLevel = index;
            levelStart = time;
            loading = true;
            try
            {
                scenes[index].Value();
            }
            finally
            {
                loading = false;
            }
            var wake = toWake.ToList();
            toWake.Clear();
            foreach (var c in wake)
                if (!c.destroyed && c.gameObject.activeInHierarchy && !IsAwake(c))
                    Wake(c);
        }

        static bool IsAwake(Component c)
        {
            return !(c is Behaviour) || ((Behaviour)c).awake;
        }

        internal static void Join(GameObject g)
        {
            g.inScene = true;
            sceneObjects.Add(g);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour)
                behaviours.Add((MonoBehaviour)c);
            if (loading)
                toWake.Add(c);
            else if (c.gameObject.activeInHierarchy)
                Wake(c);
        }

        internal static void JoinTree(GameObject root)
        {
            var components = root.transform.SelfAndDescendants().SelectMany(t => t.gameObject.components).ToList();
            foreach (var c in components)
                if (c is MonoBehaviour)
                    behaviours.Add((MonoBehaviour)c);
            foreach (var c in components)
            {
                if (loading)
                    toWake.Add(c);
                else if (!c.destroyed && c.gameObject.activeInHierarchy && !IsAwake(c))
                    Wake(c);
            }
        }

        static void Wake(Component c)
        {
            var particles = c as ParticleSystem;
            if (particles != null && particles.playOnAwake)
                particles.Play();
            var b = c as Behaviour;
            if (b == null)
                return;
            b.awake = true;
            if (b is MonoBehaviour)
            {
                Send(b, "Awake");
                if (b.enabled && !b.destroyed)
                    Send(b, "OnEnable");
            }
        }

        // Awake or OnEnable for what the change made active, OnDisable for what it made inactive.
        internal static void ChangeActivity(GameObject g, Action change)
        {
            if (!g.inScene || loading)
            {
                change();
                return;
            }
            var objects = g.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
            var before = objects.Select(o => o.activeInHierarchy).ToList();
            change();
            for (int i = 0; i < objects.Count; i++)
            {
                bool now = objects[i].activeInHierarchy;
                if (now == before[i])
                    continue;
                foreach (var particles in objects[i].components.OfType<ParticleSystem>())
                    if (!now)
                        particles.Stop();
                    else if (particles.playOnAwake)
                        particles.Play();
                foreach (var b in objects[i].components.OfType<Behaviour>().ToList())
                {
                    if (now && !b.awake)
                        Wake(b);
                    else if (now && b.enabled && b is MonoBehaviour)
                        Send(b, "OnEnable");
                    else if (!now && b.awake && b.enabled && b is MonoBehaviour)
                    {
                        Send(b, "OnDisable");
                        StopCoroutines((MonoBehaviour)b, null);
                    }
                }
            }
        }

        internal static IEnumerable<Component> FindComponents(Type type)
        {
            foreach (var g in sceneObjects)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.components)
                        if (!c.destroyed && type.IsInstanceOfType(c))
                            yield return c;
        }

        static void RunStarts()
        {
            while (true)
            {
                var pending = behaviours.Where(b => !b.started && b.awake && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy).ToList();
                if (pending.Count == 0)
                    return;
                foreach (var b in pending)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var b in behaviours.ToList())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                    Send(b, message);
        }

        internal static void SendToObject(GameObject g, string message, params object[] args)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed)
                    Send(b, message, args);
        }

        internal static MethodInfo FindMethod(Type type, string name, int arguments)
        {
            string key = type.FullName + "." + name + "/" + arguments;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
                return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arguments);
            methods[key] = found;
            return found;
        }

        // Calls the message on the behaviour; an exception is logged and the frame goes on.
        internal static void Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour))
                return;
            var method = FindMethod(c.GetType(), message, args.Length);
            if (method == null)
                return;
            try
            {
                // A message method that returns IEnumerator only has its iterator made here, so
                // none of its body runs. Unity instead starts a Start written that way as a
                // coroutine.
                method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        internal static void Guard(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        internal static void Log(LogType type, string message)
        {
            var handler = Logged;
            if (handler != null)
                handler(type, message);
        }

        internal static void LogException(Exception e)
        {
            Log(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void OpenUrl(string url)
        {
            var handler = UrlOpened;
            if (handler != null)
                handler(url);
        }

        /// <summary>
        /// A coroutine can start here on an inactive object. It runs to its first yield, and the
        /// next RunCoroutines ends it. Unity refuses the start and logs an error when the game
        /// object is inactive.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                LogException(e);
                return;
            }
            co.waitFor = co.routine.Current;
            co.waitFrame = frameCount;
            var wait = co.waitFor as WaitForSeconds;
            if (wait != null)
                co.waitUntil = time + wait.seconds;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)owner && (name == null || co.methodName == name))
                    co.done = true;
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done)
                    continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                // Every yielded value but WaitForSeconds waits exactly one frame here, including a
                // Coroutine, WaitForFixedUpdate and WaitForEndOfFrame. In Unity, yielding a
                // coroutine waits until it finishes, and the other two resume after the next fixed
                // step or at the end of the frame.
                bool ready = co.waitFor is WaitForSeconds ? time >= co.waitUntil : frameCount > co.waitFrame;
                if (ready)
                    Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                var queue = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var o in queue)
                {
                    if (o.destroyed)
                        continue;
                    if (o is GameObject)
                        DestroyNow((GameObject)o);
                    else if (o is Component)
                        DestroyComponent((Component)o);
                }
            }
            sceneObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void DestroyNow(GameObject g)
        {
            var objects = g.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
            foreach (var o in objects)
                foreach (var b in o.components.OfType<MonoBehaviour>().ToList())
                    Farewell(b, o.activeInHierarchy);
            g.transform.Detach();
            foreach (var o in objects)
            {
                o.destroyed = true;
                foreach (var c in o.components)
                    c.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour)
                Farewell((MonoBehaviour)c, c.gameObject.activeInHierarchy);
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        static void Farewell(MonoBehaviour b, bool active)
        {
            if (!b.awake || b.destroyed)
                return;
            if (active && b.enabled)
                Send(b, "OnDisable");
            Send(b, "OnDestroy");
            StopCoroutines(b, null);
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.inFixedStep ? Engine.fixedDeltaTime : Engine.deltaTime; } }
        public static float fixedDeltaTime { get { return Engine.fixedDeltaTime; } set { Engine.fixedDeltaTime = value; } }
        public static float time { get { return Engine.time; } }
        public static float timeSinceLevelLoad { get { return Engine.time - Engine.levelStart; } }
        public static float realtimeSinceStartup { get { return Engine.realtime; } }
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = Math.Max(0, value); } }
    }

    public static class Application
    {
        public static int loadedLevel { get { return Engine.loadedLevel; } }

        // Takes effect at the end of the frame.
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        public static void LoadLevel(string name) { Engine.RequestLoad(name); }

        // No browser here: the address goes to the host's output.
        public static void OpenURL(string url) { Engine.OpenUrl(url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(LogType.Log, message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Engine.Log(LogType.Error, message == null ? "Null" : message.ToString()); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 800 by 480 here, unlike Unity, which reports the device's current resolution.
        /// </summary>
        public static int width { get { return Engine.screenWidth; } }
        public static int height { get { return Engine.screenHeight; } }
        /// <summary>
        /// Only stored here, starting at 0, and nothing follows it, unlike Unity, where NeverSleep
        /// keeps the device's screen from dimming.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        readonly int id;
        readonly Vector2 place;
        readonly TouchPhase touchPhase;

        public Touch(int fingerId, Vector2 position, TouchPhase phase) { id = fingerId; place = position; touchPhase = phase; }

        public int fingerId { get { return id; } }
        public Vector2 position { get { return place; } }
        public TouchPhase phase { get { return touchPhase; } }
    }

    public static class Input
    {
        // The device's gravity in g, which the host sets: level, lying face up, unless it is tilted.
        public static Vector3 acceleration = new Vector3(0, 0, -1);

        public static Touch[] touches { get { return (Touch[])Engine.Touches.Clone(); } }
        public static int touchCount { get { return Engine.Touches.Length; } }
        // A phone has no mouse: no button is ever down.
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        /// <summary>
        /// These three always answer false here, even while Engine.Touches holds touches. On a
        /// touch device, Unity by default reports the first touch through the mouse calls.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public static class WWW
    {
        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) { return Engine.LayerOf(layerName); }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class HideInInspector : Attribute { }
}
