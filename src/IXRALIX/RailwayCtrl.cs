/*
 * Runs the train or rocket that carries people: it boards people while in wait, runs its DOTween
 * paths once full, and pauses at each RailwayStopPos trigger to unload onto platforms. It returns
 * to waiting when the lead path completes. Its level decides how many body cars and which end car
 * are active, and each active part adds a path to tweenPathList so all parts move together.
 * ModelUp, reached through UpdateModeData, builds tweenPathList, and Init stores the status Text
 * and gameData. A level change during a run is held in isLvUp until the next reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;
using System.Collections;

namespace IXRALIX
{
    /// <summary>
    /// 铁路（火箭/车）控制类
    /// </summary>
    public class RailwayCtrl : MonoBehaviour
    {
        /// <summary>
        /// 等级
        /// </summary>
        public int Lv;

        /// <summary>
        /// wait boards people, run covers moving and unloading, and locking means level 0; GetOnCar
        /// accepts riders only in wait.
        /// </summary>
        public State carState;

        /// <summary>
        /// 火箭/车最多可以容纳的人数
        /// </summary>
        public int MaxPeopleCount;

        /// <summary>
        /// 火箭/车上站着的人数
        /// </summary>
        public List<SinglePeopleCtrl> carPeopleList = new List<SinglePeopleCtrl>();

        /// <summary>
        /// 火箭/车的中间部分 多个对象
        /// </summary>
        public List<GameObject> RaillwayBodyList;

        /// <summary>
        /// 火箭/车的末端 多个对象
        /// </summary>
        public List<GameObject> RaillwayEndList;

        /// <summary>
        /// 出发时下人的坐标点
        /// </summary>
        public List<Transform> GetOffPosList;

        private Vector3 v3Start;
        private Quaternion quaStart;

        /// <summary>
        /// One path per active part: index 0 is this object's own path, then the active bodies,
        /// then the active end car.
        /// </summary>
        List<DOTweenPath> tweenPathList;

        private Text txtInfo;

        /// <summary>
        /// Set when UpdateModeData arrives during a run; CarReset then rebuilds the model.
        /// </summary>
        private bool isLvUp = false;

        private GameData gameData;

        #region  铁路火箭/车初始化
        public void Init(Text txt)
        {
            this.gameData = MainManager.Instance.GetGameData();
            this.v3Start = transform.position;
            this.quaStart = transform.rotation;
            txtInfo = txt;
            // Capacity comes from the railway config for the current level and is read again in
            // UpdateModeData and ModelUp.
            MaxPeopleCount = BinDataReader.GetRailwayConfigData(Lv.ToString()).PosCount;
            CarReset();
        }

        public void UpdateModeData(int lv, bool tx = false)
        {
            this.Lv = lv;

            // Parts are not rebuilt while running; the request is held in isLvUp and applied by
            // CarReset at the end of the trip.
            if (carState != State.run)
            {
                ModelUp(tx);
            }
            else
            {
                isLvUp = true;
            }
            MaxPeopleCount = BinDataReader.GetRailwayConfigData(Lv.ToString()).PosCount;
        }
        #endregion

        public void GetOnCar(SinglePeopleCtrl singlePeopleCtrl)
        {
            // This text is set before the state check, so even a rejected rider refreshes the
            // count.
            txtInfo.text = "<color=white>" + "准备中(" + this.carPeopleList.Count + "/" + MaxPeopleCount + ")" + "</color>";
            if (carState == State.wait)
            {
                carPeopleList.Add(singlePeopleCtrl);
                string s = "准备中(" + this.carPeopleList.Count + "/" + MaxPeopleCount + ")";
                txtInfo.text = "<color=white>" + s + "</color>";
                // With MaxPeopleCount 6, the sixth rider calls CarRun, and later riders are
                // refused because the state is then run.
                if (this.carPeopleList.Count == MaxPeopleCount)
                {
                    CarRun();
                }

                // The fare key uses the railway station's level from AllBuildingLvList[2][0],
                // while capacity uses this car's Lv; the rider who starts the run still gets a
                // tip.
                var price = BinDataReader.GetRailwayConfigData(GetStationStringId()).PeoplePrice;
                MainManager.Instance.CreateTip(this.transform, Vector3.up * 2f, TipType.coin, price, 1.5f);
            }
        }

        private string GetStationStringId()
        {
            return gameData.AllBuildingLvList[2][0].ToString();
        }

        #region 开始跑 重置 所有事件
        public void CarRun()
        {
            txtInfo.text = "<color=green>运送中</color>";
            carState = State.run;
            for (int i = 0; i < tweenPathList.Count; i++)
            {
                // DORestart plays each part's path from its start, so the bodies and the end car
                // stay aligned with the lead.
                tweenPathList[i].DORestart();
            }
        }

        void OnCompletePath()
        {
            // Plays sound 5, then CarReset returns the car to boarding.
            ToolsManager.Instance.PlayAudio(5);
            CarReset();
        }
        #endregion

        #region 到站后下客
        void CarStop()
        {
            for (int i = 0; i < tweenPathList.Count; i++)
            {
                // Pausing every path keeps the parts together while GetOff empties the car.
                tweenPathList[i].DOPause();
            }
            StartCoroutine("GetOff");
        }

        IEnumerator GetOff()
        {
            // Each pass tries to unload one rider per active body car, at that car's GetOffPosList
            // slot. A rider that no platform accepts stays at the front and is retried after 0.5
            // seconds, so the car waits until everyone is off. GetOffPosList needs at least as
            // many entries as there are active body cars.
            while (carPeopleList.Count > 0)
            {
                for (int i = 0; i < RaillwayBodyList.Count; i++)
                {
                    if (RaillwayBodyList[i].activeInHierarchy)
                    {
                        if (carPeopleList.Count > 0)
                        {
                            SinglePeopleCtrl singlePeopleCtrl = carPeopleList[0];
                            bool isCanOff = MainManager.Instance.FindPlatformPos(singlePeopleCtrl);
                            if (isCanOff)
                            {
                                singlePeopleCtrl.GetOff(GetOffPosList[i].transform.position);
                                carPeopleList.Remove(singlePeopleCtrl);
                            }
                        }
                    }
                }
                yield return new WaitForSeconds(0.5f);
            }
            // Resumes the paused paths; when the lead path ends, OnCompletePath resets the car for
            // boarding.
            ContinueRun();
            StopCoroutine("GetOff");
        }

        private void ContinueRun()
        {
            for (int i = 0; i < tweenPathList.Count; i++)
            {
                tweenPathList[i].DOPlay();
            }
        }

        private void CarReset()
        {
            // Level 0 keeps the car locked and skips the rebuild check below.
            if (Lv == 0)
            {
                this.carState = State.locking;
                txtInfo.text = "<color=red>未解锁</color>";
                return;
            }

            this.carState = State.wait;
            string s = "准备中(" + this.carPeopleList.Count + "/" + MaxPeopleCount + ")";
            txtInfo.text = "<color=white>" + s + "</color>";

            if (isLvUp)
            {
                ModelUp(true);
            }
        }
        #endregion

        #region 按等级更新车厢模型
        private void ModelUp(bool tx)
        {
            this.isLvUp = false;
            // A rebuilt train boards again, also the first time after it is unlocked.
            this.carState = State.wait;
            tweenPathList = new List<DOTweenPath>();
            DOTweenPath path = GetComponent<DOTweenPath>();
            path.autoKill = false;
            // The listener is taken off before it is added, so OnCompletePath fires once per trip.
            path.onComplete.RemoveListener(OnCompletePath);
            path.onComplete.AddListener(OnCompletePath);
            tweenPathList.Add(path);

            DOTweenPath bodyPath;
            int n = 0;
            // Level sets the body count: 0 to 3 gives one, 4 to 5 two, 6 to 7 three, and 8 or more
            // four, so Lv 5 gives n 2.
            if (Lv == 0)
            {
                n = 1;
            }
            else if (Lv <= 3)
            {
                n = 1;
            }
            else if (Lv <= 5)
            {
                n = 2;
            }
            else if (Lv <= 7)
            {
                n = 3;
            }
            else
            {
                n = 4;
            }
            for (int i = 0; i < RaillwayBodyList.Count; i++)
            {
                // The first n bodies are kept, and newly shown ones pop in from zero scale; the
                // rest are hidden and add no path.
                if (n > i)
                {
                    if (!RaillwayBodyList[i].activeInHierarchy)
                    {
                        RaillwayBodyList[i].transform.localScale = Vector3.zero;
                        RaillwayBodyList[i].SetActive(true);
                        RaillwayBodyList[i].transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
                    }
                    bodyPath = RaillwayBodyList[i].GetComponent<DOTweenPath>();
                    bodyPath.autoKill = false;
                    tweenPathList.Add(bodyPath);
                }
                else
                {
                    RaillwayBodyList[i].SetActive(false);
                }
            }
            //解锁对应的等候平台点
            MainManager.Instance.ActiveAllWaitCarStationCtrlList(n);
           

            for (int j = 0; j < RaillwayEndList.Count; j++)
            {
                // Only the end car at index n-1 is kept, matching the body count, so n 2 keeps
                // RaillwayEndList[1].
                if (n - 1 == j)
                {
                    if (!RaillwayEndList[j].activeInHierarchy)
                    {
                        RaillwayEndList[j].transform.localScale = Vector3.zero;
                        RaillwayEndList[j].SetActive(true);
                        RaillwayEndList[j].transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
                    }
                    DOTweenPath endPath = RaillwayEndList[j].GetComponent<DOTweenPath>();
                    endPath.autoKill = false;
                    tweenPathList.Add(endPath);
                }
                else
                {
                    RaillwayEndList[j].SetActive(false);
                }
            }
            MaxPeopleCount = BinDataReader.GetRailwayConfigData(Lv.ToString()).PosCount;
            // txtInfo is still null when UpdateModeData runs before Init, as it does through
            // base.Init in RailwayStationCtrl, so the text is skipped then.
            if (txtInfo != null)
            {
                string s = "准备中(" + this.carPeopleList.Count + "/" + MaxPeopleCount + ")";
                txtInfo.text = "<color=white>" + s + "</color>";
            }
        }
        #endregion

        /// <summary>
        /// 检测是否到达停靠点
        /// </summary>
        /// <param name="other"></param>
        private void OnTriggerEnter(Collider other)
        {
            // Each stop trigger pauses the run and unloads; with no riders, GetOff ends at once
            // and the car continues.
            if (other.tag == "RailwayStopPos")
            {
                CarStop();
            }
        }
    }
}
