// Stand-in (replacement) for DOTween: the engine's entry point and its frame loop.
// DOTween.To tweens any float through a getter and setter. Every tween is kept in one list, ticked
// once per frame by a hidden MonoBehaviour on a "[DOTween]" GameObject that is created on first
// use and kept across scene loads (DontDestroyOnLoad). Scaled tweens advance by Time.deltaTime
// (nothing while Time.timeScale is 0), SetUpdate(true) tweens by Time.unscaledDeltaTime.

using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Tween creation and the shared update list.
    /// </summary>
    public static class DOTween
    {
        /// <summary>
        /// Ease of a tween that sets none.
        /// </summary>
        internal const Ease DefaultEase = Ease.OutQuad;

        static readonly List<Tween> s_tweens = new List<Tween>();
        static DOTweenComponent s_runner;

        /// <summary>
        /// Tweens a float from the getter's value (read on the first update) to endValue over
        /// duration seconds, writing each step through the setter.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0f;
            Tweener t = new Tweener(null, duration,
                () =>
                {
                    from = getter();
                },
                (e) =>
                {
                    setter(from + (endValue - from) * e);
                });
            return Add(t);
        }

        /// <summary>
        /// Registers a new tween for updates and makes sure the runner exists.
        /// </summary>
        internal static T Add<T>(T tween) where T : Tween
        {
            EnsureRunner();
            s_tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            s_tweens.Remove(tween);
        }

        static void EnsureRunner()
        {
            if (s_runner != null)
            {
                return;
            }
            GameObject go = new GameObject("[DOTween]");
            Object.DontDestroyOnLoad(go);
            s_runner = go.AddComponent<DOTweenComponent>();
        }

        internal static bool IsRunner(DOTweenComponent component)
        {
            return ReferenceEquals(component, s_runner);
        }

        /// <summary>
        /// Advances every tween by one frame. Tweens created during this tick wait for the next.
        /// </summary>
        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            if (s_tweens.Count == 0)
            {
                return;
            }
            Tween[] snapshot = s_tweens.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                Tween t = snapshot[i];
                if (!t.active)
                {
                    continue;
                }
                t.Tick(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
            }
        }
    }

    /// <summary>
    /// The hidden per-frame driver on the "[DOTween]" object.
    /// </summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            // A stray copy of this component never ticks the tweens a second time.
            if (!DOTween.IsRunner(this))
            {
                return;
            }
            DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
