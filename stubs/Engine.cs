// Plain stand-in for Unity's player loop, coroutines, Time, Application, Screen and Debug (and the
// UnityEngine.SceneManagement and UnityEngine.Networking namespaces), written from the game's
// callers. Engine itself is not Unity API: it is the control the host and the tests use to run
// frames, clear the scene and pass on contacts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Every live (not destroyed) GameObject, active or not.
        /// </summary>
        public static IEnumerable<GameObject> Objects => objects.ToArray();

        /// <summary>
        /// One frame: Start for new behaviours, Update, coroutines, LateUpdate, then rigidbodies and
        /// navigation agents move.
        /// </summary>
        public static void Frame()
        {
            frame++;
            Input.BeginFrame();
            components.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
            var list = new List<MonoBehaviour>();
            foreach (Component c in components) if (c is MonoBehaviour m && m.live) list.Add(m);
            foreach (MonoBehaviour m in list) if (m.live && !m.started) { m.started = true; Send(m, "Start"); }
            foreach (MonoBehaviour m in list) if (m.live && m.started) Send(m, "Update");
            foreach (Coroutine co in coroutines.ToArray()) co.Tick();
            foreach (MonoBehaviour m in list) if (m.live && m.started) Send(m, "LateUpdate");
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed || !c.gameObject.activeInHierarchy) continue;
                if (c is Rigidbody rb)
                {
                    rb.velocity *= Math.Max(0f, 1f - rb.drag * FrameTime);
                    rb.transform.position += rb.velocity * FrameTime;
                }
                else if (c is NavMeshAgent agent && agent.enabled)
                {
                    agent.Move(FrameTime);
                }
            }
            Input.EndFrame();
        }

        public static void Run(float _seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(_seconds / FrameTime - 1e-3));
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>
        /// An empty new scene: every object destroyed, coroutines dropped, Input and the opened
        /// address reset.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) Object.Destroy(go);
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            Input.Reset();
            frame = 0;
            Application.openedURL = null;
        }

        /// <summary>
        /// OnCollisionEnter to the behaviours of both; each Collision names the other object.
        /// </summary>
        public static void Collide(GameObject _a, GameObject _b)
        {
            Deliver(_a, "OnCollisionEnter", new Collision(_b));
            Deliver(_b, "OnCollisionEnter", new Collision(_a));
        }

        /// <summary>
        /// OnTriggerEnter to the behaviours of both with the other's Collider (skipped when it has none).
        /// </summary>
        public static void Trigger(GameObject _a, GameObject _b)
        {
            Collider ca = _a.GetComponent<Collider>(), cb = _b.GetComponent<Collider>();
            if (cb != null) Deliver(_a, "OnTriggerEnter", cb);
            if (ca != null) Deliver(_b, "OnTriggerEnter", ca);
        }

        /// <summary>
        /// Calls the message on every behaviour of an active object that has it (OnApplicationPause).
        /// </summary>
        public static void SendMessageToAll(string _message, object _arg)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour m && !m.destroyed && m.gameObject.activeInHierarchy) Send(m, _message, _arg);
            }
        }

        static void Deliver(GameObject _go, string _message, object _arg)
        {
            if (!_go.activeInHierarchy) return;
            foreach (Component c in _go.components.ToArray()) if (c is MonoBehaviour m && !m.destroyed) Send(m, _message, _arg);
        }

        /// <summary>
        /// Awake when the object is first active, then OnEnable/OnDisable as its active-and-enabled
        /// state changes; coroutines stop while the object is inactive.
        /// </summary>
        internal static void UpdateState(Behaviour _b)
        {
            if (_b.destroyed) return;
            if (_b.gameObject.activeInHierarchy && !_b.removed && !_b.awoken)
            {
                _b.awoken = true;
                Send(_b, "Awake");
                if (_b.destroyed) return;
            }
            bool goActive = _b.gameObject.activeInHierarchy && !_b.removed;
            bool live = goActive && _b.on;
            if (live != _b.live)
            {
                _b.live = live;
                Send(_b, live ? "OnEnable" : "OnDisable");
            }
            if (!goActive && _b is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        /// <summary>
        /// Calls a message method found by name (any access, inherited too); an IEnumerator result runs
        /// as a coroutine; an exception is logged and play goes on.
        /// </summary>
        internal static void Send(Behaviour _b, string _name, object _arg = null)
        {
            Type type = _b.GetType();
            if (!messages.TryGetValue((type, _name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(Behaviour); t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == _name) { method = mi; break; }
                    }
                }
                messages[(type, _name)] = method;
            }
            if (method == null) return;
            try
            {
                object result = method.Invoke(_b, method.GetParameters().Length == 0 ? null : new[] { _arg });
                if (result is IEnumerator routine && _b is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Report(e is TargetInvocationException t ? t.InnerException : e);
            }
        }

        internal static void Report(Exception _e)
        {
            string top = _e.StackTrace?.Split('\n')[0].Trim();
            Debug.LogError(_e.GetType().Name + ": " + _e.Message + (top == null ? "" : "\n  " + top));
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float _seconds) { seconds = _seconds; }
    }

    /// <summary>
    /// A running routine. null (or anything unknown) waits a frame, WaitForSeconds counts down
    /// deltaTime, a nested Coroutine or IEnumerator must finish first.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        Coroutine child, waiter;
        float wait;
        int stepFrame = -1;

        internal Coroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            owner = _owner;
            routine = _routine;
        }

        internal void Tick()
        {
            if (done) return;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) { done = true; return; }
            if (stepFrame == Engine.frame) return;
            if (child != null)
            {
                if (!child.done) return;
                child = null;
            }
            if (wait > 0)
            {
                wait -= Time.deltaTime;
                if (wait > 1e-5f) return;
                wait = 0;
            }
            Step();
        }

        internal void Step()
        {
            stepFrame = Engine.frame;
            while (!done)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Engine.Report(e); more = false; }
                if (done) return;
                if (!more)
                {
                    done = true;
                    if (waiter != null && !waiter.done && waiter.child == this)
                    {
                        waiter.child = null;
                        waiter.Step();
                    }
                    return;
                }
                object y = routine.Current;
                if (y is IEnumerator nested) y = owner.StartCoroutine(nested);
                if (y is Coroutine c)
                {
                    if (c.done) continue;
                    child = c;
                    c.waiter = this;
                    return;
                }
                if (y is WaitForSeconds w) wait = w.seconds;
                return;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.FrameTime;
        public static float unscaledDeltaTime => Engine.FrameTime;
    }

    public static class Application
    {
        /// <summary>Settable stand-in: the host sets it as player settings would.</summary>
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Stand-in: the last address OpenURL got.</summary>
        public static string openedURL;

        public static void OpenURL(string _url) { openedURL = _url; }
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    /// <summary>
    /// Prints to the console.
    /// </summary>
    public static class Debug
    {
        public static bool isDebugBuild => false;

        public static void Log(object _message) { Console.WriteLine("[log] " + _message); }
        public static void LogError(object _message) { Console.WriteLine("[error] " + _message); }
    }
}

// GameManager imports these two namespaces and uses nothing from them.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
