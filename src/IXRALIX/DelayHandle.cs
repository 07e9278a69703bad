using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXRALIX
{
    /// <summary>
    /// 延时工具: runs each callback once after its delay. It ticks on MainManager's update, which it
    /// joins when constructed, so MainManager.Init must have run first.
    /// </summary>
    public class DelayHandle
    {
        private List<strDelay> m_listDelay;

        public DelayHandle()
        {
            m_listDelay = new List<strDelay>();
            MainManager.Instance.RegisterUpdate(__Update);
        }

        /// <summary>
        /// Scaled time: the delay stands still while Time.timeScale is 0.
        /// </summary>
        public strDelay DelayCall(float time, Action callback)
        {
            return __AddDelay(time, callback, false);
        }

        public strDelay DelayCallUnScale(float time, Action callback)
        {
            return __AddDelay(time, callback, true);
        }

        public void RemoveDelay(strDelay data)
        {
            __RemoveDelay(data);
        }

        /// <summary>
        /// Drops every pending call; the handle stays on the update, so later delays still run.
        /// </summary>
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void ShowDelayLog()
        {
            __ShowDelayLog();
        }

        private strDelay __AddDelay(float time, Action callback, bool unScale)
        {
            strDelay data = new strDelay();
            data.m_time = time;
            data.m_curTime = 0;
            data.m_isUnScale = unScale;
            data.m_callback = callback;
            m_listDelay.Add(data);
            return data;
        }

        private void __RemoveDelay(strDelay data)
        {
            m_listDelay.Remove(data);
        }

        private void __RemoveAtAll()
        {
            m_listDelay.Clear();
        }

        private void __Update()
        {
            // A copy is walked, because callbacks add and remove delays. A delay removed earlier in
            // this pass is skipped; one added in this pass first counts on the next frame.
            strDelay[] arr = m_listDelay.ToArray();
            for (int i = 0; i < arr.Length; i++)
            {
                strDelay data = arr[i];
                if (!m_listDelay.Contains(data))
                {
                    continue;
                }
                data.m_curTime += data.m_isUnScale ? Time.unscaledDeltaTime : Time.deltaTime;
                if (data.m_curTime >= data.m_time)
                {
                    // Removed before the call, so it runs only once even if the callback throws.
                    m_listDelay.Remove(data);
                    if (data.m_callback != null)
                    {
                        data.m_callback();
                    }
                }
            }
        }

        private void __ShowDelayLog()
        {
            LogMag.Log("DelayHandle 等待中的延时: " + m_listDelay.Count);
            for (int i = 0; i < m_listDelay.Count; i++)
            {
                strDelay data = m_listDelay[i];
                string name = data.m_callback != null ? data.m_callback.Method.Name : "null";
                LogMag.Log("DelayHandle " + name + " " + data.m_curTime + "/" + data.m_time + (data.m_isUnScale ? " unscaled" : ""));
            }
        }
    }
}
