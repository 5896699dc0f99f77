// Stand-in for the part of the Unity player that runs a scene: the frame loop (Start, Update,
// coroutines, end-of-frame Destroy), mouse events sent to the object under the pointer, and keys.
// Scripts' Awake/Start/Update/OnMouseDown/OnMouseUp are private methods found by name, as Unity finds them.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();
        private static GameObject pressed;

        /// <summary>Drops the whole scene, for a new one to be built.</summary>
        public static void Reset()
        {
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            keysDown.Clear();
            pressed = null;
            Time.timeScale = 1;
        }

        /// <summary>One frame of the given length: Start where due, Update, coroutines, then Destroy.</summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            for (int i = 0; i < objects.Count; i++)
                foreach (var behaviour in Behaviours(objects[i]))
                    if (!behaviour.started)
                    {
                        behaviour.started = true;
                        Call(behaviour, "Start");
                    }
            foreach (var go in objects.ToArray())
                foreach (var behaviour in Behaviours(go))
                    if (behaviour.started)
                        Call(behaviour, "Update");
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                    coroutine.done = true;
                else if (coroutine.inner != null ? coroutine.inner.done : (coroutine.wait -= Time.deltaTime) <= 0)
                    Resume(coroutine);
                if (coroutine.done)
                    coroutines.Remove(coroutine);
            }
            keysDown.Clear();
            foreach (var obj in destroyQueue.ToArray())
                Remove(obj);
            destroyQueue.Clear();
        }

        private static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
        {
            if (!go.activeInHierarchy || go.destroyed)
                yield break;
            foreach (var component in go.components.ToArray())
                if (component is MonoBehaviour behaviour && behaviour.enabled && !behaviour.destroyed)
                    yield return behaviour;
        }

        internal static void Resume(Coroutine coroutine)
        {
            coroutine.inner = null;
            coroutine.wait = 0;
            if (!coroutine.routine.MoveNext())
                coroutine.done = true;
            else if (coroutine.routine.Current is WaitForSeconds wait)
                coroutine.wait = wait.seconds;
            else
                coroutine.inner = coroutine.routine.Current as Coroutine;
        }

        private static void Remove(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray())
                    Remove(child.gameObject);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
                foreach (var component in go.components)
                    component.destroyed = true;
            }
            else if (obj is Component component)
                component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }

        internal static void Call(MonoBehaviour behaviour, string name)
        {
            var type = behaviour.GetType();
            if (!methods.TryGetValue((type, name), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                methods[(type, name)] = method;
            }
            if (method?.Invoke(behaviour, null) is System.Collections.IEnumerator routine)
                behaviour.StartCoroutine(routine);
        }

        /// <summary>
        /// The pointer goes down at a point of the world plane: OnMouseDown goes to the scripts of
        /// the active object whose BoxCollider2D holds it (the nearest in z, then the newest).
        /// Input.mousePosition takes the point in screen pixels, through the main camera.
        /// </summary>
        public static void MouseDown(Vector3 point)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(point);
            pressed = null;
            foreach (var go in objects)
            {
                var box = go.activeInHierarchy ? go.GetComponent<BoxCollider2D>() : null;
                if (box != null && box.enabled && box.Contains(point) && (pressed == null || go.transform.position.z <= pressed.transform.position.z))
                    pressed = go;
            }
            if (pressed != null)
                foreach (var behaviour in Behaviours(pressed))
                    Call(behaviour, "OnMouseDown");
        }

        /// <summary>The pointer comes up: OnMouseUp goes to the object that took the press.</summary>
        public static void MouseUp(Vector3 point)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(point);
            if (pressed != null)
                foreach (var behaviour in Behaviours(pressed))
                    Call(behaviour, "OnMouseUp");
            pressed = null;
        }

        /// <summary>The key counts as pressed for the next frame.</summary>
        public static void KeyDown(KeyCode key)
        {
            keysDown.Add(key);
        }
    }
}
