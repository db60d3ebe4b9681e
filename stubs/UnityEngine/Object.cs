// Stand-in for the Unity engine: objects, components, transforms and scripts, with Unity's "== null" for
// destroyed objects, Instantiate with "(Clone)" names and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model: == treats destroyed GameObjects and their components as null,
    /// Instantiate deep-copies a GameObject tree and runs Awake, Destroy queues GameObjects for the
    /// end of the frame, and script hooks are found by reflection and cached as delegates.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }

        internal virtual bool alive => true;

        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || !b.alive;
            if (b is null) return !a.alive;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Copies a GameObject with its children, components and their field values; the copy is
        /// named "(Clone)" and Awake runs on every copied script.</summary>
        public static Object Instantiate(Object original)
        {
            // The cast makes a component given as original throw here, whereas Unity clones that
            // component's whole GameObject and returns the copied component.
            GameObject copy = GameObject.Copy((GameObject)original, null);
            copy.name = original.name + "(Clone)";
            foreach (MonoBehaviour s in copy.Scripts(true)) s.RunAwake();
            return copy;
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        /// <summary>The object and its children go at the end of the frame.</summary>
        public static void Destroy(Object o)
        {
            // Anything but a GameObject is ignored here, unlike Unity, which removes a component
            // passed to Destroy.
            if (o is GameObject g) Engine.destroys.Add(g);
        }

        internal Object CloneFields() => (Object)MemberwiseClone();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool alive => gameObject.alive;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        private Action start, fixedUpdate, update;

        internal void RunAwake()
        {
            if (awoken) return;
            awoken = true;
            Hook("Awake")?.Invoke();
            start = Hook("Start");
            fixedUpdate = Hook("FixedUpdate");
            update = Hook("Update");
        }
        internal void RunStart()
        {
            if (started) return;
            started = true;
            start?.Invoke();
        }
        internal void RunFixedUpdate() => fixedUpdate?.Invoke();
        internal void RunUpdate() => update?.Invoke();

        private Action Hook(string method)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (m != null) return (Action)Delegate.CreateDelegate(typeof(Action), this, m);
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        internal readonly bool prefab;

        public override string name { get; set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        internal override bool alive => !destroyed;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            prefab = Engine.buildingPrefab;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            if (!prefab) Engine.objects.Add(this);
            foreach (Type t in components.Where(t => t != typeof(RectTransform))) Add((Component)Activator.CreateInstance(t));
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        private Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour s && !prefab && !Engine.buildingScene) s.RunAwake();
            return c;
        }

        /// <summary>Scripts of this object, and of its children when deep.</summary>
        internal IEnumerable<MonoBehaviour> Scripts(bool deep)
        {
            IEnumerable<MonoBehaviour> own = components.OfType<MonoBehaviour>().ToList();
            return deep ? own.Concat(transform.children.SelectMany(c => c.gameObject.Scripts(true))) : own;
        }

        /// <summary>Any live object of the active scene, children included; the newest one first when
        /// several share the name.</summary>
        public static GameObject Find(string name)
        {
            for (int i = Engine.objects.Count - 1; i >= 0; i--)
                if (Engine.objects[i].name == name) return Engine.objects[i];
            return null;
        }

        /// <summary>Calls the method of that name, public or not, on every script of this object: the
        /// overload whose single parameter takes the argument, else a parameterless one.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour s in Scripts(false))
            {
                MethodInfo[] ms = s.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == methodName).ToArray();
                MethodInfo m = value == null ? null
                    : ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == value.GetType())
                      ?? ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
                if (m != null) m.Invoke(s, new[] { value });
                else if ((m = ms.FirstOrDefault(m => m.GetParameters().Length == 0)) != null) m.Invoke(s, null);
                else continue;
                received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        internal static GameObject Copy(GameObject src, Transform parent)
        {
            GameObject go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.transform.SetParent(parent);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components.Skip(1))
            {
                // A shallow copy: references to objects in the original tree keep pointing there,
                // whereas Unity copies serialized fields and remaps references to the clone's own
                // objects.
                Component copy = (Component)c.CloneFields();
                if (copy is MonoBehaviour s) s.awoken = s.started = false;
                copy.gameObject = go;
                go.components.Add(copy);
            }
            foreach (Transform child in src.transform.children) Copy(child.gameObject, go.transform);
            return go;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        private float angle;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 lossyScale
        {
            get
            {
                Vector3 p = _parent == null ? new Vector3(1, 1, 1) : _parent.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        /// <summary>World position: the parent's position plus its scale times localPosition.</summary>
        public Vector3 position
        {
            get
            {
                if (_parent == null) return localPosition;
                Vector3 p = _parent.position, s = _parent.lossyScale;
                // Rotation plays no part here, unlike Unity.
                return new Vector3(p.x + s.x * localPosition.x, p.y + s.y * localPosition.y, p.z + s.z * localPosition.z);
            }
            set
            {
                if (_parent == null) { localPosition = value; return; }
                Vector3 p = _parent.position, s = _parent.lossyScale;
                localPosition = new Vector3(Div(value.x - p.x, s.x), Div(value.y - p.y, s.y), Div(value.z - p.z, s.z));
            }
        }
        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent { get => _parent; set => SetParent(value); }

        /// <summary>
        /// Only the world position is kept; Unity's SetParent also keeps world rotation and scale
        /// by changing the local ones.
        /// </summary>
        internal void SetParent(Transform p)
        {
            Vector3 world = position;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            position = world;
        }

        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);
        /// <summary>
        /// Only z is stored and nothing else changes, unlike Unity, which turns the object and
        /// moves its children with it.
        /// </summary>
        public void Rotate(float x, float y, float z) => angle += z;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform { }
}
