// Stand-in (replacement) for DOTween's DOTweenPath component: moves its object along waypoints
// set in the scene, at constant speed (straight segments) over `duration` seconds.
//
// Fields the scene sets (prefab/scene text: `| DOTweenPath wps=x,y,z;x,y,z;... duration=8 ...`):
//   wps          List<Vector3>  the waypoints after the start point. The start point is where the
//                               object is (world position) when the path first runs.
//   duration     float          seconds for the whole path (default 1).
//   easeType     Ease           applied to the progress along the whole path (default OutQuad;
//                               Linear gives a steady speed). Progress is clamped to 0..1.
//   relative     bool           waypoints are offsets from the start point (default false).
//   isClosedPath bool           adds a last segment back to the start point (default false).
//   autoPlay     bool           start moving when the component wakes (default true); false waits
//                               for DOPlay or DORestart.
//   autoKill     bool           kill the path when it completes (default true); a killed path no
//                               longer plays. Read when the path completes, so code may change it.
// onComplete (UnityEvent) is invoked each time the path completes; it is not set by the scene.
// The path is a tween on the shared DOTween update list (scaled time), tied to this transform.

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    /// <summary>
    /// Moves its transform along waypoints; see the file header for the scene fields.
    /// </summary>
    public class DOTweenPath : MonoBehaviour
    {
        public List<Vector3> wps = new List<Vector3>();
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public bool relative;
        public bool isClosedPath;
        public bool autoPlay = true;
        public bool autoKill = true;
        public UnityEvent onComplete = new UnityEvent();

        [NonSerialized]
        Tweener m_tween;
        [NonSerialized]
        Vector3[] m_points;
        [NonSerialized]
        float[] m_lengths;
        [NonSerialized]
        float m_total;

        void Awake()
        {
            // A path already made by an early DOPlay/DORestart is kept; a copy made by Instantiate
            // gets its own tween, never the original's.
            if (m_tween == null || !ReferenceEquals(m_tween.target, transform))
            {
                CreateTween();
            }
        }

        void OnDestroy()
        {
            if (m_tween != null)
            {
                m_tween.Kill();
            }
        }

        /// <summary>
        /// Rewinds to the start point and plays the path from the beginning.
        /// </summary>
        public void DORestart()
        {
            EnsureTween();
            m_tween.Restart();
        }

        /// <summary>
        /// Stops the object where it is on the path.
        /// </summary>
        public void DOPause()
        {
            if (m_tween != null && ReferenceEquals(m_tween.target, transform))
            {
                m_tween.Pause();
            }
        }

        /// <summary>
        /// Resumes a paused path (or starts one that has not played). A completed path stays
        /// where it ended; use DORestart.
        /// </summary>
        public void DOPlay()
        {
            EnsureTween();
            m_tween.Play();
        }

        void EnsureTween()
        {
            if (m_tween == null || !ReferenceEquals(m_tween.target, transform))
            {
                CreateTween();
            }
        }

        void CreateTween()
        {
            Transform tr = transform;
            m_tween = new Tweener(tr, duration, BuildPath, MoveTo);
            m_tween.ease = easeType;
            // The component decides on kill itself, reading autoKill when the path completes.
            m_tween.autoKill = false;
            m_tween.onComplete = OnPathComplete;
            if (!autoPlay)
            {
                m_tween.playing = false;
            }
            DOTween.Add(m_tween);
        }

        void OnPathComplete()
        {
            Tweener tween = m_tween;
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
            if (autoKill && tween != null && tween.complete)
            {
                tween.Kill();
            }
        }

        /// <summary>
        /// Reads the start point and lays out the segments; runs on the path's first update.
        /// </summary>
        void BuildPath()
        {
            Vector3 start = transform.position;
            List<Vector3> points = new List<Vector3>();
            points.Add(start);
            if (wps != null)
            {
                for (int i = 0; i < wps.Count; i++)
                {
                    points.Add(relative ? start + wps[i] : wps[i]);
                }
            }
            if (isClosedPath && points.Count > 1)
            {
                points.Add(start);
            }
            m_points = points.ToArray();
            m_lengths = new float[m_points.Length];
            m_total = 0f;
            for (int i = 1; i < m_points.Length; i++)
            {
                m_total += (m_points[i] - m_points[i - 1]).magnitude;
                m_lengths[i] = m_total;
            }
        }

        /// <summary>
        /// Places the object at progress e of the path's length.
        /// </summary>
        void MoveTo(float e)
        {
            if (m_points == null || m_points.Length == 0)
            {
                return;
            }
            if (e < 0f)
            {
                e = 0f;
            }
            if (e > 1f)
            {
                e = 1f;
            }
            Vector3 pos = m_points[0];
            int segment = 0;
            if (m_points.Length > 1 && m_total > 0f)
            {
                float distance = e * m_total;
                segment = 1;
                while (segment < m_points.Length - 1 && m_lengths[segment] < distance)
                {
                    segment++;
                }
                // Zero-length segments are skipped so a stop never divides by zero.
                float length = m_lengths[segment] - m_lengths[segment - 1];
                float f = length > 0f ? (distance - m_lengths[segment - 1]) / length : 1f;
                pos = Vector3.LerpUnclamped(m_points[segment - 1], m_points[segment], f);
                if (e >= 1f)
                {
                    pos = m_points[m_points.Length - 1];
                }
            }
            transform.position = pos;
        }
    }
}
