// Stand-in for the Unity engine's objects (UnityEngine.Object, GameObject, Component, Transform,
// RectTransform): plain C# that holds the scene's objects for Engine to run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        // Clones the object with its children and components; references into the cloned tree point
        // to the clones.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // Only a GameObject clones here; a component throws on this cast, while Unity's
            // Instantiate clones the component's object and returns the copied component.
            GameObject clone = ((GameObject)(Object)original).CloneTree(map, parent);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            if (clone.activeInHierarchy) clone.Propagate(true);
            return (T)(Object)clone;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // All instance fields are copied, private ones too, while Unity copies only the fields
            // it serializes.
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object clone)) value = clone;
                    f.SetValue(to, value);
                }
        }

        // Destroyed at the end of the frame, with its children.
        public static void Destroy(Object obj)
        {
            // A component throws on this cast, where Unity's Destroy removes just that component.
            Engine.doomed.Add((GameObject)obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            ((GameObject)obj).DestroyNow();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Attach(transform = new Transform());
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (activeInHierarchy != was) Propagate(!was);
        }

        // Wakes (or stops) the behaviours below an object whose activeInHierarchy just changed.
        internal void Propagate(bool active)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) b.SetLive(active);
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.Propagate(active);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b) Engine.behaviours.Add(b);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            // A RectTransform takes the place of the plain Transform, as in Unity.
            if (c is Transform t) { components.Remove(transform); transform = t; }
            Attach(c);
            if (c is MonoBehaviour b && activeInHierarchy) b.SetLive(true);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string tag) => this.tag == tag;

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, unlike Unity, which throws.
            return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
        {
            var clone = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.SetParent(parent);
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.children) child.gameObject.CloneTree(map, clone.transform);
            return clone;
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>())
            {
                Engine.Stop(b);
                Engine.behaviours.Remove(b);
                if (b.awoken) b.Call("OnDestroy");
            }
            transform.SetParent(null);
            Engine.objects.Remove(this);
            destroyed = true;
            foreach (Component c in components) c.destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>()
        {
            // Inactive children are included, unlike Unity's parameterless
            // GetComponentsInChildren; the object's own components come first, then each child's
            // subtree.
            return GetComponents<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
        }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        // For the host: keeps the local values, as a scene file does.
        public void SetParent(Transform parent)
        {
            // Unity's SetParent(parent) keeps the world position by default; this one keeps the
            // local values instead.
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }

        public Vector3 position
        {
            // Parent scale is ignored here, while Unity's world position includes it.
            get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 up => rotation * new Vector3(0, 1, 0);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// A root answers 0 here; Unity gives its index among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() => parent is null ? 0 : parent.children.IndexOf(this);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }
}
