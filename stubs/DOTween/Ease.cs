// Stand-in (replacement) for DOTween: the Ease values the game uses and their curves.
// Each curve maps normalised time t (0..1) to progress; OutBack overshoots above 1 before
// settling, as in the standard easing equations.

using System;

namespace DG.Tweening
{
    /// <summary>
    /// Easing curves. Unset means the default (OutQuad), as DOTween's default ease type.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
        InCubic,
        OutCubic,
        OutCirc,
        OutBack
    }

    /// <summary>
    /// Evaluates the easing curves.
    /// </summary>
    internal static class EaseCurve
    {
        /// <summary>
        /// Overshoot of OutBack (about 10% past the end value).
        /// </summary>
        internal const float BackOvershoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                {
                    float u = t - 1f;
                    return u * u * u + 1f;
                }
                case Ease.OutCirc:
                {
                    float u = t - 1f;
                    return MathF.Sqrt(1f - u * u);
                }
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return u * u * ((BackOvershoot + 1f) * u + BackOvershoot) + 1f;
                }
                case Ease.OutQuad:
                case Ease.Unset:
                default:
                    return -t * (t - 2f);
            }
        }
    }
}
