// Stand-in for the Unity engine: what the scripts call and what the host (example/) needs to run their frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// A destroyed object stays true here, unlike Unity, where destroyed objects compare as
        /// false.
        /// </summary>
        public static implicit operator bool(Object value) => value != null;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>
        /// Only GameObjects can be copied here; a component throws, whereas Unity copies its
        /// GameObject. Unity also runs Awake during Instantiate, while here it waits for the next
        /// RunFrame.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)(Object)(original as GameObject).Copy(parent);

        /// <summary>
        /// Removal is immediate and works only for GameObjects, unlike Unity, which delays
        /// destruction until the current frame's updates end.
        /// </summary>
        public static void Destroy(Object value) => (value as GameObject).Leave();

        public static void DontDestroyOnLoad(Object target) => (target as GameObject).m_Kept = true;

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => GameObject.LiveObjects.SelectMany(gameObject => gameObject.m_Components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> s_Scene = new();
        internal readonly List<Component> m_Components = new();
        internal bool m_Kept;
        internal bool m_InScene = true;
        private bool m_Active = true;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            s_Scene.Add(this);
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }
        public bool activeSelf => m_Active;
        internal bool Live => m_InScene && m_Active && (transform.parent == null || transform.parent.gameObject.Live);
        internal static List<GameObject> LiveObjects => s_Scene.Where(gameObject => gameObject.Live).ToList();

        public void SetActive(bool value) => m_Active = value;

        public T AddComponent<T>() where T : Component, new() => Attach(new T());

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are included, unlike Unity's default, which skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => m_Components.OfType<T>()
            .Concat(transform.m_Children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>
        /// A missing method is silently ignored, unlike Unity's default, which logs an error when
        /// no receiver exists.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in m_Components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Receive(methodName, value);
            }
        }

        public static GameObject Find(string name) => LiveObjects.FirstOrDefault(gameObject => gameObject.name == name);

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) => LiveObjects.Where(gameObject => gameObject.tag == tag).ToArray();

        public GameObject AsPrefab()
        {
            Leave();
            return this;
        }

        internal void Leave()
        {
            m_InScene = false;
            s_Scene.Remove(this);
            transform.m_Children.ForEach(child => child.gameObject.Leave());
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, m_Active = m_Active };
            copy.transform.parent = parent;
            copy.transform.position = transform.position;
            foreach (Component component in m_Components.Skip(1))
            {
                copy.Attach(component.Clone());
            }
            transform.m_Children.ForEach(child => child.gameObject.Copy(copy.transform));
            return copy;
        }

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            m_Components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        /// <summary>
        /// A shallow copy: fields that point into the original hierarchy are not redirected to the
        /// copy, as Unity's Instantiate does.
        /// </summary>
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_Children = new();
        private Transform m_Parent;
        /// <summary>
        /// A plain world-space field, so moving a parent does not move its children, unlike Unity.
        /// </summary>
        public Vector3 position;

        public Transform parent
        {
            get => m_Parent;
            set
            {
                m_Parent?.m_Children.Remove(this);
                m_Parent = value;
                m_Parent?.m_Children.Add(this);
            }
        }

        /// <summary>
        /// Ignores rotation, unlike Unity, where right follows the transform's rotation.
        /// </summary>
        public Vector3 right => Vector3.right;

        public void Translate(Vector3 translation) => position += translation;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
        internal bool Live => enabled && gameObject.Live;

        public void Invoke(string methodName, float time) => Engine.s_Invokes.Add((this, methodName, Time.s_Clock + time));

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Engine.s_Coroutines.Add((this, routine));
            }
        }

        internal void Receive(string methodName, object value = null)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, flags);
                if (method != null)
                {
                    method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
                    return;
                }
            }
        }
    }

    // The host's side of the player loop.
    public static class Engine
    {
        internal static readonly List<(MonoBehaviour Behaviour, string Method, double Time)> s_Invokes = new();
        internal static readonly List<(MonoBehaviour Behaviour, IEnumerator Routine)> s_Coroutines = new();

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.s_Clock += deltaTime;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            MonoBehaviour[] created = behaviours.Where(behaviour => !behaviour.m_Started).ToArray();
            // Start is sent even to disabled behaviours, unlike Unity, which waits until a script
            // is enabled.
            foreach (string message in new[] { "Awake", "Start" })
            {
                foreach (MonoBehaviour behaviour in created)
                {
                    behaviour.m_Started = true;
                    behaviour.Receive(message);
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(behaviour => behaviour.Live))
            {
                behaviour.Receive("Update");
            }
            foreach (var call in s_Invokes.Where(call => call.Time <= Time.s_Clock).ToList())
            {
                s_Invokes.Remove(call);
                if (call.Behaviour.gameObject.m_InScene)
                {
                    call.Behaviour.Receive(call.Method);
                }
            }
            foreach (var coroutine in s_Coroutines.ToList())
            {
                // A yielded value is ignored and each coroutine resumes every frame, so
                // WaitForSeconds does not wait as it does in Unity.
                if (!coroutine.Behaviour.gameObject.m_InScene || !coroutine.Routine.MoveNext())
                {
                    s_Coroutines.Remove(coroutine);
                }
            }
            // Physics runs after Update here, whereas Unity steps physics and sends trigger
            // messages before Update.
            Physics.Step();
            Input.s_Down.Clear();
            SceneManagement.SceneManager.EndFrame();
        }

        public static void Reset()
        {
            GameObject.s_Scene.ToList().ForEach(gameObject => gameObject.Leave());
            Input.s_Axes.Clear();
        }
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;
    }

    /// <summary>
    /// The record's == compares exactly, unlike Unity's Vector3, whose == allows a small tolerance.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public record struct Color(float r, float g, float b)
    {
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
    }

    public class SerializeField : Attribute
    {
    }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored and nothing is added, unlike Unity, which adds the required
        /// component.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    public static class Time
    {
        internal static double s_Clock;
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> s_Axes = new();
        internal static readonly HashSet<string> s_Down = new();

        /// <summary>
        /// No smoothing, and an unknown axis gives 0, whereas Unity throws for an axis that is not
        /// set up.
        /// </summary>
        public static float GetAxis(string axisName) => s_Axes.GetValueOrDefault(axisName);

        public static bool GetButtonDown(string buttonName) => s_Down.Contains(buttonName);

        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;

        public static void PressButton(string buttonName) => s_Down.Add(buttonName);
    }

    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed) => s_Random = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive) => s_Random.Next(minInclusive, maxExclusive);

        /// <summary>
        /// NextSingle is below 1, so the maximum is never returned, unlike Unity's inclusive float
        /// Range.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * s_Random.NextSingle();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color;
        public static readonly List<(Vector3 From, Vector3 To, Color Color)> Lines = new();

        public static void DrawLine(Vector3 from, Vector3 to) => Lines.Add((from, to, color));
    }

    public static class Application
    {
        public static bool HasQuit { get; private set; }

        public static void Quit() => HasQuit = true;
    }

    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal float Gap(Vector3 point, Vector3 extent)
        {
            Vector3 gap = point - transform.position;
            float Axis(float distance, float width) => Math.Max(Math.Abs(distance) - width / 2, 0);
            return MathF.Sqrt(MathF.Pow(Axis(gap.x, size.x + extent.x), 2) + MathF.Pow(Axis(gap.y, size.y + extent.y), 2) + MathF.Pow(Axis(gap.z, size.z + extent.z), 2));
        }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> s_Touching = new();

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Object.FindObjectsOfType<Collider>().Where(collider => collider.Gap(position, Vector3.zero) <= radius).ToArray();

        internal static void Step()
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            HashSet<(Collider, Collider)> touching = colliders.SelectMany((collider, i) => colliders.Skip(i + 1)
                .Where(other => collider.Gap(other.transform.position, other.size) == 0).Select(other => (collider, other))).ToHashSet();
            // Any touching pair gets OnTriggerEnter, unlike Unity, which needs a trigger collider
            // and a Rigidbody.
            foreach ((Collider collider, Collider other) in touching.Except(s_Touching).SelectMany(pair => new[] { pair, (pair.Item2, pair.Item1) }))
            {
                if (collider.gameObject.m_InScene && other.gameObject.m_InScene)
                {
                    collider.gameObject.SendMessage("OnTriggerEnter", other);
                }
            }
            s_Touching = touching;
        }
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, string> Events = new();
        public string[] Triggers = [];

        public void SetTrigger(string name)
        {
            Triggers = [.. Triggers, name];
            if (Events.TryGetValue(name, out string animationEvent))
            {
                // The event fires at once, unlike Unity, where an animation event fires when the
                // clip reaches it.
                gameObject.SendMessage(animationEvent);
            }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where it turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> m_Offsets = new();

        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;

        public Vector2 GetTextureOffset(string name) => m_Offsets.GetValueOrDefault(name);
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain shared reference, unlike Unity, whose material getter hands each renderer its
        /// own copy.
        /// </summary>
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public int particleCount { get; private set; }

        public void Emit(int count) => particleCount += count;
    }

    public static class PlayerPrefs
    {
        private static readonly string s_Path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        public static bool HasKey(string key) => Load().ContainsKey(key);

        public static string GetString(string key) => Load().GetValueOrDefault(key, "");

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> values = Load();
            values[key] = value;
            // Writes to disk on every set, unlike Unity, which writes on Save or quit.
            Save(values);
        }

        public static void DeleteAll() => Save(new());

        private static Dictionary<string, string> Load() => File.Exists(s_Path)
            ? File.ReadLines(s_Path).Select(line => line.Split('\t', 2)).ToDictionary(pair => pair[0], pair => pair[1])
            : new();

        private static void Save(Dictionary<string, string> values) => File.WriteAllLines(s_Path, values.Select(pair => pair.Key + "\t" + pair.Value));
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static string s_NextScene;
        public static Action<string> Builder;

        /// <summary>
        /// Loads at the end of the current frame and returns nothing, unlike Unity's
        /// AsyncOperation.
        /// </summary>
        public static void LoadSceneAsync(string sceneName) => s_NextScene = sceneName;

        public static void LoadScene(string sceneName)
        {
            // The scene is swapped immediately, unlike Unity, which finishes LoadScene in the next
            // frame.
            GameObject.s_Scene.Where(gameObject => gameObject.transform.parent == null && !gameObject.m_Kept).ToList().ForEach(gameObject => gameObject.Leave());
            Builder(sceneName);
        }

        internal static void EndFrame()
        {
            string sceneName = s_NextScene;
            s_NextScene = null;
            if (sceneName != null)
            {
                LoadScene(sceneName);
            }
        }
    }
}
