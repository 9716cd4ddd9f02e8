// A plain stand-in for the Unity engine: objects, components, the life cycle and the frame loop.
using System.Collections;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool dead;
        internal virtual bool Dead => dead;

        // A destroyed object, or a component of one, compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a is { Dead: false } ? a : null, b is { Dead: false } ? b : null);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Only a GameObject is accepted: a component gives an InvalidCastException, where Unity's
        /// Destroy removes just that component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add(((GameObject)obj, Time.time + t));

        /// <summary>
        /// A component argument throws here, while Unity keeps that component's object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            // The copy keeps the original's name, where Unity adds (Clone) to the copy's root.
            var copy = Clone(original, null, map);
            // Fields that point into the original's own hierarchy point into the copy.
            foreach (var c in map.Values.OfType<Component>())
                for (var t = c.GetType(); t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out var n))
                            f.SetValue(c, n);
            // Unity's copy keeps the original's active state, so an inactive prefab gives an
            // inactive copy. This stub always activates the copy.
            copy.SetActive(true);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Wake();
            return copy;
        }

        static GameObject Clone(GameObject o, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(o.name) { tag = o.tag };
            g.SetActive(o.activeSelf);
            map[o] = g;
            map[o.transform] = g.transform;
            g.transform.parent = parent;
            g.transform.localPosition = o.transform.localPosition;
            g.transform.localRotation = o.transform.localRotation;
            g.transform.localScale = o.transform.localScale;
            foreach (var c in o.components)
            {
                var k = (Component)c.MemberwiseClone();
                if (k is MonoBehaviour m)
                    m.awoken = m.started = false;
                map[c] = k;
                g.components.Add(k);
            }
            foreach (var child in o.transform.children)
                Clone(child.gameObject, g.transform, map);
            return g;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new();
        internal bool kept;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.all.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !dead && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (!Engine.building && activeInHierarchy)
                Engine.Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Unity's default search finds components only on active objects. This one ignores whether
        /// objects are active.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }

    public class Component : Object
    {
        GameObject owner;
        // As in Unity, a destroyed component no longer reaches its object.
        public GameObject gameObject { get => owner.dead ? throw new InvalidOperationException("The object has been destroyed.") : owner; internal set => owner = value; }
        internal override bool Dead => dead || owner.Dead;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
        internal virtual void Step() { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        /// <summary>
        /// Unity returns a Coroutine and stops the routine when the object is deactivated. Here
        /// nothing is returned, and the routine goes on until its owner is destroyed.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume((this, routine, 0));
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>The host's part of the engine: runs frames and starts afresh.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> all = new();
        internal static readonly List<(GameObject obj, float at)> destroys = new();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new();
        static List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        internal static bool building;

        /// <summary>Destroys every object and clears time, taps and the loaded prefs, as a new launch.</summary>
        public static void Reset()
        {
            foreach (var g in all.ToArray())
                DestroyNow(g);
            destroys.Clear();
            invokes.Clear();
            routines.Clear();
            Time.frameCount = 0;
            Input.tap = null;
            SceneManager.pending = null;
            PlayerPrefs.data = null;
            Advertisements.Advertisement.shown.Clear();
        }

        /// <summary>Runs one fixed frame of 0.02 s.</summary>
        public static void Step()
        {
            Time.frameCount++;
            var live = Live<MonoBehaviour>();
            foreach (var b in live.Where(b => b.awoken && !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            Each(live, "FixedUpdate");
            foreach (var c in Live<Component>())
                c.Step();
            Each(live, "Update");

            foreach (var i in invokes.Where(Due).ToArray())
            {
                invokes.Remove(i);
                if (i.owner != null)
                    Call(i.owner, i.method);
            }
            var ready = routines.Where(Due).ToArray();
            routines = routines.Except(ready).ToList();
            foreach (var r in ready)
                Resume(r);
            foreach (var d in destroys.Where(Due).ToArray())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }

            if (SceneManager.pending is { } scene)
            {
                SceneManager.pending = null;
                foreach (var g in all.Where(g => g.transform.parent == null && !g.kept).ToArray())
                    DestroyNow(g);
                SceneManager.current = scene;
                building = true;
                SceneManager.builders[scene]();
                building = false;
                Wake();
            }
        }

        static bool Due<T>((T, float at) e) => Time.time + 0.001f >= e.at;
        static bool Due<T, U>((T, U, float at) e) => Time.time + 0.001f >= e.at;

        static T[] Live<T>() where T : Component =>
            Object.FindObjectsOfType<T>().Where(c => c is not Behaviour { enabled: false }).ToArray();

        static void Each(MonoBehaviour[] live, string method)
        {
            foreach (var b in live.Where(b => b.started))
                Call(b, method);
        }

        internal static void Wake()
        {
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>())
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
        }

        internal static void Resume((MonoBehaviour owner, IEnumerator routine, float at) r)
        {
            if (r.owner == null || !Run(() => r.routine.MoveNext()))
                return;
            r.at = Time.time + (r.routine.Current is WaitForSeconds w ? w.seconds : 0.01f);
            routines.Add(r);
        }

        /// <summary>Calls a life-cycle method by name, public or private, as Unity does.</summary>
        internal static void Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
                Run(() => { m.Invoke(b, null); return true; });
        }

        // An exception in a script is logged and the game goes on, as in Unity.
        static bool Run(Func<bool> f)
        {
            try { return f(); }
            catch (Exception e) { Console.Error.WriteLine((e as TargetInvocationException)?.InnerException ?? e); return false; }
        }

        internal static void DestroyNow(GameObject g)
        {
            foreach (var c in g.transform.children.ToArray())
                DestroyNow(c.gameObject);
            g.dead = true;
            g.transform.parent?.children.Remove(g.transform);
            all.Remove(g);
        }
    }
}
