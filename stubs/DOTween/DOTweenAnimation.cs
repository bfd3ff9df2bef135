// Stand-in for DOTween's DOTweenAnimation component (DG.Tweening): serialized fields that make one tween on first use.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType
        {
            None,
            Fade,
            Scale
        }

        public string id = string.Empty;
        public float duration = 1f;
        public float delay;
        public int loops = 1;
        public LoopType loopType;
        public AnimationType animationType;
        public float endValueFloat;
        public Vector3 endValueV3;

        private Tween tween;

        // Made paused and never auto-killed, so it can be rewound and played again.
        private Tween GetTween()
        {
            // Nothing is built until a DO method or GetTweens is called. DOTween's own component
            // instead builds its tween when the object starts and, by default, plays it and kills
            // it once done.
            if (tween != null && tween.active)
            {
                return tween;
            }
            Tweener t;
            if (animationType == AnimationType.Fade)
            {
                t = GetComponent<CanvasGroup>().DOFade(endValueFloat, duration);
            }
            else if (animationType == AnimationType.Scale)
            {
                Transform target = transform;
                Vector3 from = Vector3.zero;
                t = DOTween.Make(target, duration, () => from = target.localScale, p => target.localScale = from + (endValueV3 - from) * p);
            }
            else
            {
                t = DOTween.Make(this, duration, null, p => { });
            }
            t.id = id;
            t.autoKill = false;
            tween = t.SetLoops(loops, loopType).SetDelay(delay).Pause();
            return tween;
        }

        public List<Tween> GetTweens()
        {
            return new List<Tween> { GetTween() };
        }

        public void DOPlay()
        {
            GetTween().Play();
        }

        public void DOPause()
        {
            GetTween().Pause();
        }

        public void DORewind()
        {
            GetTween().Rewind();
        }

        public void DORestart(bool fromHere = false)
        {
            Tween t = GetTween();
            t.Rewind();
            t.Play();
        }

        // Plays the tweens of this GameObject's animations with that id, from the start if they had ended.
        public void DOPlayById(string id)
        {
            foreach (DOTweenAnimation animation in GetComponents<DOTweenAnimation>())
            {
                if (animation.id == id)
                {
                    Tween t = animation.GetTween();
                    if (t.complete)
                    {
                        t.Rewind();
                    }
                    t.Play();
                }
            }
        }
    }
}
