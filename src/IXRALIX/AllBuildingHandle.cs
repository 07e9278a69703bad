/*
 * Gathers the station controllers under the UseBuildings scene object and routes each
 * SinglePeopleCtrl through them. Init must run first. It fills the lists from child objects, calls
 * Init on every controller, finds the tip-card Text fields, and registers __Update with
 * MainManager; RemoveAtAll unregisters it. Each registered update recounts waiting people and
 * per-minute throughput from gameData levels and BinDataReader config and writes the results to
 * the cards. The Find and Check methods choose the least-loaded open JianPiaoKou, AnJianKou or
 * active wait-car station, or an available car or rocket, and hand the person to it. The public
 * methods only forward to their __ counterparts.
 */
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine;
using UnityEngine.UI;

namespace IXRALIX
{
    public class AllBuildingHandle
    {
        private MainMono Com;
        /// <summary>
        /// Each list is filled in __Init in scene child order, so an index here is the id that the
        /// UpModel methods receive.
        /// </summary>
        private List<JianPiaoKouCtrl> AllJianPiaoKouList;
        private List<AnJianKouCtrl> AllAnJianKouList;
        private List<WaitCarStationCtrl> AllWaitCarStationCtrlList;
        private RailwayStationCtrl railwayStationCtrl;
        private PlatformStationCtrl platformStationCtrl;
        private List<RocketCtrl> AllRocketCtrlList;
        /// <summary>
        /// Holds the JianPiaoPeoples children first and the AnJianPeoples children after them;
        /// __AnJianPeopleUpModel depends on this order.
        /// </summary>
        private List<PeoplePosCtrl> AllPeoplePosCtrlList;

        private Text txtWaitCarPeopleText;
        private Text txtJianPiaoCount;
        private Text txtAnJianCount;

        private GameData gameData;

        /// <summary>
        /// Both counts are reset to zero at the start of each __Update, so they only hold
        /// meaningful values within that call.
        /// </summary>
        private int peopleCount;
        private int peopleMaxCount;

        /// <summary>
        /// Sum of 60 / PassTime over every built slot, shown with one decimal.
        /// </summary>
        private float jianPiaoCount = 0;
        private float anJianCount = 0;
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
        public bool IsHaveJianPiaoKou()
        {
            return __IsHaveJianPiaoKou();
        }
        public void FindJianPiaoKou(SinglePeopleCtrl peopleCtrl)
        {
            __FindJianPiaoKou(peopleCtrl);
        }
        public bool FindAnJianKou(SinglePeopleCtrl peopleCtrl)
        {
            return __FindAnJianKou(peopleCtrl);
        }

        public bool FindWaitCarPos(SinglePeopleCtrl peopleCtrl)
        {
            return __FindWaitCarPos(peopleCtrl);
        }
        public bool CheckGetOnCar(SinglePeopleCtrl peopleCtrl)
        {
            return __CheckGetOnCar(peopleCtrl);
        }

        public bool FindPlatformPos(SinglePeopleCtrl peopleCtrl)
        {
            return __FindPlatformPos(peopleCtrl);
        }

        public bool CheckGetOnRocket(SinglePeopleCtrl peopleCtrl)
        {
            return __CheckGetOnRocket(peopleCtrl);
        }

        public void ActiveAllWaitCarStationCtrlList(int count)
        {
            __ActiveAllWaitCarStationCtrlList(count);
        }

        public void JianPiaoKouUpModel(int id)
        {
            __JianPiaoKouUpModel(id);
        }

        public void AnJianKouUpModel(int id)
        {
            __AnJianKouUpModel(id);
        }
        public void RailwayUpModel()
        {
            __RailwayUpModel();
        }
        public void RocketUpModel(int id)
        {
            __RocketUpModel(id);
        }

        public void JianPiaoPeopleUpModel(int id)
        {
            __JianPiaoPeopleUpModel(id);
        }
        public void AnJianPeopleUpModel(int id)
        {
            __AnJianPeopleUpModel(id);
        }






        private void __Init()
        {
            // Cached for __Update, which reads AllBuildingLvList row 0 for JianPiaoKou levels and
            // row 1 for AnJianKou levels.
            gameData = MainManager.Instance.GetGameData();
            AllJianPiaoKouList = new List<JianPiaoKouCtrl>();
            AllAnJianKouList = new List<AnJianKouCtrl>();
            AllRocketCtrlList = new List<RocketCtrl>();
            AllWaitCarStationCtrlList = new List<WaitCarStationCtrl>();
            AllPeoplePosCtrlList = new List<PeoplePosCtrl>();

            // GameObject.Find returns null when a path is missing, so each lookup in this method
            // throws if the scene lacks that object.
            StartCarCtrl startCarCtrl = GameObject.Find("UseBuildings/StartCarStation/StartCar").GetComponent<StartCarCtrl>();

            Transform jianPiaoKou = GameObject.Find("UseBuildings/JianPiaoStation").transform;
            // Child order under the parent sets each controller's index in the list.
            for (int i = 0; i < jianPiaoKou.childCount; i++)
            {
                JianPiaoKouCtrl temp = jianPiaoKou.GetChild(i).GetComponent<JianPiaoKouCtrl>();
                temp.Init();
                AllJianPiaoKouList.Add(temp);
            }

            Transform anJianKou = GameObject.Find("UseBuildings/AnJianStation").transform;
            for (int i = 0; i < anJianKou.childCount; i++)
            {
                AnJianKouCtrl temp = anJianKou.GetChild(i).GetComponent<AnJianKouCtrl>();
                temp.Init();
                AllAnJianKouList.Add(temp);
            }

            Transform waitCarStationAll = GameObject.Find("UseBuildings/WaitCarStationAll").transform;
            for (int i = 0; i < waitCarStationAll.childCount; i++)
            {
                WaitCarStationCtrl temp = waitCarStationAll.GetChild(i).GetComponent<WaitCarStationCtrl>();
                temp.Init();
                AllWaitCarStationCtrlList.Add(temp);
            }


            railwayStationCtrl = GameObject.Find("UseBuildings/RailwayStation").GetComponent<RailwayStationCtrl>();
            railwayStationCtrl.Init();

            platformStationCtrl = GameObject.Find("UseBuildings/PlatformStation").GetComponent<PlatformStationCtrl>();
            platformStationCtrl.Init();



            Transform rocketParent = GameObject.Find("UseBuildings/RocketStation").transform;
            for (int i = 0; i < rocketParent.childCount; i++)
            {
                RocketCtrl temp = rocketParent.GetChild(i).GetComponent<RocketCtrl>();
                temp.Init();
                AllRocketCtrlList.Add(temp);
            }

            // The StartCar controller is found before the loops but is only initialised here,
            // after the rockets.
            startCarCtrl.Init();
            txtWaitCarPeopleText = GameObject.Find("UseBuildings/TipCards/RailwayCard/Canvas/txtPeople").GetComponent<Text>();

            Transform jianPiaoPeopleParent = GameObject.Find("UseBuildings/JianPiaoPeoples").transform;
            for (int i = 0; i < jianPiaoPeopleParent.childCount; i++)
            {
                PeoplePosCtrl temp = jianPiaoPeopleParent.GetChild(i).GetComponent<PeoplePosCtrl>();
                temp.Init();
                AllPeoplePosCtrlList.Add(temp);
            }

            Transform anJianPeopleParent = GameObject.Find("UseBuildings/AnJianPeoples").transform;
            for (int i = 0; i < anJianPeopleParent.childCount; i++)
            {
                PeoplePosCtrl temp = anJianPeopleParent.GetChild(i).GetComponent<PeoplePosCtrl>();
                temp.Init();
                AllPeoplePosCtrlList.Add(temp);
            }
            txtJianPiaoCount = GameObject.Find("UseBuildings/TipCards/JianPIaoCard/Canvas/txtJianPiaoCount").GetComponent<Text>();
            txtAnJianCount = GameObject.Find("UseBuildings/TipCards/AnJianCard/Canvas/txtAnJianCount").GetComponent<Text>();
            // Registration comes last, so __Update never runs before the lists and Text fields
            // exist.
            MainManager.Instance.RegisterUpdate(__Update);
        }

        /// <summary>
        /// Builds a config key from the slot number (1-based) and its level. For example, index 0,
        /// id 2 with level 3 gives "3_3".
        /// </summary>
        string GetStringId(int index, int id)
        {
            int lv = gameData.AllBuildingLvList[index][id];

            return (id + 1) + "_" + lv;

        }
        private void __Update()
        {
            peopleCount = 0;
            peopleMaxCount = 0;
            jianPiaoCount = 0;
            anJianCount = 0;

            // Exactly four slots are read, so there must be at least four wait stations and four
            // entries in rows 0 and 1. People are counted in all four stations whether active or
            // not; capacity below counts only active ones.
            for (int i = 0; i < 4; i++)
            {
                peopleCount += AllWaitCarStationCtrlList[i].WaitPeopleList.Count;
                // Level 0 means the slot is not built. It adds nothing and skips the config
                // lookup.
                if (gameData.AllBuildingLvList[0][i] > 0)
                {

                    // A PassTime of 2.5 adds 60 / 2.5 = 24 to the total.
                    jianPiaoCount += 60f / BinDataReader.GetJianPiaoConfigData(GetStringId(0, i)).PassTime;
                }

                if (gameData.AllBuildingLvList[1][i] > 0)
                {

                    // The security row is looked up in the security config table, using row 1
                    // of the level list.
                    anJianCount += 60f / BinDataReader.GetAnJianConfigData(GetStringId(1, i)).PassTime;
                }


            }
            // Formats with one decimal, so 24 becomes "24.0".
            txtJianPiaoCount.text = jianPiaoCount.ToString("0.0");
            txtAnJianCount.text = anJianCount.ToString("0.0");

            for (int i = 0; i < 4; i++)
            {
                if (AllWaitCarStationCtrlList[i].gameObject.activeInHierarchy)
                {
                    peopleMaxCount += AllWaitCarStationCtrlList[i].WaitMaxCount;
                }
            }

            // The warning threshold is 80% of active capacity. With a capacity of 50, 40 waiting
            // people turn the text red. With no active stations the capacity is 0, so the text is
            // always red.
            if (peopleCount >= peopleMaxCount * 0.8f)
            {
                txtWaitCarPeopleText.color = Color.red;
            }
            else
            {
                txtWaitCarPeopleText.color = Color.white;
            }
            txtWaitCarPeopleText.text = peopleCount.ToString();
        }

        /// <summary>
        /// Activates and re-initialises the first count stations and deactivates the rest. A count
        /// of 0 or less hides all of them, and a count at or above the list size shows all of them.
        /// </summary>
        private void __ActiveAllWaitCarStationCtrlList(int count)
        {
            for (int i = 0; i < AllWaitCarStationCtrlList.Count; i++)
            {
                if (i < count)
                {
                    AllWaitCarStationCtrlList[i].gameObject.SetActive(true);
                    // Init runs again on every call, even for a station that was already active.
                    AllWaitCarStationCtrlList[i].Init();
                }
                else
                {
                    AllWaitCarStationCtrlList[i].gameObject.SetActive(false);
                }
            }


        }

        /// <summary>
        /// Same search as __FindJianPiaoKou, but it only reports whether a JianPiaoKou could take
        /// someone and adds nobody.
        /// </summary>
        private bool __IsHaveJianPiaoKou()
        {
            JianPiaoKouCtrl temp = null;
            // This starting value is above any queue length in practice. Because the comparison is
            // strict, ties go to the lowest index.
            int peopleCount = 10000;
            for (int i = 0; i < AllJianPiaoKouList.Count; i++)
            {
                if (AllJianPiaoKouList[i].buildingState != BuildingState.locking
                    && AllJianPiaoKouList[i].WaitPeopleList.Count < AllJianPiaoKouList[i].WaitMaxCount
                    && AllJianPiaoKouList[i].WaitPeopleList.Count < peopleCount)
                {
                    temp = AllJianPiaoKouList[i];
                    peopleCount = AllJianPiaoKouList[i].WaitPeopleList.Count;
                }
            }
            return temp != null;
        }

        private bool __FindJianPiaoKou(SinglePeopleCtrl peopleCtrl)
        {
            JianPiaoKouCtrl temp = null;
            int peopleCount = 10000;
            for (int i = 0; i < AllJianPiaoKouList.Count; i++)
            {
                // Skips locked gates and full queues, and keeps the open gate with the shortest
                // queue. For example, with queues of 3, 1 and 1, index 1 wins.
                if (AllJianPiaoKouList[i].buildingState != BuildingState.locking
                    && AllJianPiaoKouList[i].WaitPeopleList.Count < AllJianPiaoKouList[i].WaitMaxCount
                    && AllJianPiaoKouList[i].WaitPeopleList.Count < peopleCount)
                {
                    temp = AllJianPiaoKouList[i];
                    peopleCount = AllJianPiaoKouList[i].WaitPeopleList.Count;
                }
            }

            if (temp != null)
            {
                // Only the chosen gate receives the person. When all are locked or full, false is
                // returned and nobody is queued.
                temp.AddWaitPeopleList(peopleCtrl);
                return true;
            }
            return false;
        }

        private bool __FindAnJianKou(SinglePeopleCtrl peopleCtrl)
        {
            AnJianKouCtrl temp = null;
            int peopleCount = 10000;
            for (int i = 0; i < AllAnJianKouList.Count; i++)
            {
                // Same least-loaded rule as JianPiaoKou: locked or full gates are skipped and the
                // earliest of equal queues wins.
                if (AllAnJianKouList[i].buildingState != BuildingState.locking
                    && AllAnJianKouList[i].WaitPeopleList.Count < AllAnJianKouList[i].WaitMaxCount
                    && AllAnJianKouList[i].WaitPeopleList.Count < peopleCount)
                {
                    temp = AllAnJianKouList[i];
                    peopleCount = AllAnJianKouList[i].WaitPeopleList.Count;
                }
            }

            if (temp != null)
            {
                temp.AddWaitPeopleList(peopleCtrl);
                return true;
            }
            return false;
        }

        private bool __FindWaitCarPos(SinglePeopleCtrl peopleCtrl)
        {
            int peopleCount = 1000;
            WaitCarStationCtrl temp = null;
            for (int i = 0; i < AllWaitCarStationCtrlList.Count; i++)
            {
                // Stations are eligible by being active in the hierarchy rather than by building
                // state, so stations hidden by __ActiveAllWaitCarStationCtrlList are never chosen.
                if (AllWaitCarStationCtrlList[i].gameObject.activeInHierarchy
                    && AllWaitCarStationCtrlList[i].WaitPeopleList.Count < AllWaitCarStationCtrlList[i].WaitMaxCount
                    && AllWaitCarStationCtrlList[i].WaitPeopleList.Count < peopleCount)
                {
                    peopleCount = AllWaitCarStationCtrlList[i].WaitPeopleList.Count;
                    temp = AllWaitCarStationCtrlList[i];
                }
            }
            if (temp != null)
            {
                temp.AddWaitPeopleList(peopleCtrl);
                return true;
            }
            return false;
        }

        private bool __CheckGetOnCar(SinglePeopleCtrl peopleCtrl)
        {
            bool isFind = false;
            // Boarding is allowed only while the car is in State.wait and has a free place.
            if (railwayStationCtrl.railwayCtrl.carState == State.wait
                && railwayStationCtrl.railwayCtrl.carPeopleList.Count < railwayStationCtrl.railwayCtrl.MaxPeopleCount)

            {
                isFind = true;
                railwayStationCtrl.railwayCtrl.GetOnCar(peopleCtrl);
            }
            return isFind;
        }

        private bool __FindPlatformPos(SinglePeopleCtrl peopleCtrl)
        {
            // The platform controller decides on its own whether the person fits, and its result
            // is passed straight back.
            return platformStationCtrl.AddWaitPeopleList(peopleCtrl);
        }

        private bool __CheckGetOnRocket(SinglePeopleCtrl peopleCtrl)
        {
            bool isFind = false;
            for (int i = 0; i < AllRocketCtrlList.Count; i++)
            {
                RocketCtrl temp = AllRocketCtrlList[i];
                // Takes the first rocket in list order that is in noWork state and has room; the
                // break stops after one rocket.
                if (temp.buildingState == BuildingState.noWork && temp.rocketPeopleList.Count < temp.MaxPeopleCount)
                {
                    isFind = true;
                    // The rocket's transform becomes the person's end position before GetOnRocket
                    // is called.
                    peopleCtrl.SetEndPos(temp.transform);
                    temp.GetOnRocket(peopleCtrl);
                    break;
                }
            }
            return isFind;
        }

        private void __JianPiaoKouUpModel(int id)
        {
            // id indexes the list directly, so it must be within 0 to Count - 1.
            AllJianPiaoKouList[id].UpMode();
        }

        private void __AnJianKouUpModel(int id)
        {
            AllAnJianKouList[id].UpMode();
        }

        private void __RailwayUpModel()
        {
            railwayStationCtrl.UpMode();
        }

        private void __RocketUpModel(int id)
        {
            AllRocketCtrlList[id].UpMode();
        }
        private void __JianPiaoPeopleUpModel(int id)
        {
            AllPeoplePosCtrlList[id].UpMode();
        }
        private void __AnJianPeopleUpModel(int id)
        {
            // Adding 4 skips the JianPiaoPeoples entries, so id 0 reaches the first AnJianPeoples
            // position when that parent has four children.
            AllPeoplePosCtrlList[id + 4].UpMode();
        }


        private void __RemoveAtAll()
        {
            // Only stops the updates; the lists and Text references are kept.
            MainManager.Instance.UnregisterUpdate(__Update);
        }
    }
}
