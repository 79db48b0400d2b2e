// Stand-in for DOTween's static DOTween class: generic tweens of a value, and kill, complete, pause, play and query by id or target.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Nothing to set up: the tweens hook themselves to the frame loop.</summary>
        public static void Init()
        {
        }

        /// <summary>Tweens a float, read through getter and written through setter, to endValue.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var t = new Tweener(null, duration);
            t.Drive(getter, setter, endValue, (a, b, p) => a + (b - a) * p);
            return t;
        }

        /// <summary>Tweens a colour, read through getter and written through setter, to endValue.</summary>
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            var t = new Tweener(null, duration);
            t.Drive(getter, setter, endValue, (a, b, p) => new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p));
            return t;
        }

        /// <summary>Removes the tweens whose id or target equals targetOrId, without completing them (complete is not acted on).</summary>
        public static void Kill(object targetOrId, bool complete = false)
        {
            TweenManager.Find(targetOrId, false).ForEach(TweenManager.Remove);
        }

        public static void KillAll(bool complete = false)
        {
            TweenManager.Find(null, true).ForEach(TweenManager.Remove);
        }

        /// <summary>Sends the matching tweens to their end value and fires OnComplete; withCallbacks is not acted on.</summary>
        public static void Complete(object targetOrId, bool withCallbacks = false)
        {
            foreach (Tween t in TweenManager.Find(targetOrId, false))
            {
                t.Complete();
            }
        }

        /// <summary>Stops the matching tweens (and their delays) from advancing.</summary>
        public static void Pause(object targetOrId)
        {
            foreach (Tween t in TweenManager.Find(targetOrId, false))
            {
                t.playing = false;
            }
        }

        /// <summary>Lets the matching paused tweens advance again.</summary>
        public static void Play(object targetOrId)
        {
            foreach (Tween t in TweenManager.Find(targetOrId, false))
            {
                t.playing = true;
            }
        }

        /// <summary>True while a tween with this id or target is alive (waiting on its delay, running or paused), as the library's default.</summary>
        public static bool IsTweening(object targetOrId)
        {
            return TweenManager.Find(targetOrId, false).Count > 0;
        }
    }
}
