// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems).
// Nothing is drawn: each element holds what the scripts set, and the start's `show` prints it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        readonly List<Action<T0>> listeners = new List<Action<T0>>();

        public void AddListener(Action<T0> call) { listeners.Add(call); }

        internal void Invoke(T0 arg)
        {
            foreach (Action<T0> call in listeners.ToArray()) call(arg);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public float fillAmount = 1f;
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public class Toggle : MonoBehaviour
    {
        bool on;
        public Events.UnityEvent<bool> onValueChanged = new Events.UnityEvent<bool>();

        /// <summary>A change sends onValueChanged, as the engine's toggle does.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>A click flips the toggle, as the engine's event system does.</summary>
        void OnPointerClick() { isOn = !isOn; }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void OnEnable() { current = this; }

        /// <summary>The UI is not drawn here, so no pointer is ever over it; its buttons are reached
        /// through the start's `call`.</summary>
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Moves its transform straight to the destination at its speed while enabled and not
    /// stopped; it has a path until it arrives or the path is reset.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8f;
        public bool isStopped;
        public bool hasPath { get; private set; }
        Vector3 destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath() { hasPath = false; }

        internal void Step(float deltaTime)
        {
            if (!hasPath || isStopped) return;
            Vector3 to = destination - transform.position;
            float step = speed * deltaTime;
            if (to.magnitude <= step)
            {
                transform.position = destination;
                hasPath = false;
            }
            else
            {
                transform.position += to.normalized * step;
            }
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>The scene is the start's: loading one destroys every object at the end of the frame
    /// and has the start build it again.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.sceneName }; }
    }
}
