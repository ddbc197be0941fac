// Stand-in for the Unity engine (UnityEngine): a plain host that lets the scripts run the way Unity
// runs them. Objects, components and the transform tree, the lifecycle (Awake, OnEnable, Start,
// Update, OnDisable, OnDestroy), frames and coroutines, PlayerPrefs in memory, and the maths the
// scripts use. Host is the host-side part that plays Unity's role for the example and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o == null); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is Component c)
            {
                GameObject copy = Host.CloneTree(c.gameObject);
                return (T)(Object)copy.components[c.gameObject.components.IndexOf(c)];
            }
            if (original is GameObject g) return (T)(Object)Host.CloneTree(g);
            return (T)original.CloneAsset();
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Transform t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

        public static void Destroy(Object obj, float t = 0f) { Host.Destroy(obj, t); }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true;
        internal bool isAsset;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, whereas Unity gives a plain Transform to
            // objects that are not UI.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            Host.gameObjects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelf_; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !activeSelf_) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            List<(Component, bool)> before = Host.Snapshot(this);
            activeSelf_ = value;
            Host.Apply(before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            Host.InitSerializedFields(c);
            components.Add(c);
            if (activeInHierarchy) Host.Wake(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag just finds nothing and gives null here, unlike Unity, which throws
            // for a tag that is not defined.
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.gameObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        internal bool awoken;
        internal bool started;
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        bool enabled_ = true;

        public bool enabled
        {
            get { return enabled_; }
            set
            {
                if (enabled_ == value) return;
                List<(Component, bool)> before = Host.Snapshot(gameObject);
                enabled_ = value;
                Host.Apply(before);
            }
        }

        internal bool Running { get { return enabled_ && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parent_; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal Vector3 lossyScale
        {
            get { return parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parent_ == null ? localPosition : parent_.position + parent_.rotation * Vector3.Scale(parent_.lossyScale, localPosition); }
            set
            {
                if (parent_ == null) { localPosition = value; return; }
                Vector3 local = Quaternion.Inverse(parent_.rotation) * (value - parent_.position);
                Vector3 s = parent_.lossyScale;
                localPosition = new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return parent_ == null ? localRotation : parent_.rotation * localRotation; }
            set { localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            List<(Component, bool)> before = Host.Snapshot(gameObject);
            if (parent_ != null) parent_.children.Remove(this);
            parent_ = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            Host.Apply(before);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wait;
        internal int frame;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The host's side of the engine: frames, clicks, rendering and a fresh scene.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frameCount;

        /// <summary>Runs one frame: Start where due, Update, the tweens, coroutines, then destroys.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            frameCount++;
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour b in live)
            {
                if (b.Running && !b.started)
                {
                    b.started = true;
                    object r = Call(b, "Start");
                    if (r is IEnumerator e) b.StartCoroutine(e);
                }
            }
            foreach (MonoBehaviour b in live)
            {
                if (b.Running && b.started) Call(b, "Update");
            }
            DG.Tweening.DOTween.Tick(deltaTime);
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!coroutines.Contains(c) || c.frame == frameCount) continue;
                if (c.wait > 0f)
                {
                    c.wait -= deltaTime;
                    if (c.wait > 0f) continue;
                }
                Step(c);
            }
            Input.ClearFrame();
            foreach (var p in pendingDestroy.ToList())
            {
                if (p.at <= Time.time)
                {
                    pendingDestroy.Remove(p);
                    DestroyNow(p.obj);
                }
            }
        }

        /// <summary>Runs frames until the condition holds, letting pool threads finish, for at most the given seconds of real time.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 5f)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Frame();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += deltaTime) Frame(deltaTime);
        }

        /// <summary>A mouse click on an object: its OnMouseDown, as Unity sends it.</summary>
        public static void Click(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour b && b.Running) Call(b, "OnMouseDown");
            }
        }

        /// <summary>A click on the GUILayout button with this label, reached through OnGUI.</summary>
        public static void ClickGUI(string label)
        {
            GUILayout.clicked = label;
            foreach (MonoBehaviour b in Behaviours()) if (b.Running) Call(b, "OnGUI");
            GUILayout.clicked = null;
        }

        /// <summary>Renders a frame through a camera: OnWillRenderObject with Camera.current set.</summary>
        public static void Render(Camera camera)
        {
            Camera.current = camera;
            foreach (MonoBehaviour b in Behaviours()) if (b.Running) Call(b, "OnWillRenderObject");
            Camera.current = null;
        }

        /// <summary>Unloads the scene as a new scene load does: every object is destroyed.</summary>
        public static void UnloadScene()
        {
            foreach (GameObject g in gameObjects.ToList()) if (!g.isAsset && g.transform.parent == null) DestroyNow(g);
            coroutines.Clear();
            pendingDestroy.Clear();
        }

        /// <summary>A fresh process: no objects, coroutines, tweens or preferences.</summary>
        public static void Reset()
        {
            foreach (GameObject g in gameObjects) g.destroyed = true;
            gameObjects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            PlayerPrefs.DeleteAll();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Application.loadedLevelName = null;
            Application.openedURL = null;
            Camera.current = null;
            DG.Tweening.DOTween.Clear();
        }

        /// <summary>A prefab asset: not in the scene itself, its copies are.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject g = new GameObject(name);
            g.isAsset = true;
            return g;
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in gameObjects.ToList())
            {
                foreach (Component c in g.components) if (c is MonoBehaviour b) list.Add(b);
            }
            return list;
        }

        internal static object Call(Component c, string method)
        {
            Type type = c.GetType();
            MethodInfo m;
            if (!methods.TryGetValue((type, method), out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, method)] = m;
            }
            if (m == null) return null;
            try
            {
                return m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        internal static List<(Component, bool)> Snapshot(GameObject root)
        {
            var list = new List<(Component, bool)>();
            Collect(root, list);
            return list;
        }

        static void Collect(GameObject g, List<(Component, bool)> list)
        {
            foreach (Component c in g.components) list.Add((c, IsRunning(c)));
            foreach (Transform child in g.transform.children) Collect(child.gameObject, list);
        }

        static bool IsRunning(Component c)
        {
            return c is Behaviour b ? b.Running : c.gameObject.activeInHierarchy;
        }

        internal static void Apply(List<(Component c, bool wasRunning)> before)
        {
            foreach (var (c, wasRunning) in before)
            {
                if (c.destroyed) continue;
                if (c.gameObject.activeInHierarchy && !c.awoken) Wake(c);
                else if (!wasRunning && IsRunning(c) && c.awoken) Call(c, "OnEnable");
                else if (wasRunning && !IsRunning(c))
                {
                    Call(c, "OnDisable");
                    if (!c.gameObject.activeInHierarchy) coroutines.RemoveAll(k => k.owner == c);
                }
            }
        }

        internal static void Wake(Component c)
        {
            c.awoken = true;
            Call(c, "Awake");
            if (IsRunning(c) && !c.destroyed) Call(c, "OnEnable");
        }

        internal static void InitSerializedFields(Component c)
        {
            // Only public fields are filled here, so private [SerializeField] fields stay null,
            // whereas Unity serializes those as well.
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, string.Empty);
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType == typeof(Events.UnityEvent)) f.SetValue(c, new Events.UnityEvent());
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, frame = frameCount };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
            {
                coroutines.Remove(c);
                return;
            }
            while (c.stack.Count > 0)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    more = false;
                    c.stack.Clear();
                }
                if (!more)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                // A yielded Coroutine or any other yield instruction waits one frame here, whereas
                // Unity waits until a yielded Coroutine has finished.
                c.wait = y is WaitForSeconds w ? w.seconds : 0f;
                return;
            }
            coroutines.Remove(c);
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null) return;
            pendingDestroy.Add((obj, Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Component c && !(obj is Transform))
            {
                if (IsRunning(c)) Call(c, "OnDisable");
                Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                coroutines.RemoveAll(k => k.owner == c);
                return;
            }
            // A Transform passed to Destroy destroys its whole object here, whereas Unity refuses
            // to destroy a Transform and logs an error.
            GameObject g = obj is GameObject go ? go : ((Component)obj).gameObject;
            foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (Component k in g.components.ToList())
            {
                if (IsRunning(k)) Call(k, "OnDisable");
                if (k.awoken) Call(k, "OnDestroy");
                k.destroyed = true;
            }
            coroutines.RemoveAll(k => k.owner.gameObject == g);
            if (g.transform.parent_ != null) g.transform.parent_.children.Remove(g.transform);
            g.destroyed = true;
            gameObjects.Remove(g);
        }

        internal static GameObject CloneTree(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            }
            List<(Component, bool)> before = Snapshot(copy);
            copy.activeSelf_ = original.activeSelf_;
            Apply(before.Select(p => (p.Item1, false)).ToList());
            return copy;
        }

        static GameObject CopyObjects(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.activeSelf_ = false;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component k = (Component)Activator.CreateInstance(c.GetType());
                k.gameObject = copy;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = CopyObjects(child.gameObject, map);
                childCopy.transform.parent_ = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static readonly HashSet<string> bookkeeping = new HashSet<string> { "destroyed", "awoken", "started", "parent_", "children", "<gameObject>k__BackingField" };

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (bookkeeping.Contains(f.Name)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is Array arr) return arr.Clone();
            return value;
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
    }

    public static class Application
    {
        /// <summary>What the scripts asked for, for the host to read.</summary>
        public static string loadedLevelName;
        public static string openedURL;
        /// <summary>
        /// This only records the name and no scene is loaded, unlike Unity.
        /// </summary>
        public static void LoadLevel(string name) { loadedLevelName = name; }
        /// <summary>
        /// This only records the URL and nothing is opened, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) { openedURL = url; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
        /// <summary>
        /// max is never returned here because NextDouble is below 1, unlike Unity, where max is
        /// inclusive for floats.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key ?? "", out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return prefs.TryGetValue(key ?? "", out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { prefs.Remove(key); }
        public static void DeleteAll() { prefs.Clear(); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type type) { m_Type0 = type; }
    }

    public static class Input
    {
        static bool mouseDown;
        /// <summary>Set by the host.</summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Only the left button is ever reported; buttons 1 and 2 always give false here, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        /// <summary>Host side: the left button goes down in the next frame.</summary>
        public static void PressMouse(Vector3 position) { mousePosition = position; mouseDown = true; }
        internal static void ClearFrame() { mouseDown = false; }
    }

    public static class GUILayout
    {
        internal static string clicked;
        public static bool Button(string text) { return text == clicked; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// Fixed at 800 by 600 here, whereas Unity derives both from the screen or target size.
        /// </summary>
        public float pixelWidth = 800f;
        public float pixelHeight = 600f;
        public static Camera current;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = g.GetComponent<Camera>();
                    // Enabled is not checked here, whereas Unity's Camera.main takes the first
                    // enabled camera tagged MainCamera.
                    if (c != null) return c;
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (2f * pos.x / pixelWidth - 1f) * tan * pixelWidth / pixelHeight;
            float y = (2f * pos.y / pixelHeight - 1f) * tan;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    /// <summary>
    /// This is a Component with no enabled flag, whereas Unity's Collider can be disabled, which
    /// takes it out of raycasts.
    /// </summary>
    public class Collider : Component
    {
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            return gameObject.activeInHierarchy && Intersect(ray, maxDistance, ref hit);
        }

        internal virtual bool Intersect(Ray ray, float maxDistance, ref RaycastHit hit) { return false; }
    }

    /// <summary>A box at its transform, a unit cube sized by its scale.</summary>
    public class BoxCollider : Collider
    {
        internal override bool Intersect(Ray ray, float maxDistance, ref RaycastHit hit)
        {
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 s = transform.lossyScale;
            Vector3 o = inv * (ray.origin - transform.position);
            Vector3 d = inv * ray.direction;
            float[] lo = { -0.5f * s.x, -0.5f * s.y, -0.5f * s.z };
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z };
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-8f)
                {
                    if (oo[i] < lo[i] || oo[i] > -lo[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - oo[i]) / dd[i], t2 = (-lo[i] - oo[i]) / dd[i];
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tMin) { tMin = near; axis = i; sign = dd[i] > 0 ? -1f : 1f; }
                tMax = Math.Min(tMax, far);
            }
            if (tMin > tMax || tMin < 0f || tMin > maxDistance || axis < 0) return false;
            Vector3 n = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            hit.distance = tMin;
            hit.point = ray.GetPoint(tMin);
            hit.normal = transform.rotation * n;
            hit.collider = this;
            return true;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            bool found = false;
            foreach (GameObject g in Host.gameObjects.ToList())
            {
                foreach (Component c in g.components)
                {
                    RaycastHit h;
                    if (c is Collider col && col.Raycast(ray, out h, float.PositiveInfinity) && (!found || h.distance < hit.distance))
                    {
                        hit = h;
                        found = true;
                    }
                }
            }
            return found;
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    /// <summary>Alive for duration seconds after it starts (its object's first activation).</summary>
    public class ParticleSystem : Component
    {
        /// <summary>
        /// The default is 1 second here, whereas a new Unity particle system lasts 5, and looping
        /// and particle lifetimes are not modelled.
        /// </summary>
        public float duration = 1f;
        float startTime = -1f;

        void OnEnable() { startTime = Time.time; }

        public bool IsAlive(bool withChildren = true)
        {
            if (startTime >= 0f && Time.time - startTime < duration) return true;
            if (!withChildren) return false;
            foreach (Transform child in transform)
            {
                ParticleSystem p = child.GetComponent<ParticleSystem>();
                if (p != null && p.IsAlive(true)) return true;
            }
            return false;
        }
    }

    public class ParticleSystemRenderer : Component
    {
        public Mesh mesh;
    }

    public sealed class Mesh : Object
    {
        Vector3[] vertices_ = new Vector3[0];
        public Vector3[] vertices { get { return (Vector3[])vertices_.Clone(); } set { vertices_ = (Vector3[])value.Clone(); } }
        internal override Object CloneAsset() { return new Mesh { name = name, vertices_ = (Vector3[])vertices_.Clone() }; }
    }

    public class NavMeshAgent : Behaviour
    {
        /// <summary>Set by the host.</summary>
        public float remainingDistance = float.PositiveInfinity;
        public bool isStopped;
        public void Stop() { isStopped = true; }
    }

    public class Animator : Behaviour
    {
        /// <summary>The calls made, for the host to read.</summary>
        public readonly List<bool> interruptMatchTargetCalls = new List<bool>();
        /// <summary>
        /// This only records the call; no match target is interrupted, unlike Unity.
        /// </summary>
        public void InterruptMatchTarget(bool completeMatch) { interruptMatchTargetCalls.Add(completeMatch); }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }
}
