/*
 * Drives the whole game as a player would, through Play.Run. Play.Run takes a save folder and text
 * commands (wait, click, tap, show) and returns the printed screen; show prints a subtree with
 * labels, texts and states. Path helpers build the scene paths. Run fails on error or
 * refused-command lines and checks that expected fragments appear in order. GameData.json is
 * written with LitJson to seed a returning player before the game starts and read afterwards to
 * check what was saved. BinDataReader config rows give the prices and incomes to expect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IXRALIX;
using LitJson;
using Xunit;
using BD = IXRALIX.BinDataReader;

namespace Tests;

/// <summary>The game as a user runs it: typed commands to the start, the screen it prints (`show`)
/// and GameData.json.</summary>
public class StartTests
{
    /// <summary>
    /// Scene path prefixes: built buildings, the main game panel and the coin text in its top bar.
    /// </summary>
    const string UB = "UseBuildings/", Main = "Canvas/Normal/Panel_Game(Clone)/panel/", Coin = Main + "imgTopBg/imgCoin/txtCoin";
    static string P(string name) => "Canvas/Normal/Panel_" + name + "(Clone)/panel/";
    static string Item(string name, int n) => P(name) + "imgBg/Grid/item" + n + "/";
    static string Staff(string tab, int n) => P("People") + "imgBg/panel_" + tab + "/ScrollView/Viewport/Content_" + tab + "/item" + n + "/";
    static string S(string path) => "show " + path;
    static string C(string path) => "click " + path;

    static string FileOf(string save) => Path.Combine(save, "GameData.json");
    static GameData Saved(string save) => JsonMapper.ToObject<GameData>(File.ReadAllText(FileOf(save)));
    /// <summary>
    /// Per-slot levels for four-slot buildings: None has none, and One has the first slot at level
    /// 1.
    /// </summary>
    static readonly int[] None = { 0, 0, 0, 0 }, One = { 1, 0, 0, 0 };
    /// <summary>
    /// Writes the data into a fresh save folder before any run, so the game reads it on start.
    /// </summary>
    static string SaveWith(GameData d) { string save = Play.NewSave(); File.WriteAllText(FileOf(save), JsonMapper.ToJson(d)); return save; }

    /// <summary>A returning player. With no ticket gate open no passenger comes, so no fare moves the coins.</summary>
    static GameData Returning(long coin, int[] jp, int[] aj, int rail, int[] rocket, int staff = 0)
    {
        // List order is ticket gates, security, the single railway slot, then rockets. Only the
        // first staff post of each kind gets the staff level.
        GameData d = new GameData { Coin = coin, isNewPlayer = false };
        d.AllBuildingLvList = new List<List<int>> { jp.ToList(), aj.ToList(), new List<int> { rail }, rocket.ToList() };
        d.JianPiaoPeopleLvList[0] = d.AnJianPeopleLvList[0] = staff;
        return d;
    }

    /// <summary>Runs the commands; fails on an error line, a refused command, or parts missing or out of order.</summary>
    static string Run(string save, IEnumerable<string> cmds, params string[] parts)
    {
        string output = Play.Run(save, cmds.ToArray());
        // Multiline, so any line starting with [Error], [Exception] or "? " fails the run.
        Assert.DoesNotMatch(new Regex(@"^(\[Error\]|\[Exception\]|\? )", RegexOptions.Multiline), output);
        int at = 0;
        foreach (string part in parts)
        {
            // The search starts after the previous match. With parts "A" and "B", output "B A"
            // fails on B.
            int i = output.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(i >= 0, "missing (in order): " + part + "\n--- output:\n" + output);
            at = i + part.Length;
        }
        return output;
    }

    /// <summary>The first upgrade button of each panel: main-panel button, panel, tab to pick, row, button.</summary>
    static readonly string[][] FirstRows =
    {
        new[] { "btnJianPiao", "JianPiao", "", Item("JianPiao", 1), "btnUp" }, new[] { "btnAnJian", "AnJian", "", Item("AnJian", 1), "btnUp" },
        new[] { "btnRailway", "Railway", "", Item("Railway", 1), "btnUp" }, new[] { "btnRocket", "Rocket", "", Item("Rocket", 1), "btnUp" },
        new[] { "btnPeople", "People", "", Staff("JP", 1), "btnUpPeople" }, new[] { "btnPeople", "People", "imgBg/btnAJPeople", Staff("AJ", 1), "btnUpPeople" },
    };
    /// <summary>
    /// Gives an empty string in place of the tab click when the panel needs none.
    /// </summary>
    static string[] Open(string[] row) => new[] { C(Main + "btns/" + row[0]), row[2] == "" ? "" : C(P(row[1]) + row[2]) };

    [Fact]
    public void Loading_RisesTo100ThenGameScene_ShiLingOpensAndCloses()
    {
        var cmds = new List<string> { C("Canvas/PanelLoad/btnShiLing"), S("Canvas/PanelLoad/panel_ShiLing"),
            C("Canvas/PanelLoad/panel_ShiLing/btnCloseShiLing"), S("Canvas/PanelLoad") };
        // 240 samples 0.03 s apart cover 7.2 s of loading.
        for (int i = 0; i < 240; i++) cmds.AddRange(new[] { "wait 0.03", S("Canvas") });
        string output = Run(Play.NewSave(), cmds,
            "panel_ShiLing\n  txtShiLing \"本游戏适合8岁以上的玩家进入。\"\n  btnCloseShiLing [button]\n    txt \"关闭\"\nPanelLoad\n",
            "  btnShiLing [button]\n    txt \"适龄提示\"\nCanvas\n",
            "sld [fill 0.5]\n    txtLoad \"资源加载中...（50%）\"\n", "txtLoad \"资源加载中...（100%）\"\n");
        List<int> shown = Regex.Matches(output, "（(\\d+)%）").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        // The percentage starts under 5, ends at 100 and never goes down.
        Assert.True(shown[0] < 5 && shown.Last() == 100, string.Join(",", shown));
        Assert.All(shown.Zip(shown.Skip(1)), p => Assert.True(p.Second >= p.First, p.ToString()));
        // 85 samples at 0.03 s are about 2.55 s, so 99% must be held for most of the three
        // seconds.
        Assert.True(shown.Count(v => v == 99) >= 85, "99% is held for three seconds");
        // After the scene switch the canvas has exactly these four children.
        Assert.EndsWith("Canvas\n  PeopleTips\n  Normal\n  Tips\n  Window\n", output);
    }

    [Fact]
    public void Start_WritesTheDefaultSave_ReadsItBack_SdkInitFailureOpensTheNetworkDialog()
    {
        // First start: the save is written with the defaults, the SDK answers and no dialog opens.
        string save = Play.NewSave();
        string[] start = { "wait 8", S("Canvas/Window") };
        Assert.EndsWith("\nWindow\n", Run(save, start));
        Run(Play.NewSave(), new[] { "wait 8", S("MainMono/auBG") }, "auBG [audio bgmusic, playing]");
        // The first start writes exactly the serialized defaults of a new GameData.
        Assert.Equal(JsonMapper.ToJson(new GameData()), File.ReadAllText(FileOf(save)));

        // The next start on the same folder reads it back: changed values are shown and kept.
        GameData d = Saved(save);
        d.isNewPlayer = false;
        d.Coin = 4321;
        d.AllBuildingLvList[0][1] = 3;
        File.WriteAllText(FileOf(save), JsonMapper.ToJson(d));
        Run(save, new[] { "wait 8", S(Coin), S(UB + "JianPiaoStation/JP1/Model"), S(UB + "JianPiaoStation/JP1/txtLv") },
            "txtCoin \"4321\"\nModel\n  On\ntxtLv \"Lv.3\"\n");
        // The second start leaves the changed file unchanged.
        Assert.Equal(JsonMapper.ToJson(d), File.ReadAllText(FileOf(save)));

        // SDK init failing: code -1 (no network) opens the network dialog, other codes are only logged.
        try
        {
            // The value is "code:message". Code -1 opens the network dialog in the quit panel, and
            // -2 leaves Window empty.
            Environment.SetEnvironmentVariable("LGSDK_INIT_FAIL", "-1:no network");
            Run(Play.NewSave(), start, "Window\n  Panel_Quit(Clone)\n    panel_Net\n      btnQuit [button]\n");
            Environment.SetEnvironmentVariable("LGSDK_INIT_FAIL", "-2:busy");
            Assert.EndsWith("\nWindow\n", Run(Play.NewSave(), start));
        }
        finally
        {
            // Cleared so later starts in this process initialise normally.
            Environment.SetEnvironmentVariable("LGSDK_INIT_FAIL", null);
        }
    }

    [Fact]
    public void NewPlayer_BusHoldsTwoPassengersWithItsHint_BuildingsIgnoreTapsUntilTheBusIsTapped()
    {
        // First start: the bus waits with its hint; taps on a gate and a staff post do nothing; the tap
        // on the bus saves the stage (before any fare is paid and saved), opens the main panel and
        // lets the buildings answer.
        string save = Play.NewSave(), bus = UB + "StartCarStation/StartCar/Bus", gate = "tap " + UB + "JianPiaoStation/JP0";
        // Taps on a gate and a staff post before the bus show nothing new. After the bus tap, the
        // gate opens its panel.
        Run(save, new[] { "wait 11", S(UB + "StartCarStation/StartCar"), gate, "tap " + UB + "JianPiaoPeoples/S0", "wait 0.5", S("Canvas/Normal"),
            "tap " + bus, S(bus), S(Main + "btns/btnPeople"), gate, "wait 0.5", S(P("JianPiao") + "imgBg/txtTitle") },
            "StartCar\n  Bus\n    Hint\nNormal\nBus\nbtnPeople [button]\ntxtTitle \"检票（1/4)\"\n");
        Assert.False(Saved(save).isNewPlayer);

        // No coins, ticket gate 1 at level 20 (1.5 s a passenger): nothing is paid while the bus waits,
        // then each fare lands on its own: J, 2J, and a pause until the bus comes round again.
        GameData d = new GameData { Coin = 0 };
        d.AllBuildingLvList[0][0] = 20;
        var cmds = new List<string> { "wait 18", "tap " + bus };
        // 25 readings 0.5 s apart cover 12.5 s after the bus tap.
        for (int i = 0; i < 25; i++) cmds.AddRange(new[] { S(Coin), "wait 0.5" });
        List<long> coins = Regex.Matches(Run(SaveWith(d), cmds, "txtCoin \"0\"\n"), "txtCoin \"(\\d+)\"").Select(m => long.Parse(m.Groups[1].Value)).ToList();
        // fare is the first non-zero reading. held is the first non-zero value seen in six
        // readings running, that is 3 s.
        long fare = coins.First(c => c > 0), held = -1;
        for (int i = 1, run = 1; i < coins.Count && held < 0; i++)
        {
            run = coins[i] == coins[i - 1] ? run + 1 : 1;
            if (run == 6 && coins[i] > 0) held = coins[i];
        }
        // For readings 0, J, 2J, 2J, 2J, 2J, 2J, 2J, held is 2J.
        Assert.True(held == 2 * fare, "the first bus brings 2, then a pause: " + string.Join(",", coins));
    }

    [Fact]
    public void MainPanel_ShowsCoinsAndIncome_ButtonsOpenPanelsAndTurnTheCamera()
    {
        int[] jp = { 2, 1, 0, 0 }, aj = { 1, 0, 0, 0 }, rocket = { 1, 1, 0, 0 };
        // Income is the railway row for level 3 plus, for each of the four slots, the ticket gate,
        // security and rocket rows keyed "slot_level". For slot 1 with gates at level 2, the key
        // is "1_2".
        long income = BD.GetRailwayConfigData("3").CoinMin;
        for (int i = 0; i < 4; i++)
        {
            string n = (i + 1) + "_";
            income += BD.GetJianPiaoConfigData(n + jp[i]).CoinMin + BD.GetAnJianConfigData(n + aj[i]).CoinMin + BD.GetRocketConfigData(n + rocket[i]).CoinMin;
        }
        // Each button opens its panel and turns the camera to its part of the station: a building
        // off screen before is on screen after (a tap "over UI" looks without acting).
        string[][] steps =
        {
            new[] { "btnRocket", "RocketStation/R3", P("Rocket") + "imgBg/txtTitle", "txtTitle \"宇宙飞船（2/4)\"" },
            new[] { "btnRailway", "RailwayStation", P("Railway") + "imgBg/txtTitle", "txtTitle \"摆渡车（1/1)\"" },
            new[] { "btnAnJian", "AnJianStation/AJ0", P("AnJian") + "imgBg/txtTitle", "txtTitle \"安检（1/4)\"" },
            new[] { "btnJianPiao", "JianPiaoStation/JP3", P("JianPiao") + "imgBg/txtTitle", "txtTitle \"检票（2/4)\"" },
            new[] { "btnPeople", "JianPiaoPeoples/S0", P("People") + "imgBg/btnJPPeople", "btnJPPeople [button]\n  imgSelect\n  txtJPPeople \"检票员（0/4）\"" },
        };
        var cmds = new List<string> { "wait 8", S(Main + "imgTopBg") };
        var parts = new List<string> { "imgTopBg\n  btnSet [button]\n  imgCoin\n    txtCoin \"123456\"\n  img\n    txtShouYi \"$" + income + "/min\"\n" };
        foreach (string[] s in steps)
        {
            // The same tap comes before the button and one second after it. The expected part
            // needs an "(off screen)" line right before the panel title.
            cmds.AddRange(new[] { "tap " + UB + s[1] + " ui", C(Main + "btns/" + s[0]), S(s[2]), "wait 1", "tap " + UB + s[1] + " ui", S("Canvas/Window") });
            parts.Add("(off screen)\n" + s[3] + "\nWindow\n");
        }
        // The settings panel opens from the top bar, with both sliders at 1 from the defaults.
        cmds.AddRange(new[] { C(Main + "imgTopBg/btnSet"), S(P("Set") + "imgBg") });
        parts.Add("imgBg\n  btnClose [button]\n  sldYinYue [slider 1]\n  sldYinXiao [slider 1]\n  btnYinSi [button]\n  btnXieYi [button]\n");
        Run(SaveWith(Returning(123456, jp, aj, 3, rocket)), cmds, parts.ToArray());
    }

    [Fact]
    public void StationPanels_UnlockAndUpgrade_CoinsSpentAndSaved_ModelsUpdated_PanelsClose()
    {
        // Each bought row adds its config price. Unlocking slot 2 reads "2_0", and upgrading slot
        // 1 from level 1 reads "1_1". The railway goes 0 to 1 ("0"), then 1 to 2 ("1").
        long start = 500000, spent = BD.GetAnJianConfigData("2_0").UpPrice + BD.GetAnJianConfigData("1_1").UpPrice
            + BD.GetRailwayConfigData("0").UpPrice + BD.GetRailwayConfigData("1").UpPrice
            + BD.GetRocketConfigData("2_0").UpPrice + BD.GetRocketConfigData("1_1").UpPrice + BD.GetJianPiaoConfigData("1_0").UpPrice;
        string save = SaveWith(Returning(start, None, One, 0, One));
        string AJ = UB + "AnJianStation/AJ", RS = UB + "RailwayStation/", RK = UB + "RocketStation/R", JP = UB + "JianPiaoStation/JP";
        // Per panel, the rows bought in this order; the panel's title counts what is unlocked.
        var cmds = new List<string> { "wait 8", S(AJ + "1/Model"), S(RS + "Model"), S(RS + "txtInfo"), S(RK + "1/Model"), S(JP + "0/Model") };
        foreach (var (panel, buy) in new[] { ("AnJian", new[] { 2, 1 }), ("Railway", new[] { 1, 1 }), ("Rocket", new[] { 2, 1 }), ("JianPiao", new[] { 1 }) })
        {
            cmds.Add(C(Main + "btns/btn" + panel));
            cmds.AddRange(buy.Select(n => C(Item(panel, n) + "btnUp")));
            cmds.AddRange(new[] { S(P(panel) + "imgBg/txtTitle"), C(P(panel) + "btnClose") });
        }
        cmds.AddRange(new[] { "wait 0.5", S("Canvas/Normal"), S(AJ + "0/txtLv"), S(AJ + "1/Model"), S(AJ + "1/txtLv"), S(RS + "Model"), S(RS + "txtLv"), S(RS + "Train"),
            S(RK + "0/txtLv"), S(RK + "1/Model"), S(RK + "1/txtLv"), S(JP + "0/Model"), S(JP + "0/txtLv") });
        string output = Run(save, cmds,
            "Model\n  Off\nModel\n  Off\ntxtInfo \"<color=red>未解锁</color>\"\nModel\n  Off\nModel\n  Off\n",
            "txtTitle \"安检（2/4)\"\ntxtTitle \"摆渡车（1/1)\"\ntxtTitle \"宇宙飞船（2/4)\"\ntxtTitle \"检票（1/4)\"\n",
            "Normal\n  Panel_Game(Clone)\n", "    txtCoin \"" + (start - spent) + "\"\n",
            "txtLv \"Lv.2\"\nModel\n  On\ntxtLv \"Lv.1\"\nModel\n  On\ntxtLv \"Lv.2\"\nTrain\ntxtLv \"Lv.2\"\nModel\n  M1\ntxtLv \"Lv.1\"\nModel\n  On\ntxtLv \"Lv.1\"\n");
        // Only the main panel remains open, since every station panel was closed.
        Assert.Single(Regex.Matches(output, "^  Panel_", RegexOptions.Multiline));
        GameData d = Saved(save);
        Assert.Equal(start - spent, d.Coin);
        // Gates slot 1 at 1, security 2 and 1, railway 2, rockets 2 and 1.
        Assert.Equal("[[1,0,0,0],[2,1,0,0],[2],[2,1,0,0]]", JsonMapper.ToJson(d.AllBuildingLvList));
    }

    [Fact]
    public void ShortOfCoins_EveryUpgradeButtonShowsTheTip_NothingSpentOrRaised()
    {
        GameData d = Returning(100, None, One, 1, One);
        string save = SaveWith(d);
        List<string> cmds = new List<string> { "wait 8" }, parts = new List<string>();
        foreach (string[] row in FirstRows)
        {
            // Per panel: open it, press the first upgrade button, check the tip, close it, then
            // 1.5 s later the tip is gone and no window is left.
            cmds.AddRange(Open(row).Concat(new[] { C(row[3] + row[4]), S("Canvas/Tips"), C(P(row[1]) + "btnClose"), "wait 1.5", S("Canvas/Tips"), S("Canvas/Window") }));
            parts.AddRange(new[] { "Tips\n  TipsItem(Clone)\n    imgBg\n    txtTip \"金币不足！\"\n", "Tips\nWindow\n" });
        }
        Run(save, cmds, parts.ToArray());
        // The file matches the seeded data, so no coins were spent and no level was raised.
        Assert.Equal(JsonMapper.ToJson(d), File.ReadAllText(FileOf(save)));
    }

    [Fact]
    public void LevelCap_TheUpgradeTo20TurnsEveryUpgradeButtonOff()
    {
        // Everything is at level 19 with ample coins. The first press reaches 20, and the second
        // finds the button no longer interactable.
        string save = SaveWith(Returning(618683329, new[] { 19, 0, 0, 0 }, new[] { 19, 0, 0, 0 }, 19, new[] { 19, 0, 0, 0 }, 19));
        List<string> cmds = new List<string> { "wait 8" }, parts = new List<string>();
        foreach (string[] row in FirstRows)
        {
            cmds.AddRange(Open(row).Concat(new[] { C(row[3] + row[4]), C(row[3] + row[4]), S(row[3] + "txtLv"), S(row[3] + row[4]), C(P(row[1]) + "btnClose"), "wait 0.5" }));
            parts.AddRange(new[] { "(not interactable)\ntxtLv \"", "Lv.20\"\n" + row[4] + " [button, off]\n  txtBtn \"升级\"\n  txtPrice \"已满级\"\n" });
        }
        Run(save, cmds, parts.ToArray());
        GameData d = Saved(save);
        Assert.Equal("[[[20,0,0,0],[20,0,0,0],[20],[20,0,0,0]],[20,0,0,0],[20,0,0,0]]",
            JsonMapper.ToJson(new object[] { d.AllBuildingLvList, d.JianPiaoPeopleLvList, d.AnJianPeopleLvList }));
    }

    [Fact]
    public void StaffPanel_TwoTabs_UnlockAndUpgradeStaff_PostTapsOpenTheirTab()
    {
        long start = 500000;
        // JP row 1 is unlocked ("1_0") then upgraded ("1_1"). AJ row 2 is unlocked ("2_0").
        long spent = BD.GetWorkerJianPiaoConfigData("1_0").UpPrice + BD.GetWorkerJianPiaoConfigData("1_1").UpPrice + BD.GetWorkerAnJianConfigData("2_0").UpPrice;
        string save = SaveWith(Returning(start, None, One, 1, One));
        string tabs = P("People") + "imgBg/", jpPost = UB + "JianPiaoPeoples/S", ajPost = UB + "AnJianPeoples/S";
        string[] cmds =
        {
            "wait 8", S(jpPost + "0"), S(ajPost + "1"), "tap " + jpPost + "1", "wait 1", S(tabs + "btnJPPeople"), S(tabs + "btnAJPeople"),
            C(Staff("JP", 1) + "btnUpPeople"), C(Staff("JP", 1) + "btnUpPeople"), S(Staff("JP", 1) + "txtLv"), S(Staff("JP", 1) + "txtAdd"),
            S(tabs + "btnJPPeople/txtJPPeople"), C(tabs + "btnAJPeople"), S(P("People") + "imgBg"),
            C(Staff("AJ", 2) + "btnUpPeople"), S(Staff("AJ", 2) + "txtLv"), S(tabs + "btnAJPeople/txtAJPeople"),
            C(P("People") + "btnClose"), "wait 1", S("Canvas/Normal"), S(jpPost + "0"), S(ajPost + "1"),
            "tap " + ajPost + "1", S(tabs + "btnAJPeople"), S(Staff("AJ", 2) + "txtLv"), S(Coin),
        };
        // Posts show Off before their staff are unlocked and On after.
        string output = Run(save, cmds, "S0\n  Desk\n  Off\nS1\n  Desk\n  Off\n",
            "btnJPPeople [button]\n  imgSelect\n  txtJPPeople \"检票员（0/4）\"\nbtnAJPeople [button]\n  txtAJPeople \"安检员（0/4）\"\n",
            "txtLv \"Lv.2\"\ntxtAdd \"该通道收益+", "txtJPPeople \"检票员（1/4）\"\n",
            "  btnJPPeople [button]\n    txtJPPeople \"检票员（1/4）\"\n  btnAJPeople [button]\n    imgSelect\n    txtAJPeople \"安检员（0/4）\"\n  panel_AJ\n",
            "txtLv \"Lv.1\"\ntxtAJPeople \"安检员（1/4）\"\n", "S0\n  Desk\n  On\nS1\n  Desk\n  On\n",
            "btnAJPeople [button]\n  imgSelect\n  txtAJPeople \"安检员（1/4）\"\ntxtLv \"Lv.1\"\ntxtCoin \"" + (start - spent) + "\"\n");
        Assert.Single(Regex.Matches(output, "^  Panel_", RegexOptions.Multiline));
        GameData d = Saved(save);
        Assert.Equal(start - spent, d.Coin);
        // Staff levels: JP slot 1 at 2, AJ slot 2 at 1.
        Assert.Equal("[[2,0,0,0],[0,1,0,0]]", JsonMapper.ToJson(new[] { d.JianPiaoPeopleLvList, d.AnJianPeopleLvList }));
    }
}
