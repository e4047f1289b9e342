// Stands in for the Unity player's input and screen: boots a scene, runs frames, and turns typed commands
// into taps, typing and map touches; prints the log and every text that changes on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameStart {
    public static class Host {
        /// <summary>Where the start prints (the log, changed texts, command replies).</summary>
        public static Action<string> Output = Console.WriteLine;
        public static bool Quit;
        static StringBuilder capture;
        static bool registered;

        public const string Usage = "commands: tap <Class>.<field> | tap <name>[#n] | tap <Class>#<name> | type <Class>.<field> <text> | "
            + "touch X Y | touch <name> | wait <seconds> | scene | quit";

        static void Print(string s) {
            capture?.AppendLine(s);
            Output(s);
        }

        public static void RegisterScenes() {
            if (registered) return;
            registered = true;
            Scenes.Register();
            EngineHost.Log = Print;
            EngineHost.TextChanged = (t, s) => Print("Text " + PathOf(t.transform) + ": " + s);
        }

        /// <summary>A fresh start in `scene` (the game's first scene is "Check").</summary>
        public static void Boot(string scene) {
            RegisterScenes();
            EngineHost.Reset();
            Quit = false;
            Application.LoadLevel(scene);
            EngineHost.Step();
        }

        /// <summary>Runs one command; returns what it printed.</summary>
        public static string Execute(string line) {
            capture = new StringBuilder();
            try {
                Run(line.Trim());
            } catch (Exception e) {
                Print("[exception] " + (e.InnerException ?? e));
            }
            string s = capture.ToString();
            capture = null;
            return s;
        }

        static void Run(string line) {
            if (line.Length == 0) return;
            string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string arg = w.Length > 1 ? w[1] : null;
            switch (w[0]) {
                case "tap" when arg != null:
                    GameObject go = Resolve(arg);
                    if (go == null) { Print("no such object: " + arg); return; }
                    if (!go.activeInHierarchy) { Print("not active: " + PathOf(go.transform)); return; }
                    Tap(go);
                    EngineHost.Step();
                    return;
                case "type" when w.Length > 2:
                    object v = FieldValue(arg);
                    if (v is InputField input) input.text = w[2];
                    else if (v is Text text) text.text = w[2];
                    else { Print("not a text field: " + arg); return; }
                    EngineHost.Step();
                    return;
                case "touch" when arg != null:
                    Vector3 p;
                    if (w.Length > 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                        && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) p = new Vector3(x, y, 0);
                    else if (Resolve(line.Substring(6).Trim()) is GameObject target) p = ScreenPoint(target);
                    else { Print("no such object: " + line.Substring(6).Trim()); return; }
                    Touch(p);
                    return;
                case "wait" when arg != null && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float s):
                    EngineHost.Run(s);
                    return;
                case "scene":
                    Print("scene " + EngineHost.SceneName);
                    return;
                case "quit":
                    Quit = true;
                    return;
                default:
                    Print(Usage);
                    return;
            }
        }

        /// <summary>Every live object, the children of kept and scene objects included.</summary>
        public static IEnumerable<GameObject> AllObjects() => EngineHost.Objects;

        public static string PathOf(Transform t) {
            string s = t.name;
            for (Transform p = t.parent; p != null; p = p.parent) s = p.name + "/" + s;
            return s;
        }

        /// <summary>The live component of a game or engine class, an active one first.</summary>
        public static Component Live(string cls) {
            Type t;
            try { t = Scenes.T(cls); } catch (ArgumentException) { return null; }
            if (!typeof(Component).IsAssignableFrom(t)) return null;
            Component found = null;
            foreach (GameObject go in AllObjects()) {
                Component c = go.GetComponent(t);
                if (c == null) continue;
                if (go.activeInHierarchy) return c;
                found ??= c;
            }
            return found;
        }

        /// <summary>"Class.field": the field's value on the live component of that class.</summary>
        public static object FieldValue(string spec) {
            int dot = spec.LastIndexOf('.');
            if (dot < 0) return null;
            Component c = Live(spec.Substring(0, dot));
            return c?.GetType().GetField(spec.Substring(dot + 1))?.GetValue(c);
        }

        /// <summary>"Class.field", "name", "name#n" (the n-th active one, from 1) or "Class#name"; an inactive
        /// object only when no active one matches.</summary>
        public static GameObject Resolve(string spec) {
            object v = FieldValue(spec);
            if (v is GameObject g) return g;
            if (v is Component comp) return comp.gameObject;
            string name = spec;
            int n = 1;
            Type cls = null;
            int hash = spec.LastIndexOf('#');
            if (hash > 0) {
                name = spec.Substring(0, hash);
                string right = spec.Substring(hash + 1);
                try { cls = Scenes.T(name); } catch (ArgumentException) { }
                if (cls == null || !typeof(Component).IsAssignableFrom(cls)) {
                    cls = null;
                    if (!int.TryParse(right, out n)) { name = spec; n = 1; }
                } else name = right;
            }
            GameObject[] named = AllObjects().Where(o => o.name == name && (cls == null || o.GetComponent(cls) != null)).ToArray();
            GameObject[] active = named.Where(o => o.activeInHierarchy).ToArray();
            return n <= active.Length ? active[n - 1] : named.FirstOrDefault();
        }

        static bool Runs(Component c) => !(c is Behaviour b) || b.enabled;

        /// <summary>A tap on an object, in Unity's order: pointer down, up and click on its components (Button,
        /// Toggle and EventTrigger listeners among them), then NGUI's UIEventListener press, release and click.</summary>
        public static void Tap(GameObject go) {
            PointerEventData e = new PointerEventData { position = ScreenPoint(go), pressEventCamera = Camera.main };
            Component[] cs = go.GetComponentsInChildren<Component>().Where(c => c.gameObject == go).ToArray();
            foreach (Component c in cs) if (c is IPointerDownHandler h && Runs(c) && go.activeInHierarchy) Guard(() => h.OnPointerDown(e));
            foreach (Component c in cs) if (c is IPointerUpHandler h && Runs(c) && go.activeInHierarchy) Guard(() => h.OnPointerUp(e));
            foreach (Component c in cs) if (c is IPointerClickHandler h && Runs(c) && go.activeInHierarchy) Guard(() => h.OnPointerClick(e));
            UIEventListener l = go.GetComponent<UIEventListener>();
            if (l != null) {
                if (l.onPress != null) Guard(() => l.onPress(go, true));
                if (l.onPress != null) Guard(() => l.onPress(go, false));
                if (l.onClick != null) Guard(() => l.onClick(go));
            }
        }

        /// <summary>A map touch at a screen point: the full-screen UITouchArea is pressed for a few frames (a finger's tap) so
        /// Build reads the point through Input.mousePosition, then it is released.</summary>
        public static void Touch(Vector3 screen) {
            EngineHost.MousePosition = screen;
            UITouchArea area = UITouchArea.instance;
            if (area == null) { Print("no map here"); return; }
            PointerEventData e = new PointerEventData { position = screen, pressEventCamera = Camera.main };
            Guard(() => area.OnPointerDown(e));
            for (int i = 0; i < 3; i++) { EngineHost.Step(); Thread.Sleep(16); }
            Guard(() => area.OnPointerUp(e));
            EngineHost.Step();
        }

        /// <summary>Where an object shows on screen through the main camera (pixels).</summary>
        public static Vector3 ScreenPoint(GameObject go) {
            Camera cam = Camera.main;
            if (cam == null) return Vector3.zero;
            float unit = 2 * cam.orthographicSize / Screen.height;
            Vector3 d = go.transform.position - cam.transform.position;
            return new Vector3(d.x / unit + Screen.width / 2f, d.y / unit + Screen.height / 2f, 0);
        }

        static void Guard(Action a) {
            try { a(); } catch (Exception ex) { Print("[exception] " + ex); }
        }
    }
}
