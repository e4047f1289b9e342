// Stand-in for DOTween (DG.Tweening), written from the callers in src/: tweens run over real time
// (Time.deltaTime) on the engine's frame loop, with the eases, loops, delays, speed-based paths, kills
// and callbacks the scripts use. Callbacks that throw are logged and skipped (DOTween's safe mode), and a
// tween whose target was destroyed is killed silently.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening.Core {
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options {
    // Nothing of it is used: src/UIMain.cs imports the namespace only.
    public enum PathOptions { }
}

namespace DG.Tweening {
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease { Unset, Linear, InSine, OutBack, InOutBack, OutElastic }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear }
    public enum PathMode { Ignore, Full3D }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal Ease ease;
        internal bool speedBased, started, paused, active = true;
        internal TweenCallback onComplete;
        internal TweenCallback<int> onWaypointChange;
        // Reads the start values when the tween starts (after its delay) and returns the distance it covers.
        internal Func<float> startup;
        // Sets the value at eased position 0..1.
        internal Action<float> apply;
        // Waypoints reached (paths only): set by apply, and the last one told to OnWaypointChange.
        internal int waypoint, waypointTold;

        internal void Step(float dt) {
            if (delay > 0) {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                delay = 0;
            }
            if (!started) {
                started = true;
                float length = startup();
                if (speedBased) duration = duration > 0 ? length / duration : 0;
            }
            elapsed += dt;
            while (active) {
                bool back = loopType == LoopType.Yoyo && loopsDone % 2 == 1;
                if (elapsed < duration) {
                    Goto(back ? 1 - elapsed / duration : elapsed / duration);
                    return;
                }
                Goto(back ? 0 : 1);
                if (!active) return;
                loopsDone++;
                if (loops != -1 && loopsDone >= loops) {
                    active = false;
                    DOTween.Call(onComplete);
                    return;
                }
                elapsed -= duration;
                if (duration <= 0) return;
            }
        }

        void Goto(float position) {
            apply(DOTween.Evaluate(ease, position));
            while (onWaypointChange != null && active && waypointTold != waypoint) {
                waypointTold += waypoint > waypointTold ? 1 : -1;
                int index = waypointTold;
                DOTween.Call(() => onWaypointChange(index));
            }
        }

        internal void Kill(bool complete) {
            if (!active) return;
            if (complete && loops != -1) {
                if (!started) startup();
                apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
                active = false;
                DOTween.Call(onComplete);
            }
            active = false;
        }
    }

    public class Tweener : Tween { }

    public static class DOTween {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        public static int Kill(object target, bool complete = false) {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.active && t.target == target) { t.Kill(complete); n++; }
            return n;
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) {
            return Make(null, duration, () => Math.Abs(endValue - startValue), f => setter(startValue + (endValue - startValue) * f));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) {
            Vector2 from = default(Vector2);
            return Make(null, duration, () => { from = getter(); return Dist(from, endValue); }, f => setter(Lerp(from, endValue, f)));
        }

        internal static Tweener Make(object target, float duration, Func<float> startup, Action<float> apply) {
            if (!hooked) {
                hooked = true;
                EngineHost.AddFrameHook(Update);
            }
            Tweener t = new Tweener { target = target, duration = duration, startup = startup, apply = apply };
            tweens.Add(t);
            return t;
        }

        static void Update() {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray()) {
                if (!t.active || t.paused) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.active = false; continue; }
                try {
                    t.Step(dt);
                } catch (Exception e) {
                    t.active = false;
                    Debug.LogWarning("DOTween: tween killed: " + e.Message);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static int SetPaused(object target, bool paused) {
            int n = 0;
            foreach (Tween t in tweens)
                if (t.active && t.target == target && t.paused != paused) { t.paused = paused; n++; }
            return n;
        }

        internal static void Call(TweenCallback callback) {
            if (callback == null) return;
            try {
                callback();
            } catch (Exception e) {
                Debug.LogWarning("DOTween: a tween callback threw: " + e);
            }
        }

        internal static float Evaluate(Ease ease, float t) {
            switch (ease) {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutBack: {
                    const float s = 1.70158f;
                    t -= 1;
                    return t * t * ((s + 1) * t + s) + 1;
                }
                case Ease.InOutBack: {
                    const float s = 1.70158f * 1.525f;
                    t *= 2;
                    if (t < 1) return 0.5f * (t * t * ((s + 1) * t - s));
                    t -= 2;
                    return 0.5f * (t * t * ((s + 1) * t + s) + 2);
                }
                case Ease.OutElastic:
                    if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * (2 * Math.PI) / 0.3) + 1);
                default: return -t * (t - 2); // Unset: DOTween's default ease, OutQuad
            }
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float f) {
            return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float f) {
            return new Vector2(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f);
        }

        internal static Color Lerp(Color a, Color b, float f) {
            return new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);
        }

        internal static float Dist(Vector3 a, Vector3 b) {
            return (float)Math.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y) + (b.z - a.z) * (b.z - a.z));
        }

        internal static float Dist(Vector2 a, Vector2 b) {
            return Dist(new Vector3(a.x, a.y, 0), new Vector3(b.x, b.y, 0));
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween { t.onWaypointChange = action; return t; }
    }

    public static class TweenExtensions {
        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
    }

    public static class ShortcutExtensions {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            Vector3 from = default(Vector3);
            return DOTween.Make(target, duration, () => { from = target.localScale; return DOTween.Dist(from, endValue); },
                f => target.localScale = DOTween.Lerp(from, endValue, f));
        }

        /// <summary>
        /// snapping is ignored here and in DOMove, DOMoveX, DOMoveY, DOLocalMoveX, DOLocalMoveY and
        /// DOAnchorPos: the values are never rounded. DOTween rounds them to whole numbers when
        /// snapping is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            Vector3 from = default(Vector3);
            return DOTween.Make(target, duration, () => { from = target.localPosition; return DOTween.Dist(from, endValue); },
                f => target.localPosition = DOTween.Lerp(from, endValue, f));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            Vector3 from = default(Vector3);
            return DOTween.Make(target, duration, () => { from = target.position; return DOTween.Dist(from, endValue); },
                f => target.position = DOTween.Lerp(from, endValue, f));
        }

        // One axis of a position: get reads it, set writes it back.
        static Tweener Axis(Transform target, float endValue, float duration, Func<float> get, Action<float> set) {
            float from = 0;
            return DOTween.Make(target, duration, () => { from = get(); return Math.Abs(endValue - from); },
                f => set(from + (endValue - from) * f));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
            return Axis(target, endValue, duration, () => target.position.x, v => { Vector3 p = target.position; p.x = v; target.position = p; });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
            return Axis(target, endValue, duration, () => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
            return Axis(target, endValue, duration, () => target.localPosition.x, v => { Vector3 p = target.localPosition; p.x = v; target.localPosition = p; });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
            return Axis(target, endValue, duration, () => target.localPosition.y, v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) {
            Vector2 from = default(Vector2);
            return DOTween.Make(target, duration, () => { from = target.anchoredPosition; return DOTween.Dist(from, endValue); },
                f => target.anchoredPosition = DOTween.Lerp(from, endValue, f));
        }

        // The path starts at the current local position (waypoint 0); waypoint i is path[i-1].
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
                PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) {
            Vector3[] points = new Vector3[path.Length + 1];
            float[] at = new float[path.Length + 1];
            Tweener t = null;
            t = DOTween.Make(target, duration, () => {
                points[0] = target.localPosition;
                Array.Copy(path, 0, points, 1, path.Length);
                for (int i = 1; i < points.Length; i++) at[i] = at[i - 1] + DOTween.Dist(points[i - 1], points[i]);
                return at[path.Length];
            }, f => {
                float d = f * at[path.Length];
                int i = 0;
                while (i < path.Length && at[i + 1] <= d) i++;
                t.waypoint = i;
                if (i == path.Length) target.localPosition = points[i];
                else target.localPosition = DOTween.Lerp(points[i], points[i + 1], (d - at[i]) / (at[i + 1] - at[i]));
            });
            return t;
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            // This stub turns the local Euler angles (localEulerAngles) toward endValue. DOTween's
            // DORotate works on the world rotation, so the two differ whenever the target has a
            // rotated parent.
            return DOLocalRotate(target, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            Vector3 from = default(Vector3), to = endValue;
            return DOTween.Make(target, duration, () => {
                from = target.localEulerAngles;
                if (mode == RotateMode.Fast)
                    to = new Vector3(from.x + Turn(endValue.x - from.x), from.y + Turn(endValue.y - from.y), from.z + Turn(endValue.z - from.z));
                return DOTween.Dist(from, to);
            }, f => target.localEulerAngles = DOTween.Lerp(from, to, f));
        }

        static float Turn(float degrees) {
            degrees %= 360;
            return degrees > 180 ? degrees - 360 : degrees < -180 ? degrees + 360 : degrees;
        }

        /// <summary>
        /// randomness is ignored here and in DOShakeRotation. Shake adds the same offset to all
        /// three axes, so the value swings along one fixed diagonal. DOTween shakes in random
        /// directions, and randomness sets how far those directions spread.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness) {
            Vector3 from = default(Vector3);
            return DOTween.Make(target, duration, () => { from = target.localScale; return 0; },
                f => target.localScale = Shake(from, strength, vibrato * duration, f)).SetEase(Ease.Linear);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness) {
            Vector3 from = default(Vector3);
            return DOTween.Make(target, duration, () => { from = target.localEulerAngles; return 0; },
                f => target.localEulerAngles = Shake(from, strength, vibrato * duration, f)).SetEase(Ease.Linear);
        }

        // Swings around `from`, `shakes` times, fading out to rest at the end.
        static Vector3 Shake(Vector3 from, float strength, float shakes, float f) {
            float s = strength * (1 - f) * (float)Math.Sin(f * shakes * 2 * Math.PI);
            return new Vector3(from.x + s, from.y + s, from.z + s);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) {
            Color from = default(Color);
            return DOTween.Make(target, duration, () => { from = target.color; return 0; }, f => target.color = DOTween.Lerp(from, endValue, f));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) {
            Color from = default(Color);
            return DOTween.Make(target, duration, () => { from = target.color; return 0; }, f => target.color = DOTween.Lerp(from, endValue, f));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration) {
            float from = 0;
            return DOTween.Make(target, duration, () => { from = target.color.a; return 0; },
                f => { Color c = target.color; c.a = from + (endValue - from) * f; target.color = c; });
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        public static int DOPause(this Component target) { return DOTween.SetPaused(target, true); }

        public static int DOPlay(this Component target) { return DOTween.SetPaused(target, false); }
    }
}
