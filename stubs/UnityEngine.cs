// Plain stand-in for the Unity engine, not Unity's code: objects and their lifetime, components,
// behaviours with their lifecycle messages, coroutines, the Transform hierarchy and the frame loop
// that drives them, as ../shared/engine-notes.md describes. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool alive(Object o) => o is not null && !o.destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static implicit operator bool(Object o) => alive(o);
        public static bool operator ==(Object a, Object b) => alive(a) || alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && !alive(this);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) => Engine.instantiate(original);

        public static void Destroy(Object obj)
        {
            if (alive(obj)) Engine.toDestroy.Add(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag;

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>Listing typeof(RectTransform) gives the object a RectTransform, as for UI.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentTransform is null || transform.parentTransform.gameObject.activeInHierarchy);

        internal void attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            attach(component);
            if (component is Behaviour behaviour && activeInHierarchy) Engine.wake(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive != activeInHierarchy) Engine.setActive(this, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        internal bool awoken;
        internal bool started;
        /// <summary>Raised with OnDisable, whether the behaviour or its object was switched off.</summary>
        internal event Action disabled;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (value == isEnabled) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    if (value) Engine.call(this, "OnEnable");
                    else Engine.disable(this);
                }
            }
        }

        public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject.activeInHierarchy;

        internal void raiseDisabled()
        {
            var handlers = disabled;
            disabled = null;
            handlers?.Invoke();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Unlike Unity, this returns nothing and there is no StopCoroutine here; as in Unity, the
        /// routine runs at once up to its first yield, but on an inactive object it silently does
        /// nothing where Unity logs an error.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.resume(new Engine.Routine {owner = this, body = routine});
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Position is a plain offset from the parent: no parent rotation or scale.</summary>
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// Angles are kept just as given, unlike Unity, which stores a rotation and reads back
        /// normalized angles, such as 270 after setting -90.
        /// </summary>
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform is null ? value : value - parentTransform.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 right
        {
            get
            {
                float angle = localEulerAngles.y * Mathf.Deg2Rad;
                // Only the y angle counts here, unlike Unity, where right follows the whole
                // rotation, including x, z and the parents'; for example y 90 gives (0, 0, -1).
                return new Vector3(MathF.Cos(angle), 0f, -MathF.Sin(angle));
            }
        }
    }

    public class RectTransform : Transform
    {
    }

    /// <summary>
    /// The player loop: wakes, updates and destroys objects. Step runs one frame; Reset tears the
    /// whole scene down, as loading a new one would.
    /// </summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Step()
        {
            Time.frameCount++;
            foreach (var b in behaviours.ToArray())
            {
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    call(b, "Start");
                }
            }
            foreach (var b in behaviours.ToArray()) if (b.started && b.isActiveAndEnabled) call(b, "Update");
            foreach (var r in routines.ToArray())
            {
                if (routines.Contains(r) && Time.time >= r.resumeAt - 0.0001f)
                {
                    routines.Remove(r);
                    resume(r);
                }
            }
            foreach (var b in behaviours.ToArray()) if (b.started && b.isActiveAndEnabled) call(b, "LateUpdate");
            destroyQueued();
        }

        public static void Run(float seconds)
        {
            for (int frames = (int)Math.Round(seconds / Time.deltaTime); frames > 0; frames--) Step();
        }

        public static void Reset()
        {
            toDestroy.AddRange(objects.Where(o => o.transform.parentTransform is null));
            destroyQueued();
            objects.Clear();
            routines.Clear();
            behaviours.Clear();
            Time.frameCount = 0;
        }

        /// <summary>Destroys at the end of the frame what was asked for during it.</summary>
        static void destroyQueued()
        {
            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var o in batch) destroyNow(o);
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void call(Behaviour b, string message)
        {
            var type = b.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[(type, message)] = method;
            }
            // A Start written as an IEnumerator is only called here, which builds its iterator
            // without running any of its body, unlike Unity, which runs such a Start as a
            // coroutine.
            method?.Invoke(b, null);
        }

        internal static void wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                call(b, "Awake");
            }
            if (b.isEnabled) call(b, "OnEnable");
        }

        internal static void disable(Behaviour b)
        {
            call(b, "OnDisable");
            b.raiseDisabled();
        }

        /// <summary>Wakes or switches off every behaviour below go whose own object is active.</summary>
        internal static void setActive(GameObject go, bool active)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToArray())
            {
                if (active) wake(b);
                else if (b.isEnabled && b.awoken)
                {
                    disable(b);
                    routines.RemoveAll(r => ReferenceEquals(r.owner, b));
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.active) setActive(child.gameObject, active);
            }
        }

        /// <summary>Runs a routine up to its next yield and queues it to go on when its wait is over.</summary>
        internal static void resume(Routine r)
        {
            if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) return;
            if (!r.body.MoveNext()) return;
            // A null wait resumes next frame.
            r.resumeAt = Time.time + (r.body.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime / 2);
            routines.Add(r);
        }

        static void destroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) setActive(go, false);
                go.transform.SetParent(null, true);
                destroyTree(go);
            }
            else if (o is Component c)
            {
                if (c is Behaviour b && b.isActiveAndEnabled && b.awoken) disable(b);
                destroyComponent(c);
                c.gameObject.components.Remove(c);
            }
        }

        static void destroyTree(GameObject go)
        {
            foreach (var c in go.components) destroyComponent(c);
            go.destroyed = true;
            foreach (var child in go.transform.children) destroyTree(child.gameObject);
        }

        static void destroyComponent(Component c)
        {
            if (c is Behaviour b && b.awoken) call(b, "OnDestroy");
            routines.RemoveAll(r => ReferenceEquals(r.owner, c));
            c.destroyed = true;
        }

        internal static GameObject instantiate(GameObject original)
        {
            var copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = cloneTree(original, copies);
            copy.transform.localPosition = original.transform.position;
            foreach (var pair in copies)
            {
                if (pair.Key is Component from && from is not Transform) copyFields(from, (Component)pair.Value, copies);
            }
            if (copy.activeInHierarchy) setActive(copy, true);
            return copy;
        }

        static GameObject cloneTree(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name, original.transform is RectTransform ? new[] {typeof(RectTransform)} : Type.EmptyTypes)
            {
                active = original.active, tag = original.tag
            };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            foreach (var c in original.components.Skip(1))
            {
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.attach(component);
                copies[c] = component;
            }
            foreach (var child in original.transform.children)
            {
                cloneTree(child.gameObject, copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// Copies the serialized fields: the public and [SerializeField] ones of the game's scripts,
        /// all but [NonSerialized] ones of the engine's own components. A reference into the copied
        /// tree points at the matching part of the copy.
        /// </summary>
        static void copyFields(Component from, Component to, Dictionary<Object, Object> copies)
        {
            if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (var t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || engineType || f.IsDefined(typeof(SerializeField)))) continue;
                    var value = f.GetValue(from);
                    // Values are copied as references, so a list, array or plain class held in a
                    // field ends up shared by original and copy, unlike Unity, which serializes
                    // such values and gives the copy its own.
                    f.SetValue(to, value is Object o && copies.TryGetValue(o, out var mapped) ? mapped : value);
                }
            }
        }
    }
}
