/*
 * Waiting platform for the car: at a random 0.9 to 1.1 second interval it offers the queue head to
 * MainManager.CheckGetOnCar if that person stands within 0.3 units of the first wait point. When
 * the person is accepted, it removes them from the queue and hides their object while they ride.
 */
using System.Collections;
using UnityEngine;

namespace IXRALIX
{
    //每个岛的 等待火箭的平台点
    public class WaitCarStationCtrl : NotMoveBuildingBase
    {
        public override void Init()
        {
            base.Init();
            // Stopping by name first means a repeated Init leaves only one GetOnCar loop running.
            StopCoroutine("GetOnCar");
            StartCoroutine("GetOnCar");
        }

        /// <summary>
        /// 火箭有空位时检测是否有人上
        /// </summary>
        /// <returns></returns>
        IEnumerator GetOnCar()
        {
            while (true)
            {
                yield return new WaitForSeconds(Random.Range(0.9f, 1.1f));
                if (WaitPeopleList.Count > 0)
                {
                    SinglePeopleCtrl singlePeopleCtrl = WaitPeopleList[0];
                    if (Vector3.Distance(singlePeopleCtrl.m_Trans.position, StartPos) <= 0.3f)
                    {
                        bool onCarBool = MainManager.Instance.CheckGetOnCar(singlePeopleCtrl);
                        if (onCarBool)
                        {
                            WaitPeopleList.Remove(singlePeopleCtrl);
                            singlePeopleCtrl.DisablePeopleObj();
                        }
                    }
                }
            }
        }
    }
}
