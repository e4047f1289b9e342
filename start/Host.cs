// Stands in for the Unity player's input and screen: boots a scene, runs frames, and turns typed commands
// into taps, typing, map touches, holds, drags and pinches, key presses and the Android host's messages; prints
// the log and every text that changes on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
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
            + "touch X Y|<name> [for <seconds>] [by DX DY] | pinch <pixels> | key <KeyCode> | send <object> <method> <message> | wait <seconds> | scene | quit";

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
                case "touch" when Regex.Match(line, @"^touch\s+(.+?)(?: for ([\d.]+))?(?: by (-?[\d.]+) (-?[\d.]+))?$") is { Success: true } m:
                    string at = m.Groups[1].Value;
                    string[] xy = at.Split(' ');
                    Vector3 p;
                    if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                        && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) p = new Vector3(x, y, 0);
                    else if (Resolve(at) is GameObject target) p = Shown(target);
                    else { Print("no such object: " + at); return; }
                    Touch(p, Number(m.Groups[2].Value), new Vector3(Number(m.Groups[3].Value), Number(m.Groups[4].Value), 0));
                    return;
                case "pinch" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float spread):
                    Pinch(spread);
                    return;
                case "key" when Enum.TryParse(arg, out KeyCode key):
                    EngineHost.KeyDown = key;
                    EngineHost.Step();
                    EngineHost.KeyDown = null;
                    return;
                case "send" when w.Length > 2:
                    string[] call = w[2].Split(' ', 2);
                    EngineHost.SendMessage(arg, call[0], call.Length > 1 ? call[1] : "");
                    EngineHost.Step();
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

        static float Number(string s) => s.Length == 0 ? 0 : float.Parse(s, CultureInfo.InvariantCulture);

        static void Frame() { EngineHost.Step(); Thread.Sleep(16); }

        /// <summary>A finger on the map at a screen point: the full-screen UITouchArea is pressed for a few frames (a tap) and
        /// `hold` seconds more, so Build reads the point through Input.mousePosition; the finger then slides by `slide` pixels
        /// over ten frames, the drag cameras that the press enabled following it, and is released.</summary>
        public static void Touch(Vector3 screen, float hold = 0, Vector3 slide = default) {
            EngineHost.MousePosition = screen;
            UITouchArea area = UITouchArea.instance;
            if (area == null) { Print("no map here"); return; }
            PointerEventData e = new PointerEventData { position = screen, pressEventCamera = Camera.main };
            Guard(() => area.OnPointerDown(e));
            for (int i = 0; i < 3; i++) Frame();
            EngineHost.Run(hold);
            for (int i = 1; i <= 10 && slide != Vector3.zero; i++) {
                EngineHost.MousePosition = e.position = screen + slide * i / 10;
                foreach (UIDragCamera d in area.__ui_drag_camera) Guard(() => d.OnDrag(slide / 10));
                Frame();
            }
            Guard(() => area.OnPointerUp(e));
            EngineHost.Step();
        }

        /// <summary>Two fingers 400 pixels apart across the middle of the screen (Input.touchCount 2) spread by `spread`
        /// pixels (close when negative) over ten frames, then lift.</summary>
        static void Pinch(float spread) {
            Vector2 mid = new Vector2(Screen.width / 2f, Screen.height / 2f);
            for (int i = 0; i <= 10; i++) {
                Vector2 half = new Vector2((400 + spread * i / 10) / 2, 0), step = new Vector2(i == 0 ? 0 : spread / 20, 0);
                EngineHost.Touches = new[] { new Touch { position = mid - half, deltaPosition = -step }, new Touch { position = mid + half, deltaPosition = step } };
                Frame();
            }
            EngineHost.Touches = new Touch[0];
        }

        /// <summary>Where an object shows on screen: the middle of a building's cells (its pivot is the corner of its
        /// first cell), else its pivot.</summary>
        static Vector3 Shown(GameObject go) {
            BuildDataVo b = Build.instance == null ? null : UserData.instance.BUILD.Values.FirstOrDefault(v => v.go == go);
            return b == null ? ScreenPoint(go) : ScreenPoint(go.transform.parent.TransformPoint(Util.GridPoint(b.x + b.w / 2f, b.y + b.h / 2f, 1, 1)));
        }

        /// <summary>Where an object shows on screen through the main camera (pixels).</summary>
        public static Vector3 ScreenPoint(GameObject go) { return ScreenPoint(go.transform.position); }

        /// <summary>Where a world point shows on screen through the main camera (pixels).</summary>
        public static Vector3 ScreenPoint(Vector3 world) {
            Camera cam = Camera.main;
            if (cam == null) return Vector3.zero;
            float unit = 2 * cam.orthographicSize / Screen.height;
            Vector3 d = world - cam.transform.position;
            return new Vector3(d.x / unit + Screen.width / 2f, d.y / unit + Screen.height / 2f, 0);
        }

        static void Guard(Action a) {
            try { a(); } catch (Exception ex) { Print("[exception] " + ex); }
        }
    }
}
