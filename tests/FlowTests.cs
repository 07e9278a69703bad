/*
 * Follows passengers through the station and the money they pay at each step. One scripted run
 * sends a bus and samples the coins and a rocket's status for two minutes. In-process tests drive
 * the gate choice, the train's boarding rule, a rocket launch and the tip cards directly. Expected
 * amounts are read from the config tables through BinDataReader rather than written as literals.
 * Each in-process test keeps the lists, states and coins it overwrites and restores them in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using IXRALIX;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Passengers walk the station and pay at each step.</summary>
    public class FlowTests
    {
        /// <summary>
        /// GameObject.Find returns null for a wrong path, so the call throws and the test fails at
        /// once.
        /// </summary>
        static T At<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

        [Fact]
        public void Flow_APassengerReachesARocket_CoinsRiseByTheConfiguredPayouts()
        {
            // A new player with 0 coins, so the main panel shows the coins in full.
            string save = Play.NewSave();
            File.WriteAllText(Path.Combine(save, "GameData.json"), JsonMapper.ToJson(new GameData { Coin = 0 }));
            // Each sample waits half a second, then prints the coin text and R0's status; 240
            // samples cover 120 seconds after the bus is tapped.
            IEnumerable<string> sample = new[] { "wait 0.5", "show Canvas/Normal/Panel_Game(Clone)/panel/imgTopBg/imgCoin/txtCoin", "show UseBuildings/RocketStation/R0/txtInfo" };
            string output = Play.Run(save, new[] { "wait 11", "tap UseBuildings/StartCarStation/StartCar/Bus" }.Concat(Enumerable.Repeat(sample, 240).SelectMany(c => c)).ToArray());

            // J, A and R are the per-passenger payouts of the ticket gate, security and railway
            // for key 1_1 (or 1 for the railway); K is a full rocket, seat price times seats.
            long J = BinDataReader.GetJianPiaoConfigData("1_1").PassPrice, A = BinDataReader.GetAnJianConfigData("1_1").PassPrice;
            long R = BinDataReader.GetRailwayConfigData("1").PeoplePrice;
            long K = BinDataReader.GetRocketConfigData("1_1").PeoplePrice * BinDataReader.GetRocketConfigData("1_1").PosCount;
            // Accepts a coin rise made of up to four of each passenger payout plus at most one
            // launch, since one half-second sample may span several payments; for example J + 2·A
            // passes.
            Func<long, bool> paid = d =>
            {
                for (long a = 0; a <= 4; a++) for (long b = 0; b <= 4; b++) for (long c = 0; c <= 4; c++) for (long k = 0; k <= 1; k++)
                    if (a * J + b * A + c * R + k * K == d) return true;
                return false;
            };
            List<long> rises = new List<long>();
            long coins = 0, launchRise = -1;
            // The pattern pairs each coin sample with the status line printed right after it.
            foreach (Match m in Regex.Matches(output, "txtCoin \"(\\d+)\"\ntxtInfo \"(.*)\""))
            {
                long now = long.Parse(m.Groups[1].Value);
                // Only changes are recorded, so rises holds each nonzero step between consecutive
                // samples.
                if (now != coins) rises.Add(now - coins);
                // The first sample whose status shows the flying string marks the launch, and its
                // rise must include K.
                if (launchRise < 0 && m.Groups[2].Value == "<color=green>飞行中</color>") launchRise = now - coins;
                coins = now;
            }
            // Taking K away from the launch rise must leave an amount the other payouts can make.
            Assert.True(launchRise >= K && paid(launchRise - K), "a rocket launches and pays " + K + ": " + launchRise);
            // The first coins earned must come from the ticket gate, the passenger's first paying
            // stop.
            Assert.Equal(J, rises[0]);
            Assert.All(rises, d => Assert.True(paid(d), "not a sum of payouts: " + d));
            // The last coin value shown must equal the saved Coin, so income reaches
            // GameData.json.
            Assert.Equal(coins, JsonMapper.ToObject<GameData>(File.ReadAllText(Path.Combine(save, "GameData.json"))).Coin);
        }

        /// <summary>
        /// Bare passenger objects, used only to fill queues and seats to a chosen size.
        /// </summary>
        static List<SinglePeopleCtrl> Dummies(int n) { return Enumerable.Range(0, n).Select(_ => new SinglePeopleCtrl()).ToList(); }

        [Fact]
        public void Gates_LeastBusyBuiltGateWithSpaceIsChosen_AFullQueueRefuses()
        {
            Game.Start();
            JianPiaoKouCtrl[] gates = GameObject.Find("UseBuildings/JianPiaoStation").GetComponentsInChildren<JianPiaoKouCtrl>();
            AnJianKouCtrl[] checks = GameObject.Find("UseBuildings/AnJianStation").GetComponentsInChildren<AnJianKouCtrl>();
            NotMoveBuildingBase[] all = gates.Concat<NotMoveBuildingBase>(checks).ToArray();
            // Keeps each building's list object and state so finally can restore them exactly; the
            // test replaces the lists instead of editing them.
            var saved = all.Select(g => (g.WaitPeopleList, g.buildingState)).ToArray();
            try
            {
                // JP0 3 waiting, JP1 1, JP2 locked and empty, JP3 full.
                int[] waiting = { 3, 1, 0, gates[3].WaitMaxCount };
                for (int i = 0; i < 4; i++)
                {
                    gates[i].WaitPeopleList = Dummies(waiting[i]);
                    gates[i].ChangeState(i == 2 ? BuildingState.locking : BuildingState.noWork);
                }
                SinglePeopleCtrl p = new SinglePeopleCtrl();
                // FindJianPiaoKou skips the locked JP2 and the full JP3 and picks JP1, the built
                // gate with the fewest waiting, so p lands after its one dummy.
                MainManager.Instance.FindJianPiaoKou(p);
                Assert.Same(p, gates[1].WaitPeopleList[1]);
                // Adding to a full queue returns false and leaves its length at WaitMaxCount.
                Assert.False(gates[3].AddWaitPeopleList(p));
                Assert.Equal(gates[3].WaitMaxCount, gates[3].WaitPeopleList.Count);

                // Only the locked gate has space: nobody is sent, the bus waits.
                gates[0].WaitPeopleList = gates[1].WaitPeopleList = Dummies(gates[3].WaitMaxCount);
                // JP0 and JP1 now share one full list and JP3 is still full, so no built gate has
                // space.
                Assert.False(MainManager.Instance.IsHaveJianPiaoKou());
                MainManager.Instance.FindJianPiaoKou(p);
                // The locked gate still has room but must not receive p.
                Assert.Empty(gates[2].WaitPeopleList);

                // The same at security: the locked gate gets nobody.
                for (int i = 0; i < 4; i++)
                {
                    // The security gates are filled the same way, leaving only the locked one
                    // empty, so FindAnJianKou must return false.
                    checks[i].WaitPeopleList = Dummies(i == 2 ? 0 : checks[i].WaitMaxCount);
                    checks[i].ChangeState(i == 2 ? BuildingState.locking : BuildingState.noWork);
                }
                Assert.False(MainManager.Instance.FindAnJianKou(p));
                Assert.Empty(checks[2].WaitPeopleList);
            }
            finally
            {
                // Tuple assignment puts back the original list and state of all eight buildings.
                for (int i = 0; i < all.Length; i++) (all[i].WaitPeopleList, all[i].buildingState) = saved[i];
            }
        }

        [Fact]
        public void Train_TakesBoardersOnlyWhileWaiting()
        {
            Game.Start();
            RailwayCtrl train = At<RailwayCtrl>("UseBuildings/RailwayStation/Train");
            // The coins are kept as well, because the test calls RailwayUpModel and then restores
            // and saves the coins.
            var saved = (train.carState, train.carPeopleList, MainManager.Instance.GetGameData().Coin);
            train.carPeopleList = Dummies(0);
            try
            {
                // While the train is running it refuses boarders: CheckGetOnCar returns false and
                // a direct GetOnCar adds no one.
                train.carState = State.run;
                Assert.False(MainManager.Instance.CheckGetOnCar(new SinglePeopleCtrl()));
                train.GetOnCar(new SinglePeopleCtrl());
                Assert.Empty(train.carPeopleList);

                // The station's upgrade opens a locked train for boarding.
                train.carState = State.locking;
                MainManager.Instance.RailwayUpModel();
                // After the upgrade the check both succeeds and boards the passenger, as the
                // single list entry shows.
                Assert.True(MainManager.Instance.CheckGetOnCar(new SinglePeopleCtrl()));
                Assert.Single(train.carPeopleList);
                // A train full to MaxPeopleCount refuses again.
                train.carPeopleList = Dummies(train.MaxPeopleCount);
                Assert.False(MainManager.Instance.CheckGetOnCar(new SinglePeopleCtrl()));
            }
            finally
            {
                (train.carState, train.carPeopleList, MainManager.Instance.GetGameData().Coin) = saved;
                // Saving after the restore writes the original coins back to the file.
                MainManager.Instance.SaveGameData();
            }
        }

        [Fact]
        public void Rocket_LaunchesOnlyWhenAllAssignedHaveBoarded_AndPaysEverySeat()
        {
            Game.Start();
            GameData data = MainManager.Instance.GetGameData();
            long coins = data.Coin;
            // A rocket is built by hand so its launch can be driven directly: index 3, a Model
            // with four children, and Text components for the level and status.
            GameObject go = new GameObject("TestRocket");
            RocketCtrl rocket = go.AddComponent<RocketCtrl>();
            rocket.index = 3;
            rocket.Model = new GameObject("Model").transform;
            rocket.Model.SetParent(go.transform, false);
            for (int i = 0; i < 4; i++) new GameObject("M" + i).transform.SetParent(rocket.Model, false);
            rocket.txtLv = go.AddComponent<Text>();
            rocket.txtInfo = rocket.Model.gameObject.AddComponent<Text>();
            // Init runs after the fields are set and provides MaxPeopleCount, which sizes the
            // passenger list.
            rocket.Init();
            List<SinglePeopleCtrl> people = Dummies(rocket.MaxPeopleCount);
            try
            {
                foreach (SinglePeopleCtrl p in people)
                {
                    // Each passenger gets an object tagged people and registered in the in-use
                    // dictionary, then is assigned to the rocket.
                    p.m_Obj = new GameObject("Passenger") { tag = "people" };
                    MainManager.Instance.IntoUsePeopleDic(p.m_Obj, p);
                    rocket.GetOnRocket(p);
                }
                foreach (SinglePeopleCtrl p in people)
                {
                    Assert.Equal(BuildingState.noWork, rocket.buildingState);
                    // The state is checked before each arrival, so the rocket must stay noWork
                    // until the last assigned passenger enters its trigger; SendMessage calls
                    // OnTriggerEnter with a new collider on the passenger's object.
                    rocket.gameObject.SendMessage("OnTriggerEnter", p.m_Obj.AddComponent<BoxCollider>());
                }
                Assert.Equal((BuildingState.work, "<color=green>飞行中</color>"), (rocket.buildingState, rocket.txtInfo.text));
                // The seat price comes from row 1_<level>, where the level is the first entry of
                // list 3; the launch must pay it once per seat.
                long seat = BinDataReader.GetRocketConfigData("1_" + data.AllBuildingLvList[3][0]).PeoplePrice;
                Assert.Equal(coins + seat * rocket.MaxPeopleCount, data.Coin);
                // After the launch the rocket takes no one, and its list stays empty.
                rocket.GetOnRocket(people[0]);
                Assert.Empty(rocket.rocketPeopleList);
            }
            finally
            {
                // The launch pools its passengers; these have no agent, so they leave the pool.
                people.ForEach(MainManager.Instance.RemoveUsePeopleDic);
                // noUsePeopleCtrlPool is private to AllPeopleHandle, so it is reached by
                // reflection; renaming that field breaks this cleanup.
                var pool = (List<SinglePeopleCtrl>)typeof(AllPeopleHandle).GetField("noUsePeopleCtrlPool", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MainManager.Instance.APH);
                pool.RemoveAll(people.Contains);
                people.ForEach(p => UnityEngine.Object.Destroy(p.m_Obj));
                UnityEngine.Object.Destroy(go);
                // The coins go back to their value before the launch and are saved.
                data.Coin = coins;
                MainManager.Instance.SaveGameData();
            }
        }

        [Fact]
        public void Cards_RailwayCountRedFrom80Percent_SecurityThroughputFromItsOwnTable()
        {
            Game.Start();
            // The private __Update of AllBuildingHandle is bound as a delegate, so the cards
            // refresh on demand instead of on a frame; the name string must match the method.
            Action update = (Action)typeof(AllBuildingHandle).GetMethod("__Update", BindingFlags.Instance | BindingFlags.NonPublic).CreateDelegate(typeof(Action), MainManager.Instance.ABH);
            WaitCarStationCtrl[] stations = GameObject.Find("UseBuildings/WaitCarStationAll").GetComponentsInChildren<WaitCarStationCtrl>(true);
            List<SinglePeopleCtrl>[] lists = stations.Select(w => w.WaitPeopleList).ToArray();
            // Capacity counts only active waiting stations, while every station's list, active or
            // not, is replaced below.
            int capacity = stations.Where(w => w.gameObject.activeInHierarchy).Sum(w => w.WaitMaxCount);
            List<int> security = MainManager.Instance.GetGameData().AllBuildingLvList[1];
            List<int> levels = new List<int>(security);
            Text waiting = At<Text>("UseBuildings/TipCards/RailwayCard/Canvas/txtPeople");
            try
            {
                // Red starts at 80% of capacity rounded up; with a capacity of 30, 24 waiting
                // shows red and 23 shows white.
                int red = (int)Math.Ceiling(capacity * 0.8f);
                foreach (WaitCarStationCtrl w in stations) w.WaitPeopleList = Dummies(w == stations[0] ? red : 0);
                update();
                Assert.Equal((red.ToString(), Color.red), (waiting.text, waiting.color));
                stations[0].WaitPeopleList.RemoveAt(0);
                update();
                Assert.Equal(((red - 1).ToString(), Color.white), (waiting.text, waiting.color));

                // A security row whose pass time differs from the ticket table's tells the two apart.
                var row = BinDataReader.GetAnJianConfigList().Find(r => r.PassTime != BinDataReader.GetJianPiaoConfigData(r.SringID).PassTime);
                Assert.True(row != null, "every security PassTime equals the ticket gate's: the card's table cannot be told");
                // SringID is "<n>_<lv>", so its first character minus '1' gives the post index 0–3
                // and the text after the underscore gives the level; the found row is set at that
                // post.
                security[row.SringID[0] - '1'] = int.Parse(row.SringID.Substring(2));
                float perMinute = 0;
                // Throughput per minute is the sum of 60 / PassTime over built posts (level above
                // 0), read from the security table; a 3.5 s row adds about 17.1.
                for (int i = 0; i < 4; i++)
                {
                    if (security[i] > 0) perMinute += 60f / BinDataReader.GetAnJianConfigData((i + 1) + "_" + security[i]).PassTime;
                }
                update();
                // The card shows the value with one decimal.
                Assert.Equal(perMinute.ToString("0.0"), At<Text>("UseBuildings/TipCards/AnJianCard/Canvas/txtAnJianCount").text);
            }
            finally
            {
                // The lists are restored, and the security levels are refilled in place because
                // security is the game's own list; the cards are then refreshed from them.
                for (int i = 0; i < stations.Length; i++) stations[i].WaitPeopleList = lists[i];
                security.Clear();
                security.AddRange(levels);
                update();
            }
        }
    }
}
