// Stand-in for the Unity engine (UnityEngine), written from what src/ calls: objects and components,
// the player's lifecycle and frame loop (Player), input, maths, a pinhole camera, sphere raycasts and
// a text screen in place of the renderer. It is not Unity and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Cinemachine;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    public class SerializeField : Attribute {}
    public class ExecuteInEditMode : Attribute {}
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) {} }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) {} }

    public class Object
    {
        static int lastId;
        int id = ++lastId;
        public virtual string name { get; set; }
        public int GetInstanceID() => id;
        public override string ToString() => name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            // Only the object's own components are copied, not its children, and each copy is
            // shallow, so lists and other reference fields are shared with the original. Unity's
            // Instantiate copies the whole hierarchy and gives the clone its own serialized data.
            foreach (var c in original.components.Skip(1)) {
                var clone = (Component)c.MemberwiseClone();
                clone.id = ++lastId;
                clone.gameObject = copy;
                if (clone is MonoBehaviour b) b.started = false;
                copy.components.Add(clone);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Player.Wake(copy.components);
            return copy;
        }

        /// <summary>
        /// Only the object passed is marked. Its children stay unmarked, so Player.Load drops them
        /// from the object list, while Unity keeps a root's whole hierarchy.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true;
        public string tag = "Untagged";
        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Player.objects.Add(this);
        }
        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes here and no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake or OnEnable is sent here; Player wakes new scripts only in Load or
            // Instantiate. Unity calls them from AddComponent at once when the object is active.
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// Inactive children are searched too, while Unity's form without arguments skips inactive
        /// objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public static GameObject Find(string name) => Player.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
        /// <summary>
        /// A tag that no object has gives null here, while Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Player.objects.FirstOrDefault(o => o.activeInHierarchy && o.tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        Vector3 local;
        internal readonly List<Transform> children = new List<Transform>();
        public Quaternion rotation;
        public Vector3 position
        {
            // Only offsets are combined; parent rotation and scale are ignored, unlike Unity.
            get => parentTransform == null ? local : parentTransform.position + local;
            set => local = parentTransform == null ? value : value - parentTransform.position;
        }
        public Transform parent
        {
            get => parentTransform;
            set {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: setting it sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public static void print(object message) => Console.WriteLine(message);
        public void StartCoroutine(IEnumerator routine) => Player.Step(this, routine);
        public void Invoke(string methodName, float time) =>
            Player.Schedule(this, null, Player.Message(GetType(), methodName), time);
    }

    public class ScriptableObject : Object {}

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// The Unity player's part: loads a level, wakes its scripts and runs frames. The host calls it.
    /// </summary>
    public static class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, MethodInfo method, double due)> pending =
            new List<(MonoBehaviour, IEnumerator, MethodInfo, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static GameObject hovered;
        public static bool quit;

        /// <summary>
        /// Removes every object not kept by DontDestroyOnLoad, builds the level, then wakes what it made.
        /// Returns the names of the kept objects.
        /// </summary>
        public static string[] Load(Action build)
        {
            objects.RemoveAll(o => !o.kept);
            pending.RemoveAll(p => !objects.Contains(p.owner.gameObject));
            var kept = objects.Select(o => o.name).ToArray();
            var before = objects.Count;
            Random.InitState(1);
            build();
            var made = objects.Skip(before).SelectMany(o => o.components).ToList();
            foreach (var b in made.OfType<MonoBehaviour>())
                foreach (var f in b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(b) == null
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(b, Activator.CreateInstance(f.FieldType));
            Wake(made);
            return kept;
        }

        internal static void Wake(IEnumerable<Component> components)
        {
            var scripts = components.OfType<MonoBehaviour>().Where(Runs).ToList();
            foreach (var b in scripts) Send(b, "Awake");
            foreach (var b in scripts) Send(b, "OnEnable");
        }

        static bool Runs(MonoBehaviour b) => Application.isPlaying || b.GetType().IsDefined(typeof(ExecuteInEditMode));

        /// <summary>
        /// One frame: due Starts, Updates, LateUpdates, coroutines and Invokes, mouse-over messages,
        /// then the input that lasts one frame is cleared.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            var scripts = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(Runs).ToList();
            foreach (var b in scripts.Where(b => !b.started && b.isActiveAndEnabled)) {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var message in new[] { "Update", "LateUpdate" })
                foreach (var b in scripts.Where(b => b.started && b.isActiveAndEnabled)) Send(b, message);
            // Coroutines and Invokes resume after LateUpdate here, while Unity resumes them after
            // Update and before LateUpdate.
            foreach (var p in pending.Where(p => p.due <= Time.time + 1e-6).ToList()) {
                pending.Remove(p);
                if (!objects.Contains(p.owner.gameObject)) continue;
                if (p.routine != null) Step(p.owner, p.routine);
                else Send(p.owner, p.method);
            }
            // Mouse messages are sent at the end of the frame here; Unity sends them before
            // Update.
            var camera = Camera.main;
            var over = camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out var hit)
                ? hit.transform.gameObject : null;
            if (hovered != null && hovered != over) SendAll(hovered, "OnMouseExit");
            if (over != null) SendAll(over, "OnMouseOver");
            hovered = over;
            Input.EndFrame();
        }

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                Schedule(owner, routine, null, (routine.Current as WaitForSeconds)?.seconds ?? 0);
        }

        internal static void Schedule(MonoBehaviour owner, IEnumerator routine, MethodInfo method, float delay) =>
            pending.Add((owner, routine, method, Math.Max(Time.time + delay, Time.time + Time.deltaTime)));

        internal static MethodInfo Message(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out var method)) {
                for (var t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                messages[(type, name)] = method;
            }
            return method;
        }

        static void SendAll(GameObject target, string name)
        {
            foreach (var b in target.components.OfType<MonoBehaviour>()) Send(b, name);
        }

        static void Send(MonoBehaviour b, string name) => Send(b, Message(b.GetType(), name));

        static void Send(MonoBehaviour b, MethodInfo method)
        {
            try {
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException e) {
                Console.WriteLine($"{e.InnerException.GetType().Name} in {b.GetType().Name}.{method.Name}: {e.InnerException.Message}");
            }
        }

        /// <summary>
        /// The text screen: the camera, each drawn object with its screen position and colours, each text.
        /// </summary>
        public static string Show()
        {
            var screen = new StringBuilder();
            var camera = Camera.main;
            if (camera != null)
                screen.AppendLine($"camera at {camera.transform.position}, field of view {camera.Lens:0.#}");
            foreach (var o in objects.Where(o => o.activeInHierarchy)) {
                var drawn = o.components.OfType<Renderer>().Where(r => r.enabled).Select(r => r.Describe()).ToList();
                if (drawn.Count > 0) {
                    var at = camera?.WorldToScreenPoint(o.transform.position);
                    screen.AppendLine($"{o.name}{(at?.z > 0 ? $" at ({at?.x:0}, {at?.y:0})" : "")}: {string.Join(", ", drawn)}");
                }
                foreach (var c in o.components) {
                    var text = c is Text t ? t.text : c is TMP_Text m ? m.text : c is InputField f ? f.text + (f.isFocused ? "_" : "") : null;
                    if (text != null) screen.AppendLine($"{o.name} text: \"{text}\"");
                }
            }
            return screen.ToString();
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        /// <summary>
        /// A fixed 60 frames a second, where Unity's deltaTime follows the real frame time.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float time => frameCount / 60f;
    }

    public static class Application
    {
        public static bool isPlaying { get; set; } = true;
        public static string dataPath => System.IO.Path.Combine(Environment.CurrentDirectory, "Assets");
        public static void Quit() => Player.quit = true;
        public static void OpenURL(string url) => Console.WriteLine("[browser] open " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1024 by 768 screen, unlike Unity's, which reports the real window size.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
    }

    public enum KeyCode { None, Return, Tab, Space, Escape, A, D, R, S, W }

    /// <summary>
    /// What the host sets before a frame; presses, clicks, the wheel and typed text last one frame.
    /// </summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        public static readonly HashSet<int> buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
        public static Vector3 mousePosition { get; set; } = new Vector3(Screen.width / 2, Screen.height / 2);
        public static Vector2 mouseScrollDelta { get; set; }
        public static string inputString { get; set; } = "";
        public static bool GetKey(KeyCode key) => held.Contains(key) || pressed.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => buttonsUp.Contains(button);
        internal static void EndFrame()
        {
            pressed.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
            mouseScrollDelta = new Vector2(0, 0);
            inputString = "";
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random(1);
        public static void InitState(int seed) => random = new System.Random(seed);
        /// <summary>
        /// Numbers come from .NET's System.Random, so a seed gives other values than Unity's
        /// generator does.
        /// </summary>
        public static int Range(int min, int max) => min < max ? random.Next(min, max) : min;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public float magnitude => (float)Math.Sqrt(Dot(this, this));
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistance)
        {
            var distance = Distance(current, target);
            return distance <= maxDistance ? target : current + (target - current) * (maxDistance / distance);
        }
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion {}

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color yellow => new Color(1, 1, 0);
        public static Color cyan => new Color(0, 1, 1);
        /// <summary>
        /// Prints a colour name where one matches and rgba(...) otherwise, while Unity prints RGBA
        /// with three decimals.
        /// </summary>
        public override string ToString()
        {
            var colour = this;
            return new[] { "white", "black", "gray", "red", "green", "blue", "yellow", "cyan" }.FirstOrDefault(n =>
                typeof(Color).GetProperty(n).GetValue(null).Equals(colour)) ?? $"rgba({r}, {g}, {b}, {a})";
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Shader
    {
        internal static readonly List<string> names = new List<string>();
        public static int PropertyToID(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, float> values = new Dictionary<int, float>();
        public void SetFloat(int nameID, float value) => values[nameID] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        internal virtual string Describe() => "colour " + material?.color;
    }

    public class MeshRenderer : Renderer
    {
        /// <summary>
        /// The values of the last property block set, copied as the renderer keeps them.
        /// </summary>
        public Dictionary<string, float> properties = new Dictionary<string, float>();
        public void SetPropertyBlock(MaterialPropertyBlock block) =>
            properties = block.values.ToDictionary(v => Shader.names[v.Key], v => v.Value);
        internal override string Describe() => base.Describe() + string.Concat(properties.Select(p => $", {p.Key} {p.Value}"));
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        internal override string Describe() => $"trail {startColor} to {endColor}";
    }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];
        public Vector3 GetPosition(int index) => positions[index];
        /// <summary>
        /// Only two positions exist, so an index of 2 or more throws, while Unity lets the position
        /// count be set.
        /// </summary>
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        internal override string Describe() => $"line {positions[0]} to {positions[1]}";
    }

    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>() is Camera c && c.enabled ? c : null;

        /// <summary>
        /// The live virtual camera's lens where there is one, as Cinemachine's brain sets it.
        /// </summary>
        internal float Lens => Player.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<CinemachineVirtualCamera>())
            .FirstOrDefault(v => v != null && v.enabled)?.m_Lens.FieldOfView ?? fieldOfView;
        float Scale => Screen.height / 2f / (float)Math.Tan(Lens * Math.PI / 360);

        public Ray ScreenPointToRay(Vector3 point)
        {
            var scale = Scale;
            var direction = new Vector3((point.x - Screen.width / 2f) / scale, (point.y - Screen.height / 2f) / scale, 1);
            return new Ray { origin = transform.position, direction = direction * (1 / direction.magnitude) };
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            var d = point - transform.position;
            var scale = Scale;
            return new Vector3(Screen.width / 2f + d.x / d.z * scale, Screen.height / 2f + d.y / d.z * scale, d.z);
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest sphere collider of an active object along the ray.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            // Only SphereColliders are tested, with their radius unscaled by the object's size,
            // where Unity tests every collider type with its scale.
            hit = default;
            var nearest = float.MaxValue;
            foreach (var o in Player.objects.Where(o => o.activeInHierarchy))
                foreach (var sphere in o.components.OfType<SphereCollider>()) {
                    var offset = ray.origin - o.transform.position;
                    var b = Vector3.Dot(offset, ray.direction);
                    var disc = b * b - Vector3.Dot(offset, offset) + sphere.radius * sphere.radius;
                    var distance = disc < 0 ? -1 : -b - (float)Math.Sqrt(disc);
                    if (distance >= 0 && distance < nearest) {
                        nearest = distance;
                        hit.transform = o.transform;
                    }
                }
            return hit.transform != null;
        }
    }
}
