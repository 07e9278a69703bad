/*
 * Drives the scene's main camera, which is captured once at construction. Instant setters write
 * the transform directly. Animated moves go through DOTween and are guarded by m_isMoveing, so
 * only one tracked move runs at a time and any request made during it is dropped, not queued. The
 * mandatory setters kill the tracked tweens and clear that flag, which lets them override a move
 * in progress. SetCameraPos chooses between a snap and a short tween by distance.
 */
using System;
using UnityEngine;
using DG.Tweening;
namespace IXRALIX
{
    public class CameraHandle
    {
        /// <summary>
        /// Assigned once in the constructor, so a different camera tagged MainCamera later is not
        /// picked up; Camera.main is null when no camera carries that tag.
        /// </summary>
        private Camera m_camMain;
        /// <summary>
        /// Set true when a tracked move starts and cleared by its OnComplete or by a mandatory
        /// setter; while true, every animated move request is ignored.
        /// </summary>
        bool m_isMoveing;
        MainMono Com;
        Tweener tweener;
        Tweener tweenerRota;
        Vector3 m_v3TargetPos;
        public CameraHandle()
        {
            m_camMain = Camera.main;
            m_v3TargetPos = new Vector3(0, 10, 0);
        }
        public void SetDefault()
        {
            __SetDefault();
        }
        public void SetCameraPos(Vector3 pos)
        {
            __SetCamera(pos);
        }
        public void SetMandatoryCamera(Vector3 pos)
        {
            __SetMandatoryCamera(pos);
        }
        public void SetMandatoryCameraRota(Vector3 rota)
        {
            __SetMandatoryCameraRota(rota);
        }
        public void SetMandatoryCameraLocalPos(Vector3 pos)
        {
            __SetMandatoryCameraLocalPos(pos);
        }
        /// <summary>
        /// Moves position only, over time seconds; the call does nothing if another tracked move is
        /// still running.
        /// </summary>
        public void AnimSetToPos(Vector3 pos, float time, Action callback = null)
        {
            __DoTweenMove(pos, time, callback);
        }
        public void AnimSetToPos(Vector3 pos, float time, Vector3 rota, Action callback = null)
        {
            __AnimSetToPos(pos, time, rota, callback);
        }
        /// <summary>
        /// Takes one step per call and starts no tween, so it must be called every frame to
        /// converge; it ignores m_isMoveing.
        /// </summary>
        public void AnimSetToPos2(Vector3 pos)
        {
            __AnimSetToPos2(pos);
        }
        public void SetCom(MainMono com)
        {
            this.Com = com;
        }
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void SetFieldOfView(float view, float time)
        {
            __SetFieldOfView(view, time);
        }
        public void SetCameraBgColor(Color col)
        {
            __SetCameraBgColor(col);
        }
        public void FixedUpdate()
        {
            __FixedUpdate();
        }
        public Vector3 GetCameraPos()
        {
            return __GetCameraPos();
        }
        void __FixedUpdate()
        {

        }
        void __SetCamera(Vector3 pos)
        {
            if (!m_isMoveing)
            {
                // Example: camera at (0,0,-10) and target (0,0.2,-10) are 0.2 apart, under 0.3, so
                // it snaps; a target at (0,1,-10) gets a 0.2 s tween instead.
                if (Vector3.Distance(m_camMain.transform.position, pos) < 0.3f)
                {
                    m_camMain.transform.position = pos;
                }
                else
                {
                    this.AnimSetToPos(pos, 0.2f);
                }
            }
        }
        /// <summary>
        /// Forces the position at once: the tracked tween is killed so its OnComplete never clears
        /// the flag, which is why m_isMoveing is reset here by hand.
        /// </summary>
        void __SetMandatoryCamera(Vector3 pos)
        {
            if (tweener != null)
            {
                tweener.Kill();
                tweener = null;
            }
            m_isMoveing = false;
            m_camMain.transform.position = pos;
        }
        void __SetMandatoryCameraRota(Vector3 rota)
        {
            // Kills both tweens, whereas the position-only mandatory setters kill just tweener and
            // leave a running rotation tween to keep turning the camera.
            if (tweener != null)
            {
                tweener.Kill();
                tweener = null;
            }
            if (tweenerRota != null)
            {
                tweenerRota.Kill();
                tweenerRota = null;
            }
            m_isMoveing = false;
            m_camMain.transform.rotation = Quaternion.Euler(rota);
        }
        void __SetMandatoryCameraLocalPos(Vector3 pos)
        {
            if (tweener != null)
            {
                tweener.Kill();
                tweener = null;
            }
            m_isMoveing = false;
            m_camMain.transform.localPosition = pos;
        }
        /// <summary>
        /// Writes the transform without touching the tweens or m_isMoveing, so a move still running
        /// keeps overwriting the position.
        /// </summary>
        void __SetDefault()
        {
            m_camMain.transform.position = new Vector3(0, 0, -10);
            m_camMain.transform.rotation = Quaternion.Euler(Vector3.zero);
        }
        /// <summary>
        /// The move tween is kept in tweener and the rotation tween in tweenerRota, so the
        /// mandatory setters can kill them.
        /// </summary>
        void __AnimSetToPos(Vector3 pos, float time, Vector3 rota, Action callback = null)
        {

            DoTweenMove(pos, rota, time, callback);
        }
        void __AnimSetToPos2(Vector3 pos)
        {
            m_v3TargetPos = pos;
            // Each call covers 5% of the remaining distance: 10 units away it moves 0.5, then
            // 0.475 next call, approaching but not exactly reaching pos.
            m_camMain.transform.position = Vector3.Lerp(m_camMain.transform.position, pos, 0.05f);
        }

        void __AnimSetToPos3(Vector3 pos)
        {
            m_v3TargetPos = pos;
            m_camMain.transform.position = Vector3.Lerp(m_camMain.transform.position, pos, 0.005f);
        }
        void DoTweenMove(Vector3 pos, Vector3 rota, float time, Action callback = null)
        {
            // When a move is running, the rotation is skipped as well, not only the position.
            if (!m_isMoveing)
            {
                m_isMoveing = true;

                tweener = m_camMain.transform.DOMove(pos, time).OnComplete(() =>
                {
                    m_isMoveing = false;
                    if (callback != null)
                    {
                        callback();
                    }
                });
                // The rotation tween has no completion handler; the move tween alone clears the
                // flag and fires the callback, and both use the same duration.
                tweenerRota = m_camMain.transform.DORotate(rota, time);
            }

        }

        /// <summary>
        /// The callback runs only when the tween completes; a kill from the mandatory setters
        /// means it is never called.
        /// </summary>
        void __DoTweenMove(Vector3 pos, float time, Action callback = null)
        {
            if (!m_isMoveing)
            {
                m_isMoveing = true;
                tweener = m_camMain.transform.DOMove(pos, time).OnComplete(() =>
                {
                    m_isMoveing = false;
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
        }
        void __SetFieldOfView(float view, float time)
        {
            // fov is captured by the getter and setter lambdas, so the tween reads back the
            // value it last wrote.
            float fov = m_camMain.fieldOfView;
            // Exact float comparison; an equal value returns early and no tween is created.
            if (fov == view)
            {
                return;
            }

            DOTween.To(() => { return fov; }, (v) =>
            {
                fov = v;
                m_camMain.fieldOfView = v;
            }, view, time).OnComplete(() =>
            {
                // Writes the exact target once the tween finishes, after the per-frame setter has
                // already moved toward it.
                m_camMain.fieldOfView = view;
            });
        }
        void __SetCameraBgColor(int guan)
        {
            if (m_camMain != null && Com != null && Com.defaultHouseBgColor != null && Com.defaultHouseBgColor.Length >= guan)
            {
                // guan counts from 1, so guan 1 reads element 0 of defaultHouseBgColor.
                m_camMain.backgroundColor = Com.defaultHouseBgColor[guan - 1];
            }
        }

        void __SetCameraBgColor(Color col)
        {
            if (m_camMain)
            {
                m_camMain.backgroundColor = col;
            }
        }

        Vector3 __GetCameraPos()
        {
            if (m_camMain)
            {
                return m_camMain.transform.position;
            }
            // Unity's object test is also false for a destroyed camera, in which case the zero
            // vector comes back.
            return Vector3.zero;
        }
        void __RemoveAtAll()
        {
        }
    }
}
