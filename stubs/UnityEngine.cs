// Stand-in for the Unity engine (UnityEngine), which no registry here serves: the engine's part that
// the game's scripts rest on. Nothing is drawn and no sound is heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class GameObject
    {
        public string name, tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is Behaviour behaviour && activeInHierarchy) behaviour.Enable();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();

        public void SetActive(bool value)
        {
            if (value == active) return;
            if (!value && activeInHierarchy) Propagate(false);
            active = value;
            if (value && activeInHierarchy) Propagate(true);
        }

        // Awake and OnEnable, or OnDisable, down the active part of the hierarchy.
        private void Propagate(bool on)
        {
            if (!active) return;
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToList())
            {
                if (on) behaviour.Enable(); else behaviour.Disable();
            }
            foreach (Transform child in transform.children.ToList()) child.gameObject.Propagate(on);
        }

        /// <summary>
        /// Names are compared whole in this stub, while Unity's GameObject.Find also takes a path
        /// such as "Parent/Child".
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        /// <summary>
        /// In this stub a tag that is not defined gives null, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.activeInHierarchy ? t.GetComponent<T>() : default;
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T found = gameObject.activeInHierarchy ? GetComponent<T>() : default;
            foreach (Transform child in transform.children)
            {
                if (found == null) found = child.GetComponentInChildren<T>();
            }
            return found;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awake, live, started;

        internal void Enable()
        {
            if (Engine.loading) return;
            if (!awake) { awake = true; Call("Awake"); }
            if (enabled && !live) { live = true; Call("OnEnable"); }
        }

        internal void Disable()
        {
            if (live) { live = false; Call("OnDisable"); }
        }

        internal void Call(string message)
        {
            // A message that returns IEnumerator, such as an IEnumerator Start, is called here but
            // its enumerator is dropped, whereas Unity runs it as a coroutine.
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            Engine.Resume(coroutine);
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wake;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // The player loop: Step plays one frame, then loads the scene that LoadLevel asked for.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loading;

        // Runs a coroutine to its next yield and keeps it until it ends.
        internal static void Resume(Coroutine coroutine)
        {
            coroutines.Remove(coroutine);
            if (!coroutine.routine.MoveNext()) return;
            // Any yielded value other than WaitForSeconds waits one frame here, whereas Unity
            // waits for a yielded Coroutine or nested IEnumerator to finish.
            coroutine.wake = Time.time + ((coroutine.routine.Current as WaitForSeconds)?.seconds ?? 0f);
            coroutines.Add(coroutine);
        }

        /// <summary>
        /// Each frame takes a fixed 0.05 s of game time here, unlike Unity's real frame time, so
        /// Run(1.5f) plays exactly 30 frames.
        /// </summary>
        public static void Step(float deltaTime = 0.05f)
        {
            Time.time += deltaTime;
            List<Behaviour> live = objects.SelectMany(o => o.components.OfType<Behaviour>()).Where(b => b.live).ToList();
            foreach (Behaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (Behaviour behaviour in live.Where(b => b.live)) behaviour.Call("Update");
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!coroutine.owner.gameObject.activeInHierarchy) coroutines.Remove(coroutine);
                else if (coroutine.wake <= Time.time + 1e-4f) Resume(coroutine);
            }
            if (Application.pendingLevel >= 0) Load();
        }

        public static void Run(float seconds)
        {
            for (float end = Time.time + seconds; Time.time < end - 1e-4f;) Step();
        }

        // Scenes are not written: the host registers a builder per scene index.
        private static void Load()
        {
            int level = Application.pendingLevel;
            Application.pendingLevel = -1;
            // Old objects get OnDisable here but never OnDestroy, which Unity also sends when a
            // scene is unloaded.
            foreach (GameObject root in objects.Where(o => o.transform.parent == null).ToList()) root.SetActive(false);
            objects.Clear();
            coroutines.Clear();
            loading = true;
            Application.scenes[level]();
            loading = false;
            Application.loadedLevel = level;
            foreach (GameObject o in objects.Where(o => o.activeInHierarchy).ToList())
            {
                foreach (Behaviour behaviour in o.components.OfType<Behaviour>()) behaviour.Enable();
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Application
    {
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int pendingLevel = -1;
        public static int loadedLevel { get; internal set; }
        public static void LoadLevel(int index) { pendingLevel = index; }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// Angles read back as set here, so -90 stays -90, while Unity stores a rotation and reads
        /// it back in 0 to 360, giving 270.
        /// </summary>
        public Vector3 localPosition, localEulerAngles, localScale = Vector3.one;

        // Setting the parent keeps the local values.
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position, rotation and scale instead.
            set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);

        public Vector3 TransformDirection(Vector3 v)
        {
            v = Turn(v, localEulerAngles, false);
            return parent == null ? v : parent.TransformDirection(v);
        }

        public Vector3 InverseTransformDirection(Vector3 v) => Turn(parent == null ? v : parent.InverseTransformDirection(v), localEulerAngles, true);

        public Vector3 TransformPoint(Vector3 p)
        {
            p = localPosition + Turn(Vector3.Scale(localScale, p), localEulerAngles, false);
            return parent == null ? p : parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            p = Turn((parent == null ? p : parent.InverseTransformPoint(p)) - localPosition, localEulerAngles, true);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public void LookAt(Vector3 target)
        {
            Vector3 d = (parent == null ? target - position : parent.InverseTransformDirection(target - position)).normalized;
            localEulerAngles = new Vector3(-(float)(Math.Asin(d.y) * 180 / Math.PI), (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0f);
        }

        // Unity's Euler order: about z, then x, then y; the inverse goes back the other way.
        private static Vector3 Turn(Vector3 v, Vector3 e, bool inverse)
        {
            return inverse ? Axis(Axis(Axis(v, 1, -e.y), 0, -e.x), 2, -e.z) : Axis(Axis(Axis(v, 2, e.z), 0, e.x), 1, e.y);
        }

        private static Vector3 Axis(Vector3 v, int axis, float degrees)
        {
            float c = (float)Math.Cos(degrees * Math.PI / 180), s = (float)Math.Sin(degrees * Math.PI / 180);
            return axis == 0 ? new Vector3(v.x, v.y * c - v.z * s, v.y * s + v.z * c)
                : axis == 1 ? new Vector3(v.x * c + v.z * s, v.y, -v.x * s + v.z * c)
                : new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public float magnitude => (float)Math.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector3 Normalize(Vector3 v) => v.normalized;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Reflect(Vector3 direction, Vector3 normal) => direction - 2f * Dot(direction, normal) * normal;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator *(float f, Vector3 a) => a * f;
        public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1f, 0f, 0f);
        public static Color black => new Color(0f, 0f, 0f);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Collider : Component
    {
        public bool enabled = true;

        // How far along the ray (unit direction) it enters this collider, or null; a ray that
        // starts inside or on the collider does not hit it.
        internal virtual float? Enter(Vector3 origin, Vector3 direction, out Vector3 normal) { normal = Vector3.zero; return null; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        internal override float? Enter(Vector3 origin, Vector3 direction, out Vector3 normal)
        {
            Vector3 o = transform.InverseTransformPoint(origin) - center;
            Vector3 d = transform.InverseTransformPoint(origin + direction) - center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] / 2f;
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i]) > half) return null;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    float sign = -Math.Sign(d[i]);
                    normal = transform.TransformDirection(new Vector3(i == 0 ? sign : 0f, i == 1 ? sign : 0f, i == 2 ? sign : 0f)).normalized;
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near > far || near <= 1e-3f ? (float?)null : near;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override float? Enter(Vector3 origin, Vector3 direction, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center), m = origin - c;
            float b = Vector3.Dot(m, direction), q = Vector3.Dot(m, m) - radius * radius, disc = b * b - q;
            float t = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
            normal = (origin + t * direction - c).normalized;
            return q <= 1e-3f || disc < 0f || t < 0f ? (float?)null : t;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        // The nearest active, enabled collider on a layer of the mask that the ray enters.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask = -1)
        {
            // The default mask of -1 here includes every layer, while Unity's default leaves out
            // the Ignore Raycast layer.
            hit = new RaycastHit { distance = maxDistance };
            direction = direction.normalized;
            foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy && (layerMask & 1 << o.layer) != 0))
            {
                foreach (Collider collider in o.GetComponents<Collider>().Where(c => c.enabled))
                {
                    float? t = collider.Enter(origin, direction, out Vector3 normal);
                    if (t <= hit.distance) hit = new RaycastHit { point = origin + t.Value * direction, normal = normal, distance = t.Value, collider = collider };
                }
            }
            return hit.collider != null;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> prefs = new Dictionary<string, string>();

        // The file named by PLAYERPREFS_FILE, else one under the user's folder.
        private static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".laser-mirrors-prefs");

        // What the player does when the game starts: reads back what was saved.
        public static void Load()
        {
            // Unity loads the preferences by itself; here nothing is read before Load.
            prefs = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        public static void Save() { File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value)); }
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        /// <summary>
        /// Ints and strings share one text table here: GetString on an int key gives its digits,
        /// and GetInt on text that is not a number throws FormatException, whereas Unity keeps the
        /// types apart and returns the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        public static void SetInt(string key, int value) { prefs[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out string value) ? value : defaultValue;
        public static void SetString(string key, string value) { prefs[key] = value; }
    }

    public class TextAsset
    {
        public readonly string text;
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        // The data files that the build copies to Resources/ beside the program.
        public static T Load<T>(string path) where T : TextAsset
        {
            // A missing file throws FileNotFoundException here, where Unity's Resources.Load
            // returns null.
            return (T)new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")));
        }
    }

    public class Material
    {
        public int renderQueue;
        public Color color;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        private readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying never turns false here, whereas Unity's turns false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public static class Debug
    {
        // Drawing is the renderer's.
        public static void DrawRay(Vector3 start, Vector3 direction, Color color, float duration) { }
    }
}
