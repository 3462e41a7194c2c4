// Stand-in for Unity's engine loop, which cannot run here: scenes made by registered builders, the
// messages called by name in Unity's order, coroutines, time and scene loading. The host (the
// example or a test) registers the scenes, loads one and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static string activeScene = "";
        internal static AsyncOperation pending;
        static bool loading;
        static int frame;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float until;
            public int frame;
        }

        internal static IEnumerable<T> Live<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        // the old scene's objects are disabled and destroyed, then the builder makes the new one
        public static void Load(string name)
        {
            foreach (GameObject o in objects)
            {
                o.components.OfType<MonoBehaviour>().ToList().ForEach(Disable);
            }
            foreach (GameObject o in objects)
            {
                // Objects destroyed here get no OnDestroy message, unlike Unity, which sends one.
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            routines.Clear();
            Physics.contacts.Clear();
            activeScene = name;
            loading = true;
            // A name with no registered builder leaves an empty scene here, unlike Unity, which
            // reports an error and keeps the current scene.
            if (scenes.TryGetValue(name, out Action build))
            {
                build();
            }
            loading = false;
            foreach (GameObject o in objects.Where(o => o.transform.parent == null && o.activeSelf).ToList())
            {
                Activate(o, true);
            }
        }

        internal static void Activate(GameObject o, bool on)
        {
            if (loading)
            {
                return;
            }
            foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList())
            {
                if (!on)
                {
                    Disable(b);
                    continue;
                }
                if (!b.awokenByEngine)
                {
                    b.awokenByEngine = true;
                    Send(b, "Awake");
                }
                if (!b.enabledByEngine && o.activeInHierarchy)
                {
                    b.enabledByEngine = true;
                    Send(b, "OnEnable");
                }
            }
            foreach (Transform child in o.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Activate(child.gameObject, on);
                }
            }
        }

        static void Disable(MonoBehaviour b)
        {
            if (b.enabledByEngine)
            {
                b.enabledByEngine = false;
                Send(b, "OnDisable");
            }
        }

        // a message goes to a method of that name, private ones too, if the script has one
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            (Type, string) key = (b.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                methods[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }

        // Start goes once to each script not started yet; the other messages only to started ones
        static void SendAll(string message)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
            {
                if (message == "Start" && !b.startedByEngine && b.enabledByEngine)
                {
                    b.startedByEngine = true;
                    Send(b, message);
                }
                else if (message != "Start" && b.startedByEngine && b.enabledByEngine)
                {
                    Send(b, message);
                }
            }
        }

        public static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine routine = new Routine { owner = owner, steps = steps };
            if (Advance(routine))
            {
                routines.Add(routine);
            }
        }

        static bool Advance(Routine routine)
        {
            if (!routine.steps.MoveNext())
            {
                return false;
            }
            routine.frame = frame;
            routine.until = routine.steps.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            return true;
        }

        // one frame: Start, FixedUpdate and physics, Update, coroutines, LateUpdate
        public static void Frame()
        {
            frame++;
            // Every frame lasts a fixed 0.02 s scaled by timeScale here, unlike Unity, where
            // deltaTime is the measured time of the last frame.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            if (pending != null)
            {
                AsyncOperation load = pending;
                pending = null;
                Load(load.sceneName);
                load.isDone = true;
            }
            SendAll("Start");
            // FixedUpdate runs exactly once a frame here, with the frame's deltaTime. Unity runs
            // it on its own fixed step, which can be zero or several times a frame.
            SendAll("FixedUpdate");
            Physics.Step(Time.deltaTime);
            SendAll("Update");
            foreach (Routine routine in routines.ToList())
            {
                if (!routine.owner.enabledByEngine || routine.owner.destroyed)
                {
                    routines.Remove(routine);
                }
                else if (routine.frame < frame && Time.time >= routine.until && !Advance(routine))
                {
                    routines.Remove(routine);
                }
            }
            SendAll("LateUpdate");
            Input.keysReleased.Clear();
            Input.touches = new Touch[0];
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - FrameTime / 2; t += FrameTime)
            {
                Frame();
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1;
    }

    // one instance may be shared (Names.waitOneSec): the engine keeps the waiting state, not this
    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
        /// <summary>
        /// Loads at once here, unlike Unity, where LoadScene finishes at the start of the next
        /// frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.pending = new AsyncOperation { sceneName = sceneName };
    }
}

namespace UnityEngine
{
    // a scene load asked for now is done at the start of the next frame
    public class AsyncOperation
    {
        internal string sceneName;
        public bool isDone { get; internal set; }
    }
}
