// Stand-in for the Unity engine (UnityEngine): not the engine, only the few members that the
// game's scripts use, with small real behaviour, so that they build and run outside Unity.
// StandInPlayer plays the player loop for the host (example/) and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool dying, destroyed;

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Marks the object; it goes at the end of the frame, with a GameObject's children.</summary>
        public static void Destroy(Object obj)
        {
            obj.dying = true;
            if (obj is GameObject go)
                foreach (Transform child in go.transform.children) Destroy(child.gameObject);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        }

        /// <summary>Copies a GameObject with new components of the same types, active.</summary>
        public static Object Instantiate(Object original, Transform parent = null)
        {
            var source = (GameObject)original;
            // Unlike Unity, which copies the original's field values and keeps its active state,
            // this stub gives the copy fresh components with default fields, and the copy is
            // always active, even when the original is an inactive prefab.
            var copy = new GameObject(source.name + "(Clone)");
            copy.transform.parent = parent;
            foreach (Component c in source.components.Skip(1)) copy.AddComponent(c.GetType());
            return copy;
        }

        public static T FindObjectOfType<T>()
        {
            return StandInPlayer.objects.Where(g => g.activeSelf && !g.dying).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, where Unity gives a plain Transform to a
            // new GameObject.
            transform = AddComponent<RectTransform>();
            StandInPlayer.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            // The name is copied once, so renaming the GameObject later is not reflected here,
            // unlike Unity, where a component's name is always its GameObject's name.
            component.name = name;
            components.Add(component);
            if (activeSelf) StandInPlayer.Awake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Activating calls Awake on the components that have not had it.</summary>
        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is ever sent here, unlike Unity, which calls them when an
            // object or script is activated or deactivated.
            activeSelf = value;
            if (value) foreach (Component c in components.ToList()) StandInPlayer.Awake(c);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool awoken, started;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Transform : Component, System.Collections.IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;
        public Vector3 localPosition;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        /// <summary>The children, as a foreach over a Transform gives them.</summary>
        public System.Collections.IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetAsFirstSibling()
        {
            parent?.children.Remove(this);
            parent?.children.Insert(0, this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        public Vector2 offsetMin;
        /// <summary>
        /// Unlike Unity, which derives rect from the anchors and pivot, this stub always centres
        /// the pivot and takes sizeDelta as the whole size, so sizeDelta (100, 40) gives the rect
        /// (-50, -20, 100, 40).
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public record struct Vector2(float x, float y)
    {
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 forward => new Vector3(0, 0, 1);
    }

    public record struct Color(float r, float g, float b, float a);

    public record struct Rect(float x, float y, float width, float height);

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public enum KeyCode { Escape }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, timeScale = 1f;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);

        static void Write(object message, LogType type) => Write(message?.ToString(), new System.Diagnostics.StackTrace(2, true).ToString(), type);

        internal static void Write(string message, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            Application.LogMessage(message, stackTrace, type);
        }
    }

    public static class Application
    {
        public static string version = "1.0";
        public static event Action<string, string, LogType> logMessageReceived;

        internal static void LogMessage(string message, string stackTrace, LogType type) => logMessageReceived?.Invoke(message, stackTrace, type);

        internal static void Reset() => logMessageReceived = null;

        /// <summary>As on quitting: OnApplicationQuit for every script, then PlayerPrefs are saved.</summary>
        public static void Quit()
        {
            // The process keeps running after this, unlike a Unity player, which closes.
            foreach (Component c in StandInPlayer.Live()) StandInPlayer.Send(c, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Unity gives an identifier for the device; this stub uses the machine name.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    /// <summary>Kept as JSON in the file that PLAYERPREFS_FILE names (PlayerPrefs.json by default).</summary>
    public static class PlayerPrefs
    {
        static readonly string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json";
        static readonly Dictionary<string, double> values = File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, double>>(File.ReadAllText(file)) : new Dictionary<string, double>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out double v) ? (int)v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out double v) ? (float)v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
        public static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(values));
    }

    /// <summary>Reads Resources/PATH.json beside the program; a loaded asset is kept and shared.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) => Load<GameObject>(path);

        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue(path, out Object asset)) return asset as T;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            string text = File.ReadAllText(file);
            if (typeof(T) == typeof(TextAsset))
            {
                asset = new TextAsset { text = text };
            }
            else if (typeof(T) == typeof(GameObject))
            {
                // A prefab: {"components": ["TypeName", ...]}, kept as an inactive template.
                var prefab = new GameObject();
                prefab.SetActive(false);
                StandInPlayer.objects.Remove(prefab);
                foreach (JsonElement type in JsonDocument.Parse(text).RootElement.GetProperty("components").EnumerateArray())
                    prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(type.GetString())).First(t => t != null));
                asset = prefab;
            }
            else
            {
                asset = (Object)JsonSerializer.Deserialize(text, typeof(T), new JsonSerializerOptions { IncludeFields = true });
            }
            asset.name = Path.GetFileName(path);
            loaded[path] = asset;
            return (T)asset;
        }
    }

    /// <summary>
    /// The host's side of the stand-in: Frame runs one frame of the player loop, Press a key for the
    /// next frame.
    /// </summary>
    public static class StandInPlayer
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static void Press(KeyCode key) => pressed.Add(key);

        public static void Frame(float seconds)
        {
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Input.down = new HashSet<KeyCode>(pressed);
            pressed.Clear();

            foreach (Component c in Live().Where(c => !c.started))
            {
                c.started = true;
                Send(c, "Start");
            }
            foreach (Component c in Live().Where(c => c.started)) Send(c, "Update");

            SceneManager.Step();

            foreach (GameObject go in objects.ToList())
            {
                foreach (Component c in go.components.Where(c => go.dying || c.dying).ToList())
                {
                    if (c.awoken) Send(c, "OnDestroy");
                    c.destroyed = true;
                    go.components.Remove(c);
                }
                go.destroyed = go.dying;
                if (go.dying)
                {
                    objects.Remove(go);
                    go.transform.parent = null;
                }
            }
        }

        /// <summary>Destroys every object, kept ones too, and drops the log listeners, as a new run would start.</summary>
        public static void Reset()
        {
            Application.Reset();
            foreach (GameObject go in objects.ToList()) Object.Destroy(go);
            Frame(0f);
        }

        internal static List<Component> Live()
        {
            return objects.Where(g => g.activeSelf && !g.dying).SelectMany(g => g.components)
                .Where(c => c is Behaviour b && b.enabled && !c.dying && c.awoken).ToList();
        }

        internal static void Awake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Send(c, "Awake");
        }

        /// <summary>Calls a message if the script has it; what it throws is logged and the frame goes on.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            MethodInfo method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Write(e.InnerException.GetType().Name + ": " + e.InnerException.Message, e.InnerException.StackTrace, LogType.Exception);
            }
        }

        internal static bool Kept(GameObject go) => go.kept || go.transform.parent != null && Kept(go.transform.parent.gameObject);
    }
}
