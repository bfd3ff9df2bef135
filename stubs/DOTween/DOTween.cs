// Stand-in for the DOTween library (DG.Tweening): a small working tween engine holding only what the game calls.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void DOSetter<T>(T pNewValue);

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        public object id;
        public TweenCallback onComplete;
        internal TweenCallback onStart;
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool complete;
        internal float waited;
        internal float position;
        internal Sequence owner;

        public float Duration(bool includeLoops = true)
        {
            if (!includeLoops)
            {
                return duration;
            }
            return loops < 0 ? float.PositiveInfinity : duration * loops;
        }

        public float Delay()
        {
            return delay;
        }

        public bool IsPlaying()
        {
            return active && playing;
        }

        // Kill(true) first sets the end value and fires OnComplete.
        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                Complete();
            }
            active = false;
            playing = false;
            DOTween.tweens.Remove(this);
            OnKill();
        }

        // Goes to the end value at once and fires OnComplete; an endless tween stays as it is.
        public void Complete()
        {
            if (active && loops >= 0)
            {
                Goto(Duration(true));
            }
        }

        // Back to the start value (once it has been read), paused.
        public void Rewind(bool includeDelay = true)
        {
            if (!active)
            {
                return;
            }
            playing = false;
            complete = false;
            position = 0f;
            if (includeDelay)
            {
                waited = 0f;
            }
            if (started)
            {
                Render(0f, 0);
            }
        }

        internal void Update(float deltaTime)
        {
            if (waited < delay)
            {
                waited += deltaTime;
                if (waited < delay)
                {
                    return;
                }
                deltaTime = waited - delay;
                waited = delay;
            }
            Goto(position + deltaTime);
        }

        // Moves to a time after the delay, loops included; starts and completes the tween on the way.
        internal void Goto(float time)
        {
            if (!started)
            {
                started = true;
                Startup();
                if (onStart != null)
                {
                    onStart();
                }
            }
            float full = Duration(true);
            bool end = time >= full || duration <= 0f;
            position = end ? full : time;
            int loop = end ? System.Math.Max(loops - 1, 0) : (int)(position / duration);
            Render(end ? duration : position - loop * duration, loop);
            if (end && !complete)
            {
                complete = true;
                playing = false;
                if (onComplete != null)
                {
                    onComplete();
                }
                if (autoKill && owner == null)
                {
                    Kill();
                }
            }
        }

        internal virtual void Startup()
        {
        }

        // Shows the tween at a time inside one loop.
        internal abstract void Render(float time, int loop);

        internal virtual void OnKill()
        {
        }
    }

    public class Tweener : Tween
    {
        internal System.Action startup;
        internal System.Action<float> setter;

        internal Tweener()
        {
        }

        internal override void Startup()
        {
            if (startup != null)
            {
                startup();
            }
        }

        // The setter gets 0 at the start value and 1 at the end value.
        internal override void Render(float time, int loop)
        {
            // Progress goes straight to the setter, so every tween here is linear. DOTween itself
            // eases by default (OutQuad) and lets SetEase change the ease, which this stub does
            // not offer.
            float t = duration > 0f ? time / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            setter(t);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private int lastLoop;

        internal Sequence()
        {
        }

        // The tween leaves the engine's list: the sequence plays it after the ones before it.
        public Sequence Append(Tween t)
        {
            // Appending still works after the sequence has started, whereas DOTween ignores Append
            // on a sequence that has already started.
            if (!active || t == null || !t.active || t.owner != null)
            {
                return this;
            }
            DOTween.tweens.Remove(t);
            t.owner = this;
            children.Add(t);
            duration += t.delay + t.Duration(true);
            return this;
        }

        internal override void Render(float time, int loop)
        {
            float[] starts = new float[children.Count];
            float at = 0f;
            for (int i = 0; i < children.Count; i++)
            {
                starts[i] = at + children[i].delay;
                at = starts[i] + children[i].Duration(true);
            }
            // A new loop or the very start rewinds them all; otherwise those not reached yet.
            bool reset = loop != lastLoop || time <= 0f;
            lastLoop = loop;
            for (int i = children.Count - 1; i >= 0; i--)
            {
                if (children[i].started && (reset || time < starts[i]))
                {
                    children[i].Rewind();
                }
            }
            for (int i = 0; i < children.Count; i++)
            {
                if (time >= starts[i] && children[i].active)
                {
                    children[i].Goto(time - starts[i]);
                }
            }
        }

        internal override void OnKill()
        {
            foreach (Tween t in children)
            {
                t.Kill();
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenUpdater updater;

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Make(null, duration, null, p => setter(startValue + (endValue - startValue) * p));
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        // A playing tween; startup reads the start value when it starts, setter shows a progress.
        internal static Tweener Make(object target, float duration, System.Action startup, System.Action<float> setter)
        {
            Tweener t = new Tweener();
            t.target = target;
            t.duration = duration;
            t.startup = startup;
            t.setter = setter;
            Add(t);
            return t;
        }

        private static void Add(Tween t)
        {
            if (updater == null)
            {
                // The world was reset: the old tweens are gone with it.
                foreach (Tween old in tweens)
                {
                    old.active = false;
                }
                tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenUpdater>();
            }
            tweens.Add(t);
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                Object o = t.target as Object;
                if (!ReferenceEquals(o, null) && o == null)
                {
                    // Its target was destroyed.
                    t.Kill();
                }
                else if (t.active && t.playing)
                {
                    t.Update(deltaTime);
                }
            }
        }
    }

    internal class DOTweenUpdater : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t.active)
            {
                t.loops = loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t.active)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.playing = false;
            return t;
        }

        // A killed or completed tween stays where it is.
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.complete)
            {
                t.playing = true;
            }
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.alpha, p => target.alpha = from + (endValue - from) * p);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = Vector2.zero;
            return DOTween.Make(target, duration, () => from = target.anchoredPosition, p => target.anchoredPosition = from + (endValue - from) * p);
        }

        // Types the new text over the old one, a character at a time (rich-text tags are typed like the rest).
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            string from = string.Empty;
            return DOTween.Make(target, duration, () => from = target.text ?? string.Empty, p =>
            {
                int n = System.Math.Clamp((int)System.Math.Round(endValue.Length * p), 0, endValue.Length);
                target.text = endValue.Substring(0, n) + (n < from.Length ? from.Substring(n) : string.Empty);
            });
        }

        // Swings about vibrato times a second, each swing turned up to randomness degrees from the last
        // reversed one, fading out and ending back at the start rotation.
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            Quaternion from = Quaternion.identity;
            int count = System.Math.Max(2, (int)(vibrato * duration));
            Vector3[] points = new Vector3[count + 1];
            return DOTween.Make(target, duration, () =>
            {
                from = target.localRotation;
                Vector3 dir = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
                for (int i = 1; i < count; i++)
                {
                    Quaternion turn = Quaternion.Euler(Random.Range(-randomness, randomness), Random.Range(-randomness, randomness), Random.Range(-randomness, randomness));
                    dir = turn * (dir * -1f);
                    points[i] = dir * (strength * (1f - (float)i / count));
                }
            }, p =>
            {
                float x = (p - (float)System.Math.Floor(p)) * count;
                int i = System.Math.Min((int)x, count - 1);
                target.localRotation = from * Quaternion.Euler(Vector3.Lerp(points[i], points[i + 1], x - i));
            });
        }

        /// <summary>
        /// Returns nothing here, while DOTween's DOKill returns how many tweens it killed.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false)
        {
            foreach (Tween t in DOTween.tweens.ToArray())
            {
                if (ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                }
            }
        }
    }
}
