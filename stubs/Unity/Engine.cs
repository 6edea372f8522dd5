// Stand-in for the Unity engine's player loop: scenes, messages (Awake, OnEnable, Start, Update, OnDestroy,
// OnApplicationPause), frames, time, coroutines, Application, SceneManager and Debug. Engine is the part the
// example drives, as Unity's player would: it registers the scene builders, runs the frames and sends the
// pause messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each frame advances time by exactly this step, however long it really takes, so a
        /// 2-second Wait runs about 60 frames. Unity measures real elapsed time instead.
        /// </summary>
        const float FrameTime = 1f / 30;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool building;
        internal static int frameCount;
        internal static string pendingScene;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        /// <summary>Every live object, in creation order.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects; } }

        public static bool QuitRequested { get; internal set; }

        /// <summary>A scene is built by the builder registered under its name.</summary>
        public static void RegisterScene(string name, Action builder)
        {
            scenes[name] = builder;
        }

        /// <summary>Starts the game anew: nothing of an earlier run is left but what PlayerPrefs saved.</summary>
        public static void Boot()
        {
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null) DestroyTree(go);
            coroutines.Clear();
            MovementEffects.Timing.KillAll();
            Time.time = 0;
            frameCount = 0;
            pendingScene = null;
            QuitRequested = false;
            PlayerPrefs.Load();
        }

        /// <summary>The game ends: every object is destroyed and PlayerPrefs are saved.</summary>
        public static void Shutdown()
        {
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null) DestroyTree(go);
            PlayerPrefs.Save();
        }

        public static void RunFrame()
        {
            Time.deltaTime = Time.unscaledDeltaTime = FrameTime;
            Time.time += FrameTime;
            frameCount++;
            var behaviours = objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
            foreach (var mb in behaviours)
            {
                if (mb.awoken && !mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            foreach (var mb in behaviours)
                if (mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            foreach (var c in coroutines.ToArray())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (frameCount > c.frame && Time.time >= c.resumeAt)
                {
                    var www = c.routine.Current as WWW;
                    // A coroutine waiting on a WWW blocks the whole frame here until the request
                    // ends. Unity instead keeps running frames and resumes the coroutine once the
                    // download is done.
                    if (www != null) www.Wait();
                    if (!Step(c)) coroutines.Remove(c);
                }
            }
            MovementEffects.Timing.Resume();
            if (pendingScene != null) Load(pendingScene);
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void Pause(bool paused)
        {
            foreach (var mb in objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray())
                if (mb.awoken) Send(mb, "OnApplicationPause", paused);
        }

        static void Load(string name)
        {
            pendingScene = null;
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' is not registered");
                return;
            }
            MovementEffects.Timing.KillAll();
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null && !go.kept) DestroyTree(go);
            building = true;
            try { build(); }
            finally { building = false; }
            // All objects are built and their fields set before the first is woken, in creation order.
            foreach (var go in objects.ToArray())
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.awoken && go.activeInHierarchy) WakeBehaviour(mb);
        }

        internal static void Wake(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray()) WakeBehaviour(mb);
            foreach (var child in go.transform.children.ToArray()) Wake(child.gameObject);
        }

        internal static void WakeBehaviour(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.isActiveAndEnabled) Send(mb, "OnEnable");
        }

        internal static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var mb in go.components.OfType<MonoBehaviour>())
                if (mb.awoken) Send(mb, "OnDestroy");
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            go.transform.parent = null;
            objects.Remove(go);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false));
        }

        /// <summary>Sends a message found by name and argument types, private or public, as Unity does.</summary>
        static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            var types = args.Select(a => a.GetType()).ToArray();
            string key = mb.GetType().FullName + "." + message + "/" + types.Length;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
                messages[key] = method = mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
            if (method == null) return;
            try { method.Invoke(mb, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        /// <summary>An exception in a script is logged and the game goes on, as in Unity.</summary>
        internal static void Report(Exception e)
        {
            Debug.LogError(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            if (Step(c)) coroutines.Add(c);
            return c;
        }

        static bool Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Report(e);
                return false;
            }
            var wait = c.routine.Current as WaitForSeconds;
            c.frame = frameCount;
            c.resumeAt = Time.time + (wait != null ? wait.seconds : 0);
            return true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, LinuxPlayer }

    public enum SystemLanguage { English, German, Hungarian, Portuguese, Spanish, Unknown }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            // Any system other than Windows, macOS included, reports LinuxPlayer here, whereas
            // Unity reports the platform it actually runs on.
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>The machine's language setting (LANG, as "de_DE.UTF-8").</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only the first two letters of LANG count. They are matched by position in the
                // array, which has to stay in the order of the enum's first five values. Anything
                // else, an unset LANG included, gives Unknown, whereas Unity knows many more
                // languages.
                string lang = (Environment.GetEnvironmentVariable("LANG") ?? string.Empty) + "  ";
                int i = Array.IndexOf(new[] { "en", "de", "hu", "pt", "es" }, lang.Substring(0, 2));
                return i < 0 ? SystemLanguage.Unknown : (SystemLanguage)i;
            }
        }

        public static void Quit()
        {
            // Only raises the flag that Player.Wait and Program's loop check, whereas Unity's
            // built player closes the application.
            Engine.QuitRequested = true;
        }

        /// <summary>No browser is rebuilt: the address is printed.</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("open url: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("log: " + message); }

        public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }

        public static void LogError(object message) { Console.WriteLine("error: " + message); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is loaded at the end of the frame: every object not kept by DontDestroyOnLoad goes.</summary>
        public static void LoadSceneAsync(string sceneName)
        {
            // Returns nothing, whereas Unity's version returns an AsyncOperation. A second call
            // before the frame ends replaces the first scene name.
            Engine.pendingScene = sceneName;
        }
    }
}
