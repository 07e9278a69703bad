// Stand-in (replacement) for DOTween: the DO* shortcut methods the game calls on Transform and
// Image. Each returns a Tweener targeting that object (dropped if the object is destroyed); start
// values are read on the tween's first update.

using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Shortcut tweens on Unity objects.
    /// </summary>
    public static class ShortcutExtensions
    {
        static readonly System.Random s_random = new System.Random(20240101);

        /// <summary>
        /// Moves the world position to endValue. snapping rounds each step to whole units.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            Tweener t = new Tweener(target, duration,
                () =>
                {
                    from = target.position;
                },
                (e) =>
                {
                    Vector3 v = Vector3.LerpUnclamped(from, endValue, e);
                    target.position = snapping ? Snap(v) : v;
                });
            return DOTween.Add(t);
        }

        /// <summary>
        /// Moves the local y to endValue; x and z are left as they are each frame.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            Tweener t = new Tweener(target, duration,
                () =>
                {
                    from = target.localPosition.y;
                },
                (e) =>
                {
                    float y = from + (endValue - from) * e;
                    Vector3 p = target.localPosition;
                    p.y = snapping ? MathF.Round(y) : y;
                    target.localPosition = p;
                });
            return DOTween.Add(t);
        }

        /// <summary>
        /// Rotates to the world rotation given as euler angles, the shortest way round.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion from = Quaternion.identity;
            Quaternion to = Quaternion.Euler(endValue);
            Tweener t = new Tweener(target, duration,
                () =>
                {
                    from = target.rotation;
                },
                (e) =>
                {
                    target.rotation = e >= 1f ? to : Quaternion.Slerp(from, to, e);
                });
            return DOTween.Add(t);
        }

        /// <summary>
        /// Scales the local scale to endValue (OutBack overshoots past it, then settles).
        /// </summary>
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.one;
            Tweener t = new Tweener(target, duration,
                () =>
                {
                    from = target.localScale;
                },
                (e) =>
                {
                    target.localScale = Vector3.LerpUnclamped(from, endValue, e);
                });
            return DOTween.Add(t);
        }

        /// <summary>
        /// Shakes the local scale around its start value and ends on it. The shake passes through
        /// max(2, vibrato * duration) evenly timed points; each point is an offset of size strength
        /// on every axis (shrinking to 0 over the tween when fadeOut), pointing roughly opposite the
        /// previous one: randomness (degrees, 0..180) is how far it may turn from the exact
        /// opposite. Linear ease unless SetEase is called. Restart replays the same shake.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3 from = Vector3.one;
            Vector3[] offsets = null;
            Tweener t = new Tweener(target, duration,
                () =>
                {
                    from = target.localScale;
                    offsets = ShakeOffsets(duration, strength, vibrato, randomness, fadeOut);
                },
                (e) =>
                {
                    target.localScale = from + SampleShake(offsets, e);
                });
            t.ease = Ease.Linear;
            return DOTween.Add(t);
        }

        /// <summary>
        /// Fills the image to endValue (clamped to 0..1).
        /// </summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            float end = endValue < 0f ? 0f : (endValue > 1f ? 1f : endValue);
            float from = 0f;
            Tweener t = new Tweener(target, duration,
                () =>
                {
                    from = target.fillAmount;
                },
                (e) =>
                {
                    target.fillAmount = from + (end - from) * e;
                });
            return DOTween.Add(t);
        }

        static Vector3 Snap(Vector3 v)
        {
            return new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z));
        }

        /// <summary>
        /// Builds the shake's key offsets: index 0 and the last are zero (start and end on the
        /// start value), the ones between alternate direction.
        /// </summary>
        static Vector3[] ShakeOffsets(float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            int count = (int)MathF.Round(vibrato * duration);
            if (count < 2)
            {
                count = 2;
            }
            Vector3[] offsets = new Vector3[count + 1];
            float turn = randomness < 0f ? 0f : (randomness > 180f ? 180f : randomness);
            float[] dir = RandomUnit();
            for (int i = 1; i < count; i++)
            {
                if (i > 1)
                {
                    // Turn the opposite of the previous direction by up to `turn` degrees.
                    float[] r = RandomUnit();
                    float mix = MathF.Sin(turn * MathF.PI / 360f);
                    float[] d = new float[] { -dir[0] + r[0] * mix * 2f, -dir[1] + r[1] * mix * 2f, -dir[2] + r[2] * mix * 2f };
                    float len = MathF.Sqrt(d[0] * d[0] + d[1] * d[1] + d[2] * d[2]);
                    if (len > 1e-5f)
                    {
                        dir = new float[] { d[0] / len, d[1] / len, d[2] / len };
                    }
                    else
                    {
                        dir = new float[] { -dir[0], -dir[1], -dir[2] };
                    }
                }
                float size = strength * (fadeOut ? 1f - (float)i / count : 1f);
                offsets[i] = new Vector3(dir[0] * size, dir[1] * size, dir[2] * size);
            }
            offsets[0] = Vector3.zero;
            offsets[count] = Vector3.zero;
            return offsets;
        }

        static float[] RandomUnit()
        {
            while (true)
            {
                float x = (float)(s_random.NextDouble() * 2.0 - 1.0);
                float y = (float)(s_random.NextDouble() * 2.0 - 1.0);
                float z = (float)(s_random.NextDouble() * 2.0 - 1.0);
                float len = MathF.Sqrt(x * x + y * y + z * z);
                if (len > 0.1f && len <= 1f)
                {
                    return new float[] { x / len, y / len, z / len };
                }
            }
        }

        /// <summary>
        /// The offset at progress e, straight lines between the key offsets.
        /// </summary>
        static Vector3 SampleShake(Vector3[] offsets, float e)
        {
            int segments = offsets.Length - 1;
            if (e <= 0f)
            {
                return offsets[0];
            }
            if (e >= 1f)
            {
                return offsets[segments];
            }
            float pos = e * segments;
            int i = (int)pos;
            if (i >= segments)
            {
                i = segments - 1;
            }
            return Vector3.LerpUnclamped(offsets[i], offsets[i + 1], pos - i);
        }
    }
}
