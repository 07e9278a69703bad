using System;

namespace IXRALIX
{
    /// <summary>
    /// 延时句柄: one pending call of DelayHandle; pass it back to RemoveDelay to cancel it.
    /// </summary>
    public class strDelay
    {
        public float m_time;        //延时总长
        public float m_curTime;     //已过时间
        public bool m_isUnScale;    //true: unscaled time, so it runs on while timeScale is 0
        public Action m_callback;
    }
}
