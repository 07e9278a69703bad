/*
 * Keeps a pool of tip controllers. CreateTip takes an idle one from the free list or makes a new
 * one, starts it and puts it in the in-use list. A frame callback registered in Init drives every
 * in-use tip. IntoPool moves a tip back to the free list for reuse, and RemoveAtAll drops both
 * lists and stops the frame callback. Init has to run before any other call, because it creates
 * the lists.
 */
using System.Collections.Generic;

using UnityEngine;
namespace IXRALIX
{
    public class AllTipsHandle
    {
        MainMono Com;
        /// <summary>
        /// Tips currently shown; only these get Updata each frame.
        /// </summary>
        List<SingleTipCtrl> useSingleTipCtrlList;
        List<SingleTipCtrl> noUseSingleTipCtrlList;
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
        public void CreateTip(Transform target, Vector3 pos, TipType id, long gold = 0, float time = 1.5f)
        {
            __CreateTip(target, pos, id, gold, time);
        }
        public void IntoPool(SingleTipCtrl singleTipCtrl)
        {
            __IntoPool(singleTipCtrl);
        }
        private void __Init()
        {
            useSingleTipCtrlList = new List<SingleTipCtrl>();
            noUseSingleTipCtrlList = new List<SingleTipCtrl>();
            __AddEvent();
        }
        private void __CreateTip(Transform target, Vector3 pos, TipType id, long gold = 0, float time = 1.5f)
        {
            SingleTipCtrl singleTipCtrl;
            if (noUseSingleTipCtrlList.Count > 0)
            {
                // Takes the head of the free list; a pooled tip is set up again by its own
                // CreateTip call instead of being rebuilt.
                singleTipCtrl = noUseSingleTipCtrlList[0];
                noUseSingleTipCtrlList.Remove(noUseSingleTipCtrlList[0]);
            }
            else
            {
                singleTipCtrl = new SingleTipCtrl();
            }
            singleTipCtrl.CreateTip(target, pos, id, gold, time);
            useSingleTipCtrlList.Add(singleTipCtrl);
        }
        private void __AddEvent()
        {
            MainManager.Instance.RegisterUpdate(__Updata);
        }
        private void __Updata()
        {
            for (int i = 0; i < useSingleTipCtrlList.Count; i++)
            {
                useSingleTipCtrlList[i].Updata();
            }
        }
        private void __IntoPool(SingleTipCtrl singleTipCtrl)
        {
            useSingleTipCtrlList.Remove(singleTipCtrl);
            noUseSingleTipCtrlList.Add(singleTipCtrl);
        }
        private void __RemoveAtAll()
        {
            useSingleTipCtrlList.Clear();
            noUseSingleTipCtrlList.Clear();
            MainManager.Instance.UnregisterUpdate(__Updata);
        }
    }
}
