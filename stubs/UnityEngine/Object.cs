// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour and
// MonoBehaviour. Messages (Awake, OnEnable, Start, Update, ...) are sent by name, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(Alive(a), Alive(b)); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Equals here is plain reference identity, so a destroyed object's Equals(null) is false.
        /// Unity's Equals uses the same destroyed-is-null comparison as ==, where it gives true.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        static Object Alive(Object o) { return o is null || o.destroyed ? null : o; }

        /// <summary>
        /// Clones the whole hierarchy and copies the components' fields; references that point
        /// inside the original are pointed at the clone's own objects.
        /// </summary>
        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneObject(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            if (clone.activeInHierarchy) Engine.Activate(clone);
            return (T)map[original];
        }

        /// <summary>As the engine's serializer does, a serialized field is never null: lists, arrays,
        /// strings and serializable classes start empty.</summary>
        internal static void FillSerialized(object target, int depth)
        {
            // Only public fields are filled here. Unity's serializer also covers private fields
            // marked [SerializeField], which this stub leaves as construction set them.
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type type = field.FieldType;
                if (field.IsNotSerialized || field.IsInitOnly || field.GetValue(target) != null || depth > 6) continue;
                if (type == typeof(string)) field.SetValue(target, "");
                else if (type.IsArray) field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(target, Activator.CreateInstance(type));
                else if (SerializedClass(type) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(type);
                    FillSerialized(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        static bool SerializedClass(Type type)
        {
            return type.IsClass && type.IsSerializable && type.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(type);
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? typeof(RectTransform) : null);
            go.SetActiveQuietly(source.activeSelf);
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyLocal(source.transform);
            if (parent != null) go.transform.AttachTo(parent);
            foreach (Component component in source.components)
            {
                if (component is Transform) continue;
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                go.Attach(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                CloneObject(child.gameObject, go.transform, map);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.IsInitOnly) continue;
                    // Non-public fields of script classes are skipped, so a private field marked
                    // [SerializeField] is not cloned here as it is in Unity. The clone keeps
                    // whatever its constructor and field initializers set.
                    if (!engineType && !field.IsPublic) continue;
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object unityObject) return map.TryGetValue(unityObject, out Object mapped) ? mapped : unityObject;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (SerializedClass(type))
            {
                object copy = Activator.CreateInstance(type, true);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsNotSerialized) field.SetValue(copy, CopyValue(field.GetValue(value), map));
                }
                return copy;
            }
            // Any other reference, such as a dictionary, ends up shared by original and clone.
            // Unity does not serialize such a field, so there the clone keeps the value its own
            // construction gave it.
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly Transform ownTransform;
        bool isActiveSelf = true;

        public string tag = "Untagged";

        internal GameObject(string name) : this(name, null)
        {
        }

        internal GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            bool rect = componentTypes != null && Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0;
            ownTransform = rect ? new RectTransform() : new Transform();
            Attach(ownTransform);
            Engine.roots.Add(this);
            if (componentTypes == null) return;
            foreach (Type type in componentTypes)
            {
                if (type != null && type != typeof(RectTransform)) AddComponent(type);
            }
        }

        public Transform transform { get { return ownTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return isActiveSelf; } }
        internal bool activeInHierarchy
        {
            get { return isActiveSelf && !destroyed && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (isActiveSelf == value) return;
            bool was = activeInHierarchy;
            isActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        internal void SetActiveQuietly(bool value) { isActiveSelf = value; }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            Engine.Register(component);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            if (type.Assembly != typeof(Object).Assembly) FillSerialized(component, 0);
            Attach(component);
            if (activeInHierarchy) Engine.Wake(component);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components)
            {
                if (component is T found) return found;
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found) where T : class
        {
            if (!go.activeInHierarchy) return;
            foreach (Component component in go.components)
            {
                if (component is T match) found.Add(match);
            }
            foreach (Transform child in go.transform.children) Collect(child.gameObject, found);
        }

        /// <summary>
        /// Any string simply compares here, whereas Unity reports an error when the tag is not
        /// defined in the project.
        /// </summary>
        public bool CompareTag(string value) { return tag == value; }

        public T GetComponentInParent<T>() where T : class
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object, as the engine does.</summary>
        internal void SendMessage(string methodName, object value = null)
        {
            if (activeInHierarchy && !Call(methodName, value)) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object, active or not, as a
        /// wired event does; false when none has it.</summary>
        internal bool Call(string methodName, object value)
        {
            bool received = false;
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour && Engine.Send(component, methodName, value)) received = true;
            }
            return received;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return owner.GetComponentsInChildren<T>(); }

        public bool CompareTag(string value) { return owner.tag == value; }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable", null);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Engine.AddTimer(this, methodName, time, -1f, () => Engine.Send(this, methodName, null));
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddTimer(this, methodName, time, repeatRate, () => Engine.Send(this, methodName, null));
        }

        public void CancelInvoke() { Engine.CancelTimers(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelTimers(this, methodName); }

        /// <summary>
        /// Returns nothing here, whereas Unity's StartCoroutine hands back a Coroutine that can be
        /// yielded on or stopped.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName, null));
        }

        public void StopAllCoroutines() { Engine.StopCoroutines(this); }
    }
}
