// Stand-in for the Unity engine: what Unity does without a public call, for the start and the tests:
// register prefabs, scene builders and the project's script execution order, load the first scene, run one
// frame, press and release keys, deliver a contact between two colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroys = new List<GameObject>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<Type, int> order = new Dictionary<Type, int>();
        internal static bool buildingPrefab, buildingScene;
        internal static AsyncOperation loading;

        public static string SceneName { get; private set; }
        internal static int FrameCount { get; private set; }
        public static IEnumerable<GameObject> Objects => objects;

        /// <summary>A prefab is no part of any scene: Find does not see it and no script of it runs.</summary>
        public static void RegisterPrefab(Func<GameObject> build)
        {
            buildingPrefab = true;
            GameObject prefab = build();
            buildingPrefab = false;
            prefabs[prefab.name] = prefab;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>As the project's Script Execution Order: scripts of a lower order run first in each
        /// phase, the others (order 0) in the order their objects were created.</summary>
        public static void ExecutionOrder(Type script, int value) => order[script] = value;

        /// <summary>Loads the first scene, with no key held.</summary>
        public static void LoadScene(string name)
        {
            Input.Reset();
            Activate(name);
        }

        /// <summary>Destroys every object of the active scene, builds the named one, then runs Awake on its
        /// objects.</summary>
        private static void Activate(string name)
        {
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear();
            destroys.Clear();
            loading = null;
            SceneName = name;
            buildingScene = true;
            scenes[name]();
            buildingScene = false;
            foreach (MonoBehaviour s in objects.ToList().SelectMany(g => g.Scripts(false))) s.RunAwake();
        }

        /// <summary>One frame of one fixed step: Start, FixedUpdate, the physics step, Update, destroys,
        /// then a scene activation if one is due.</summary>
        public static void Frame()
        {
            FrameCount++;
            Input.NextFrame();
            StartScripts();
            foreach (MonoBehaviour s in Scripts()) s.RunFixedUpdate();
            foreach (Rigidbody2D rb in objects.ToList().Select(g => g.GetComponent<Rigidbody2D>()).Where(rb => rb != null))
                rb.position += rb.velocity * Time.deltaTime;
            StartScripts();
            foreach (MonoBehaviour s in Scripts()) s.RunUpdate();
            foreach (GameObject g in destroys.ToList()) Kill(g);
            destroys.Clear();
            if (loading != null && loading.allowSceneActivation) Activate(loading.sceneName);
        }

        public static void Press(KeyCode key) => Input.Press(key);
        public static void Release(KeyCode key) => Input.Release(key);

        /// <summary>Delivers what the engine's physics would: message is OnCollisionEnter2D/Stay/Exit or
        /// OnTriggerEnter2D/Stay/Exit, sent to the receiver about the other object's collider.</summary>
        public static void Contact(string message, GameObject receiver, GameObject other)
        {
            object arg = message.StartsWith("OnTrigger") ? other.GetComponent<Collider2D>() : new Collision2D(Body(other));
            receiver.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>The blank sprite that Resources.Load gives for this path, with the size a prefab needs.</summary>
        public static Sprite Sprite(string path, float width, float height)
        {
            Sprite s = Resources.Load<Sprite>(path);
            s.size = new Vector2(width, height);
            return s;
        }

        /// <summary>Name of the clip that this source last started, with Play or PlayOneShot.</summary>
        public static string LastSound(AudioSource source) => source.last?.name;

        private static GameObject Body(GameObject g)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<Rigidbody2D>() != null) return t.gameObject;
            return g;
        }

        private static List<MonoBehaviour> Scripts() =>
            objects.ToList().SelectMany(g => g.Scripts(false)).OrderBy(s => order.GetValueOrDefault(s.GetType())).ToList();

        private static void StartScripts()
        {
            foreach (MonoBehaviour s in Scripts()) s.RunStart();
        }

        private static void Kill(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (Transform c in g.transform.children.ToList()) Kill(c.gameObject);
            g.transform.parent?.children.Remove(g.transform);
        }
    }
}
