/*
 * Drives the game with scripted command strings such as wait, click, slide, key, tap, drag, pinch
 * and show. Play.Run runs them over a save folder and returns the printed output; Host.Run sends
 * them to the game already started by Game.Start. Results are checked in the printed UI tree, in
 * the saved GameData.json and in live component state. Tests that change shared in-process state
 * restore it in a finally block, so later tests start from the same scene. Returning seeds a save
 * as a non-new player and Saved reads back what the game wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Example;
using IXRALIX;
using LitJson;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Settings, the quit dialog, touches on the station, Panel_Building.</summary>
    public class ControlsTests
    {
        /// <summary>
        /// Path prefix for the settings panel's controls; the trailing slash lets a control name be
        /// appended, and TrimEnd drops it where the panel itself is shown.
        /// </summary>
        const string Set = "Canvas/Normal/Panel_Set(Clone)/panel/imgBg/";
        /// <summary>
        /// A complete show command rather than a bare path, so it can be dropped straight into a
        /// command list to print the coin text.
        /// </summary>
        const string Coin = "show Canvas/Normal/Panel_Game(Clone)/panel/imgTopBg/imgCoin/txtCoin";

        /// <summary>A save folder of a returning player with these coins (shown in full below a million).</summary>
        static string Returning(long coins = 0)
        {
            string save = Play.NewSave();
            // The file is written before any run, so Play.Run starts from this state; the default
            // of 0 coins is used where only the returning state matters.
            File.WriteAllText(Path.Combine(save, "GameData.json"), JsonMapper.ToJson(new GameData { isNewPlayer = false, Coin = coins }));
            return save;
        }

        /// <summary>
        /// Reads the file again on every call, so it sees whatever the last run or SaveGameData
        /// wrote.
        /// </summary>
        static GameData Saved(string save) { return JsonMapper.ToObject<GameData>(File.ReadAllText(Path.Combine(save, "GameData.json"))); }

        [Fact]
        public void Settings_SlidersAreSavedAndShownOnTheNextStart_CloseHidesThePanel()
        {
            string save = Returning();
            string first = Play.Run(save, "wait 11", "click Canvas/Normal/Panel_Game(Clone)/panel/imgTopBg/btnSet",
                "slide " + Set + "sldYinYue 0.3", "slide " + Set + "sldYinXiao 0.6", "click " + Set + "btnClose", "wait 0.1", "show Canvas/Normal");
            // Printing the whole Normal layer after the close button checks that no Panel_Set is
            // left anywhere under it.
            Assert.DoesNotContain("Panel_Set", first);
            // Rounding to three places absorbs float error in the saved slider values.
            Assert.Equal((0.3, 0.6), (Math.Round(Saved(save).yinYueValue, 3), Math.Round(Saved(save).yinXiaoValue, 3)));

            // A second run on the same save starts the game again, so the slider positions it
            // prints can only come from the file the first run wrote.
            string second = Play.Run(save, "wait 11", "click Canvas/Normal/Panel_Game(Clone)/panel/imgTopBg/btnSet", "show " + Set.TrimEnd('/'));
            Assert.Contains("sldYinYue [slider 0.3]\n", second);
            Assert.Contains("sldYinXiao [slider 0.6]\n", second);
        }

        [Fact]
        public void Settings_SlidersSetTheVolumes_ButtonsOpenTheSdkPages()
        {
            // This test runs on the started game in-process, so it hooks Unity's log to catch the
            // messages the two link buttons write.
            MainMono mono = Game.Start();
            List<string> log = new List<string>();
            Application.LogCallback cb = (s, st, ty) => log.Add(s);
            Application.logMessageReceived += cb;
            UIManager.Instance.ShowPanel<Panel_Set>();
            try
            {
                Host.Run("slide " + Set + "sldYinYue 0.25");
                Host.Run("slide " + Set + "sldYinXiao 0.5");
                // The music slider sets the background source; the effects slider sets every
                // source in m_listAudio.
                Assert.Equal(0.25f, mono.m_auBG.volume);
                Assert.All(mono.m_listAudio, a => Assert.Equal(0.5f, a.volume));
                Host.Run("click " + Set + "btnYinSi");
                Host.Run("click " + Set + "btnXieYi");
                // Only lines with the bracketed prefix are compared, in click order, so other log
                // output does not affect the result.
                Assert.Equal(new[] { "[LGSDK] privacy protocol page opened", "[LGSDK] user protocol page opened" }, log.FindAll(s => s.StartsWith("[LGSDK]")));
            }
            finally
            {
                // The logger is unhooked and both sliders are put back to 1 before the panel is
                // hidden, so later tests start with full volumes.
                Application.logMessageReceived -= cb;
                Host.Run("slide " + Set + "sldYinYue 1");
                Host.Run("slide " + Set + "sldYinXiao 1");
                UIManager.Instance.HidePanel<Panel_Set>();
            }
        }

        [Fact]
        public void Escape_QuitDialogPauses_ContinueResumes_QuitEndsTheProgram()
        {
            const string Quit = "Canvas/Normal/Panel_Quit(Clone)/panel_Quit/";
            // Coins are shown twice while the dialog is open, 20 seconds apart, then once 20
            // seconds after Continue; a second escape reopens the dialog and Quit is clicked
            // before the final show.
            string output = Play.Run(Returning(),
                "wait 30", "key escape", "show " + Quit.TrimEnd('/'), Coin, "wait 20", Coin,
                "click " + Quit + "btnContinue", "wait 0.1", "show Canvas/Normal", "wait 20", Coin,
                "key escape", "click " + Quit + "btnQuit_2", "show Canvas/Normal");
            // The dialog's two buttons must be printed as its only children, in this order.
            Assert.Contains("panel_Quit\n  btnQuit_2 [button]\n  btnContinue [button]\n", output);
            // Multiline makes ^ match at each printed line, so exactly the three coin samples are
            // captured.
            MatchCollection coins = Regex.Matches(output, "^txtCoin \"(\\d+)\"", RegexOptions.Multiline);
            Assert.Equal(3, coins.Count);
            long paused = long.Parse(coins[0].Groups[1].Value);
            Assert.True(paused > 0);
            // Equal first and second samples mean income stopped while the dialog was open; a
            // larger third sample means income resumed after Continue.
            Assert.Equal(paused, long.Parse(coins[1].Groups[1].Value));
            Assert.True(long.Parse(coins[2].Groups[1].Value) > paused);
            // One screen after Continue (without the dialog); none after Quit.
            Assert.Single(Regex.Matches(output, "^Normal$", RegexOptions.Multiline));
            // IndexOf finds the start of that one screen, so the check covers it and everything
            // printed afterwards.
            Assert.DoesNotContain("Panel_Quit", output.Substring(output.IndexOf("\nNormal\n")));
        }

        [Fact]
        public void Taps_BuildingsOpenTheirPanels_NotThroughUI()
        {
            // The first tap carries the ui flag, so it counts as a touch on the UI and must open
            // nothing; the assertion on the text before the first title checks this.
            List<string> cmds = new List<string> { "wait 11", "tap UseBuildings/JianPiaoStation/JP0 ui", "show Canvas/Normal" };
            string[][] buildings =
            {
                new[] { "JianPiaoStation/JP0", "JianPiao" }, new[] { "AnJianStation/AJ0", "AnJian" },
                new[] { "RailwayStation", "Railway" }, new[] { "RocketStation/R0", "Rocket" },
            };
            // Each building is tapped, its panel's title printed and the panel closed, with a
            // second between steps, so four buildings must give four titles.
            foreach (string[] b in buildings)
            {
                cmds.AddRange(new[] { "tap UseBuildings/" + b[0], "wait 1", "show Canvas/Normal/Panel_" + b[1] + "(Clone)/panel/imgBg/txtTitle", "click Canvas/Normal/Panel_" + b[1] + "(Clone)/panel/btnClose", "wait 1" });
            }
            string output = Play.Run(Returning(), cmds.ToArray());
            Assert.DoesNotContain("(off screen)", output);
            Assert.DoesNotContain("?", output);
            Assert.Equal(4, Regex.Matches(output, "^txtTitle \"", RegexOptions.Multiline).Count);
            // The text before the first title covers the ui-flagged tap and the show that follows
            // it.
            string before = output.Substring(0, output.IndexOf("txtTitle"));
            Assert.DoesNotContain("Panel_JianPiao", before);
        }

        [Fact]
        public void Touches_OneFingerPansTwoZoom_WithinBounds_NeitherOverUIOrForNewPlayers()
        {
            Game.Start();
            Transform cam = Camera.main.transform;
            GameData data = MainManager.Instance.GetGameData();
            (Vector3 pos, float fov, bool isNew) was = (cam.position, Camera.main.fieldOfView, data.isNewPlayer);
            Func<(float, float, float, float)> view = () => (cam.position.x, cam.position.y, cam.position.z, Camera.main.fieldOfView);
            try
            {
                cam.position = new Vector3(0, 30, -20);
                Camera.main.fieldOfView = 60;
                // While the new-player flag is set, neither a drag nor a pinch may move the camera
                // or change the field of view.
                data.isNewPlayer = true;
                Host.Run("drag 360 640 460 640");
                Host.Run("pinch 200 300");
                Assert.Equal((0f, 30f, -20f, 60f), view());

                data.isNewPlayer = false;
                // Gestures flagged ui count as over the UI and are ignored as well.
                Host.Run("drag 360 640 460 740 ui");
                Host.Run("pinch 200 300 ui");
                Assert.Equal((0f, 30f, -20f, 60f), view());

                // The camera moves against the finger, 1/30 of the pixels per frame, at a fixed height.
                Host.Run("drag 360 640 460 740");
                Host.Run("pinch 200 300");
                // A 100-pixel drag right and up moves x and z by 100/30 ≈ 3.33 the other way, from
                // (0, -20) to (-3.33, -23.33), and y becomes 21.5; spreading the pinch by 100
                // pixels lowers the field of view from 60 to 50.
                Assert.Equal((-3.33f, 21.5f, -23.33f, 50f), Round(view()));
                Host.Run("drag 100 100 3100 3100");
                Host.Run("pinch 100 3000");
                // A drag and a pinch far larger than the bounds clamp the view at x -25, z -48 and
                // a field of view of 40.
                Assert.Equal((-25f, 21.5f, -48f, 40f), Round(view()));
                Host.Run("drag 3100 3100 100 100");
                Host.Run("pinch 3000 100");
                // Moving the other way clamps at x 40, z 11 and a field of view of 80, while y
                // stays 21.5.
                Assert.Equal((40f, 21.5f, 11f, 80f), Round(view()));
            }
            finally
            {
                cam.position = was.pos;
                Camera.main.fieldOfView = was.fov;
                data.isNewPlayer = was.isNew;
            }
        }

        /// <summary>
        /// Rounds each part to two places, so the expected camera values can be written as short
        /// decimals such as -3.33.
        /// </summary>
        static (float, float, float, float) Round((float a, float b, float c, float d) v)
        {
            return ((float)Math.Round(v.a, 2), (float)Math.Round(v.b, 2), (float)Math.Round(v.c, 2), (float)Math.Round(v.d, 2));
        }

        [Fact]
        public void BuildingPanel_ShowsTheLevel_UpgradesToAtMost4()
        {
            Game.Start();
            const string Panel = "Canvas/Normal/Panel_Building(Clone)/panel/imgBg/";
            JianPiaoKouCtrl gate = GameObject.Find("UseBuildings/JianPiaoStation/JP1").GetComponent<JianPiaoKouCtrl>();
            // Entry 1 of list 0 is the level that a panel opened with Init(0, 1, gate) shows, as
            // the check after setting it to 2 confirms; its old value is kept for finally.
            List<int> row = MainManager.Instance.GetGameData().AllBuildingLvList[0];
            int level = row[1];
            try
            {
                row[1] = 2;
                UIManager.Instance.ShowPanel<Panel_Building>().Init(0, 1, gate);
                Assert.Equal("txtLv \"等级：2\"\n", Host.Show(Panel + "txtLv"));
                // Three clicks from level 2 would reach 5, but the level stops at 4, so the last
                // click changes nothing.
                for (int i = 0; i < 3; i++) Host.Run("click " + Panel + "btnUpLv");
                Assert.Equal("txtLv \"等级：4\"\n", Host.Show(Panel + "txtLv"));
                // The upgrade is written to the save file at once, and the gate's own label and
                // its Model/On child follow it.
                Assert.Equal(4, Saved(Application.persistentDataPath).AllBuildingLvList[0][1]);
                Assert.Equal(("Lv.4", true), (gate.txtLv.text, gate.transform.Find("Model/On").gameObject.activeSelf));
                Host.Run("click " + Panel + "btnClose");
                Assert.Null(UIManager.Instance.GetPanel<Panel_Building>());
            }
            finally
            {
                // The level is restored, the gate redraws from it and the game saves, so the file
                // and the scene match their state before the test.
                row[1] = level;
                gate.InitModeData();
                MainManager.Instance.SaveGameData();
                UIManager.Instance.HidePanel<Panel_Building>();
            }
        }
    }
}
