/*
 * Skeleton of the SetCom, Init and RemoveAtAll lifecycle: SetCom stores the MainMono, Init calls
 * an empty __AddEvent, and RemoveAtAll does nothing.
 */
using System.Diagnostics.Tracing;
using UnityEngine;

namespace IXRALIX
{
    public class Example
    {
        private MainMono Com;

        public void SetCom(MainMono com)
        {
            Com = com;
        }

        public void Init()
        {
            __Init();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        #region 内部实现
        private void __Init()
        {
            __AddEvent();
        }

        private void __AddEvent()
        {

        }
        private void __RemoveAtAll()
        {

        }
        #endregion
    }
}
