// Part of the DOTween stand-in: the list of live tweens, advanced every frame by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            FrameLoop.Updating += Update;
            FrameLoop.Resetting += Clear;
        }

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            tween.alive = false;
            tweens.Remove(tween);
        }

        /// <summary>A copy of the live tweens whose id or target equals targetOrId (all of them for null with all set).</summary>
        internal static List<Tween> Find(object targetOrId, bool all)
        {
            var found = new List<Tween>();
            foreach (Tween t in tweens)
            {
                if (all || (targetOrId != null && ((t.id != null && targetOrId.Equals(t.id)) || (t.target != null && targetOrId.Equals(t.target)))))
                {
                    found.Add(t);
                }
            }
            return found;
        }

        /// <summary>Advances every live tween by the frame's scaled time (unscaled for an independent one); one created or killed by a callback waits or stops at once.</summary>
        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.alive)
                {
                    continue;
                }
                if (t.target is UnityEngine.Object o && o.isDestroyed)
                {
                    // As in the library's safe mode, a tween whose target is destroyed is dropped silently.
                    Remove(t);
                    continue;
                }
                try
                {
                    t.Update(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    FrameLoop.Report(e);
                    Remove(t);
                }
            }
        }

        static void Clear()
        {
            foreach (Tween t in tweens)
            {
                t.alive = false;
            }
            tweens.Clear();
        }
    }
}
