// Stand-in for Unity's scene objects: Object (Instantiate, Destroy, Unity's null for destroyed
// objects), GameObject, Component, Behaviour and MonoBehaviour with its coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute { }

    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        /// <summary>A component's name is its GameObject's, as in Unity.</summary>
        public string name
        {
            get => this is Component c ? c.gameObject.objectName : objectName;
            set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
        }

        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>
        /// Copies the whole hierarchy: every component a new instance with its public and
        /// [SerializeField] fields copied, references into the hierarchy pointing to their copies.
        /// The copy is active and awake before this returns.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.Awaken();
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyLocal(source.transform, parent);
            foreach (var component in source.components)
                if (!(component is Transform))
                    map[component] = copy.Attach((Component)System.Activator.CreateInstance(component.GetType(), true));
            foreach (var child in source.transform.children.ToArray())
                CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        field.SetValue(to, Remap(field.GetValue(from), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var copy))
                return copy;
            if (value is System.Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var result = (System.Array)array.Clone();
                for (int i = 0; i < result.Length; i++)
                    result.SetValue(Remap(result.GetValue(i), map), i);
                return result;
            }
            return value;
        }

        /// <summary>Takes effect at the end of the frame; a GameObject takes its children along.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                Host.destroyQueue.Add(obj);
        }

        /// <summary>Active objects' components of type T, in the order the objects were made.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in Host.objects)
                if (go.activeInHierarchy && !go.destroyed)
                    foreach (var component in go.components)
                        if (component is T t)
                            found.Add(t);
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Host.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Activation only runs Awake on components not yet awake. OnEnable and OnDisable are never
        /// called, and enabled below is a plain field, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
                Awaken();
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>Awake on every component not yet awake, when the object is active in the hierarchy.</summary>
        internal void Awaken()
        {
            if (!activeInHierarchy || destroyed)
                return;
            foreach (var component in components.ToArray())
                if (component is MonoBehaviour behaviour && !behaviour.awake)
                {
                    behaviour.awake = true;
                    Host.Call(behaviour, "Awake");
                }
            foreach (var child in transform.children.ToArray())
                child.gameObject.Awaken();
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
                if (component is T t)
                    return t;
            return default;
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Attach((Component)System.Activator.CreateInstance(typeof(T), true));
            Awaken();
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float wait;
        internal Coroutine inner;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        /// <summary>Runs the routine up to its first yield now, then resumes it each frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine, owner = this };
            Host.Resume(coroutine);
            if (!coroutine.done)
                Host.coroutines.Add(coroutine);
            return coroutine;
        }

        public static void print(object message)
        {
            // Writes straight to the console, where Unity sends print to its log.
            System.Console.WriteLine(message);
        }
    }
}
