// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform,
// RectTransform) and coroutine types, written from the callers in src/. The lifecycle itself runs in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Object {
        string _name = "";
        internal bool destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return _name; }
        internal virtual void SetName(string value) { _name = value; }

        static bool Dead(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return (o == null || o is Object) && this == (o as Object); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return Dead(this) ? "null" : name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original); }
        public static Object Instantiate(Object original) { return EngineHost.Clone(original); }
        public static void Destroy(Object obj) { EngineHost.DestroyLater(obj); }
        public static void DontDestroyOnLoad(Object target) { EngineHost.Keep(target); }
        public static Object FindObjectOfType(Type type) { return EngineHost.FindObjectOfType(type); }
        internal Object CloneAsset() { var o = (Object)MemberwiseClone(); o._name = _name + "(Clone)"; return o; }
    }

    public class MissingReferenceException : Exception {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Component : Object {
        internal GameObject go;

        internal void Check() {
            if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name
                + "' has been destroyed but you are still trying to access it.");
        }
        public GameObject gameObject { get { Check(); return go; } }
        public Transform transform { get { Check(); return go.transform; } }
        internal override string GetName() { return go == null ? base.GetName() : go.name; }
        internal override void SetName(string value) { if (go == null) base.SetName(value); else go.name = value; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
    }

    public class Behaviour : Component {
        internal bool _enabled = true;
        public bool enabled {
            get { return _enabled; }
            set {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) EngineHost.EnabledChanged(mb);
            }
        }
        internal bool isActiveAndEnabled { get { return _enabled && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
        public void Invoke(string methodName, float time) { EngineHost.Invoke(this, methodName, time); }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> comps = new List<Component>();
        internal readonly RectTransform tf;
        internal bool active = true, kept, prefab, dying;
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) {
            this.name = name;
            // Every GameObject here gets a RectTransform, so GetComponent<RectTransform>() finds
            // one on any object. In Unity, a plain GameObject has a Transform that is not a
            // RectTransform.
            tf = new RectTransform();
            tf.go = this;
            comps.Add(tf);
            EngineHost.Created(this);
        }

        internal void Check() {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
        }
        public Transform transform { get { Check(); return tf; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (tf._parent == null || tf._parent.go.activeInHierarchy); } }

        public void SetActive(bool value) {
            Check();
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            EngineHost.ActiveChanged(this, before);
        }

        public T GetComponent<T>() {
            foreach (Component c in comps) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type) {
            foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            Check();
            if (typeof(Transform).IsAssignableFrom(type)) return tf;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            EngineHost.Added(c);
            return c;
        }

        internal T[] GetComponents<T>() {
            List<T> list = new List<T>();
            foreach (Component c in comps) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        internal T[] GetComponentsInChildren<T>(bool includeInactive) {
            List<T> list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool includeInactive) {
            foreach (Component c in comps) if (c is T t && !c.destroyed) list.Add(t);
            foreach (Transform ch in tf.children) if (includeInactive || ch.go.active) ch.go.Collect(list, includeInactive);
        }
    }

    public class Transform : Component, IEnumerable {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value.normalized; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position {
            get { return _parent == null ? lp : _parent.TransformPoint(lp); }
            set { lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation {
            get { return _parent == null ? lr : _parent.rotation * lr; }
            set { lr = _parent == null ? value.normalized : (_parent.rotation.inverse * value).normalized; }
        }
        internal Vector3 lossyScale { get { return _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls); } }

        public Vector3 TransformPoint(Vector3 p) {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return _parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 v = (_parent == null ? p : _parent.InverseTransformPoint(p)) - lp;
            v = lr.inverse * v;
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        internal Transform root { get { return _parent == null ? this : _parent.root; } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays) {
            Check();
            Vector3 wp = position, sc = lossyScale;
            Quaternion wr = rotation;
            bool before = go.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
            }
            EngineHost.ParentChanged(this, before);
        }

        public int childCount { get { return children.Count; } }
        public int GetChildCount() { return children.Count; }
        public Transform GetChild(int index) { return children[index]; }
        public void SetAsFirstSibling() {
            // In this stub, an object without a parent stays where it is. Unity's
            // SetAsFirstSibling also moves a root object to the front of the scene's root order.
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(0, this);
        }

        /// <summary>Child by name or slash path ("a/b"), null when missing.</summary>
        public Transform FindChild(string name) {
            Transform t = this;
            foreach (string part in name.Split('/')) {
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>
        /// This stub copies the children before enumerating, so a foreach that reparents or
        /// destroys children still visits every child that was present when it started. Unity's
        /// Transform enumerator reads each child by index as it goes, so changes made during the
        /// loop shift what it visits.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition { get { return new Vector2(lp.x, lp.y); } set { lp = new Vector3(value.x, value.y, lp.z); } }
        /// <summary>
        /// This stub builds rect from sizeDelta alone, with the pivot fixed at the centre: the
        /// default 100 by 100 gives x and y of -50. Unity's rect also depends on the anchors and
        /// the pivot.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
