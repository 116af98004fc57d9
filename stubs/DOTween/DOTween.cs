// Stand-in for the DOTween tween engine: a small working tween engine driven by a hidden MonoBehaviour's Update.
// A tween starts on the next update after its delay (OnStart fires then, with the start value read); Kill fires nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InCubic, InExpo, InOutSine }
    public enum RotateMode { Fast, LocalAxisAdd }
    public enum PathType { CatmullRom }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public delegate void TweenCallback();

    public class Tweener
    {
        internal object _target;
        Func<Action<float>> _begin;
        Action<float> _apply;
        float _duration, _delay, _elapsed;
        bool _started, _killed;
        /// <summary>
        /// With no SetEase the tween's progress runs linearly here, whereas DOTween's default ease
        /// is OutQuad.
        /// </summary>
        Func<float, float> _ease = p => p;
        TweenCallback _onStart, _onComplete;

        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            _target = target;
            _duration = duration;
            _begin = begin;
            DOTween.add(this);
        }

        public Tweener SetEase(Ease ease)
        {
            _ease = p => ease switch
            {
                Ease.InQuad => p * p,
                Ease.OutQuad => 1 - (1 - p) * (1 - p),
                Ease.InOutQuad => p < 0.5f ? 2 * p * p : 1 - 2 * (1 - p) * (1 - p),
                Ease.InCubic => p * p * p,
                Ease.InExpo => p == 0 ? 0 : MathF.Pow(2, 10 * (p - 1)),
                Ease.InOutSine => (1 - MathF.Cos(MathF.PI * p)) / 2,
                _ => p,
            };
            return this;
        }

        public Tweener SetEase(AnimationCurve curve)
        {
            _ease = curve.Evaluate;
            return this;
        }

        public Tweener SetDelay(float delay)
        {
            _delay = delay;
            return this;
        }

        public Tweener OnStart(TweenCallback action)
        {
            _onStart = action;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            _onComplete = action;
            return this;
        }

        public void Kill() => _killed = true;

        /// <summary>Advances the tween; false once it is over.</summary>
        internal bool step(float dt)
        {
            if (_killed) return false;
            if (!_started)
            {
                if ((_delay -= dt) > 0) return true;
                _started = true;
                _apply = _begin();
                _onStart?.Invoke();
                if (_killed) return false;
            }
            _elapsed += dt;
            float p = _duration <= 0 ? 1 : Mathf.Clamp01(_elapsed / _duration);
            _apply(_ease(p));
            if (p < 1 || _killed) return !_killed;
            _killed = true;
            _onComplete?.Invoke();
            return false;
        }
    }

    public static class DOTween
    {
        static readonly List<Tweener> _tweens = new List<Tweener>();
        static GameObject _runner;

        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (var t in _tweens.ToArray())
                {
                    if (!t.step(Time.deltaTime)) _tweens.Remove(t);
                }
            }
        }

        internal static void add(Tweener tween)
        {
            if (_runner == null)
            {
                _tweens.Clear();
                _runner = new GameObject("[DOTween]");
                _runner.AddComponent<Runner>();
            }
            _tweens.Add(tween);
        }

        internal static void kill(object target)
        {
            foreach (var t in _tweens.Where(t => t._target == target)) t.Kill();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new Tweener(null, duration, () =>
            {
                float from = getter();
                return p => setter(from + (endValue - from) * p);
            });
    }

    public static class ShortcutExtensions
    {
        static Tweener move(Transform t, float duration, Func<Func<float, Vector3>> begin, bool local) =>
            new Tweener(t, duration, () =>
            {
                var at = begin();
                return p =>
                {
                    if (local) t.localPosition = at(p);
                    else t.position = at(p);
                };
            });

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            move(t, duration, () => { var from = t.position; return p => Vector3.LerpUnclamped(from, end, p); }, false);

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) =>
            move(t, duration, () => { var from = t.localPosition; return p => Vector3.LerpUnclamped(from, end, p); }, true);

        /// <summary>Through the points, starting where the transform stands, on a Catmull-Rom spline.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType) =>
            move(t, duration, () =>
            {
                var pts = new[] { t.position }.Concat(path).ToList();
                pts.Insert(0, pts[0]);
                pts.Add(pts[pts.Count - 1]);
                int segs = pts.Count - 3;
                return p =>
                {
                    // Each span between two points gets an equal share of the progress, so the
                    // speed changes with the length of each span; DOTween by default spreads a
                    // path's time by length, which gives an even speed.
                    int i = Math.Min((int)(p * segs), segs - 1);
                    float u = p * segs - i;
                    Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
                    return 0.5f * (2 * b + (c - a) * u + (2 * a - 5 * b + 4 * c - d) * (u * u) + (3 * b - a - 3 * c + d) * (u * u * u));
                };
            }, false);

        static Tweener rotate(Transform t, Vector3 end, float duration, RotateMode mode, bool local) =>
            new Tweener(t, duration, () =>
            {
                var from = local ? t.localRotation : t.rotation;
                var to = Quaternion.Euler(end);
                return p =>
                {
                    var r = mode == RotateMode.LocalAxisAdd ? from * Quaternion.Euler(end * p) : Quaternion.Slerp(from, to, p);
                    if (local) t.localRotation = r;
                    else t.rotation = r;
                };
            });

        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            rotate(t, end, duration, mode, false);

        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            rotate(t, end, duration, mode, true);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            new Tweener(t, duration, () =>
            {
                var from = t.localScale;
                return p => t.localScale = Vector3.LerpUnclamped(from, end, p);
            });

        public static Tweener DOScale(this Transform t, float end, float duration) => DOScale(t, Vector3.one * end, duration);

        /// <summary>Random turns of up to strength degrees that fade out, back to the start rotation.</summary>
        public static Tweener DOShakeRotation(this Transform t, float duration, float strength, int vibrato, float randomness, bool fadeOut) =>
            new Tweener(t, duration, () =>
            {
                var from = t.localRotation;
                return p =>
                {
                    // The vibrato and randomness arguments are ignored here, and a new random
                    // offset is drawn on every frame, whereas DOTween shakes a vibrato-based
                    // number of times over the duration.
                    float s = p < 1 ? strength * (fadeOut ? 1 - p : 1) : 0;
                    t.localRotation = from * Quaternion.Euler(UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s));
                };
            });

        /// <summary>
        /// Returns nothing here and takes no complete flag, whereas DOTween's DOKill returns the
        /// number of tweens it killed and can complete them first.
        /// </summary>
        public static void DOKill(this Transform t) => DOTween.kill(t);
    }
}
