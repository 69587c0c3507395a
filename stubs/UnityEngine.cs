// A plain stand-in for the Unity engine (UnityEngine), which no registry serves: only the members that
// src/ and the example call, plus a player loop that the host steps one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // Equals stays by reference.
    public class Object
    {
        public string name;

        internal bool destroyed;

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType<Object>().FirstOrDefault(type.IsInstanceOfType);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        // A GameObject goes with its children and components.
        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here. Unity defers Object.Destroy until the end of
            // the current frame.
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                go.transform.parent = null;
                GameObject.all.Remove(go);
                go.components.ForEach(c => c.destroyed = true);
            }
            obj.destroyed = true;
        }

        // A scene load keeps the root object so marked.
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).persistent = true;
        }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            AddComponent<Transform>();
        }

        // A RectTransform replaces the Transform, as in Unity; add it before parenting.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            return component;
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here. Unity also calls OnEnable or OnDisable on the object's
            // behaviours.
            activeSelf = value;
        }

        public void SendMessage(string methodName)
        {
            // A message with no receiver passes silently here. Unity's default SendMessage logs an
            // error when no component has the method.
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                b.Send(methodName);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.components.OfType<T>().FirstOrDefault();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        /// <summary>
        /// The position is stored as given and does not move with the parent. In Unity, it is the
        /// world position and follows the parent.
        /// </summary>
        public virtual Vector3 position { get; set; }

        public Vector3 forward { get; private set; }

        public Transform parent
        {
            get { return _parent; }
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void LookAt(Transform target)
        {
            forward = (target.position - position).normalized;
        }
    }

    // Its position is its anchor's point on the screen plus anchoredPosition.
    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchoredPosition;
        private float _z;

        public override Vector3 position
        {
            get { return new Vector3(anchorMin.x * Screen.width + anchoredPosition.x, anchorMin.y * Screen.height + anchoredPosition.y, _z); }
            set
            {
                anchoredPosition = new Vector2(value.x - anchorMin.x * Screen.width, value.y - anchorMin.y * Screen.height);
                _z = value.z;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        private readonly List<(IEnumerator body, int frame)> _routines = new List<(IEnumerator, int)>();
        internal bool awoken;
        internal bool started;

        // Runs the routine up to its first yield at once.
        public void StartCoroutine(IEnumerator routine)
        {
            if (Advance(routine))
            {
                _routines.Add((routine, Time.frameCount));
            }
        }

        public void StopAllCoroutines()
        {
            _routines.Clear();
        }

        internal void ResumeCoroutines()
        {
            foreach (var routine in _routines.ToArray())
            {
                bool waiting = routine.body.Current is WaitUntil w && !w.predicate();
                if (routine.frame == Time.frameCount || waiting || !_routines.Contains(routine))
                {
                    continue;
                }
                if (!Advance(routine.body))
                {
                    _routines.Remove(routine);
                }
            }
        }

        // Runs on until the routine yields null or a WaitUntil whose predicate does not hold yet.
        private static bool Advance(IEnumerator body)
        {
            while (body.MoveNext())
            {
                if (!(body.Current is WaitUntil w) || !w.predicate())
                {
                    return true;
                }
            }
            return false;
        }

        // The message is looked up on the behaviour's own type first, private ones included.
        internal void Send(string message)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            MethodInfo method = null;
            for (Type t = GetType(); method == null && t != null; t = t.BaseType)
            {
                method = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
            }
            method?.Invoke(this, null);
        }
    }

    // The host steps it: each frame Awake, Start and Update reach the active behaviours, then coroutines resume.
    public static class PlayerLoop
    {
        public static void Step()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            // Awake waits for the next step here. Unity calls it as soon as the component is added
            // to an active object.
            foreach (MonoBehaviour b in Live().Where(b => !b.awoken))
            {
                b.awoken = true;
                b.Send("Awake");
            }
            foreach (MonoBehaviour b in Live().Where(b => b.awoken && !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (MonoBehaviour b in Live().Where(b => b.started))
            {
                b.Send("Update");
            }
            foreach (MonoBehaviour b in Live())
            {
                b.ResumeCoroutines();
            }
        }

        public static void Run(float seconds)
        {
            for (float end = Time.time + seconds - Time.deltaTime / 2f; Time.time < end;)
            {
                Step();
            }
        }

        // Behaviours destroyed or deactivated earlier in the same phase are passed over.
        private static IEnumerable<MonoBehaviour> Live()
        {
            return Object.FindObjectsOfType<MonoBehaviour>().Where(b => b != null && b.gameObject.activeInHierarchy);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Every frame is exactly 1/60 s here, where Unity's deltaTime varies from frame to frame.
        /// </summary>
        public static float deltaTime { get; } = 1f / 60f;
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The fullscreen flag is ignored, and the size applies at once. Unity applies a
            // resolution change when the frame ends.
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            // Only the quitting event runs here; nothing stops, so the host must check the event
            // itself.
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return Math.Clamp(value, min, max);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp(t, 0f, 1f);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    public record struct Vector2(float x, float y)
    {
        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public Vector3 normalized
        {
            get
            {
                // A zero vector gives NaN here, while Unity's normalized returns zero for a vector
                // too small to normalize.
                float length = MathF.Sqrt(x * x + y * y + z * z);
                return new Vector3(x / length, y / length, z / length);
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
        }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public class Camera : Component
    {
        public static Camera main
        {
            // Gives the first active camera found, while Unity's Camera.main looks for the camera
            // tagged MainCamera.
            get { return FindObjectOfType<Camera>(); }
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("Sound: " + clip.name);
        }
    }

    public sealed class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    // Stands for a controller asset; its clips' events are sent when a float parameter passes their time.
    public class RuntimeAnimatorController : Object
    {
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private RuntimeAnimatorController _controller;
        private int _triggerFrame = -1;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set
            {
                _controller = value;
                _floats.Clear();
            }
        }

        // A trigger holds the animator in transition until the next frame.
        public void SetTrigger(string name)
        {
            _triggerFrame = Time.frameCount;
        }

        public bool IsInTransition(int layerIndex)
        {
            // The layer index is ignored, and only the trigger's own frame counts as a transition
            // here.
            return _triggerFrame == Time.frameCount;
        }

        public float GetFloat(string name)
        {
            return _floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetFloat(string name, float value)
        {
            float old = GetFloat(name);
            _floats[name] = value;
            // Events fire at the moment a float passes their time, with no clip playing, unlike
            // Unity, where clip playback raises them.
            foreach (AnimationEvent e in _controller?.events ?? new AnimationEvent[0])
            {
                if (old < e.time && value >= e.time)
                {
                    gameObject.SendMessage(e.functionName);
                }
            }
        }
    }
}
