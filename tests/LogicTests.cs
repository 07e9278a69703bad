/*
 * Tests helpers used across the game: geometry and screen mapping in ToolsManager, coin and time
 * formats, and the money and parameter stores in DataManager with their change events and stored
 * values. It also covers the JSON save singleton, waypoint route finding, MultiKeyDictionary,
 * MonoSingleton lifetime, a few small behaviours and the SDK wrapper's callbacks. Most tests call
 * Game.Start first so the managers exist, and they create their own GameObjects and destroy them
 * at the end. Logs collects the Unity log messages raised during one action, which several tests
 * use to read what a method reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Script.Core.Json;
using ByteDance.Union;
using IXRALIX;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Math and formats, money, JSON save, paths, singletons, small behaviours, SDK.</summary>
    public class LogicTests
    {
        /// <summary>
        /// Shorthands for the two singletons the tests call most.
        /// </summary>
        static ToolsManager TM { get { return ToolsManager.Instance; } }
        static DataManager DM { get { return DataManager.Instance; } }

        /// <summary>
        /// Collects only the message text of each log raised during act, in order.
        /// </summary>
        static List<string> Logs(Action act)
        {
            List<string> logs = new List<string>();
            Application.LogCallback cb = (m, s, t) => logs.Add(m);
            Application.logMessageReceived += cb;
            act();
            Application.logMessageReceived -= cb;
            return logs;
        }

        /// <summary>
        /// Compares by a distance under 0.001, so float error in the helpers does not fail a check,
        /// and prints both vectors on failure.
        /// </summary>
        static void Near(Vector3 want, Vector3 got) { Assert.True(Vector3.Distance(want, got) < 1e-3f, want + " != " + got); }
        static Vector3 V(float x, float y, float z = 0) { return new Vector3(x, y, z); }

        /// <summary>
        /// Objects sit at height 0 at the given x and z, the plane the route graphs below are laid
        /// out on.
        /// </summary>
        static GameObject Obj(string name, Transform parent = null, float x = 0, float z = 0)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.position = V(x, 0, z);
            return go;
        }

        [Fact]
        public void Math_Intersections_Rotations_Circle_Panel_Polygon()
        {
            Game.Start();
            // Crossing, one or the other vertical, touching ends; lines meeting outside, parallel verticals or horizontals: zero.
            float[] k = { 0, 0, 2, 2, 0, 2, 2, 0, 1, 1, -1, 1, 3, 0, 0, 2, 2, 1, 0, 0, 2, 2, 1, -1, 1, 3, 1, 0, 0, 1, 1, 1, 1, 2, 0, 1,
                0, 0, 1, 1, 3, 0, 2, 1, 0, 1, 1, 1, 3, 2, 0, 2, 3, 0, 0, 1, 3, 1, 0, 2, 3, 2, 0 };
            // k holds nine floats per case: two endpoints for each of the two lines, then one
            // value expected for both x and y; the first case, (0,0)-(2,2) against (0,2)-(2,0),
            // meets at (1,1).
            for (int i = 0; i < k.Length; i += 9) Near(V(k[i + 8], k[i + 8]), TM.GetIntersectionXY(V(k[i], k[i + 1]), V(k[i + 2], k[i + 3]), V(k[i + 4], k[i + 5]), V(k[i + 6], k[i + 7])));
            // The XZ version ignores height: lines at y 5 and y 7 still meet at x 1, z 1, returned
            // with y 0.
            Near(V(1, 0, 1), TM.GetIntersectionXZ(V(0, 5, 0), V(2, 5, 2), V(0, 7, 2), V(2, 7, 0)));

            // A 90-degree turn about the origin takes (1,0) to (0,1) in the turned plane and
            // leaves the third axis as it was.
            Near(V(0, 1, 5), TM.RotaFormCenterXY(90, V(1, 0, 5)));
            Near(V(0, 5, 1), TM.RotaFormCenterXZ(90, V(1, 5, 0)));
            // A Vector2 argument also works, and 180 degrees negates both coordinates.
            Near(V(-1, -2), TM.RotaFormCenterXY(180, new Vector2(1, 2)));

            // The point lies at radius 2 in the centre's horizontal plane, and a second call gives
            // a different point.
            Vector3 c = V(1, 2, 3), p = TM.GetCirclePoint(c, 2);
            Assert.Equal((2f, 2f), (p.y, (float)Math.Round(Vector3.Distance(p, c), 3)));
            Assert.NotEqual(p, TM.GetCirclePoint(c, 2));

            // A point seen at viewport (0.75, 0.25): the panel is 2248 high, the canvas 720x1280.
            Vector3 w = Camera.main.ViewportToWorldPoint(V(0.75f, 0.25f, 10));
            // A quarter of the height below the middle is 0.25 × 2248 = 562 on the panel, and x is
            // scaled by the screen aspect; the 720×1280 canvas gives 0.25 × 720 = 180 and -0.25 ×
            // 1280 = -320.
            Near(V(0.25f * 2248 * Screen.width / Screen.height, -562), TM.Pos3D2Panel(w));
            Near(V(180, -320), TM.GetV2ByWorldPos(w));

            // An L shape with the 2×2 square at top left cut out, so (1,3) is outside while (1,1)
            // and (3,3) are inside.
            List<Vector2> ell = new[] { V(0, 0), V(4, 0), V(4, 4), V(2, 4), V(2, 2), V(0, 2) }.Select(v => (Vector2)v).ToList();
            Assert.Equal(new[] { true, true, false, false }, new[] { V(1, 1), V(3, 3), V(1, 3), V(5, 1) }.Select(v => TM.IsInSidePloy(ell, v)));
            // An empty polygon contains no point.
            Assert.False(TM.IsInSidePloy(new List<Vector2>(), Vector2.zero));
        }

        [Fact]
        public void Formats_CoinBandsParsingTimesAndLevelTargets()
        {
            Game.Start();
            long e = 1000000;
            // Values below a million print in full; from there each band is 1000 times the last
            // (M, B, T, aa, bb) with three decimals, so long.MaxValue, about 9.223e18, ends in bb.
            Assert.Equal(new[] { "-5", "999999", "1.000M", "999.999M", "1.000B", "1.000T", "1.000aa", "1.000bb", "9.223bb" },
                new[] { -5, e - 1, e, 999999499, e * 1000, e * e, e * e * 1000, e * e * e, long.MaxValue }.Select(TM.CoinToString));
            // Str2Int gives 0 for decimals, junk, empty text and null; Str2Float gives 0 for junk
            // and null.
            Assert.Equal(new[] { 42, -7, 0, 0, 0, 0 }, new[] { "42", "-7", "4.2", "x", "", null }.Select(TM.Str2Int));
            Assert.Equal(new[] { 1.5f, 3f, 0f, 0f }, new[] { "1.5", "3", "a", null }.Select(TM.Str2Float));
            // Minutes are not capped: 6000 seconds print as 100:00.
            Assert.Equal(new[] { "00:00", "00:09", "00:59", "01:00", "09:59", "10:00", "100:00" },
                new[] { 0, 9, 59, 60, 599, 600, 6000 }.Select(Const.StringForTime));
            // Both map a level to a value and stop changing from level 12 on, at 50 and at 187.
            Assert.Equal(new[] { 2, 10, 22, 46, 50, 50 }, new[] { 1, 2, 5, 11, 12, 30 }.Select(CommonHandle.CountTarget));
            Assert.Equal(new[] { 30, 27, 67, 187, 187 }, new[] { 1, 2, 5, 12, 30 }.Select(CommonHandle.CountTime));
        }

        [Fact]
        public void Money_IncomeAndSpend_RefusesOverspend_EventsAndPrefs()
        {
            Game.Start();
            List<string> shown = new List<string>();
            Action<string> on = shown.Add;
            // Gold starts at 1000, and MoneyExp is read first so only its increase is checked.
            DM.SetGold(1000);
            int exp = DM.MoneyExp;
            DM.RegisterMoneyChange(on);
            // Registering the same handler twice logs exactly one message about the existing key.
            Assert.Contains("has Key", Logs(() => DM.RegisterMoneyChange(on)).Single());
            // 1000 + 11345 = 12345, minus 300 gives 12045, -12046 would go below zero and is
            // refused, -12045 gives 0, and +1234567 gives 1234567.
            Assert.Equal(new[] { true, true, false, true, true }, new[] { 11345, -300, -12046, -12045, 1234567 }.Select(DM.IncomeExpensesMoney).ToArray());
            // The refused spend still raises the change event with the unchanged 12.0K, so five
            // strings are shown.
            Assert.Equal(new[] { "12.3K", "12.0K", "12.0K", "0", "1.2M" }, shown);
            // MoneyExp grows only by accepted incomes: 11345 + 1234567 = 1245912.
            Assert.Equal(exp + 1245912, DM.MoneyExp);
            DM.UnregisterMoneyChange(on);
            // After unregistering, this income raises no event, and gold becomes 1234568.
            DM.IncomeExpensesMoney(1);
            Assert.Equal(5, shown.Count);
            // Above 1000 one decimal is shown and digits are cut, so 499999 reads 499.9K, not
            // 500.0K; from 500000 the M band is used.
            Assert.Equal(new[] { "1000", "1.0K", "499.9K", "0.5M" }, new[] { 1000, 1001, 499999, 500000 }.Select(DM.CountStringGold));

            // The next start reads them back.
            DM.SetBest(77);
            // A fresh GoldHandle reads back the stored gold and best, so it sees the 1234568 left
            // above and 77.
            GoldHandle next = new GoldHandle();
            next.Init();
            Assert.Equal((1234568, 77), (next.GetGold(), next.GetMyBest()));
        }

        [Fact]
        public void Parameters_IncomeAndSpend_RefuseOverspend_EventsAndPrefs()
        {
            Game.Start();
            // The same checks run on parameter 1 and parameter 2, picking each store's methods
            // through delegates.
            foreach (bool one in new[] { true, false })
            {
                List<int> seen = new List<int>();
                Action<int> on = seen.Add;
                // Registering twice must still deliver each change once, as the seen list shows.
                for (int i = 0; i < 2; i++) (one ? (Action<Action<int>>)DM.RegisterParameter1Change : DM.RegisterParameter2Change)(on);
                (one ? (Action<int>)DM.SetParameter1 : DM.SetParameter2)(5);
                Func<int, bool> inEx = one ? DM.IncomeExpensesParameter1 : DM.IncomeExpensesParameter2;
                // From 5, adding 3 gives 8, subtracting 9 would go below zero and is refused, and
                // subtracting 8 gives 0.
                Assert.Equal(new[] { true, false, true }, new[] { 3, -9, -8 }.Select(inEx).ToArray());
                (one ? (Action<Action<int>>)DM.UnregisterParameter1Change : DM.UnregisterParameter2Change)(on);
                inEx(4);
                // The list holds the set, the income, the refused spend repeating 8, and the
                // accepted spend; the +4 after unregistering adds nothing.
                Assert.Equal(new[] { 5, 8, 8, 0 }, seen);
                // Both the getter and the PlayerPrefs key MyParameter1 or MyParameter2 end at 4.
                Assert.Equal((4, 4), (one ? DM.GetParameter1() : DM.GetParameter2(), PlayerPrefs.GetInt("MyParameter" + (one ? 1 : 2))));
            }
        }

        [Fact]
        public void JsonSave_SingletonWritesDefaultsOnFirstUse_ThenReadsBack()
        {
            Game.Start();
            JsonDataManager j = JsonDataManager.Instance;
            Assert.Same(j, JsonDataManager.Instance);
            // First use of the singleton has written the default MNXD_GameData as JSON under
            // persistentDataPath.
            Assert.Equal(JsonMapper.ToJson(new MNXD_GameData()), File.ReadAllText(Application.persistentDataPath + "/MNXD_Game_Data.json"));
            j.data.aa = 3;
            j.data.ListPos = new List<double[]> { new[] { 1.5, 2 } };
            j.data.ListType = new List<int> { 4, 5 };
            j.SaveByJson();
            // ReadJsonData reads the file again, so matching values show SaveByJson wrote them.
            MNXD_GameData back = j.ReadJsonData();
            Assert.Equal((3, 1.5, 5), (back.aa, back.ListPos[0][0], back.ListType[1]));
            // RemoveAtAll leaves the lists null.
            back.RemoveAtAll();
            Assert.Null(back.ListType);
        }

        /// <summary>
        /// Each child's name is a comma list, read by the routes below as the node's own key
        /// followed by the keys it links to.
        /// </summary>
        static GameObject Graph(params (string name, float x, float z)[] nodes)
        {
            GameObject g = Obj("graph");
            foreach (var n in nodes) Obj(n.name, g.transform, n.x, n.z);
            return g;
        }

        [Fact]
        public void FindTest_LogsTheRoute_FindWayPathBacksUpFromADeadEndAndSkipsDoors()
        {
            Game.Start();
            GameObject way = Graph(("4,9,7", 0, 0), ("9,4,58", 5, 0), ("7,4,58", 0, 5), ("58,9,7", 10, 0));
            FindTest ft = Obj("find").AddComponent<FindTest>();
            ft.findway = way.transform;
            // FindTest logs its route on the first frame; the route line is the one with each node
            // name followed by =>.
            string route = Logs(() => Game.Run(Example.Host.Frame)).Single(l => l.Contains("=>"));
            Assert.Equal("4,9,7=>9,4,58=>58,9,7=>", route);

            // 2 is the nearest open way but leads nowhere; door1 is nearer still but never taken.
            GameObject g = Graph(("1,door1,2,3", 0, 0), ("door1,1,5", 5, 0), ("2,1", 5, 1), ("3,1,5", 5, 5), ("5,3,door1", 10, 0));
            // The route lists full node names from start to goal, and 2 does not appear after the
            // search backs out of it.
            Assert.Equal(new[] { "1,door1,2,3", "3,1,5", "5,3,door1" }, new FindWayPath(g.transform).GetPathWay("1", "5"));

            // 5 is out of reach: the search backs out of the start and gives no route.
            GameObject cut = Graph(("1,2", 0, 0), ("2,1", 5, 0), ("5,6", 10, 0), ("6,5", 15, 0));
            Assert.Empty(new FindWayPath(cut.transform).GetPathWay("1", "5"));
            foreach (GameObject go in new[] { way, ft.gameObject, g, cut }) Object.Destroy(go);
        }

        [Fact]
        public void MultiKeyDictionary_ReadingAMissingKeyAddsIt_ContainsKeyDoesNot()
        {
            MultiKeyDictionary<string, int, string> d = new MultiKeyDictionary<string, int, string>();
            Assert.False(d.ContainsKey("a", 1));
            Assert.Empty(d);
            d["a"][1] = "x";
            Assert.True(d.ContainsKey("a", 1));
            Assert.False(d.ContainsKey("a", 2));
            // Indexing with one key creates that inner dictionary, so reading d["b"] adds an empty
            // entry and Count becomes 2, whereas ContainsKey created nothing.
            Assert.Empty(d["b"]);
            Assert.Equal(2, d.Count);
        }

        /// <summary>
        /// A minimal singleton that counts Init and UnInit calls, so the test can see when each
        /// runs.
        /// </summary>
        class Solo : MonoSingleton<Solo>
        {
            public int inits, uninits;
            protected override void Init() { inits++; }
            protected override void UnInit() { uninits++; }
        }

        [Fact]
        public void MonoSingleton_FirstAwakeIsTheOne_DestroyReleases_DuplicatesRemoved()
        {
            Game.Start();
            // Adding the component runs Awake at once, making it the instance and calling Init
            // once.
            Solo first = Obj("first").AddComponent<Solo>();
            Assert.Same(first, Solo.Instance);
            Assert.Equal(1, first.inits);
            Object.Destroy(first.gameObject);
            // Destroy takes effect at the end of a frame, so one frame runs before UnInit is
            // checked.
            Game.Run(Example.Host.Frame);
            Assert.Equal(1, first.uninits);
            // With no instance left, reading Instance creates a new object named after the type in
            // brackets.
            Solo made = Solo.Instance;
            Assert.NotSame(first, made);
            Assert.Equal("[" + typeof(Solo) + "]", made.name);
            Assert.Equal(1, made.inits);

            // A second one removes its component only; the first stays the one.
            Solo dup = Obj("dup").AddComponent<Solo>();
            Game.Run(Example.Host.Frame);
            // After a frame the duplicate's component is gone but its GameObject stays active, and
            // the first one stays the instance without an UnInit.
            Assert.Null(dup.gameObject.GetComponent<Solo>());
            Assert.True(dup.gameObject.activeSelf);
            Assert.Same(made, Solo.Instance);
            Assert.Equal(0, made.uninits);
            Object.Destroy(made.gameObject);
            Object.Destroy(dup.gameObject);
        }

        [Fact]
        public void Behaviours_RotateSpins_LianJiHidesAfter08s_RockerPassesPointers_ReporterGUIPrints()
        {
            Game.Start();
            // timeScale is set to 1 so Game.Run seconds are game seconds; one second of Rotate
            // turns y from 20 to 120.
            Time.timeScale = 1;
            GameObject r = Obj("rot");
            r.transform.eulerAngles = V(10, 20);
            r.AddComponent<Rotate>();
            Game.Run(1);
            Assert.Equal(120, r.transform.eulerAngles.y, 0);

            // A hide pending from an earlier activation is dropped when the object is turned off.
            GameObject l = Obj("lianji");
            l.AddComponent<LianJiCtrl>();
            // The object is turned off and on 0.5 s in; it must still be active 0.6 s later, 1.1 s
            // after the first activation, and hide 0.9 s after the second.
            Game.Run(0.5f);
            l.SetActive(false);
            l.SetActive(true);
            Game.Run(0.6f);
            Assert.True(l.activeSelf);
            Game.Run(0.3f);
            Assert.False(l.activeSelf);

            // Pointer events with no callback set are ignored.
            RockerListener rl = Obj("rocker").AddComponent<RockerListener>();
            PointerEventData e = new PointerEventData(null);
            List<string> got = new List<string>();
            // The first pass calls every handler before any callback is set and must record
            // nothing; the second pass records each callback once.
            for (int i = 0; i < 2; i++)
            {
                rl.OnPointerDown(e);
                rl.OnDrag(e);
                rl.OnPointerUp(e);
                rl.onPointerDown = p => got.Add("down");
                // The drag callback must receive the same event data object that was passed in.
                rl.onDrag = p => got.Add(p == e ? "drag" : "?");
                rl.onPointerUp = p => got.Add("up");
            }
            Assert.Equal(new[] { "down", "drag", "up" }, got);

            GameObject rep = new GameObject("rep", typeof(Reporter), typeof(ReporterGUI));
            TextWriter was = Console.Out;
            StringWriter sw = new StringWriter();
            // Console output is captured to read the reporter's printed line, and the old writer
            // is put back in finally even if the frame throws.
            Console.SetOut(sw);
            Debug.Log("reported line");
            try { Game.Run(Example.Host.Frame); } finally { Console.SetOut(was); }
            Assert.Contains("[Reporter] Log: reported line", sw.ToString());
            foreach (GameObject go in new[] { r, l, rl.gameObject, rep }) Object.Destroy(go);
        }

        [Fact]
        public void Sdk_InitAnswers_NetworkFailureOpensTheDialog_RealNameForwarded_Quit()
        {
            LightGameSDK.Service.SDKManager sdk = Game.Start().sDKManager;
            // Init must log a line that starts with the device ID label and contains the install
            // ID label.
            Assert.Contains(Logs(sdk.Init), m => m.StartsWith("deviceID = ") && m.Contains("--installID =  "));

            List<string> got = new List<string>();
            sdk.onAntiAddictionCallback.AddListener(() => got.Add("anti"));
            sdk.onRealNameSuccess.AddListener((adult, info) => got.Add("ok " + adult));
            sdk.onRealNameFail.AddListener((i, s) => got.Add("fail " + i));
            sdk.onCheckDeviceRealNameFail.AddListener((i, s) => got.Add("device " + i + " " + s));
            // The static callbacks are fired directly, and each must reach the matching listener
            // on the manager, in order; CheckDeviceRealName reports code 1 with NoRecordMessage.
            LGAbsRealName.AntiAddictionCallback();
            LGAbsRealName.GlobalRealNameSuccessCallback(true, new LGRealNameRewardInfo());
            LGAbsRealName.GlobalRealNameFailCallback(3, "x");
            sdk.CheckDeviceRealName();
            Assert.Equal(new[] { "anti", "ok True", "fail 3", "device 1 " + LGAbsRealName.NoRecordMessage }, got);

            try
            {
                // With this variable set, the next Init fails with code -1, and the quit panel
                // opens on the Window layer with its network part shown instead of the quit
                // choice.
                Environment.SetEnvironmentVariable("LGSDK_INIT_FAIL", "-1:no network");
                sdk.Init();
                Transform quit = GameObject.Find("Canvas/Window/Panel_Quit(Clone)").transform;
                Assert.True(quit.Find("panel_Net").gameObject.activeSelf);
                Assert.False(quit.Find("panel_Quit").gameObject.activeSelf);
                // QuitGame requests that the engine quit, which is visible through
                // Engine.QuitRequested.
                sdk.QuitGame();
                Assert.True(Engine.QuitRequested);
            }
            finally
            {
                // The failure switch and the quit request are cleared, the panel is hidden and
                // timeScale is reset to 1 for later tests.
                Environment.SetEnvironmentVariable("LGSDK_INIT_FAIL", null);
                Engine.QuitRequested = false;
                UIManager.Instance.HidePanel<Panel_Quit>();
                Time.timeScale = 1;
            }
        }
    }
}
