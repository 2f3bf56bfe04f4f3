// Stand-in for the DOTween package (DG.Tweening): tweens of a transform's local position, rotation and
// scale that advance with the engine's frame loop, and DOTweenAnimation, one tween set up in the
// scene as its inspector would.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    // The scripts import this namespace and use nothing from it; a namespace needs a type to exist.
    internal struct Unused
    {
    }
}

namespace DG.Tweening
{
    /// <summary>
    /// Only two eases exist in this stub, while DOTween's Ease has many more, such as OutQuad and
    /// InOutSine.
    /// </summary>
    public enum Ease { Linear, InExpo }

    public delegate void TweenCallback();

    public class Tween
    {
        internal Transform target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Func<Vector3, Vector3, float, Vector3> lerp = (a, b, t) => a + (b - a) * t;
        internal Vector3 startValue, endValue;
        internal float duration, delay, elapsed, waited;
        internal int loops = 1;
        internal bool yoyo, relative, started, playing = true, complete, autoKill = true;
        /// <summary>
        /// New tweens here default to Linear, while DOTween's default ease is OutQuad unless its
        /// settings change it.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;

        public bool IsPlaying() { return playing && !complete; }

        internal void Rewind()
        {
            if (!started) Begin();
            elapsed = 0;
            waited = 0;
            complete = false;
            setter(startValue);
        }

        void Begin()
        {
            started = true;
            startValue = getter();
            if (relative) endValue = startValue + endValue;
        }

        internal void Step(float deltaTime)
        {
            if (!playing || complete) return;
            if (waited < delay)
            {
                waited += deltaTime;
                return;
            }
            if (!started) Begin();
            elapsed += deltaTime;
            if (duration <= 0 || loops >= 0 && elapsed >= duration * loops)
            {
                complete = true;
                setter(yoyo && loops % 2 == 0 ? startValue : endValue);
                if (onComplete != null) onComplete();
                return;
            }
            float position = elapsed / duration;
            int loop = (int)position;
            float t = position - loop;
            if (yoyo && loop % 2 == 1) t = 1 - t;
            if (ease == Ease.InExpo) t = t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
            setter(lerp(startValue, endValue, t));
        }
    }

    public class Tweener : Tween
    {
        public Tweener SetRelative() { relative = true; return this; }
        public Tweener SetEase(Ease value) { ease = value; return this; }
        public Tweener SetDelay(float value) { delay = value; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }
    }

    internal static class TweenRunner
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Add(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            var tween = new Tweener { target = target, getter = getter, setter = setter, endValue = endValue, duration = duration };
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.target == null) tweens.Remove(tween);
                else
                {
                    tween.Step(deltaTime);
                    if (tween.complete && tween.autoKill) tweens.Remove(tween);
                }
            }
        }

        /// <summary>
        /// Only tweens with autoKill set are removed here, so a DOTweenAnimation's tween stays
        /// alive, while DOTween's DOKill kills every tween whose target is the transform.
        /// </summary>
        internal static void Kill(Transform target) { tweens.RemoveAll(t => t.target == (object)target && t.autoKill); }

        internal static void Clear() { tweens.Clear(); }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored here, while in DOTween it rounds the tweened values
            // to whole numbers.
            return TweenRunner.Add(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return TweenRunner.Add(target, () => new Vector3(target.localPosition.x, 0, 0),
                v => target.localPosition = new Vector3(v.x, target.localPosition.y, target.localPosition.z), new Vector3(endValue, 0, 0), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return TweenRunner.Add(target, () => new Vector3(0, target.localPosition.y, 0),
                v => target.localPosition = new Vector3(target.localPosition.x, v.y, target.localPosition.z), new Vector3(0, endValue, 0), duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Tweener tween = TweenRunner.Add(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
            tween.lerp = (a, b, t) => Quaternion.Slerp(Quaternion.Euler(a), Quaternion.Euler(b), t).eulerAngles;
            return tween;
        }

        /// <summary>Moves to endValue while hopping numJumps times, jumpPower high.</summary>
        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            // DOTween's DOLocalJump returns a Sequence and takes a snapping argument, while this
            // stub returns a single Tweener whose lerp adds the hops to a straight move.
            Tweener tween = target.DOLocalMove(endValue, duration);
            tween.lerp = (a, b, t) =>
            {
                float hop = t * numJumps % 1f;
                return a + (b - a) * t + Vector3.up * (jumpPower * 4 * hop * (1 - hop));
            };
            return tween;
        }

        public static void DOKill(this Transform target) { TweenRunner.Kill(target); }
    }

    /// <summary>One tween set up in the scene, as its inspector would: what it moves, to where, how
    /// long, its loops, autoplay, and the message sent when it completes.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        internal enum Kind { LocalMove, LocalRotate, Scale, AnchorPosX }

        internal Kind kind;
        internal Transform target;
        internal Vector3 endValue;
        internal float duration = 1f;
        internal int loops = 1;
        internal bool yoyo, relative, autoPlay;
        internal GameObject onCompleteTarget;
        internal string onCompleteMessage;
        [NonSerialized] Tweener created;

        public Tween tween
        {
            get
            {
                if (created != null) return created;
                Transform t = target != null ? target : transform;
                if (kind == Kind.LocalRotate) created = t.DOLocalRotate(endValue, duration);
                else if (kind == Kind.Scale) created = TweenRunner.Add(t, () => t.localScale, v => t.localScale = v, endValue, duration);
                else if (kind == Kind.AnchorPosX)
                {
                    var rect = (RectTransform)t;
                    created = TweenRunner.Add(t, () => new Vector3(rect.anchoredPosition.x, 0, 0), v => rect.anchoredPosition = new Vector2(v.x, rect.anchoredPosition.y), endValue, duration);
                }
                else created = t.DOLocalMove(endValue, duration);
                created.loops = loops;
                created.yoyo = yoyo;
                created.relative = relative;
                created.autoKill = false;
                created.playing = false;
                if (onCompleteMessage != null) created.onComplete = () => onCompleteTarget.SendMessage(onCompleteMessage);
                return created;
            }
        }

        void Start()
        {
            if (autoPlay) DOPlay();
        }

        /// <summary>Plays on from where it stands; a finished tween plays again from its start.</summary>
        public void DOPlay()
        {
            if (tween.complete) tween.Rewind();
            tween.playing = true;
        }

        public void DOPause() { tween.playing = false; }

        public void DORestart()
        {
            tween.Rewind();
            tween.playing = true;
        }
    }
}
