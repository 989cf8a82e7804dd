// Stand-in for the Unity engine, not Unity itself: only the members that the game's scripts call, what a
// scene built in code needs, and a frame loop in fixed frames of game time that runs the scripts as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.UI { }
namespace UnityEngine.SocialPlatforms { }
namespace Unity.VisualScripting { }

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new(0, 0);
        public static Vector2 up => new(0, 1);
        public static Vector2 right => new(1, 0);
        public static Vector2 operator -(Vector2 v) => new(-v.x, -v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public enum KeyCode { A, S, D, W }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class Object
    {
        public string name;
        internal bool gone;
        internal virtual bool Gone => gone;

        public static implicit operator bool(Object exists) => exists != null && !exists.Gone;

        // Takes effect at the end of the frame, children included.
        public static void Destroy(Object obj) => Engine.dying.Add((GameObject)obj);

        // Copies the object, its children and components; of a component only its public fields, as Unity serializes.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored here, unlike Unity, which gives the copy that
            // rotation.
            GameObject copy = Copy(original, null);
            copy.transform.position = position;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            // The copy keeps the original's name, unlike Unity, which appends (Clone) to it.
            GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.parent = parent;
            foreach (Component part in original.components)
            {
                Component made = part is Transform ? copy.transform : copy.AddComponent(part.GetType());
                // Field values are copied as they stand, so a list is shared with the original and
                // a reference to an object inside the copied tree still points into the original.
                // Unity instead gives the copy its own lists and remaps such references to the
                // copy.
                foreach (FieldInfo field in part.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    field.SetValue(made, field.GetValue(part));
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copy.transform);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        internal readonly List<Component> components = new();
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Awake waits for the next Frame here, unlike Unity, which calls Awake during
            // AddComponent on an active object.
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.Select(child => child.gameObject.GetComponentInChildren<T>())).FirstOrDefault(found => found != null);

        /// <summary>
        /// Only the flag changes here; no OnEnable or OnDisable is sent, as Unity would send.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string value) => tag == value;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool Gone => gameObject.gone;
        public bool CompareTag(string value) => gameObject.CompareTag(value);
    }

    // World position = parent's position + localPosition; setting the parent keeps the world position.
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new(1, 1, 1);
        Transform parentTransform;
        internal readonly List<Transform> children = new();

        public Vector3 position
        {
            // The parent's scale and rotation are ignored here, unlike Unity, which applies them
            // to localPosition.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void Translate(Vector3 translation) => position += translation;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Repeat(methodName, Time.time + time, repeatRate);

        void Repeat(string methodName, float at, float repeatRate) => Engine.Later(at, this, true, () =>
        {
            Repeat(methodName, at + repeatRate, repeatRate);
            Engine.Send(this, methodName);
        });

        public void CancelInvoke() => Engine.timers.RemoveAll(timer => timer.owner == this && timer.invoke);

        // Runs to the first yield; a WaitForSeconds resumes it that much later.
        public void StartCoroutine(IEnumerator routine)
        {
            // Only WaitForSeconds may be yielded: a null gives a NullReferenceException here,
            // where Unity would resume the routine on the next frame.
            if (routine.MoveNext())
                Engine.Later(Time.time + ((WaitForSeconds)routine.Current).seconds, this, false, () => StartCoroutine(routine));
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // Keeps the triggers set; a trigger that names a clip plays it, and the clip's end event reaches this object.
    public class Animator : Component
    {
        public HashSet<string> triggers = new();
        public Dictionary<string, (float length, string endEvent)> clips = new();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            if (clips.TryGetValue(name, out var clip))
                Engine.Later(Time.time + clip.length, this, false, () => Engine.SendMessage(gameObject, clip.endEvent));
        }

        public void ResetTrigger(string name) => triggers.Remove(name);
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    // A box at the object's position: size times localScale.
    public class Collider2D : Component
    {
        public Vector2 size = new(1, 1);
        internal Vector2 half => new(size.x * transform.localScale.x / 2, size.y * transform.localScale.y / 2);

        internal bool Overlaps(Vector2 point, Vector2 otherHalf) =>
            Math.Abs(point.x - transform.position.x) < half.x + otherHalf.x && Math.Abs(point.y - transform.position.y) < half.y + otherHalf.y;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        // Only the zero direction that the scripts use: the newest active collider under the point.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) =>
            new RaycastHit2D { collider = Engine.Live<Collider2D>().LastOrDefault(collider => collider.Overlaps(origin, Vector2.zero)) };
    }

    public class Camera
    {
        public static Camera main = new();
        /// <summary>
        /// The point comes back unchanged, so screen and world coordinates are the same, unlike
        /// with a Unity camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool clicked;
        internal static readonly HashSet<KeyCode> held = new();
        public static bool GetMouseButtonDown(int button) => button == 0 && clicked;
        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static readonly float deltaTime = 1f / 60;
    }

    public static class Random
    {
        static readonly System.Random random = new();
        /// <summary>
        /// NextDouble stays below 1, so maxInclusive itself is never returned, unlike Unity's float
        /// Range.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static float Ceil(float f) => MathF.Ceiling(f);
        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }

    // The player loop: what the Unity player does each frame, in fixed frames of game time.
    public static class Engine
    {
        internal record Timer(float at, Component owner, bool invoke, Action act);

        const BindingFlags AnyMethod = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public static readonly List<GameObject> objects = new();
        internal static readonly HashSet<GameObject> dying = new();
        internal static readonly List<Timer> timers = new();
        static HashSet<(Collider2D, Collider2D)> touching = new();
        static int frames;
        public static bool quit;

        public static void Reset()
        {
            objects.Clear();
            timers.Clear();
            touching.Clear();
            frames = 0;
            Time.time = 0;
            quit = false;
        }

        public static void Click(Vector3 at)
        {
            Input.mousePosition = at;
            Input.clicked = true;
            Frame();
        }

        public static void Press(KeyCode key)
        {
            Input.held.Add(key);
            Frame();
        }

        public static void Run(float seconds)
        {
            for (int left = (int)MathF.Round(seconds / Time.deltaTime); left > 0 && !quit; left--)
                Frame();
        }

        public static void Frame()
        {
            Time.time = ++frames * Time.deltaTime;
            List<MonoBehaviour> live = Live<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in live.Where(behaviour => !behaviour.awoken))
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in live.Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }

            List<Collider2D> colliders = Live<Collider2D>().ToList();
            // Any overlap counts here, with no Rigidbody2D or isTrigger needed as in Unity, and no
            // OnTriggerStay2D or OnTriggerExit2D is ever sent.
            HashSet<(Collider2D, Collider2D)> now = (from own in colliders
                                                     where own.gameObject.components.Any(part => part.GetType().GetMethod("OnTriggerEnter2D", AnyMethod) != null)
                                                     from other in colliders
                                                     where other != own && own.Overlaps(other.transform.position, other.half)
                                                     select (own, other)).ToHashSet();
            foreach ((Collider2D own, Collider2D other) in now.Except(touching))
                SendMessage(own.gameObject, "OnTriggerEnter2D", other);
            touching = now;

            foreach (MonoBehaviour behaviour in live.Where(behaviour => behaviour.gameObject.activeInHierarchy))
                Send(behaviour, "Update");

            for (Timer due; (due = timers.Where(timer => timer.at <= Time.time).MinBy(timer => timer.at)) != null;)
            {
                timers.Remove(due);
                if (due.owner && due.owner.gameObject.activeInHierarchy)
                    due.act();
            }

            foreach (GameObject obj in dying)
            {
                obj.transform.parent = null;
                Remove(obj);
            }
            dying.Clear();
            Input.clicked = false;
            Input.held.Clear();
        }

        static void Remove(GameObject obj)
        {
            obj.gone = true;
            objects.Remove(obj);
            foreach (Transform child in obj.transform.children)
                Remove(child.gameObject);
        }

        internal static IEnumerable<T> Live<T>() => objects.Where(obj => obj.activeInHierarchy).SelectMany(obj => obj.components.OfType<T>());

        internal static void Later(float at, Component owner, bool invoke, Action act) => timers.Add(new Timer(at, owner, invoke, act));

        internal static void Send(object target, string methodName, params object[] args) =>
            target.GetType().GetMethod(methodName, AnyMethod)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

        internal static void SendMessage(GameObject obj, string methodName, params object[] args)
        {
            foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToList())
                Send(behaviour, methodName, args);
        }
    }
}
