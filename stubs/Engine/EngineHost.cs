// Stand-in for the Unity player: what the engine does between the scripts (scene loading, the frame loop,
// the log, input). Not part of Unity's API: the start and the tests drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine {
    public static class EngineHost {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Action> hooks = new List<Action>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static List<MonoBehaviour> pending;
        static List<Component> built;
        static string sceneName, loadName, asyncName;
        static AsyncOperation asyncOp;
        static int asyncFrame;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastReal;
        internal static float time, deltaTime;
        internal static double RealTime { get { return clock.Elapsed.TotalSeconds; } }
        internal static int frameCount;

        class Invocation { public MonoBehaviour mb; public string name; public float at; }

        /// <summary>Registers what scene `name` holds: `build` creates its objects with new GameObject/AddComponent
        /// and wires their fields. Awake/OnEnable of the scene's components run only after `build` returns and the
        /// null engine-typed fields got blank placeholders, in creation order, as Unity does on a scene load.</summary>
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Resources.Load asks this (path, requested type); null when unset or when it returns null.</summary>
        public static Func<string, Type, Object> ResourceProvider;

        /// <summary>Makes `go` (and its children) an asset like a prefab: outside every scene, no lifecycle, never
        /// updated, kept across scene loads; Instantiate of it makes a live copy. Its null engine-typed fields get placeholders.
        /// Make it inside a scene's build (or inactive), or Awake has already run on it.</summary>
        public static GameObject MakePrefab(GameObject go) {
            MarkPrefab(go);
            foreach (Component c in go.GetComponentsInChildren<Component>(true)) Fill(c);
            MarkPrefab(go);
            return go;
        }

        /// <summary>Runs one frame: Start, Update, coroutines, Invoke, frame hooks (tweens, Spine), end-of-frame
        /// destroys and scene loads.</summary>
        public static void Step() {
            frameCount++;
            double now = clock.Elapsed.TotalSeconds;
            deltaTime = frameCount == 1 ? 0.02f : (float)Math.Min(now - lastReal, 1 / 3.0);
            lastReal = now;
            time += deltaTime;

            Action[] posted;
            lock (nextFrame) { posted = nextFrame.ToArray(); nextFrame.Clear(); }
            foreach (Action a in posted) Guard(a);

            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour mb in list)
                if (mb.awoken && !mb.started && Runs(mb)) { mb.started = true; Send(mb, "Start"); }
            // Update is the only per-frame message this loop sends. Unlike Unity, FixedUpdate,
            // LateUpdate and OnGUI are never called, so code placed in them never runs here.
            foreach (MonoBehaviour mb in list)
                if (mb.started && Runs(mb)) Send(mb, "Update");

            int n = routines.Count;
            for (int i = 0; i < n; i++) {
                Coroutine co = routines[i];
                if (Stopped(co) || co.wait is WaitForEndOfFrame) continue;
                if (Ready(co)) Advance(co);
            }

            Invocation[] due = invokes.FindAll(v => v.at <= time).ToArray();
            invokes.RemoveAll(v => v.at <= time);
            foreach (Invocation v in due) {
                if (v.mb.destroyed) continue;
                MethodInfo m = FindMethod(v.mb.GetType(), v.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + v.mb.GetType().Name + "." + v.name + " couldn't be called.");
                else Call(m, v.mb, null);
            }

            foreach (Action hook in hooks.ToArray()) Guard(hook);

            n = routines.Count;
            for (int i = 0; i < n; i++) {
                Coroutine co = routines[i];
                if (!Stopped(co) && co.wait is WaitForEndOfFrame) Advance(co);
            }
            routines.RemoveAll(c => c.done);

            while (doomed.Count > 0) {
                Object[] objs = doomed.ToArray();
                doomed.Clear();
                foreach (Object o in objs) DestroyNow(o);
            }
            Sweep();

            if (loadName != null) { string s = loadName; loadName = null; Load(s); }
            if (asyncOp != null && asyncFrame == frameCount) asyncOp.progress = 0.9f;
            else if (asyncOp != null) {
                AsyncOperation op = asyncOp;
                asyncOp = null;
                Load(asyncName);
                op.progress = 1;
                op.isDone = true;
            }
        }

        /// <summary>Runs frames in real time (about 60 a second) for `seconds`.</summary>
        public static void Run(float seconds) {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < seconds) {
                Step();
                Thread.Sleep(16);
            }
        }

        /// <summary>Called once a frame after the scripts' Update (DOTween and Spine stand-ins hook in here).</summary>
        public static void AddFrameHook(Action hook) { hooks.Add(hook); }

        /// <summary>Where Debug.Log/LogWarning/LogError go (default: Console).</summary>
        public static Action<string> Log = Console.WriteLine;

        /// <summary>Called when a Text's text changes to a different value.</summary>
        public static Action<Text, string> TextChanged;

        /// <summary>The live objects of the loaded scene and the kept ones (DontDestroyOnLoad), not prefabs.</summary>
        public static IEnumerable<GameObject> Objects { get { return live.FindAll(g => !g.destroyed); } }

        /// <summary>The name of the scene loaded last.</summary>
        public static string SceneName { get { return sceneName; } }

        /// <summary>What Input.mousePosition reads (screen pixels).</summary>
        public static Vector3 MousePosition;

        /// <summary>What Input.touchCount and Input.GetTouch read: the fingers on the screen.</summary>
        public static Touch[] Touches = new Touch[0];

        /// <summary>What Input.GetKeyDown reads: the key pressed in this frame.</summary>
        public static KeyCode? KeyDown;

        /// <summary>Whether the platform's billing stand-in reports a purchase as paid (only a test sets it).</summary>
        public static bool BillingPays;

        /// <summary>Set when the game asks to quit (Application.Quit or the host activity's exit).</summary>
        public static bool QuitRequested;

        /// <summary>Destroys every object, kept ones included, and forgets the loaded scene (a fresh start for tests).</summary>
        public static void Reset() {
            foreach (GameObject g in live.ToArray()) if (!g.destroyed && g.tf._parent == null) DestroyTree(g);
            foreach (Object o in doomed) o.destroyed = true;
            doomed.Clear();
            Sweep();
            live.Clear();
            behaviours.Clear();
            routines.Clear();
            invokes.Clear();
            nextFrame.Clear();
            sceneName = loadName = asyncName = null;
            asyncOp = null;
            QuitRequested = false;
        }

        // ---- scenes ----

        internal static void LoadLevel(string name) { loadName = name; }

        internal static AsyncOperation LoadLevelAsync(string name) {
            asyncOp = new AsyncOperation();
            asyncName = name;
            asyncFrame = frameCount;
            return asyncOp;
        }

        static void Load(string name) {
            Action build;
            if (name == null || !scenes.TryGetValue(name, out build)) {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject g in live.ToArray()) if (!g.destroyed && g.tf._parent == null && !g.kept) DestroyTree(g);
            Sweep();
            sceneName = name;
            pending = new List<MonoBehaviour>();
            built = new List<Component>();
            try { build(); } catch (Exception e) { LogException(e); }
            foreach (Component c in built.ToArray()) if (!c.destroyed && !c.go.prefab) Fill(c);
            List<MonoBehaviour> wake = pending;
            pending = null;
            built = null;
            foreach (MonoBehaviour mb in wake) if (!mb.destroyed && !mb.go.prefab) Wake(mb);
        }

        static void MarkPrefab(GameObject g) {
            g.prefab = true;
            live.Remove(g);
            foreach (Component c in g.comps) {
                if (c is MonoBehaviour mb) { behaviours.Remove(mb); pending?.Remove(mb); }
                built?.Remove(c);
            }
            foreach (Transform t in g.tf.children) MarkPrefab(t.go);
        }

        static bool Fillable(Type t) {
            return typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && t.Assembly == typeof(Object).Assembly && !t.IsAbstract;
        }

        /// <summary>Blank placeholders for the null public engine-typed fields of `c` (the scene's art is not written).</summary>
        static void Fill(Component c) {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                Type t = f.FieldType;
                object v = f.GetValue(c);
                if (v != null) continue;
                if (t.IsArray) {
                    if (Fillable(t.GetElementType())) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                } else if (Fillable(t)) {
                    // Unity leaves an unassigned object reference null, but this stub gives it a
                    // blank object: a new child GameObject of the owner for GameObject and
                    // component types, or a bare instance otherwise. A script that tests such a
                    // field for null therefore sees an object here and takes the non-null branch.
                    // The placeholder has none of the settings the missing asset would have. Empty
                    // arrays for null array fields match what Unity's deserialization gives.
                    f.SetValue(c, Placeholder(c.go, f.Name, t));
                }
            }
        }

        static Object Placeholder(GameObject owner, string name, Type t) {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
                GameObject g = new GameObject(name);
                g.tf.SetParent(owner.tf, false);
                if (t == typeof(GameObject)) return g;
                return typeof(Transform).IsAssignableFrom(t) ? g.tf : g.AddComponent(t);
            }
            Object a;
            try { a = (Object)Activator.CreateInstance(t, true); } catch (MissingMethodException) { a = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            a.name = name;
            return a;
        }

        // ---- lifecycle ----

        internal static void Created(GameObject g) { live.Add(g); }

        internal static void Added(Component c) {
            if (c.go.prefab) return;
            built?.Add(c);
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (pending != null) pending.Add(mb);
            else Wake(mb);
        }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb._enabled && mb.go.activeInHierarchy; }

        static void Wake(MonoBehaviour mb) {
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb._enabled && !mb.onEnabled && !mb.destroyed && mb.go.activeInHierarchy) { mb.onEnabled = true; Send(mb, "OnEnable"); }
        }

        internal static void ActiveChanged(GameObject g, bool before) {
            if (pending != null || g.prefab || before == g.activeInHierarchy) return;
            if (before) Deactivate(g, true); else Activate(g);
        }

        internal static void ParentChanged(Transform t, bool before) { ActiveChanged(t.go, before); }

        static void Activate(GameObject g) {
            if (!g.active || g.destroyed) return;
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour mb) Wake(mb);
            foreach (Transform t in g.tf.children.ToArray()) Activate(t.go);
        }

        static void Deactivate(GameObject g, bool root) {
            if (!root && !g.active) return;
            foreach (Component c in g.comps.ToArray())
                if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
            foreach (Transform t in g.tf.children.ToArray()) Deactivate(t.go, false);
        }

        internal static void EnabledChanged(MonoBehaviour mb) {
            if (pending != null || mb.go == null || mb.go.prefab || mb.destroyed || !mb.go.activeInHierarchy) return;
            if (mb._enabled) Wake(mb);
            else if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
        }

        internal static void Keep(Object target) {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            // A component or child object is handled by marking its whole root tree as kept, so
            // everything under that root survives scene loads. Unity's DontDestroyOnLoad works
            // only on root GameObjects: for a child it logs a warning and keeps nothing.
            if (g != null) g.tf.root.go.kept = true;
        }

        internal static Object FindObjectOfType(Type type) {
            foreach (GameObject g in live)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        // ---- destroy ----

        internal static void DestroyLater(Object obj) {
            if (obj == null) return;
            if (obj is GameObject g) {
                if (g.dying) return;
                g.dying = true;
            } else if (obj is Transform) {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            doomed.Add(obj);
        }

        static void DestroyNow(Object o) {
            if (o.destroyed) return;
            if (o is GameObject g) {
                if (g.tf._parent != null) g.tf._parent.children.Remove(g.tf);
                DestroyTree(g);
            } else if (o is Component c) {
                Bury(c);
                c.go.comps.Remove(c);
            } else o.destroyed = true;
        }

        static void DestroyTree(GameObject g) {
            foreach (Component c in g.comps.ToArray()) Bury(c);
            foreach (Transform t in g.tf.children.ToArray()) DestroyTree(t.go);
            g.destroyed = true;
        }

        static void Bury(Component c) {
            if (c is MonoBehaviour mb) {
                if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        static void Sweep() {
            live.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // ---- instantiate ----

        internal static Object Clone(Object original) {
            if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null) return original.CloneAsset();
            List<Component> pairs = new List<Component>();
            GameObject root = Copy(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map);
            for (int i = 1; i < pairs.Count; i += 2) {
                built?.Add(pairs[i]);
                if (pairs[i] is MonoBehaviour mb) { behaviours.Add(mb); pending?.Add(mb); }
            }
            if (pending == null) Activate(root);
            return map[original];
        }

        static GameObject Copy(GameObject s, Transform parent, Dictionary<Object, Object> map, List<Component> pairs) {
            GameObject n = new GameObject(s.name);
            n.active = s.active;
            n.layer = s.layer;
            map[s] = n;
            map[s.tf] = n.tf;
            n.tf.lp = s.tf.lp; n.tf.lr = s.tf.lr; n.tf.ls = s.tf.ls;
            n.tf.sizeDelta = s.tf.sizeDelta;
            if (parent != null) { n.tf._parent = parent; parent.children.Add(n.tf); }
            foreach (Component c in s.comps) {
                if (c is Transform || c.destroyed) continue;
                Component k = (Component)Activator.CreateInstance(c.GetType(), true);
                k.go = n;
                if (c is Behaviour b) ((Behaviour)k)._enabled = b._enabled;
                n.comps.Add(k);
                map[c] = k;
                pairs.Add(c);
                pairs.Add(k);
            }
            foreach (Transform t in s.tf.children) Copy(t.go, n.tf, map, pairs);
            return n;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                    object v = f.GetValue(from), fresh = f.GetValue(to);
                    f.SetValue(to, v == null ? fresh : Remap(v, fresh, map));
                }
            }
        }

        /// <summary>As Unity's serialization: references into the cloned tree point to the copies, arrays and lists are
        /// copied, delegates and other unserialized objects keep the new component's own value.</summary>
        static object Remap(object v, object fresh, Dictionary<Object, Object> map) {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is string || v.GetType().IsValueType) return v;
            if (v is Delegate) return fresh;
            if (v is Array a && a.Rank == 1) {
                Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Elem(a.GetValue(i), map), i);
                return r;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)) {
                IList r = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v) r.Add(Elem(e, map));
                return r;
            }
            return fresh ?? v;
        }

        static object Elem(object e, Dictionary<Object, Object> map) {
            return e is Object o && map.TryGetValue(o, out Object m) ? m : e;
        }

        // ---- coroutines, invoke, messages ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine) {
            if (routine == null) return null;
            if (!mb.go.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = mb;
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) routines.Add(co);
            return co;
        }

        static bool Stopped(Coroutine co) {
            if (!co.done && (co.owner.destroyed || !co.owner.go.activeInHierarchy)) co.done = true;
            return co.done;
        }

        static bool Ready(Coroutine co) {
            object w = co.wait;
            if (w is WaitForSeconds) return time >= co.resumeAt;
            if (w is WWW www) return www.isDone;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine c) return c.done;
            return frameCount > co.frame;
        }

        static void Advance(Coroutine co) {
            while (co.stack.Count > 0) {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); } catch (Exception e) { LogException(e); break; }
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.frame = frameCount;
                if (y is WaitForSeconds w) co.resumeAt = time + w.seconds;
                return;
            }
            co.done = true;
        }

        internal static void Invoke(MonoBehaviour mb, string name, float delay) {
            invokes.Add(new Invocation { mb = mb, name = name, at = time + delay });
        }

        /// <summary>Runs `action` at the start of the next frame (replies of the platform stand-ins).</summary>
        internal static void Post(Action action) { lock (nextFrame) nextFrame.Add(action); }

        /// <summary>Calls method `name` with `arg` on the components of the live object named `target`, as UnitySendMessage does.</summary>
        public static void SendMessage(string target, string name, string arg) {
            foreach (GameObject g in live) {
                if (g.destroyed || g.name != target) continue;
                foreach (Component c in g.comps.ToArray()) {
                    MethodInfo m = FindMethod(c.GetType(), name, 1);
                    if (m != null) Call(m, c, new object[] { arg });
                }
                return;
            }
            Debug.LogError("SendMessage: no object named " + target);
        }

        static void Send(MonoBehaviour mb, string name) {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m != null) Call(m, mb, null);
        }

        static MethodInfo FindMethod(Type type, string name, int args) {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length == args && !m.ContainsGenericParameters) { found = m; break; }
            methods[key] = found;
            return found;
        }

        static void Call(MethodInfo m, object target, object[] args) {
            try { m.Invoke(target, args); } catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        static void Guard(Action a) {
            try { a(); } catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
    }
}
