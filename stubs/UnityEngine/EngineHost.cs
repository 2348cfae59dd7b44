// The engine stand-in's host part (not Unity's): it runs frames with a fixed frame time, the
// lifecycle messages, coroutines, deferred destruction and level loads, and holds what a host
// sets: the level builder, the network, the cameras and the input. Reset() starts a run anew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Seconds one frame lasts, before Time.timeScale.</summary>
        public static float FrameTime = 1f / 30;
        /// <summary>Builds the objects of a level when Application.LoadLevel reaches it.</summary>
        public static Action<int> LevelBuilder;
        /// <summary>Answers an http(s) request, or null for a failed one; none plugged in means offline.</summary>
        public static Func<string, WWWForm, byte[]> Network;
        public static List<WebCamDevice> Cameras;
        /// <summary>What Debug.Log wrote, and the exceptions that the engine caught and logged.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Android intents that startActivity received.</summary>
        public static readonly List<AndroidJavaObject> Activities = new List<AndroidJavaObject>();
        public static int frameCount;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static int pendingLevel = -1;
        internal static bool mouseUp;
        private static readonly List<Routine> routines = new List<Routine>();

        private class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public int frame;
        }

        public static void Reset()
        {
            foreach (GameObject g in objects) foreach (Transform t in g.transform.Hierarchy()) { foreach (Component k in t.gameObject.components) k.destroyed = true; t.gameObject.destroyed = true; }
            objects.Clear(); toDestroy.Clear(); routines.Clear(); Log.Clear(); Activities.Clear();
            pendingLevel = -1; frameCount = 0; mouseUp = false;
            LevelBuilder = null; Network = null;
            Cameras = new List<WebCamDevice> { new WebCamDevice("Back", false), new WebCamDevice("Front", true) };
            Time.timeScale = 1; Time.time = 0;
            Screen.width = 720; Screen.height = 1280;
            Input.mousePosition = Vector3.zero; Input.deviceOrientation = DeviceOrientation.Unknown;
            Application.loadedLevel = 0;
            RenderTexture.active = null;
            PlayerPrefs.DeleteAll();
            // Every Reset seeds Random with 1, so each run deals the same random numbers, unlike
            // Unity, which seeds it differently at each launch.
            Random.InitState(1);
            ScreenshotManager.Reset();
        }

        static EngineHost() { Reset(); }

        /// <summary>An object kept out of the scene, to Instantiate from, as a prefab asset is.</summary>
        public static GameObject Prefab(string name, params Type[] components) { return new GameObject(name, true, components); }

        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
        public static void RunFor(float seconds) { Frames((int)Math.Ceiling(seconds / FrameTime - 0.001)); }

        public static void Frame()
        {
            frameCount++;
            foreach (MonoBehaviour m in Live()) if (m.awoken && !m.started) { m.started = true; Call(m, "Start"); }
            foreach (MonoBehaviour m in Live()) if (m.started) Call(m, "Update");
            foreach (Routine r in routines.ToList()) if (!(r.wait is WaitForEndOfFrame) && r.frame < frameCount) Resume(r);
            DestroyPending();
            foreach (MonoBehaviour m in Live()) if (m.started) Call(m, "OnRenderObject");
            foreach (Routine r in routines.ToList()) if (r.wait is WaitForEndOfFrame) Resume(r);
            DestroyPending();
            if (pendingLevel >= 0) LoadLevel();
            Time.time += Time.deltaTime;
            mouseUp = false;
        }

        /// <summary>A finger lifted at a screen point: Input reads it during the next frame.</summary>
        public static void Tap(Vector2 screenPoint) { Input.mousePosition = screenPoint; mouseUp = true; }

        /// <summary>A press on an object with a collider: OnMouseDown on its scripts.</summary>
        public static void MouseDown(GameObject go) { go.SendMessage("OnMouseDown"); }

        /// <summary>A user's click on a button: only an active, interactable one answers.</summary>
        public static void Click(GameObject go)
        {
            UI.Button b = go.GetComponent<UI.Button>();
            if (go.activeInHierarchy && b.enabled && b.interactable) b.onClick.Invoke();
        }

        /// <summary>A drag from one screen point to another, in steps, through the drag handlers.</summary>
        public static void Drag(GameObject go, Vector2 from, Vector2 to, int steps = 4)
        {
            EventSystems.PointerEventData data = new EventSystems.PointerEventData { pressPosition = from, position = from };
            Input.mousePosition = from;
            foreach (EventSystems.IBeginDragHandler h in go.GetComponents<EventSystems.IBeginDragHandler>()) h.OnBeginDrag(data);
            for (int i = 1; i <= steps; i++)
            {
                data.position = from + (to - from) * ((float)i / steps);
                Input.mousePosition = data.position;
                foreach (EventSystems.IDragHandler h in go.GetComponents<EventSystems.IDragHandler>()) h.OnDrag(data);
            }
            foreach (EventSystems.IEndDragHandler h in go.GetComponents<EventSystems.IEndDragHandler>()) h.OnEndDrag(data);
        }

        internal static IEnumerable<Component> Components()
        {
            return objects.ToList().SelectMany(g => g.components.ToList()).Where(c => !c.destroyed);
        }

        private static List<MonoBehaviour> Live()
        {
            return Components().OfType<MonoBehaviour>().Where(m => m.enabled && m.gameObject.activeInHierarchy).ToList();
        }

        internal static void Activate(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null) return;
            // Awake runs here whether or not the object is active, unlike Unity, which holds Awake
            // back until the object is first active.
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && c.gameObject.activeInHierarchy && !c.destroyed) Call(b, "OnEnable");
        }

        internal static void Call(Component c, string method, object value = null)
        {
            MethodInfo m = null;
            for (Type t = c.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
            if (m == null || !(c is MonoBehaviour)) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        internal static void LogException(Exception e) { Debug.Log(e.GetType().Name + ": " + e.Message); }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Resume(r);
            return new Coroutine();
        }

        private static void Resume(Routine r)
        {
            if (!r.owner || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); return; }
            while (true)
            {
                IEnumerator top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); routines.Remove(r); return; }
                if (!moved)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) { routines.Remove(r); return; }
                    continue;
                }
                if (top.Current is IEnumerator nested) { r.stack.Push(nested); continue; }
                r.wait = top.Current;
                r.frame = frameCount;
                return;
            }
        }

        private static void DestroyPending()
        {
            List<Object> pending = toDestroy.ToList();
            toDestroy.Clear();
            foreach (Object o in pending) DestroyNow(o);
        }

        /// <summary>
        /// Destroying calls OnDisable here but never OnDestroy, unlike Unity, which also calls
        /// OnDestroy on each destroyed script; level loads use this path too.
        /// </summary>
        private static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is Component c && !(o is Transform))
            {
                if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            GameObject go = o as GameObject ?? (o as Transform)?.gameObject;
            if (go == null) { o.destroyed = true; return; }
            foreach (Transform t in go.transform.Hierarchy().ToList())
            {
                foreach (Behaviour b in t.gameObject.components.OfType<Behaviour>())
                    if (b.enabled && t.gameObject.activeInHierarchy) Call(b, "OnDisable");
                foreach (Component k in t.gameObject.components) k.destroyed = true;
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
        }

        private static void LoadLevel()
        {
            int level = pendingLevel;
            pendingLevel = -1;
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) DestroyNow(g);
            Application.loadedLevel = level;
            LevelBuilder?.Invoke(level);
            foreach (GameObject g in objects.Where(g => g.kept).ToList()) g.SendMessage("OnLevelWasLoaded", level);
        }

        internal static Object Clone(Object original)
        {
            // Instantiating a component throws here, unlike Unity, which clones the component's
            // GameObject and returns the copy's component.
            if (!(original is GameObject source)) throw new NotSupportedException("Instantiate takes a GameObject here");
            List<GameObject> made = new List<GameObject>();
            GameObject copy = Copy(source, null, made);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            foreach (GameObject g in made)
                if (g.activeInHierarchy) foreach (Component c in g.components.ToList()) Activate(c);
            return copy;
        }

        private static GameObject Copy(GameObject source, Transform parent, List<GameObject> made)
        {
            GameObject copy = new GameObject(source.name, false, new Type[0]) { tag = source.tag, active = source.active };
            made.Add(copy);
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition; to.localScale = from.localScale; to.localEulerAngles = from.localEulerAngles;
            to.sizeDelta = from.sizeDelta; to.pivot = from.pivot;
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (Component c in source.components.Skip(1))
            {
                // This copy is shallow: a list, an array or a reference to another object in the
                // cloned tree stays shared with the original, unlike Unity, which copies
                // serialized lists and arrays and points references inside the tree at the copies.
                Component k = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                k.gameObject = copy;
                if (k is Behaviour b) { b.awoken = false; b.started = false; }
                // The copy's button starts with no listeners at all, unlike Unity, which keeps the
                // listeners saved with the object and drops only those added in code.
                if (k is UI.Button button) button.onClick = new UI.Button.ButtonClickedEvent();
                copy.components.Add(k);
            }
            foreach (Transform child in source.transform.children) Copy(child.gameObject, copy.transform, made);
            return copy;
        }
    }
}
