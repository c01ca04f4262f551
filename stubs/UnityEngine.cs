// Stand-in for the Unity engine (UnityEngine): a plain stand-in, not the engine. It holds only the members
// that the scripts call, keeps the objects of the loaded scene, and, in Engine, does the engine's loop: it
// loads scenes, sends the scripts their messages, runs frames from the host's input, and writes what the
// engine would show as lines on standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static implicit operator bool(Object o) { return o != null; }

        // Only objects active in the scene are found, as in the engine.
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }

        public T GetComponentInChildren<T>() where T : class
        {
            return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }

        public T GetComponentInParent<T>() where T : class
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine to its first yield now; Engine steps it after Update from the next frame on.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) Engine.coroutines.Add((this, routine, Engine.frame));
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Quaternion rotation = Quaternion.identity;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
    }

    public class Camera : Behaviour
    {
        // No renderer here: a render is counted.
        public int renders;

        public void Render() { renders++; }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider { }

    public class Font : Object { }

    public static class Application
    {
        public static string loadedLevelName { get { return Engine.scene; } }
        public static int loadedLevel { get { return Array.IndexOf(Engine.scenes, Engine.scene); } }

        // The switch happens at the end of the frame.
        public static void LoadLevel(int index) { Engine.next = Engine.scenes[index]; }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return Engine.loading = new AsyncOperation { scene = levelName };
        }

        public static void Quit()
        {
            Engine.quit = true;
            Console.WriteLine("Quit");
        }
    }

    public class AsyncOperation
    {
        internal string scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public enum KeyCode { Escape, Q, R, Delete, Dollar, Ampersand }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key) { return Engine.input == key.ToString(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        // The upper bound is exclusive.
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();

        public static void Label(Rect position, string text, GUIStyle style) { Console.WriteLine(text); }
    }

    public class GUISkin
    {
        public Font font;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color red { get { return new Color(1, 0, 0, 1); } }
    }

    public enum TextAnchor { UpperLeft }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    /// <summary>
    /// The engine's loop, which the host drives: not an engine class. Scenes are loaded by name, in build order,
    /// with the host's build; each frame takes one line of input.
    /// </summary>
    public static class Engine
    {
        public static string[] scenes;
        public static Action<string> build;
        public static string scene;
        public static string input;
        public static bool quit;

        internal static string next;
        internal static AsyncOperation loading;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int frame;
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame)> coroutines = new List<(MonoBehaviour, IEnumerator, int)>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        // Drops the old scene's objects, has the host build the new ones, then sends Awake to the active scripts.
        public static void Load(string name)
        {
            objects.Clear();
            coroutines.Clear();
            started.Clear();
            loading = null;
            next = null;
            scene = name;
            build(name);
            Console.WriteLine("Scene loaded: " + name);
            Send(Scripts(), "Awake");
        }

        public static void Frame(string line)
        {
            input = line;
            foreach (MonoBehaviour script in Scripts().ToList())
            {
                if (script.gameObject.activeInHierarchy && started.Add(script)) Send(script, "Start");
            }
            Send(Scripts(), "Update");
            foreach (var c in coroutines.Where(c => c.frame < frame).ToList())
            {
                if (c.owner.gameObject.activeInHierarchy) Guard(c.owner.GetType().Name + " coroutine", () => { if (!c.routine.MoveNext()) coroutines.Remove(c); });
            }
            Send(Scripts(), "OnGUI");
            input = null;
            frame++;

            if (loading != null)
            {
                loading.progress = Math.Min(1f, loading.progress + 0.25f);
                if (loading.progress >= 1f)
                {
                    loading.isDone = true;
                    next = loading.scene;
                }
            }
            if (next != null) Load(next);
        }

        // Sends a message as the engine does: to a script's own method of that name, public or not, if it has one.
        public static void Send(Component target, string message, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) Guard(target.GetType().Name + "." + message, () => method.Invoke(target, args));
        }

        private static void Send(IEnumerable<MonoBehaviour> scripts, string message)
        {
            foreach (MonoBehaviour script in scripts.ToList())
            {
                if (script.gameObject.activeInHierarchy) Send(script, message);
            }
        }

        private static IEnumerable<MonoBehaviour> Scripts()
        {
            return objects.SelectMany(o => o.components).OfType<MonoBehaviour>();
        }

        // As in the engine, an exception in a script is written out and the frame goes on.
        private static void Guard(string where, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine(e.GetType().Name + " in " + where + ": " + e.Message);
            }
        }
    }
}

namespace UnityEngine.UI
{
}
