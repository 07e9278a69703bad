/*
 * Queues arriving people on a platform. Once a second it offers the queue head to
 * MainManager.CheckGetOnRocket, but only if that person stands within 0.3 units of the first wait
 * point, and removes them only when accepted. Each frame it also shows the queue length, turning
 * red at 80 percent of WaitMaxCount.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace IXRALIX
{
    /// <summary>
    /// 每个岛平台站控制脚本
    /// </summary>
    public class PlatformStationCtrl : NotMoveBuildingBase
    {
        public Text txtPeopleCount;

        public override void Init()
        {
            base.Init();
            // The loop runs for the life of the component; Unity halts it if the GameObject is
            // deactivated.
            StartCoroutine("GetOnRocket");
        }

        /// <summary>
        /// 用协程循环检测
        /// </summary>
        /// <returns></returns>
        IEnumerator GetOnRocket()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                if (WaitPeopleList.Count > 0)
                {
                    SinglePeopleCtrl singlePeopleCtrl = WaitPeopleList[0];
                    // A head still walking to the first point is skipped until the next tick.
                    if (Vector3.Distance(singlePeopleCtrl.m_Trans.position, StartPos) <= 0.3f)
                    {
                        bool isCanIn = MainManager.Instance.CheckGetOnRocket(singlePeopleCtrl);
                        if (isCanIn)
                        {
                            WaitPeopleList.Remove(singlePeopleCtrl);
                        }
                    }
                }
            }
        }

        public override void Update()
        {
            base.Update();
            txtPeopleCount.text = "" + WaitPeopleList.Count;
            // With 10 wait points the text turns red once 8 people are queued.
            if (WaitPeopleList.Count >= WaitMaxCount * 0.8f)
            {
                txtPeopleCount.color = Color.red;
            }
            else
            {
                txtPeopleCount.color = Color.white;
            }
        }
    }
}
