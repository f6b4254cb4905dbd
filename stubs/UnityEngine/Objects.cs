// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform): hierarchy, components and the "destroyed is null" rule.
// The frame loop that calls the scripts is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] readonly int instanceId = ++nextId;
        [NonSerialized] internal bool destroyed;
        public string name { get; set; }

        public int GetInstanceID() => instanceId;
        public override string ToString() => name;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => instanceId;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent);
        public static void Destroy(Object obj, float delay = 0) => Engine.Destroy(obj, delay);
        public static void DontDestroyOnLoad(Object obj) => Engine.Keep(obj);
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset, kept;
        internal bool active = true;
        public string tag = "Untagged";

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Engine.Register(this);
            AddComponent<Transform>();
        }

        /// <summary>For clones: the transform is copied in by the engine.</summary>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Any string compares, unlike Unity, which accepts only tags defined in the project and
        /// reports an error for others.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) Engine.AwakeAll(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// RequireComponent and DisallowMultipleComponent keep no data here and are not checked, so
        /// no required component is added and duplicates are allowed, unlike Unity.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            // A RectTransform takes the place of a new object's Transform.
            if (c is Transform && components.Count > 1) components.RemoveAt(0);
            if (activeInHierarchy) Engine.AwakeOne(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
        }

        public T GetComponent<T>() => transform.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
    }

    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }
        public bool CompareTag(string t) => owner.tag == t;

        IEnumerable<Component> Here(Type t) => owner.components.Where(t.IsInstanceOfType);

        IEnumerable<Component> Below(Type t, bool includeInactive)
        {
            if (!includeInactive && !owner.activeInHierarchy) return Enumerable.Empty<Component>();
            return Here(t).Concat(transform.children.SelectMany(c => c.Below(t, includeInactive)));
        }

        IEnumerable<Component> Above(Type t)
        {
            for (var tr = transform; tr; tr = tr.parent)
                foreach (var c in tr.Here(t)) yield return c;
        }

        public Component GetComponent(Type t) => Here(t).FirstOrDefault();
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => Below(t, includeInactive).FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Below(typeof(T), includeInactive).Cast<T>().ToArray();
        /// <summary>
        /// Walks up through inactive parents too, unlike Unity's default GetComponentInParent,
        /// which searches only active objects.
        /// </summary>
        public T GetComponentInParent<T>() => (T)(object)Above(typeof(T)).FirstOrDefault();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale;
        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? (Quaternion.Inverse(parent.rotation) * value).Normalized() : value;
        }
        public Vector3 position
        {
            get => parent ? parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition) : localPosition;
            set => localPosition = parent ? Unscale(Quaternion.Inverse(parent.rotation) * (value - parent.position), parent.lossyScale) : value;
        }
        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }
        public Vector3 forward => rotation * Vector3.forward;

        static Vector3 Unscale(Vector3 v, Vector3 s) => new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var (pos, rot) = (position, rotation);
            var scale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            localScale = p ? Unscale(scale, p.lossyScale) : scale;
        }

        public void LookAt(Transform target, Vector3 worldUp)
        {
            var d = target.position - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void Rotate(float x, float y, float z) => localRotation = (localRotation * Quaternion.Euler(x, y, z)).Normalized();
    }

    /// <summary>
    /// No anchors, pivot or size: it acts as a plain Transform, unlike Unity's layout rectangle.
    /// </summary>
    public class RectTransform : Transform { }
}
