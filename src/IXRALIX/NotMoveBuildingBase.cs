/*
 * Adds a queue of people to a building, capped by the number of children under its "WaitPoints"
 * child. Each frame it sends the i-th queued person to the i-th wait point, so the queue moves
 * forward when the head leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

//建筑父类派生类 
namespace IXRALIX
{
    public class NotMoveBuildingBase : BuildingBase
    {
        /// <summary>
        /// 等待的人列表
        /// </summary>
        public List<SinglePeopleCtrl> WaitPeopleList = new List<SinglePeopleCtrl>();

        /// <summary>
        /// 最多的等待人数
        /// </summary>
        public int WaitMaxCount;

        public SinglePeopleCtrl CurrentPeopleCtrl;
        public Vector3 StartPos;

        //等待点根节点
        public Transform waitPoints;
        public Transform ModelTra;

        public override void Init()
        {
            // Both children are found by name; WaitPoints must exist and have at least one child
            // before base.Init runs, and StartPos is its first point, where the queue head stands.
            this.waitPoints = transform.Find("WaitPoints");
            this.ModelTra = transform.Find("Model");

            WaitMaxCount = waitPoints.childCount;
            StartPos = waitPoints.GetChild(0).position;

            base.Init();
        }

        /// <summary>
        /// 自己工作点增加人数
        /// </summary>
        /// <param name="peopleCtrl"></param>
        /// <returns></returns>
        public bool AddWaitPeopleList(SinglePeopleCtrl peopleCtrl)
        {
            // Returns false and adds nothing when the queue already holds WaitMaxCount people.
            if (WaitPeopleList.Count < WaitMaxCount)
            {
                WaitPeopleList.Add(peopleCtrl);
                return true;
            }
            else
            {
                return false;
            }
        }

        public virtual void Update()
        {
            if (WaitPeopleList.Count > 0)
            {
                ToForward();
            }
        }

        //让每个人都向所等待点前进
        public virtual void ToForward()
        {
            // Index i stays within waitPoints while people are added only through
            // AddWaitPeopleList, which keeps Count at or below the child count.
            for (int i = 0; i < WaitPeopleList.Count; i++)
            {
                WaitPeopleList[i].SetEndPos(waitPoints.GetChild(i));
            }
        }

    }
}
