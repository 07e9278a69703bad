// Stand-in (replacement) for DOTween: the tween objects and their controls.
// A Tween runs for `duration` seconds of scaled time (or unscaled time after SetUpdate(true)),
// feeding the eased progress to the value it animates each frame. The start value is read on the
// tween's first update (not when it is created). When it ends it writes the end value, calls its
// OnComplete callback and, if auto-kill is on (the default), is killed and dropped; otherwise it
// stays, not playing, until Restart. A tween whose target object is destroyed is dropped without
// completing.

using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Callback with no arguments (OnComplete).
    /// </summary>
    public delegate void TweenCallback();

    /// <summary>
    /// Reads the current value for DOTween.To.
    /// </summary>
    public delegate T DOGetter<out T>();

    /// <summary>
    /// Writes a new value for DOTween.To.
    /// </summary>
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// A running (or paused, or completed and kept) tween.
    /// </summary>
    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal bool hasTarget;
        internal float duration;
        internal Ease ease = DOTween.DefaultEase;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal TweenCallback onComplete;

        internal bool active = true;
        internal bool playing = true;
        internal bool complete;
        internal bool started;
        internal float elapsed;

        internal Tween()
        {
        }

        /// <summary>
        /// Reads the start values; called on the tween's first update.
        /// </summary>
        internal abstract void Startup();

        /// <summary>
        /// Writes the value at eased progress e (0 start, 1 end; may leave 0..1 for OutBack).
        /// </summary>
        internal abstract void Apply(float e);

        /// <summary>
        /// True while the tween is alive, started or waiting to start, and not paused or complete.
        /// </summary>
        public bool IsPlaying()
        {
            return active && playing && !complete;
        }

        /// <summary>
        /// Rewinds to the start values read on the first run and plays again from the start.
        /// Does nothing on a killed tween.
        /// </summary>
        public void Restart()
        {
            if (!active)
            {
                return;
            }
            elapsed = 0f;
            complete = false;
            playing = true;
            if (started)
            {
                ApplySafe(0f);
            }
        }

        /// <summary>
        /// Stops the tween where it is; Play (DOTweenPath.DOPlay) resumes it.
        /// </summary>
        public void Pause()
        {
            if (!active)
            {
                return;
            }
            playing = false;
        }

        /// <summary>
        /// Resumes a paused tween. A complete tween stays complete (use Restart).
        /// </summary>
        internal void Play()
        {
            if (!active || complete)
            {
                return;
            }
            playing = true;
        }

        /// <summary>
        /// Stops the tween for good and drops it from the update list; OnComplete is not called.
        /// </summary>
        public void Kill()
        {
            if (!active)
            {
                return;
            }
            active = false;
            playing = false;
            DOTween.Remove(this);
        }

        /// <summary>
        /// Advances the tween by the frame's time; called once per frame by the DOTween runner.
        /// </summary>
        internal void Tick(float deltaTime)
        {
            if (!active || !playing || complete)
            {
                return;
            }
            if (hasTarget && target == null)
            {
                Kill();
                return;
            }
            if (!started)
            {
                started = true;
                try
                {
                    Startup();
                }
                catch (Exception ex)
                {
                    Debug.LogError("DOTween: a tween could not read its start value and was killed: " + ex);
                    Kill();
                    return;
                }
            }

            elapsed += deltaTime;
            if (elapsed >= duration)
            {
                Finish();
                return;
            }
            ApplySafe(EaseCurve.Evaluate(ease, elapsed / duration));
        }

        /// <summary>
        /// Writes the end value, marks the tween complete, calls OnComplete and auto-kills.
        /// </summary>
        void Finish()
        {
            elapsed = duration;
            if (!ApplySafe(1f))
            {
                return;
            }
            complete = true;
            playing = false;
            if (onComplete != null)
            {
                try
                {
                    onComplete();
                }
                catch (Exception ex)
                {
                    Debug.LogError("DOTween: exception in an OnComplete callback: " + ex);
                }
            }
            // A callback may have restarted a kept tween; only a tween still complete is killed.
            if (autoKill && complete)
            {
                Kill();
            }
        }

        /// <summary>
        /// Applies a value; a tween whose setter throws is logged and killed.
        /// </summary>
        bool ApplySafe(float e)
        {
            try
            {
                Apply(e);
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError("DOTween: a tween failed to set its value and was killed: " + ex);
                Kill();
                return false;
            }
        }
    }

    /// <summary>
    /// A tween of one value from its start to an end value. The shortcut methods and DOTween.To
    /// return these.
    /// </summary>
    public class Tweener : Tween
    {
        readonly Action m_startup;
        readonly Action<float> m_apply;

        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.hasTarget = !ReferenceEquals(target, null);
            this.duration = duration;
            m_startup = startup;
            m_apply = apply;
        }

        internal override void Startup()
        {
            if (m_startup != null)
            {
                m_startup();
            }
        }

        internal override void Apply(float e)
        {
            m_apply(e);
        }
    }

    /// <summary>
    /// The chained settings: each returns the tween it was called on.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Sets the easing curve.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active)
            {
                t.ease = ease;
            }
            return t;
        }

        /// <summary>
        /// true: the tween runs on unscaled time (Time.unscaledDeltaTime), so it plays even when
        /// Time.timeScale is 0. false: scaled time (the default).
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active)
            {
                t.isIndependentUpdate = isIndependentUpdate;
            }
            return t;
        }

        /// <summary>
        /// false keeps the tween after it completes so it can be restarted.
        /// </summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null && t.active)
            {
                t.autoKill = autoKillOnCompletion;
            }
            return t;
        }

        /// <summary>
        /// Sets the callback called each time the tween completes (replaces any earlier one).
        /// </summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
            {
                t.onComplete = action;
            }
            return t;
        }
    }
}
