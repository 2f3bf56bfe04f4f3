// Stand-in for the Unity engine's player loop: the frame loop that sends Awake, OnEnable, Start,
// Update, LateUpdate and OnDisable by name, runs Invoke, InvokeRepeating and coroutines on its clock,
// steps physics triggers, tweens and agents, and loads scenes. Also Time, Screen, Input and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Exception> errors = new List<Exception>();
        internal static Action<string> sceneBuilder;
        internal static string sceneName = "";
        static string pendingScene;

        class Timer
        {
            public Component owner;
            public string name;
            public float time, repeat;
            public Action action;
        }

        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Camera> cameras = new List<Camera>();

        internal static void Register(Component component)
        {
            components.Add(component);
            if (component is Collider collider) colliders.Add(collider);
            if (component is Camera camera) cameras.Add(camera);
        }

        internal static MethodInfo Find(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            }
            methods[(type, name, parameters)] = found;
            return found;
        }

        /// <summary>Calls a method by name with no or one argument; false when there is none.</summary>
        internal static bool Send(Component target, string name, object value)
        {
            MethodInfo method = Find(target.GetType(), name, value == null ? 0 : 1);
            if (method == null) return false;
            Call(target, method, value);
            return true;
        }

        internal static object Call(Component target, string name, object value)
        {
            return Call(target, Find(target.GetType(), name, value == null ? 0 : 1), value);
        }

        static object Call(Component target, MethodInfo method, object value)
        {
            try
            {
                if (value == null) return method.Invoke(target, null);
                Type parameter = method.GetParameters()[0].ParameterType;
                object argument = parameter.IsInstanceOfType(value) ? value : Convert.ChangeType(value, parameter);
                return method.Invoke(target, new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                errors.Add(e.InnerException);
                Console.Error.WriteLine("Exception in " + target.GetType().Name + "." + method.Name + ": " + e.InnerException);
                return null;
            }
        }

        internal static void Wake(Component component)
        {
            if (!(component is Behaviour behaviour) || behaviour.destroyed) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake", null);
            }
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) Send(behaviour, "OnEnable", null);
        }

        /// <summary>The object has become active in the hierarchy: wake it and its active children.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (go.activeInHierarchy) Wake(component);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
            foreach (Component component in go.components.ToArray())
            {
                if (component is Behaviour b && b.awoken && b.enabled) Send(b, "OnDisable", null);
                if (component is MonoBehaviour m) StopCoroutines(m);
            }
        }

        internal static void AddTimer(Component owner, string name, float delay, float repeat, Action action)
        {
            timers.Add(new Timer { owner = owner, name = name, time = Time.time + delay, repeat = repeat, action = action });
        }

        internal static void CancelTimers(Component owner, string name)
        {
            timers.RemoveAll(t => t.owner == (object)owner && (name == null || t.name == name));
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine != null && routine.MoveNext()) coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(owner, routine));
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            coroutines.RemoveAll(c => c.Key == (object)owner);
        }

        static void SendAll(string message)
        {
            foreach (Component component in components.ToArray())
            {
                if (component is Behaviour b && !b.destroyed && b.awoken && b.enabled && b.started && b.gameObject.activeInHierarchy)
                {
                    Send(b, message, null);
                }
            }
        }

        /// <summary>Runs one frame of the player loop.</summary>
        internal static void Frame()
        {
            Time.time += FrameTime;
            foreach (Component component in components.ToArray())
            {
                if (component is Behaviour b && !b.destroyed && b.awoken && !b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Send(b, "Start", null);
                }
            }
            Physics.StepTriggers();
            SendAll("Update");
            RunTimers();
            // This loop advances each routine once a frame and never reads what it yielded, while
            // Unity waits on a yielded WaitForSeconds or nested coroutine before resuming.
            foreach (var routine in coroutines.ToArray())
            {
                if (!coroutines.Contains(routine)) continue;
                if (routine.Key.destroyed || !routine.Value.MoveNext()) coroutines.Remove(routine);
            }
            DG.Tweening.TweenRunner.Step(FrameTime);
            foreach (Component component in components.ToArray())
            {
                if (component is UnityEngine.AI.NavMeshAgent agent && !agent.destroyed && agent.enabled && agent.gameObject.activeInHierarchy)
                {
                    agent.Step(FrameTime);
                }
            }
            SendAll("LateUpdate");
            Input.EndFrame();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Unload();
                sceneName = name;
                sceneBuilder(name);
            }
        }

        static void RunTimers()
        {
            while (true)
            {
                Timer due = null;
                foreach (Timer t in timers)
                {
                    if (t.time <= Time.time + 1e-4f && (due == null || t.time < due.time)) due = t;
                }
                if (due == null) return;
                if (due.repeat > 0) due.time += due.repeat;
                else timers.Remove(due);
                if (!due.owner.destroyed) due.action();
            }
        }

        internal static void LoadScene(string name) { pendingScene = name; }

        /// <summary>Every object of the scene goes: OnDisable is sent to the active ones, as the engine does.</summary>
        internal static void Unload()
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (root.activeInHierarchy) Deactivate(root);
            }
            // No OnDestroy is sent here, while Unity sends OnDestroy to each behaviour of a scene
            // that unloads.
            foreach (Component component in components)
            {
                component.destroyed = true;
                component.gameObject.destroyed = true;
            }
            roots.Clear();
            components.Clear();
            colliders.Clear();
            cameras.Clear();
            timers.Clear();
            coroutines.Clear();
            Physics.Clear();
            DG.Tweening.TweenRunner.Clear();
        }

        /// <summary>Sends a message to every active behaviour, as the engine does on pause and quit.</summary>
        internal static void Broadcast(string message, object value = null)
        {
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour m && !m.destroyed && m.gameObject.activeInHierarchy) Send(m, message, value);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// deltaTime and smoothDeltaTime are fixed at 1/30 s here, while Unity measures them from
        /// the real time between frames.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float smoothDeltaTime { get { return Engine.FrameTime; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 720 by 1280 here, while Unity reports the real size of the screen
        /// or window.
        /// </summary>
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
        /// <summary>
        /// The value is only stored here, while in Unity setting NeverSleep keeps the device's
        /// screen from dimming.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only Alpha1 exists here, while Unity's KeyCode names every key and every mouse and joystick
    /// button.
    /// </summary>
    public enum KeyCode { Alpha1 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>The mouse and keys, fed by the start's commands; a phone's touches are none here.</summary>
    public static class Input
    {
        internal static bool held, down, up;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        /// <summary>
        /// Only button 0 is ever pressed here, while Unity also reports the right (1) and middle
        /// (2) buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void EndFrame()
        {
            down = false;
            up = false;
            keysDown.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        internal static void LogError(object message) { Console.Error.WriteLine(message); }

        /// <summary>The engine draws this line only in its editor's scene view; nothing shows here.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }
}
