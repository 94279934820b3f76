// Stand-in for the Unity engine's object model (UnityEngine): objects, components, transforms, maths, input, camera,
// resources and settings. Only what src/ calls, doing the plain work; no rendering, no physics simulation.
// The frame loop that drives it is in Engine.cs; the host (example/) sets what the internal members hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = string.Empty;
        public virtual string name { get => objectName; set => objectName = value; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !Alive(a) && !Alive(b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Only a GameObject can be copied here: a component or another asset throws an
        /// InvalidCastException. Unity instead clones a component together with its GameObject and
        /// returns the copy's component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Clone((GameObject)(Object)original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject copy = Engine.Clone((GameObject)(Object)original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)(Object)copy;
        }

        /// <summary>Destroy(null) does nothing, as in Unity.</summary>
        public static void Destroy(Object obj) { if (obj != null) Engine.destroyQueue.Add(obj); }

        internal Object Copy() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform { get; internal set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            // Replacing the Transform carries over only the parent and the local position. The old
            // one keeps its children, rotation and scale, unlike Unity, where adding a
            // RectTransform keeps the hierarchy and pose.
            if (component is Transform t && transform != null)
            {
                Transform old = transform;
                components.Remove(old);
                transform = t;
                t.SetParent(old.parent);
                old.SetParent(null);
                t.localPosition = old.localPosition;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        static IEnumerable<GameObject> Active => Engine.objects.Where(o => o.activeInHierarchy).ToList();
        /// <summary>
        /// Only exact names match, unlike Unity, where a name with "/" is read as a path down the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Active.FirstOrDefault(o => o.name == name);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Active.FirstOrDefault(o => o.tag == tag);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Active.Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        /// <summary>What the host's show command prints of this component; null shows nothing.</summary>
        internal virtual string Show() => null;
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Transform : Component, IEnumerable
    {
        private Vector3 euler;
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; internal set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // The parent's rotation and scale are ignored, unlike Unity, which applies both to the
            // local position.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>The world angles: in 2D the parent's z angle adds to the object's own.</summary>
        public Vector3 eulerAngles
        {
            get => new Vector3(euler.x, euler.y, Wrap(euler.z + ParentZ));
            set => euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z - ParentZ));
        }

        float ParentZ => parent == null ? 0 : parent.eulerAngles.z;

        static float Wrap(float a) => (a % 360 + 360) % 360;

        public Quaternion rotation { set => eulerAngles = value.euler; }

        public void SetParent(Transform newParent)
        {
            Vector3 keep = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = keep;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Rect rect { get; set; }
        public Vector2 sizeDelta { get; set; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##})");
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
    }

    public struct Quaternion
    {
        internal Vector3 euler;
        public static Quaternion identity => new Quaternion();
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { euler = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color green => new Color(0, 1, 0);
        public static Color white => new Color(1, 1, 1);
        public override string ToString() => FormattableString.Invariant($"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})");
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Atan(float f) => (float)Math.Atan(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>Input as the host sets it: button and key edges hold for the one frame after the change.</summary>
    public static class Input
    {
        internal static bool[] held = new bool[3], was = new bool[3];
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<string> keysDown = new HashSet<string>();
        internal static Touch? touch;

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => held[button] && !was[button];
        public static bool GetMouseButtonUp(int button) => !held[button] && was[button];
        /// <summary>
        /// An axis the host never set reads 0, and an unknown key reads false. Unity throws an
        /// ArgumentException for a name it does not know.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetKeyDown(string key) => keysDown.Contains(key);
        public static int touchCount => touch == null ? 0 : 1;
        public static Touch GetTouch(int index) => touch.Value;
    }

    public static class Screen
    {
        public static int width => 800;
        public static int height => 600;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            // Treats the camera as orthographic and unrotated on a fixed 800×600 screen, and
            // returns the camera's own z. Unity would place the point screen.z in front of the
            // camera.
            float k = 2 * orthographicSize / Screen.height;
            Vector3 p = transform.position;
            return new Vector3(p.x + (screen.x - Screen.width / 2f) * k, p.y + (screen.y - Screen.height / 2f) * k, p.z);
        }

        internal override string Show() => "camera size " + orthographicSize.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
    }

    public static class Resources
    {
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) => Load<Object>(path);

        /// <summary>Prefabs that the host registered; any other asset is a blank placeholder.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // An unknown path for a type other than GameObject or Object gives a blank instance,
            // unlike Unity, which gives null.
            if (prefabs.TryGetValue(path, out GameObject prefab))
                return prefab as T;
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
                return null;
            T blank = (T)Activator.CreateInstance(typeof(T), true);
            blank.name = path;
            return blank;
        }
    }

    public enum RuntimePlatform { WindowsEditor, IPhonePlayer, Android, LinuxEditor }

    public static class Application
    {
        public static string dataPath { get; internal set; } = "src";
        public static string persistentDataPath { get; internal set; } = "persistent";
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxEditor;
        public static void Quit() => Engine.quit = true;
        public static void OpenURL(string url) => Console.WriteLine("[open url] " + url);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; internal set; } = "device-1";
    }

    public static class JsonUtility
    {
        static readonly System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Properties are written too, unlike Unity's JsonUtility, which writes only serializable
        /// fields.
        /// </summary>
        public static string ToJson(object obj) => System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Canvas
    {
        public static void ForceUpdateCanvases() { }
    }

    public class Sprite : Object { }
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }

    public class Material : Object
    {
        private Material() { }
        public Material(Shader shader) { name = shader.name; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>Plays nothing: it prints what it would play and keeps what is playing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => PlayDelayed(0);
        public void Stop() => isPlaying = false;

        /// <summary>
        /// The delay is ignored, and isPlaying stays true until Stop. In Unity, it turns false once
        /// a clip that doesn't loop ends.
        /// </summary>
        public void PlayDelayed(float delay)
        {
            isPlaying = true;
            Console.WriteLine($"[audio] {name} plays {clip?.name}{(loop ? " looped" : "")}");
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1) =>
            Console.WriteLine($"[audio] {name} plays {oneShot?.name} once at {volumeScale:0.##}");

        internal override string Show() => isPlaying ? "playing " + clip?.name : null;
    }

    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public class Coroutine { }
}
