// Stand-in for DOTween's transform shortcuts: tweens of a transform's position, local position, rotation and scale, jumps and shakes.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var t = new Tweener(target, duration);
            t.Drive(() => target.position, v => target.position = v, endValue, Lerp);
            return t;
        }

        /// <summary>Tweens only the y of the position; x and z keep whatever they are.</summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            var t = new Tweener(target, duration);
            t.Drive(() => target.position.y, y =>
            {
                Vector3 p = target.position;
                p.y = y;
                target.position = p;
            }, endValue, (a, b, p) => a + (b - a) * p);
            return t;
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = new Tweener(target, duration);
            t.Drive(() => target.localPosition, v => target.localPosition = v, endValue, Lerp);
            return t;
        }

        /// <summary>Moves the position in a line to endValue while making numJumps arcs (at least one) of height jumpPower on the world y.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(numJumps, 1);
            var s = new Sequence(target, duration);
            s.Drive(() => target.position, v => target.position = v, endValue, (a, b, p) =>
            {
                float f = p * jumps - MathF.Floor(p * jumps);
                return Lerp(a, b, p) + Vector3.up * (jumpPower * 4f * f * (1f - f));
            });
            return s;
        }

        /// <summary>Tweens the world rotation's Euler angles to endValue; with Fast each angle turns the shortest way.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new Tweener(target, duration);
            t.Drive(() => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue,
                (a, b, p) => a + new Vector3(Shortest(b.x - a.x), Shortest(b.y - a.y), Shortest(b.z - a.z)) * p);
            return t;
        }

        /// <summary>Tweens the local scale to endValue on all three axes.</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            var t = new Tweener(target, duration);
            t.Drive(() => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), Lerp);
            return t;
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            var t = new Tweener(target, duration);
            t.Drive(() => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, (a, b, p) => a + (b - a) * p);
            return t;
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            var t = new Tweener(target, duration);
            t.Drive(() => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, (a, b, p) => a + (b - a) * p);
            return t;
        }

        /// <summary>Shakes the local position back and forth about vibrato times a second, each swing up to strength on each axis
        /// (randomness in degrees, 0..180, lowers swings at random; fadeOut makes them die down), and ends where it started. Linear unless eased.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            int swings = Math.Max(2, (int)MathF.Round(vibrato * duration));
            float spread = Mathf.Clamp(randomness / 180f, 0f, 1f);
            // Points the shake passes through: the start (zero offset), the swings, then the start again.
            var points = new Vector3[swings + 1];
            for (int i = 1; i < swings; i++)
            {
                float size = (fadeOut ? (float)(swings - i) / (swings - 1) : 1f) * (i % 2 == 1 ? 1f : -1f);
                points[i] = new Vector3(strength.x * size * UnityEngine.Random.Range(1f - spread, 1f), strength.y * size * UnityEngine.Random.Range(1f - spread, 1f),
                    strength.z * size * UnityEngine.Random.Range(1f - spread, 1f));
            }
            var t = new Tweener(target, duration, Ease.Linear);
            t.Drive(() => target.localPosition, v => target.localPosition = v, Vector3.zero, (start, unused, p) =>
            {
                float s = Mathf.Clamp(p, 0f, 1f) * swings;
                int i = Math.Min((int)s, swings - 1);
                return start + Lerp(points[i], points[i + 1], s - i);
            });
            return t;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return a + (b - a) * p;
        }

        /// <summary>An angle difference brought into -180..180 degrees.</summary>
        static float Shortest(float degrees)
        {
            float d = degrees % 360f;
            return d > 180f ? d - 360f : (d < -180f ? d + 360f : d);
        }
    }
}
