// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform, with only what the scripts in src/ use.
// Written from those callers; EngineHost runs the lifecycle, the frames and the levels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name = "";
        internal bool destroyed;

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original); }
        public static void Destroy(Object obj) { EngineHost.toDestroy.Add(obj); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            go.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Component> found = EngineHost.Components().Where(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).ToList();
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        public override string ToString() { return name; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset, kept;
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject(string name = "New Game Object", params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, Type[] types)
        {
            this.name = name;
            this.asset = asset;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            if (!asset) EngineHost.objects.Add(this);
            foreach (Type t in types) AddComponent(t);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) EngineHost.Activate(c);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public void SetActive(bool value)
        {
            if (active == value) return;
            List<GameObject> tree = transform.Hierarchy().Select(t => t.gameObject).ToList();
            List<bool> before = tree.Select(g => g.activeInHierarchy).ToList();
            active = value;
            for (int i = 0; i < tree.Count; i++)
            {
                if (tree[i].activeInHierarchy == before[i]) continue;
                foreach (Component c in tree[i].components.ToList())
                {
                    if (value) EngineHost.Activate(c);
                    else if (c is Behaviour b && b.enabled) EngineHost.Call(c, "OnDisable");
                }
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList())
                EngineHost.Call(m, methodName, value);
        }

        public static GameObject Find(string name)
        {
            return EngineHost.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineHost.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy) EngineHost.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public sealed class Coroutine { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartRoutine(this, routine); }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position, scale = lossyScale;
            float angle = WorldAngle();
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (!worldPositionStays) return;
            position = world;
            Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
            localEulerAngles.z = angle - (newParent == null ? 0 : newParent.WorldAngle());
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        private float WorldAngle() { return localEulerAngles.z + (parentTransform == null ? 0 : parentTransform.WorldAngle()); }

        private Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + Rotated(Vector3.Scale(localScale, p), localEulerAngles.z);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        private Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 p = Rotated((parentTransform == null ? world : parentTransform.InverseTransformPoint(world)) - localPosition, -localEulerAngles.z);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        private static Vector3 Rotated(Vector3 p, float degrees)
        {
            float r = degrees * Mathf.Deg2Rad, cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
            return new Vector3(p.x * cos - p.y * sin, p.x * sin + p.y * cos, p.z);
        }

        public void Rotate(float x, float y, float z) { localEulerAngles += new Vector3(x, y, z); }

        public Transform Find(string childName) { return children.FirstOrDefault(c => c.gameObject.name == childName); }
        public Transform FindChild(string childName) { return Find(childName); }

        public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            List<Transform> siblings = parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        internal IEnumerable<Transform> Hierarchy()
        {
            yield return this;
            foreach (Transform child in children.ToList())
                foreach (Transform t in child.Hierarchy()) yield return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class HideInInspector : Attribute { }
}
