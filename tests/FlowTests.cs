using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using IXRALIX;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Job 4 (issue 5): passengers walk the station and pay at each step.</summary>
    public class FlowTests
    {
        static T At<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

        [Fact]
        public void Flow_APassengerReachesARocket_CoinsRiseByTheConfiguredPayouts()
        {
            // A new player with 0 coins, so the main panel shows the coins in full.
            string save = Play.NewSave();
            File.WriteAllText(Path.Combine(save, "GameData.json"), JsonMapper.ToJson(new GameData { Coin = 0 }));
            List<string> cmds = new List<string> { "wait 11", "tap UseBuildings/StartCarStation/StartCar/Bus" };
            for (int i = 0; i < 240; i++)
            {
                cmds.AddRange(new[] { "wait 0.5", "show Canvas/Normal/Panel_Game(Clone)/panel/imgTopBg/imgCoin/txtCoin", "show UseBuildings/RocketStation/R0/txtInfo" });
            }
            string output = Play.Run(save, cmds.ToArray());

            long J = BinDataReader.GetJianPiaoConfigData("1_1").PassPrice, A = BinDataReader.GetAnJianConfigData("1_1").PassPrice;
            long R = BinDataReader.GetRailwayConfigData("1").PeoplePrice;
            long K = BinDataReader.GetRocketConfigData("1_1").PeoplePrice * BinDataReader.GetRocketConfigData("1_1").PosCount;
            Func<long, bool> paid = d =>
            {
                for (long a = 0; a <= 4; a++) for (long b = 0; b <= 4; b++) for (long c = 0; c <= 4; c++) for (long k = 0; k <= 1; k++)
                    if (a * J + b * A + c * R + k * K == d) return true;
                return false;
            };
            List<long> rises = new List<long>();
            long coins = 0, launchRise = -1;
            foreach (Match m in Regex.Matches(output, "txtCoin \"(\\d+)\"\ntxtInfo \"(.*)\""))
            {
                long now = long.Parse(m.Groups[1].Value);
                if (now != coins) rises.Add(now - coins);
                if (launchRise < 0 && m.Groups[2].Value == "<color=green>飞行中</color>") launchRise = now - coins;
                coins = now;
            }
            Assert.True(launchRise >= K && paid(launchRise - K), "a rocket launches and pays " + K + ": " + launchRise);
            Assert.Equal(J, rises[0]);
            Assert.All(rises, d => Assert.True(paid(d), "not a sum of payouts: " + d));
            Assert.Equal(coins, JsonMapper.ToObject<GameData>(File.ReadAllText(Path.Combine(save, "GameData.json"))).Coin);
        }

        [Fact]
        public void Gates_LeastBusyBuiltGateWithSpaceIsChosen_AFullQueueRefuses()
        {
            Game.Start();
            JianPiaoKouCtrl[] gates = new JianPiaoKouCtrl[4];
            List<SinglePeopleCtrl>[] lists = new List<SinglePeopleCtrl>[4];
            BuildingState[] states = new BuildingState[4];
            for (int i = 0; i < 4; i++)
            {
                gates[i] = At<JianPiaoKouCtrl>("UseBuildings/JianPiaoStation/JP" + i);
                lists[i] = gates[i].WaitPeopleList;
                states[i] = gates[i].buildingState;
                gates[i].WaitPeopleList = new List<SinglePeopleCtrl>();
            }
            try
            {
                // JP0 3 waiting, JP1 1, JP2 locked and empty, JP3 full.
                int[] waiting = { 3, 1, 0, gates[3].WaitMaxCount };
                for (int i = 0; i < 4; i++)
                {
                    gates[i].ChangeState(i == 2 ? BuildingState.locking : BuildingState.noWork);
                    for (int n = 0; n < waiting[i]; n++) gates[i].WaitPeopleList.Add(new SinglePeopleCtrl());
                }
                SinglePeopleCtrl p = new SinglePeopleCtrl();
                MainManager.Instance.FindJianPiaoKou(p);
                Assert.Same(p, gates[1].WaitPeopleList[1]);

                Assert.False(gates[3].AddWaitPeopleList(p));
                Assert.Equal(gates[3].WaitMaxCount, gates[3].WaitPeopleList.Count);

                // Only the locked gate has space: nobody is sent, the bus waits.
                while (gates[0].AddWaitPeopleList(new SinglePeopleCtrl()) | gates[1].AddWaitPeopleList(new SinglePeopleCtrl())) { }
                Assert.False(MainManager.Instance.IsHaveJianPiaoKou());
                MainManager.Instance.FindJianPiaoKou(new SinglePeopleCtrl());
                Assert.Empty(gates[2].WaitPeopleList);
            }
            finally
            {
                for (int i = 0; i < 4; i++)
                {
                    gates[i].WaitPeopleList = lists[i];
                    gates[i].ChangeState(states[i]);
                }
            }
        }

        [Fact]
        public void Train_TakesBoardersOnlyWhileWaiting()
        {
            Game.Start();
            RailwayCtrl train = At<RailwayCtrl>("UseBuildings/RailwayStation/Train");
            State state = train.carState;
            List<SinglePeopleCtrl> aboard = train.carPeopleList;
            train.carPeopleList = new List<SinglePeopleCtrl>();
            try
            {
                train.carState = State.run;
                Assert.False(MainManager.Instance.CheckGetOnCar(new SinglePeopleCtrl()));
                train.GetOnCar(new SinglePeopleCtrl());
                Assert.Empty(train.carPeopleList);

                train.carState = State.wait;
                Assert.True(MainManager.Instance.CheckGetOnCar(new SinglePeopleCtrl()));
                Assert.Single(train.carPeopleList);
                while (train.carPeopleList.Count < train.MaxPeopleCount) train.carPeopleList.Add(new SinglePeopleCtrl());
                Assert.False(MainManager.Instance.CheckGetOnCar(new SinglePeopleCtrl()));
            }
            finally
            {
                train.carPeopleList = aboard;
                train.carState = state;
            }
        }

        [Fact]
        public void Rocket_LaunchesOnlyWhenAllAssignedHaveBoarded_AndPaysEverySeat()
        {
            Game.Start();
            GameObject go = new GameObject("TestRocket");
            go.transform.position = new Vector3(0, 0, 100);
            RocketCtrl rocket = go.AddComponent<RocketCtrl>();
            rocket.index = 3;
            rocket.Model = new GameObject("Model").transform;
            rocket.Model.SetParent(go.transform, false);
            for (int i = 0; i < 4; i++) new GameObject("M" + i).transform.SetParent(rocket.Model, false);
            rocket.txtLv = new GameObject("txtLv").AddComponent<Text>();
            rocket.txtInfo = new GameObject("txtInfo").AddComponent<Text>();
            rocket.Init();
            List<SinglePeopleCtrl> people = new List<SinglePeopleCtrl>();
            long coins = MainManager.Instance.GetGameData().Coin;
            try
            {
                for (int i = 0; i < rocket.MaxPeopleCount; i++)
                {
                    GameObject body = new GameObject("Passenger") { tag = "people" };
                    SinglePeopleCtrl p = new SinglePeopleCtrl { m_Obj = body, m_Trans = body.transform };
                    MainManager.Instance.IntoUsePeopleDic(body, p);
                    people.Add(p);
                    rocket.GetOnRocket(p);
                }
                for (int i = 0; i < people.Count; i++)
                {
                    Assert.Equal(BuildingState.noWork, rocket.buildingState);
                    rocket.SendMessage("OnTriggerEnter", people[i].m_Obj.AddComponent<BoxCollider>());
                }
                Assert.Equal(BuildingState.work, rocket.buildingState);
                Assert.Equal("<color=green>飞行中</color>", rocket.txtInfo.text);
                long seat = BinDataReader.GetRocketConfigData("1_" + MainManager.Instance.GetGameData().AllBuildingLvList[3][0]).PeoplePrice;
                Assert.Equal(coins + seat * rocket.MaxPeopleCount, MainManager.Instance.GetGameData().Coin);

                // In flight it takes nobody.
                rocket.GetOnRocket(people[0]);
                Assert.Empty(rocket.rocketPeopleList);
            }
            finally
            {
                // The launch returns its passengers to the pool; these bodies have no agent.
                foreach (SinglePeopleCtrl p in people) MainManager.Instance.RemoveUsePeopleDic(p);
                var pool = (List<SinglePeopleCtrl>)typeof(AllPeopleHandle).GetField("noUsePeopleCtrlPool", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MainManager.Instance.APH);
                pool.RemoveAll(people.Contains);
                people.ForEach(p => UnityEngine.Object.Destroy(p.m_Obj));
                UnityEngine.Object.Destroy(go);
                MainManager.Instance.GetGameData().Coin = coins;
                MainManager.Instance.SaveGameData();
            }
        }

        [Fact]
        public void Cards_RailwayCountRedFrom80Percent_SecurityThroughputFromItsOwnTable()
        {
            Game.Start();
            AllBuildingHandle abh = MainManager.Instance.ABH;
            Action update = (Action)typeof(AllBuildingHandle).GetMethod("__Update", BindingFlags.Instance | BindingFlags.NonPublic).CreateDelegate(typeof(Action), abh);
            WaitCarStationCtrl[] stations = new WaitCarStationCtrl[4];
            List<SinglePeopleCtrl>[] lists = new List<SinglePeopleCtrl>[4];
            int capacity = 0;
            for (int i = 0; i < 4; i++)
            {
                stations[i] = GameObject.Find("UseBuildings/WaitCarStationAll").transform.GetChild(i).GetComponent<WaitCarStationCtrl>();
                lists[i] = stations[i].WaitPeopleList;
                stations[i].WaitPeopleList = new List<SinglePeopleCtrl>();
                if (stations[i].gameObject.activeInHierarchy) capacity += stations[i].WaitMaxCount;
            }
            List<int> security = MainManager.Instance.GetGameData().AllBuildingLvList[1];
            List<int> levels = new List<int>(security);
            Text waiting = At<Text>("UseBuildings/TipCards/RailwayCard/Canvas/txtPeople");
            try
            {
                int red = (int)Math.Ceiling(capacity * 0.8f);
                for (int n = 0; n < red; n++) stations[0].WaitPeopleList.Add(new SinglePeopleCtrl());
                update();
                Assert.Equal((red.ToString(), Color.red), (waiting.text, waiting.color));
                stations[0].WaitPeopleList.RemoveAt(0);
                update();
                Assert.Equal(((red - 1).ToString(), Color.white), (waiting.text, waiting.color));

                // A security row whose pass time differs from the ticket table's, so the sum tells them apart.
                string key = null;
                for (int i = 1; i <= 80 && key == null; i++)
                {
                    string k = (1 + (i - 1) / 20) + "_" + (1 + (i - 1) % 20);
                    if (BinDataReader.GetAnJianConfigData(k).PassTime != BinDataReader.GetJianPiaoConfigData(k).PassTime) key = k;
                }
                Assert.True(key != null, "every security PassTime equals the ticket gate's: the card's table cannot be told");
                security[key[0] - '1'] = int.Parse(key.Substring(2));
                float perMinute = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (security[i] > 0) perMinute += 60f / BinDataReader.GetAnJianConfigData((i + 1) + "_" + security[i]).PassTime;
                }
                update();
                Assert.Equal(perMinute.ToString("0.0"), At<Text>("UseBuildings/TipCards/AnJianCard/Canvas/txtAnJianCount").text);
            }
            finally
            {
                for (int i = 0; i < 4; i++) stations[i].WaitPeopleList = lists[i];
                security.Clear();
                security.AddRange(levels);
                update();
            }
        }
    }
}
