// Stand-in for DOTween (DG.Tweening): tweens and sequences that really move, turn, scale and fade
// over the Unity stand-in's frame time. Own code written from the scripts' calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only six of DOTween's eases exist in this stub, so code using any other ease does not
    /// compile against it.
    /// </summary>
    public enum Ease { OutQuad, Linear, InBack, OutBack, OutBounce, OutExpo }
    /// <summary>
    /// DOTween's third loop type, Incremental, is missing from this stub.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public abstract class Tween
    {
        internal object id;
        internal float delay, delayLeft, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, relative, playing = true, complete, started;
        internal TweenCallback onComplete;
        internal Sequence owner;

        internal abstract float LoopDuration { get; }
        internal abstract void Startup();
        internal abstract void Apply(float loopTime);

        public float Duration(bool includeLoops = true)
        {
            return includeLoops && loops > 1 ? LoopDuration * loops : LoopDuration;
        }

        internal void Tick(float dt)
        {
            if (!playing || complete) return;
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f) return;
                dt = -delayLeft;
            }
            if (!started) Startup();
            position += dt;
            Goto(position);
            if (loops >= 0 && position >= LoopDuration * loops)
            {
                complete = true;
                playing = false;
                if (autoKill) DOTween.active.Remove(this);
                if (onComplete != null) onComplete();
            }
        }

        internal void Goto(float time)
        {
            float d = LoopDuration;
            if (d <= 0f) { Apply(0f); return; }
            int loop = (int)(time / d);
            if (loops >= 0 && loop >= loops) { loop = loops - 1; time = d * loops; }
            float t = time - loop * d;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = d - t;
            Apply(Math.Min(t, d));
        }

        public void Rewind()
        {
            if (!started) Startup();
            position = 0f;
            delayLeft = delay;
            complete = false;
            playing = false;
            Apply(0f);
        }

        public void Restart()
        {
            Rewind();
            playing = true;
            if (!DOTween.active.Contains(this) && owner == null) DOTween.active.Add(this);
        }

        public void Pause() { playing = false; }
        public void Play() { if (!complete) playing = true; }
        public bool IsComplete() { return complete; }
        public bool IsPlaying() { return playing && !complete; }

        internal static float Eased(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t * (2f - t);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal bool from, fromRelative;
        internal float duration;
        internal override float LoopDuration { get { return duration; } }
    }

    /// <summary>A tweener of one value type, read through its getter when it starts.</summary>
    public sealed class TweenerCore<T> : Tweener
    {
        /// <summary>
        /// DOTween's TweenerCore takes three type arguments (start value, end value and plugin
        /// options), while this stub's takes one, so code naming the full DOTween type does not
        /// compile here.
        /// </summary>
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly T endValue;
        readonly Func<T, T, T> add;
        readonly Func<T, T, float, T> lerp;
        T startValue, changeEnd;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, T> add, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.add = add;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            started = true;
            T current = getter();
            T target = relative ? add(current, endValue) : endValue;
            if (from)
            {
                startValue = fromRelative ? add(current, endValue) : endValue;
                changeEnd = current;
            }
            else
            {
                startValue = current;
                changeEnd = target;
            }
        }

        internal override void Apply(float loopTime)
        {
            float t = duration <= 0f ? 1f : loopTime / duration;
            setter(lerp(startValue, changeEnd, Eased(ease, t)));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(Tween tween, float at)> items = new List<(Tween, float)>();
        float lastStart;

        internal override float LoopDuration
        {
            get
            {
                float d = 0f;
                foreach (var i in items) d = Math.Max(d, i.at + i.tween.delay + i.tween.Duration());
                return d;
            }
        }

        internal override void Startup() { started = true; }

        internal override void Apply(float time)
        {
            foreach (var (tween, at) in items)
            {
                float local = time - at - tween.delay;
                if (!tween.started)
                {
                    if (local < 0f) continue;
                    tween.Startup();
                }
                tween.Goto(Math.Max(0f, Math.Min(local, tween.Duration())));
            }
        }

        public Sequence Append(Tween t) { return Insert(LoopDuration, t); }
        public Sequence Join(Tween t) { return Insert(lastStart, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.active.Remove(t);
            t.owner = this;
            items.Add((t, atPosition));
            lastStart = atPosition;
            return this;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        /// <summary>
        /// Init ignores all its arguments and does nothing in this stub; DOTween's Init sets up the
        /// engine and applies the recycling, safe mode and log settings.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b) => a + b, Vector3.LerpUnclamped));
        }

        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b) => a + b, Vector2.LerpUnclamped));
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b) => a + b, (a, b, t) => a + (b - a) * t));
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static List<Tween> TweensById(object id, bool playingOnly = false)
        {
            List<Tween> found = active.FindAll(t => Equals(t.id, id) && (!playingOnly || t.IsPlaying()));
            return found.Count == 0 ? null : found;
        }

        static T Add<T>(T t) where T : Tween
        {
            active.Add(t);
            return t;
        }

        /// <summary>
        /// Tweens here move only when this Tick is called; DOTween updates its tweens by itself
        /// every frame.
        /// </summary>
        internal static void Tick(float dt)
        {
            foreach (Tween t in active.ToArray()) if (t.owner == null) t.Tick(dt);
        }

        internal static void Clear() { active.Clear(); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; t.delayLeft = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T From<T>(this T t, bool isRelative) where T : Tweener { t.from = true; t.fromRelative = isRelative; return t; }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.position, x => target.position = x, endValue, duration);
        }

        public static TweenerCore<float> DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration);
        }

        public static TweenerCore<float> DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration);
        }

        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration);
        }

        /// <summary>
        /// This stub has no RotateMode argument and blends the Euler angles one component at a
        /// time, so a turn from 350 to 10 degrees goes back through 180; DOTween's default mode
        /// takes the shortest way.
        /// </summary>
        public static TweenerCore<Vector3> DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.eulerAngles, x => target.rotation = Quaternion.Euler(x), endValue, duration);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static TweenerCore<float> DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, duration);
        }

        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration);
        }

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration);
        }

        public static TweenerCore<float> DOFade(this UnityEngine.UI.Text target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration);
        }
    }
}
