// Stand-in for DOTween (DG.Tweening): a small working tween engine, not the real package.
// Only the members that src/ uses. The engine calls DOTween.Tick once per frame and DOTween.Clear on reset.
// A tween waits for its delay, then reads its start value, then eases towards its end value;
// killing a tween by its target never fires OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InBack, OutBack, InOutSine }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;      // DOTween's default ease
        internal int loops = 1;                 // -1 = forever
        internal LoopType loopType = LoopType.Restart;
        internal bool relative;
        internal TweenCallback onComplete;
        internal bool active = true;
        private float elapsed;
        private bool started;

        // Reads the start value (called once, when the delay is over).
        internal abstract void Begin();

        // Sets the target at position u (0..1) of one loop.
        internal abstract void Apply(float u);

        // Moves the tween on by dt; true when it has finished.
        internal bool Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            float time = elapsed - delay;
            if (duration <= 0f || (loops > 0 && time >= duration * loops))
            {
                ApplyLoop(loops > 0 ? loops - 1 : 0, 1f);
                return true;
            }
            int loop = (int)(time / duration);
            ApplyLoop(loop, (time - loop * duration) / duration);
            return false;
        }

        // Jumps to the end (DOKill(true)).
        internal void Complete()
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            ApplyLoop(loops > 0 ? loops - 1 : 0, 1f);
        }

        private void ApplyLoop(int loop, float u)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                u = 1f - u;
            }
            Apply(u);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InBack:
                    return t * t * ((s + 1f) * t - s);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutSine:
                    return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);
                default:
                    return t;
            }
        }
    }

    // A tween of up to four floats, read and written through the target's own property.
    public class Tweener : Tween
    {
        private readonly Func<Vector4> getter;
        private readonly Action<Vector4> setter;
        private readonly Vector4 endValue;
        private Vector4 startValue;
        private Vector4 change;
        // Rotations in RotateMode.Fast take the short way round.
        internal bool shortestAngles;
        // Punch and jump shapes: value from (start, change, u, eased u); null = straight eased line.
        internal Func<Vector4, Vector4, float, float, Vector4> path;

        internal Tweener(object target, float duration, Func<Vector4> getter, Action<Vector4> setter, Vector4 endValue)
        {
            this.target = target;
            this.duration = duration;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
        }

        internal override void Begin()
        {
            startValue = getter();
            change = relative ? endValue : new Vector4(endValue.x - startValue.x, endValue.y - startValue.y, endValue.z - startValue.z, endValue.w - startValue.w);
            if (shortestAngles && !relative)
            {
                change = new Vector4(Wrap(change.x), Wrap(change.y), Wrap(change.z), 0f);
            }
        }

        internal override void Apply(float u)
        {
            float e = Evaluate(ease, u);
            if (path != null)
            {
                setter(path(startValue, change, u, e));
                return;
            }
            setter(new Vector4(startValue.x + change.x * e, startValue.y + change.y * e, startValue.z + change.z * e, startValue.w + change.w * e));
        }

        private static float Wrap(float angle)
        {
            angle %= 360f;
            if (angle > 180f) angle -= 360f;
            if (angle < -180f) angle += 360f;
            return angle;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        // Removes the tweens of this target; with complete they jump to their end and fire OnComplete.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active || !ReferenceEquals(tween.target, targetOrId))
                {
                    continue;
                }
                tween.active = false;
                tweens.Remove(tween);
                count++;
                if (complete)
                {
                    tween.Complete();
                    tween.onComplete?.Invoke();
                }
            }
            return count;
        }

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        // Host: one frame. Tweens created or killed by a callback during the frame are safe.
        internal static void Tick(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }
                if (tween.target is UnityEngine.Object obj && obj == null)
                {
                    // the target was destroyed: dropped silently
                    tween.active = false;
                    tweens.Remove(tween);
                    continue;
                }
                if (tween.Advance(deltaTime))
                {
                    tween.active = false;
                    tweens.Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }

        // Host: forget every tween (engine reset).
        internal static void Clear()
        {
            foreach (Tween tween in tweens)
            {
                tween.active = false;
            }
            tweens.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            t.relative = isRelative;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    // The DO* shortcuts (in the real package spread over ShortcutExtensions and the DOTweenModule* files).
    public static class ShortcutExtensions
    {
        // Transform

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () => V(target.localScale), v => target.localScale = V3(v), V(endValue));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () => V(target.position), v => target.position = V3(v), V(endValue));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => new Vector4(target.localPosition.x, 0f, 0f, 0f), v =>
            {
                Vector3 p = target.localPosition;
                p.x = v.x;
                target.localPosition = p;
            }, new Vector4(endValue, 0f, 0f, 0f));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => new Vector4(target.localPosition.y, 0f, 0f, 0f), v =>
            {
                Vector3 p = target.localPosition;
                p.y = v.x;
                target.localPosition = p;
            }, new Vector4(endValue, 0f, 0f, 0f));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Tweener t = Make(target, duration, () => V(target.eulerAngles), v => target.eulerAngles = V3(v), V(endValue));
            t.shortestAngles = mode == RotateMode.Fast;
            return t;
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Tweener t = Make(target, duration, () => V(target.localEulerAngles), v => target.localEulerAngles = V3(v), V(endValue));
            t.shortestAngles = mode == RotateMode.Fast;
            return t;
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Tweener t = Make(target, duration, () => V(target.localScale), v => target.localScale = V3(v), V(punch));
            t.path = Punch(punch, vibrato, elasticity);
            return t;
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Tweener t = Make(target, duration, () => V(target.localEulerAngles), v => target.localEulerAngles = V3(v), V(punch));
            t.path = Punch(punch, vibrato, elasticity);
            return t;
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Make(target, duration, () => new Vector4(target.anchoredPosition.x, target.anchoredPosition.y, 0f, 0f),
                v => target.anchoredPosition = new Vector2(v.x, v.y), new Vector4(endValue.x, endValue.y, 0f, 0f));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Make(target, duration, () => new Vector4(target.anchoredPosition.x, 0f, 0f, 0f),
                v => target.anchoredPosition = new Vector2(v.x, target.anchoredPosition.y), new Vector4(endValue, 0f, 0f, 0f));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Make(target, duration, () => new Vector4(target.anchoredPosition.y, 0f, 0f, 0f),
                v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v.x), new Vector4(endValue, 0f, 0f, 0f));
        }

        // Eases from the start to endValue while making numJumps arcs of jumpPower height.
        public static Tweener DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration)
        {
            // DOTween's DOJumpAnchorPos returns a Sequence. This stub returns one Tweener whose
            // path adds a sine arc per jump on top of the straight eased move, so settings chained
            // on the result apply to the whole jump.
            Tweener t = DOAnchorPos(target, endValue, duration);
            int jumps = Math.Max(1, numJumps);
            t.path = (start, change, u, e) =>
            {
                float f = u * jumps;
                f -= MathF.Floor(f);
                float arc = u >= 1f ? 0f : MathF.Sin(f * MathF.PI) * jumpPower;
                return new Vector4(start.x + change.x * e, start.y + change.y * e + arc, 0f, 0f);
            };
            return t;
        }

        // Camera

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Make(target, duration, () => new Vector4(target.orthographicSize, 0f, 0f, 0f), v => target.orthographicSize = v.x, new Vector4(endValue, 0f, 0f, 0f));
        }

        // Renderers and UI

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Make(target, duration, () => new Vector4(target.color.a, 0f, 0f, 0f), v =>
            {
                Color c = target.color;
                c.a = v.x;
                target.color = c;
            }, new Vector4(endValue, 0f, 0f, 0f));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, duration, () => new Vector4(target.color.a, 0f, 0f, 0f), v =>
            {
                Color c = target.color;
                c.a = v.x;
                target.color = c;
            }, new Vector4(endValue, 0f, 0f, 0f));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, duration, () => new Vector4(target.color.r, target.color.g, target.color.b, target.color.a),
                v => target.color = new Color(v.x, v.y, v.z, v.w), new Vector4(endValue.r, endValue.g, endValue.b, endValue.a));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, duration, () => new Vector4(target.alpha, 0f, 0f, 0f), v => target.alpha = v.x, new Vector4(endValue, 0f, 0f, 0f));
        }

        // Any component: removes its tweens without firing OnComplete (unless complete is true).

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        private static Tweener Make(object target, float duration, Func<Vector4> getter, Action<Vector4> setter, Vector4 endValue)
        {
            Tweener t = new Tweener(target, duration, getter, setter, endValue);
            DOTween.Add(t);
            return t;
        }

        // Shakes around the start, shrinking to nothing at the end; elasticity scales the swings back past the start.
        private static Func<Vector4, Vector4, float, float, Vector4> Punch(Vector3 punch, int vibrato, float elasticity)
        {
            return (start, change, u, e) =>
            {
                float wave = MathF.Sin(u * MathF.PI * Math.Max(1, vibrato));
                if (wave < 0f) wave *= elasticity;
                float k = u >= 1f ? 0f : wave * (1f - u);
                return new Vector4(start.x + punch.x * k, start.y + punch.y * k, start.z + punch.z * k, 0f);
            };
        }

        private static Vector4 V(Vector3 v)
        {
            return new Vector4(v.x, v.y, v.z, 0f);
        }

        private static Vector3 V3(Vector4 v)
        {
            return new Vector3(v.x, v.y, v.z);
        }
    }
}
