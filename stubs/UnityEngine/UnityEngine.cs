// A stand-in for the Unity engine, not Unity: the members that the scripts in src/ call, and the engine's
// part (scene, messages, coroutines, trigger contacts) that the host runs through Engine.Frame.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public record struct Vector2(float x, float y);
    public record struct Vector3(float x, float y, float z);
    public struct Quaternion { public static Quaternion identity; }
    public enum KeyCode { Escape }

    public class Object
    {
        public string name { get; set; }

        // A new object in the scene with copies of the original's components and their public fields.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Unlike Unity, which copies an object's children and its serialized private fields
            // too, this stub copies only the object's own components and their public instance
            // fields, and it takes only a GameObject.
            var from = (GameObject)original;
            var clone = new GameObject(from.name + "(Clone)");
            clone.SetActive(from.activeSelf);
            clone.transform.position = position;
            foreach (var component in from.components) {
                var copy = clone.AddComponent(component.GetType());
                foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    field.SetValue(copy, field.GetValue(component));
            }
            return clone;
        }

        public static void Destroy(Object obj, float t = 0) => Engine.destroys.TryAdd((GameObject)obj, Engine.time + t);

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public readonly Transform transform = new();
        internal readonly List<Component> components = new();
        internal bool destroyed;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
            Engine.scene.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(System.Type type)
        {
            var component = (Component)System.Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Transform parent;
        public GameObject gameObject;
        /// <summary>
        /// Positions here are world positions that do not follow the parent, unlike Unity, where
        /// children move with their parent.
        /// </summary>
        public void SetParent(Transform parent) => this.parent = parent;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
        internal MethodInfo Method(string name) => GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        internal void Send(string message, params object[] args) => Method(message)?.Invoke(this, args);
    }

    public class Camera : Component
    {
        public bool orthographic;
        public float orthographicSize;
    }

    // A box of the given size centred on its object.
    public class Collider2D : Component
    {
        public Vector2 size;

        internal bool Touches(Collider2D other) =>
            System.Math.Abs(transform.position.x - other.transform.position.x) < (size.x + other.size.x) / 2 &&
            System.Math.Abs(transform.position.y - other.transform.position.y) < (size.y + other.size.y) / 2;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// A settable field here, whereas in Unity it is read-only and reports the window's height.
    /// </summary>
    public static class Screen { public static int height; }

    public static class Application
    {
        public static bool quitting { get; internal set; }
        public static void Quit() => quitting = true;
    }

    public static class Input
    {
        internal static string[] keys = { };
        public static bool anyKey => keys.Length > 0;
        public static bool GetKeyDown(string key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString().ToLowerInvariant());
    }

    // Ints kept as key=value lines in one file in the user's local application data folder.
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(System.Environment.GetFolderPath(
            System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "Liberators", "playerprefs.txt");

        static Dictionary<string, int> Read() => File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new();

        public static int GetInt(string key) => Read().GetValueOrDefault(key);

        public static void SetInt(string key, int value)
        {
            var all = Read();
            all[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, all.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Random
    {
        static readonly System.Random random = new();
        public static float value => (float)random.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
    }

    public static class Mathf
    {
        public static float Floor(float f) => System.MathF.Floor(f);
        public static float Round(float f) => System.MathF.Round(f);
        public static float Clamp(float value, float min, float max) => System.Math.Clamp(value, min, max);
    }

    // The engine's part: the scene, and the frame that the host runs.
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new();
        internal static readonly Dictionary<GameObject, double> destroys = new();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, double due)> routines = new();
        static HashSet<(Collider2D, Collider2D)> touching = new();
        internal static double time;

        static bool Due(double at) => at <= time + 1e-6;

        // Takes an object out of the scene, as a prefab: Instantiate copies it into the scene.
        public static GameObject Prefab(GameObject prefab)
        {
            scene.Remove(prefab);
            return prefab;
        }

        public static void Clear()
        {
            scene.Clear();
            destroys.Clear();
            routines.Clear();
            touching.Clear();
            Application.quitting = false;
        }

        // Runs a coroutine to its next yield.
        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        static List<MonoBehaviour> Behaviours() => scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        // One frame of the given length, with the keys pressed since the last one.
        public static void Frame(float seconds, params string[] keys)
        {
            time += seconds;
            Input.keys = keys;
            // Unity calls Awake when an object is instantiated or activated, and every Awake
            // before any Start. This stub waits for the next frame and calls Awake and Start back
            // to back for each behaviour in turn.
            foreach (var behaviour in Behaviours())
                if (!behaviour.started && behaviour.gameObject.activeInHierarchy) {
                    behaviour.started = true;
                    behaviour.Send("Awake");
                    behaviour.Send("Start");
                }
            foreach (var behaviour in Behaviours())
                if (behaviour.started && behaviour.gameObject.activeInHierarchy)
                    behaviour.Send("Update");
            var due = routines.FindAll(r => Due(r.due));
            routines.RemoveAll(r => Due(r.due));
            foreach (var (owner, routine, _) in due)
                Resume(owner, routine);
            Contacts();
            foreach (var gone in destroys.Keys.Where(o => Due(destroys[o])).ToList()) {
                destroys.Remove(gone);
                gone.destroyed = true;
                scene.Remove(gone);
            }
            routines.RemoveAll(r => r.owner.gameObject.destroyed);
        }

        // OnTriggerEnter2D to both objects of each pair of active colliders that began to overlap.
        static void Contacts()
        {
            var colliders = Object.FindObjectsOfType<Collider2D>();
            var listens = colliders.Select(c => c.gameObject.components.OfType<MonoBehaviour>().Any(b => b.Method("OnTriggerEnter2D") != null)).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++) {
                    var (a, b) = (colliders[i], colliders[j]);
                    // Unity sends OnTriggerEnter2D only when the colliders are triggers and one
                    // side has a Rigidbody2D. This stub sends it for any overlap where either
                    // object has a listener.
                    if ((listens[i] || listens[j]) && a.Touches(b) && now.Add((a, b)) && !touching.Contains((a, b)))
                        foreach (var (to, other) in new[] { (a, b), (b, a) })
                            foreach (var behaviour in to.gameObject.components.OfType<MonoBehaviour>())
                                behaviour.Send("OnTriggerEnter2D", other);
                }
            touching = now;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}
