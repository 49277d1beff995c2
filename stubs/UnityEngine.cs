// Stand-in for the Unity engine, which can't run here: the members the scripts call, and the frame
// loop (Engine) that the example drives in Unity's place. Setting: PLAYER_PREFS, the file that keeps
// PlayerPrefs (default playerprefs.json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original)
        {
            // Components are copied with MemberwiseClone, so reference fields keep pointing at the
            // original's objects, unlike Unity, which remaps references within the cloned object.
            var copy = new GameObject(original.name + "(Clone)") { active = false };
            copy.transform.localPosition = original.transform.localPosition;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
                copy.Attach((Component)component.MemberwiseClone());
            copy.SetActive(original.activeSelf);
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition { get; set; }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Engine.invokes.Add((Engine.time + time, this, methodName));

        /// <summary>Runs the routine to its first yield; the frame loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (Engine.Step(routine))
                Engine.coroutines.Add(routine);
        }
    }

    public class Collider2D : Component { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            // Deactivating calls no OnDisable, unlike Unity, and coroutines keep running on
            // inactive objects.
            if (active == value)
                return;
            active = value;
            if (value)
                components.ToList().ForEach(Enable);
        }

        /// <summary>Calls the method on each component that has it, as the engine's messages do.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method name no component has is silently skipped, unlike Unity, which reports a
            // missing receiver by default.
            foreach (Component component in components.ToList())
                Engine.Send(component, methodName, value == null ? new object[0] : new[] { value });
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            component.awoken = component.started = false;
            components.Add(component);
            if (active)
                Enable(component);
            return component;
        }

        static void Enable(Component component)
        {
            if (!component.awoken)
            {
                component.awoken = true;
                Engine.Send(component, "Awake");
            }
            Engine.Send(component, "OnEnable");
        }
    }

    /// <summary>The frame loop: Start before a component's first frame, then Update, due Invokes, coroutines and callbacks.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(float due, MonoBehaviour target, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        internal static List<IEnumerator> coroutines = new List<IEnumerator>();
        internal static Queue<Action> callbacks = new Queue<Action>();
        internal static float time;

        public static IEnumerable<GameObject> Objects => objects;

        static bool Waiting => coroutines.Any(c => c.Current is WWW www && !www.isDone);

        /// <summary>True while a coroutine waits on a WWW that is not done yet, or a callback waits for its frame.</summary>
        public static bool Busy => Waiting || callbacks.Count > 0;

        public static void Reset()
        {
            objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            callbacks.Clear();
            time = 0;
        }

        public static void Frame()
        {
            time += FrameTime;
            // Every frame lasts exactly 1/60 second, so deltaTime never varies.
            Time.deltaTime = FrameTime;
            Component[] live = objects.Where(o => o.active).SelectMany(o => o.components).ToArray();
            foreach (Component component in live.Where(c => !c.started))
            {
                component.started = true;
                Send(component, "Start");
            }
            foreach (Component component in live)
                Send(component, "Update");
            foreach (var invoke in invokes.Where(i => i.due <= time).ToList())
            {
                invokes.Remove(invoke);
                Send(invoke.target, invoke.method);
            }
            foreach (IEnumerator routine in coroutines.ToList())
                if (!(routine.Current is WWW www && !www.isDone) && !Step(routine))
                    coroutines.Remove(routine);
            for (int due = callbacks.Count; due > 0; due--)
                callbacks.Dequeue()();
        }

        /// <summary>Runs frames for that much game time.</summary>
        public static void Run(float seconds)
        {
            for (float end = time + seconds; time + FrameTime / 2 < end;)
                Frame();
        }

        /// <summary>Runs a frame, and after each network answer or callback that waits, another.</summary>
        public static void Settle()
        {
            do
            {
                while (Waiting)
                    System.Threading.Thread.Sleep(5);
                Frame();
            }
            while (Busy);
        }

        internal static void Send(Component target, string method, params object[] args)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { info?.Invoke(target, info.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static bool Step(IEnumerator routine)
        {
            try { return routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); return false; }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public static class PlayerPrefs
    {
        public static string path = Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? "playerprefs.json";

        /// <summary>
        /// Every get reads the file and every set rewrites it at once, unlike Unity, which keeps
        /// prefs in memory until they are saved.
        /// </summary>
        static Dictionary<string, string> Load() => File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

        static void Save(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            File.WriteAllText(path, JsonSerializer.Serialize(prefs));
        }

        public static bool HasKey(string key) => Load().ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Load().TryGetValue(key, out string value) ? value : defaultValue;
        public static void SetString(string key, string value) => Save(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Load().TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        public static void SetInt(string key, int value) => Save(key, value.ToString());
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Uses the machine id file or the machine name in place of the device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
    }

    /// <summary>A device stand-in: there is no Android here, so calls give new objects and other values empty.</summary>
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args) => Make<T>();
        public T CallStatic<T>(string methodName, params object[] args) => Make<T>();
        public T GetStatic<T>(string fieldName) => Make<T>();

        static T Make<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }

    /// <summary>
    /// Posts to the URL; text is the response body once done, empty when the request failed; error is
    /// null unless the request failed or its status is not a success.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<HttpResponseMessage> sent;
        readonly Task<string> response;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            // The request is always a POST and needs post data.
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
            foreach (var header in headers)
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            sent = client.SendAsync(request);
            response = sent.ContinueWith(t => t.Result.Content.ReadAsStringAsync()).Unwrap();
        }

        public bool isDone => response.IsCompleted;
        public string text => response.IsCompletedSuccessfully ? response.Result : "";
        public string error => !sent.IsCompletedSuccessfully ? "request failed " + sent.Exception?.InnerException.Message : sent.Result.IsSuccessStatusCode ? null : (int)sent.Result.StatusCode + " " + sent.Result.ReasonPhrase;

        public void Dispose()
        {
            if (sent.IsCompletedSuccessfully)
                sent.Result.Dispose();
        }
    }
}

namespace UnityEngine.SceneManagement { }
namespace UnityEngine.Networking { }
