// Stand-in for the Unity engine: only the members the game's scripts call, plus the host's part
// (Engine: the scene, the frame loop, 2D triggers). No rendering, shaders, sound output or scene files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class ExecuteInEditMode : Attribute { }
    public class HideInInspector : Attribute { }

    public class Object
    {
        internal bool destroyed;

        // False for null and for a destroyed object or a component of one.
        public static implicit operator bool(Object o) =>
            o is GameObject g ? !g.destroyed : o is Component c && !c.gameObject.destroyed;

        /// <summary>
        /// Destruction happens at once here, unlike Unity, which delays it until after the current
        /// Update loop; only whole game objects can be destroyed in this stub.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.transform.parent?.children.Remove(obj.transform);
            Remove(obj);
        }

        static void Remove(GameObject obj)
        {
            obj.destroyed = true;
            Engine.objects.Remove(obj);
            foreach (var child in obj.transform.children) Remove(child.gameObject);
        }

        // A live copy of the object, its children and its components' field values, placed under
        // parent at the original's local position.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            foreach (var c in original.components) copy.components.Add(c.CopyTo(copy));
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            foreach (var child in original.transform.children.ToList()) Instantiate(child.gameObject, copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        internal bool activeSelf = true;
        internal readonly List<Component> components = new();
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        internal bool activeInHierarchy =>
            !destroyed && activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is called, unlike in Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = owner;
            if (c is MonoBehaviour m) m.started = false;
            return c;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    // Position only: rotations are recorded but do not turn children.
    public class Transform : Component
    {
        internal Vector3 localPosition;
        internal readonly List<Transform> children = new();
        public Vector3 localEulerAngles;
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public float SqrMagnitude() => x * x + y * y;

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float sqrMagnitude => x * x + y * y + z * z;

        public Vector3 normalized
        {
            get
            {
                float length = MathF.Sqrt(sqrMagnitude);
                return length > 1e-5f ? this * (1 / length) : new Vector3();
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Acos(float f) => MathF.Acos(f);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Space, R, Escape }

    public static class Input
    {
        // Screen pixels, origin bottom-left; set by the host.
        public static Vector3 mousePosition;
        // Keys pressed for the next frame; set by the host, cleared after the frame.
        public static readonly HashSet<KeyCode> keysDown = new();

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    // The screen's size in pixels; set by the host.
    public static class Screen
    {
        /// <summary>
        /// Settable here, whereas Unity's Screen.width and Screen.height are read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    // Orthographic, filling the screen; a screen point's z is its distance from the camera.
    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main =>
            Engine.objects.FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy)?.GetComponent<Camera>();

        float pixelsPerUnit => Screen.height / (2 * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var d = position - transform.position;
            return new Vector3(Screen.width / 2f + d.x * pixelsPerUnit, Screen.height / 2f + d.y * pixelsPerUnit, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            transform.position + new Vector3((position.x - Screen.width / 2f) / pixelsPerUnit, (position.y - Screen.height / 2f) / pixelsPerUnit, position.z);
    }

    public class Material
    {
        readonly Dictionary<string, float> floats = new();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true once set, since nothing ends a clip here; in Unity it turns false
        /// when the clip finishes.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class TrailRenderer : Component
    {
        public bool enabled = true;
    }

    // A circle around its object's position.
    public class Collider2D : Component
    {
        public float radius = 0.5f;
    }

    public static class Application
    {
        public static bool quitRequested { get; internal set; }

        /// <summary>
        /// Only raises the flag the host checks; Unity's Quit closes the player.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    // The host's side of the engine: the running scene and its frame step.
    public static class Engine
    {
        public static readonly List<GameObject> objects = new();
        internal static bool reload;
        static Action build;
        static HashSet<(Collider2D, Collider2D)> touching = new();

        // Registers the scene builder that SceneManager.LoadScene runs, and loads the scene.
        public static void Start(Action sceneBuilder)
        {
            build = sceneBuilder;
            Application.quitRequested = false;
            Input.keysDown.Clear();
            Load();
        }

        static void Load()
        {
            foreach (var o in objects) o.destroyed = true;
            objects.Clear();
            touching.Clear();
            reload = false;
            build();
        }

        static bool Live(Component c) => c.gameObject.activeInHierarchy;

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(Live).ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours.Where(Live)) Call(b, "Update");

            var colliders = objects.SelectMany(o => o.components.OfType<Collider2D>()).Where(Live).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    float reach = a.radius + b.radius;
                    // Any two live colliders in reach trigger here, while Unity needs isTrigger
                    // and a Rigidbody2D on one of them; pairs that part simply leave the set, and
                    // no OnTriggerExit2D is ever sent.
                    if (!Live(a) || !Live(b) || (a.transform.position - b.transform.position).sqrMagnitude >= reach * reach)
                        continue;
                    now.Add((a, b));
                    string message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                    Send(a, b, message);
                    Send(b, a, message);
                }
            touching = now;
            Input.keysDown.Clear();
            if (reload) Load();
        }

        static void Send(Collider2D to, Collider2D other, string message)
        {
            foreach (var b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (Live(b)) Call(b, message, other);
        }

        static void Call(MonoBehaviour b, string method, params object[] args) =>
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(b, args.Length == 0 ? null : args);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// LoadScene ignores its index here; Unity would load the scene with that build index.
    /// </summary>
    public static class SceneManager
    {
        // Takes effect at the end of the frame: the registered scene builder runs again.
        public static void LoadScene(int sceneBuildIndex) => Engine.reload = true;
    }
}
