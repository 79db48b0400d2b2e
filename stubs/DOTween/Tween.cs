// Stand-in for DOTween's Tween, Tweener and Sequence: a value moved from its start to its end over a duration, after a delay, with an ease, loops and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object id;
        internal readonly object target;
        internal readonly float duration;
        internal float delay;
        internal Ease ease;
        internal bool isIndependentUpdate;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onStepComplete;
        internal TweenCallback onComplete;
        /// <summary>False once killed or completed.</summary>
        internal bool alive = true;
        internal bool playing = true;
        bool started;
        float waited;
        /// <summary>Time into the current loop.</summary>
        float elapsed;
        int completedLoops;
        /// <summary>Reads the start value; then writes the value at an eased position (0 = start, 1 = end).</summary>
        Action begin;
        Action<float> apply;

        internal Tween(object target, float duration, Ease ease)
        {
            this.target = target;
            this.duration = Math.Max(duration, 0f);
            this.ease = ease;
            TweenManager.Add(this);
        }

        internal void Drive<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            begin = () => start = getter();
            apply = p => setter(lerp(start, endValue, p));
        }

        internal void Update(float dt)
        {
            if (!playing)
            {
                return;
            }
            if (!started)
            {
                waited += dt;
                if (waited < delay)
                {
                    return;
                }
                dt = waited - delay;
                Start();
                if (!alive)
                {
                    return;
                }
            }
            while (true)
            {
                float from = elapsed;
                elapsed = Math.Min(from + dt, duration);
                dt -= elapsed - from;
                Passed(from, elapsed);
                if (!alive)
                {
                    return;
                }
                if (elapsed < duration)
                {
                    break;
                }
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    Finish();
                    return;
                }
                Fire(onStepComplete);
                if (!alive)
                {
                    return;
                }
                elapsed = 0f;
                if (duration <= 0f)
                {
                    // Endless loops of no length: one loop a frame.
                    break;
                }
            }
            apply(Position(completedLoops, duration > 0f ? elapsed / duration : 1f));
            Fire(onUpdate);
        }

        /// <summary>Jumps to the end of the last loop and fires OnComplete; tweens with endless loops are left alone, as in the library.</summary>
        internal void Complete()
        {
            if (!alive || loops < 0)
            {
                return;
            }
            if (!started)
            {
                Start();
                if (!alive)
                {
                    return;
                }
            }
            Finish();
        }

        void Start()
        {
            started = true;
            begin();
            Fire(onStart);
        }

        void Finish()
        {
            completedLoops = loops;
            apply(Position(loops - 1, 1f));
            Fire(onUpdate);
            if (!alive)
            {
                return;
            }
            Fire(onStepComplete);
            if (!alive)
            {
                return;
            }
            TweenManager.Remove(this);
            Fire(onComplete);
        }

        /// <summary>Called as the time in a loop goes from one point to a later one.</summary>
        internal virtual void Passed(float from, float to)
        {
        }

        float Position(int loop, float t)
        {
            switch (loopType)
            {
                case LoopType.Yoyo:
                    return loop % 2 == 1 ? Evaluate(1f - t) : Evaluate(t);
                default:
                    return Evaluate(t);
            }
        }

        float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutSine:
                    return (1f - MathF.Cos(MathF.PI * t)) / 2f;
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }

        /// <summary>A callback that throws is logged, as in the library's safe mode, and the tween goes on.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                FrameLoop.Report(e);
            }
        }
    }

    /// <summary>A tween of one value (DOTween.To and most transform shortcuts); eases as OutQuad unless set.</summary>
    public sealed class Tweener : Tween
    {
        internal Tweener(object target, float duration, Ease ease = Ease.OutQuad) : base(target, duration, ease)
        {
        }
    }

    /// <summary>A tween made of parts (DOJump); it can hold callbacks at points of its time. Eases linearly unless set.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();

        internal Sequence(object target, float duration) : base(target, duration, Ease.Linear)
        {
        }

        /// <summary>Fires the callback, in each loop, when the sequence's time reaches atPosition seconds.</summary>
        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            callbacks.Add(new KeyValuePair<float, TweenCallback>(atPosition, callback));
            return this;
        }

        internal override void Passed(float from, float to)
        {
            foreach (KeyValuePair<float, TweenCallback> c in callbacks.ToArray())
            {
                if (alive && c.Key >= from && (c.Key < to || (to >= duration && c.Key >= duration)))
                {
                    Fire(c.Value);
                }
            }
        }
    }
}
