// Stand-in for Unity's object model (UnityEngine): not the real engine. GameObjects, components,
// the transform hierarchy and coroutines are plain C# objects driven by Host.Frame; no renderer, no
// sound, state only.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed, doomed;
        string name_;

        public virtual string name { get { return name_; } set { name_ = value; } }

        static bool Dead(Object o) => o is null || o.destroyed;

        /// <summary>As Unity: a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Host.Clone(original, parent);

        /// <summary>Marks the object; it is removed at the end of the frame.</summary>
        public static void Destroy(Object o) => Host.Doom(o);
        public static void DestroyObject(Object o) => Host.Doom(o);
        /// <summary>
        /// Does nothing here. In Unity it keeps the object alive when another scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Host.objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelf_;
        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.parent_;
                return activeSelf_ && !destroyed && (p is null || p.go.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value)
                return;
            activeSelf_ = value;
            if (value)
                Host.Wake(this);
            else
                Host.StopInactiveRoutines();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in r.types)
                    if (GetComponent(t) == null)
                        AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy)
                Host.Awaken(c);
            return c;
        }

        Component GetComponent(Type type) => components.Find(c => !c.destroyed && type.IsInstanceOfType(c));

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    return t;
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return default;
            T t = GetComponent<T>();
            if (t != null)
                return t;
            foreach (Transform child in transform.children)
            {
                t = child.go.GetComponentInChildren<T>(includeInactive);
                if (t != null)
                    return t;
            }
            return default;
        }

        /// <summary>The first active GameObject with this name.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in Host.objects)
                if (g.name == name && g.activeInHierarchy)
                    return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);

        /// <summary>Engine components' own wake-up (MonoBehaviours get Awake instead).</summary>
        internal virtual void Woke() { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        /// <summary>Finds a method without parameters by name, private ones too.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Host.FindMethod(GetType(), methodName, 0);
            if (m == null)
                throw new MissingMethodException(GetType().Name, methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal bool done;
    }

    public class Transform : Component
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parent_ is null ? localPosition : parent_.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
            set { localPosition = parent_ is null ? value : parent_.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return parent_ is null ? localRotation : parent_.rotation * localRotation; }
            set { localRotation = parent_ is null ? value : Quaternion.Inverse(parent_.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>Scale along the hierarchy, ignoring rotation.</summary>
        public Vector3 lossyScale => parent_ is null ? localScale : Vector3.Scale(parent_.lossyScale, localScale);

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parent_ is null ? local : parent_.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Transform parent { get { return parent_; } set { SetParent(value, true); } }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parent_))
                return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parent_?.children.Remove(this);
            parent_ = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (go.activeInHierarchy)
                Host.Wake(go);
            else
                Host.StopInactiveRoutines();
        }

        static float Div(float a, float b) => b == 0f ? a : a / b;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>A child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null)
                    return null;
            }
            return t;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output. Warnings and errors differ only by a text prefix, with no
        /// stack trace or log type as in Unity's console.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute
    {
        public MultilineAttribute() { }
        public MultilineAttribute(int lines) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    /// <summary>AddComponent adds the named components first when they are missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type type) { types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
    }

    public class MissingComponentException : SystemException
    {
        public MissingComponentException() { }
        public MissingComponentException(string message) : base(message) { }
    }

    public class UnassignedReferenceException : SystemException
    {
        public UnassignedReferenceException() { }
        public UnassignedReferenceException(string message) : base(message) { }
    }
}
