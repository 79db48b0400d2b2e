// Stand-in for DOTween's chained settings: id, ease, loops, delay, time-scale independence and callbacks, each returning the same tween so that chains go on.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>Kill, Complete, Pause, Play and IsTweening find the tween by this id (compared with Equals).</summary>
        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Plays the tween loops times (-1: endlessly) in the given way.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            t.loopType = loopType;
            return t;
        }

        /// <summary>Waits this many seconds before the tween starts (and reads its start value).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>With isIndependentUpdate the tween runs in unscaled time, so it also moves while the time scale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>Fires once, when the tween starts after its delay.</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        /// <summary>Fires after each update of the value.</summary>
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        /// <summary>Fires at the end of each loop.</summary>
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        /// <summary>Fires when all loops have ended, as the tween is removed.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
