using System;
using System.Collections.Generic;
using System.Reflection;
using IXRALIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Job 12: MainManager's level control and tick registries, ToolsManager's tools.</summary>
    public class ManagerTests
    {
        static MainManager MM { get { return MainManager.Instance; } }
        static ToolsManager TM { get { return ToolsManager.Instance; } }

        // ExitGame unhooks the level's handles and ResetAtAll/Resurgence drop every pending delay;
        // the game shares this process with other tests, so both are put back afterwards.
        static void Rejoin()
        {
            foreach (object h in new object[] { MM.ABH, MM.APH, MM.ATH })
            {
                MethodInfo m = h.GetType().GetMethod(h is AllBuildingHandle ? "__Update" : "__Updata", BindingFlags.Instance | BindingFlags.NonPublic);
                MM.RegisterUpdate((Action)m.CreateDelegate(typeof(Action), h));
            }
        }

        static List<strDelay> Pending
        {
            get { return (List<strDelay>)typeof(DelayHandle).GetField("m_listDelay", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(TM.DH); }
        }

        [Fact]
        public void TickRegistries_RunEachCallbackOnItsTickUntilUnregistered()
        {
            Game.Start();
            int u = 0, l = 0, f = 0, o = 0, t = 0;
            bool? sw = null;
            Action U = () => u++, L = () => l++, F = () => f++, O = () => o++, T = () => t++;
            Action<bool> E = b => sw = b;
            MM.RegisterUpdate(U);
            MM.RegisterUpdate(U);
            MM.RegisterLastUpdate(L);
            MM.RegisterFixedUpdate(F);
            MM.RegisterOneSecond(O);
            MM.RegisterFixedTime(T);
            MM.RegisterEFSwitch(E);
            Game.Run(2f);
            MM.InvokeEFSwitch(true);
            Assert.Equal(60, u);
            Assert.Equal(60, l);
            Assert.InRange(f, 99, 101);
            Assert.Equal(2, o);
            Assert.InRange(t, 29, 31);
            Assert.True(sw);

            MM.UnregisterUpdate(U);
            MM.UnregisterLastUpdate(L);
            MM.UnregisterFixedUpdate(F);
            MM.UnregisterOneSecond(O);
            MM.UnregisterFixedTime(T);
            MM.UnregisterEFSwitch(E);
            int[] before = { u, l, f, o, t };
            Game.Run(1.5f);
            MM.InvokeEFSwitch(false);
            Assert.Equal(before, new[] { u, l, f, o, t });
            Assert.True(sw);
        }

        [Fact]
        public void LevelControl_ExitClearsEffectsAndEnterShowsMainPanelToReturningPlayers()
        {
            Game.Start();
            GameData data = MM.GetGameData();
            bool wasNew = data.isNewPlayer, hadPanel = UIManager.Instance.GetPanel<Panel_Game>() != null;
            try
            {
                data.isNewPlayer = false;
                UIManager.Instance.HidePanel<Panel_Game>();
                GameObject pooled = TM.ShowEffectPool("CoinTX", Vector3.zero, Vector3.zero);
                MM.EnterNext();
                Rejoin();
                Assert.False(pooled.activeSelf);
                Assert.NotNull(UIManager.Instance.GetPanel<Panel_Game>());

                data.isNewPlayer = true;
                UIManager.Instance.HidePanel<Panel_Game>();
                MM.RestartGame();
                Rejoin();
                Assert.Null(UIManager.Instance.GetPanel<Panel_Game>());

                GameObject plain = TM.ShowEffect("CreateTX", Vector3.zero, Vector3.zero);
                MM.ExitGame();
                Rejoin();
                Game.Run(0.1f);
                Assert.True(plain == null);
            }
            finally
            {
                data.isNewPlayer = wasNew;
                if (hadPanel) UIManager.Instance.ShowPanel<Panel_Game>();
                else UIManager.Instance.HidePanel<Panel_Game>();
            }
        }

        [Fact]
        public void RoundEnd_WinAndFailActOnlyWhileARoundRuns_ResetAndResurgenceDropDelaysAndSound()
        {
            MainMono mono = Game.Start();
            List<string> log = new List<string>();
            Application.LogCallback cb = (s, st, ty) => log.Add(s);
            Application.logMessageReceived += cb;
            GameData data = MM.GetGameData();
            bool wasNew = data.isNewPlayer, hadPanel = UIManager.Instance.GetPanel<Panel_Game>() != null;
            List<strDelay> saved = new List<strDelay>(Pending);
            try
            {
                PlayerPrefs.DeleteKey("GetSoulTimeByVedio");
                MM.State = GameState.Empty;
                MM.WinHandle();
                MM.FailHandle();
                Assert.Empty(log.FindAll(s => s.Contains("胜利") || s.Contains("失败了")));
                Assert.False(PlayerPrefs.HasKey("GetSoulTimeByVedio"));
                MM.State = GameState.Stop;
                MM.WinHandle();
                MM.FailHandle();
                Assert.Contains("胜利", log);
                Assert.Contains(log, s => s.StartsWith("失败了"));
                Assert.Equal(10, PlayerPrefs.GetInt("GetSoulTimeByVedio"));

                int fired = 0;
                TM.DelayCall(0.1f, () => fired++);
                TM.PlayAudio(2);
                PlayerPrefs.SetInt("CurLevel", 5);
                MM.ResetAtAll();
                Assert.Equal(1, PlayerPrefs.GetInt("CurLevel"));
                Assert.DoesNotContain(mono.m_listAudio, s => s.isPlaying);

                data.isNewPlayer = false;
                UIManager.Instance.HidePanel<Panel_Game>();
                TM.DelayCall(0.1f, () => fired++);
                TM.PlayAudio(2);
                MM.Resurgence();
                Assert.NotNull(UIManager.Instance.GetPanel<Panel_Game>());
                Assert.DoesNotContain(mono.m_listAudio, s => s.isPlaying);
                Assert.Empty(Pending);
                Game.Run(0.3f);
                Assert.Equal(0, fired);
            }
            finally
            {
                Application.logMessageReceived -= cb;
                MM.State = GameState.Empty;
                Pending.AddRange(saved);
                data.isNewPlayer = wasNew;
                if (!hadPanel) UIManager.Instance.HidePanel<Panel_Game>();
            }
        }

        [Fact]
        public void Delays_FireOnceAfterTheirTime_NotWhenRemoved_UnscaledOnesWhilePaused()
        {
            Game.Start();
            int a = 0, b = 0, s = 0, un = 0;
            TM.DelayCall(0.5f, () => a++);
            TM.RemoveDelay(TM.DelayCall(0.5f, () => b++));
            Game.Run(0.4f);
            Assert.Equal(0, a);
            Game.Run(1f);
            Assert.Equal(1, a);
            Assert.Equal(0, b);

            Time.timeScale = 0;
            try
            {
                TM.DelayCall(0.3f, () => s++);
                TM.DelayCallUnScale(0.3f, () => un++);
                Game.Run(0.5f);
                Assert.Equal(0, s);
                Assert.Equal(1, un);
            }
            finally
            {
                Time.timeScale = 1;
            }
            Game.Run(0.4f);
            Assert.Equal(1, s);
        }

        [Fact]
        public void Audio_PlaysStopsAndMutesByIndex()
        {
            MainMono mono = Game.Start();
            GameData data = MM.GetGameData();
            AudioSource bg = mono.m_auBG, loop = mono.m_auFrontLoop;
            float bgVol = bg.volume, fxVol = mono.m_listAudio[0].volume;
            double yinXiao = data.yinXiaoValue;
            try
            {
                TM.SwitchBgAudio(false);
                Assert.False(bg.isPlaying);
                TM.PlayBgAudio(0);
                Assert.True(bg.isPlaying && bg.loop);
                Assert.Equal("bgmusic", bg.clip.name);

                TM.PlayAudio(3);
                AudioSource one = mono.m_listAudio.Find(x => x.isPlaying && x.clip.name == "levelUp");
                Assert.NotNull(one);
                TM.StopAudio(3);
                Assert.False(one.isPlaying);

                TM.PlayAudio(5, true);
                Assert.True(loop.isPlaying && loop.loop);
                Assert.Equal("trainarrive", loop.clip.name);
                TM.StopAudio(5);
                Assert.False(loop.isPlaying);

                data.yinXiaoValue = 0;
                TM.PlayAudio(4);
                Assert.DoesNotContain(mono.m_listAudio, x => x.isPlaying && x.clip.name == "fail");

                TM.ChangeYinXiaoValue(0.5f);
                TM.ChangeBgValue(0.25f);
                Assert.All(mono.m_listAudio, x => Assert.Equal(0.5f, x.volume));
                Assert.Equal(0.25f, bg.volume);
            }
            finally
            {
                data.yinXiaoValue = yinXiao;
                TM.ChangeYinXiaoValue(fxVol);
                TM.ChangeBgValue(bgVol);
                TM.PlayBgAudio(0);
            }
        }

        [Fact]
        public void Camera_MovesTweensAndSnaps()
        {
            Game.Start();
            Camera cam = Camera.main;
            Vector3 home = cam.transform.position;
            Quaternion rot = cam.transform.rotation;
            float fov = cam.fieldOfView;
            try
            {
                TM.SetMandatoryCamera(home);
                Vector3 to = home + new Vector3(10, 0, 5);
                bool done = false;
                TM.SetAnimCamera(to, 0.5f, () => done = true);
                TM.SetAnimCamera(home - new Vector3(30, 0, 0), 0.1f);
                TM.SetFieldOfView(fov - 10, 0.5f);
                Game.Run(0.3f);
                Assert.False(done);
                Game.Run(0.3f);
                Assert.True(done);
                Assert.Equal(to, TM.GetCameraPos());
                Assert.Equal(fov - 10, cam.fieldOfView);

                TM.SetCamera(to + new Vector3(0.1f, 0, 0));
                Assert.Equal(to + new Vector3(0.1f, 0, 0), TM.GetCameraPos());
                TM.SetCamera(home);
                Assert.NotEqual(home, TM.GetCameraPos());
                Game.Run(0.3f);
                Assert.Equal(home, TM.GetCameraPos());

                TM.SetAnimCamera2(home + new Vector3(20, 0, 0));
                Assert.Equal(home + new Vector3(1, 0, 0), TM.GetCameraPos());
                TM.SetMandatoryCameraRota(new Vector3(30, 0, 0));
                Assert.Equal(Quaternion.Euler(30, 0, 0), cam.transform.rotation);
            }
            finally
            {
                TM.SetMandatoryCamera(home);
                cam.transform.rotation = rot;
                cam.fieldOfView = fov;
            }
        }

        [Fact]
        public void Effects_RecycleCtrlAndLifeReturnThem_TipsShowTextAndDespawnWhilePaused()
        {
            MainMono mono = Game.Start();
            Vector3 at = new Vector3(1, 2, 3);
            GameObject pooled = TM.ShowEffectPool("CoinTX", at, Vector3.zero);
            Assert.Same(mono.m_tranEffectGroup, pooled.transform.parent);
            Assert.Equal(at, pooled.transform.position);
            Game.Run(1.8f);
            Assert.True(pooled.activeSelf);
            Game.Run(0.4f);
            Assert.False(pooled.activeSelf);

            GameObject hidden = TM.ShowEffectPool("CoinTX", at, Vector3.zero);
            TM.HideEffect(hidden);
            Assert.False(hidden.activeSelf);

            GameObject timed = TM.ShowEffect("CreateTX", at, Vector3.zero, 0.5f);
            Game.Run(0.6f);
            Assert.True(timed == null);
            Assert.Null(TM.ShowEffect("NoSuchEffect", at, Vector3.zero));

            Time.timeScale = 0;
            try
            {
                GameObject tip = TM.ShowTipsEffect("TipsItem", Vector3.zero, "金币不足！");
                Assert.Same(mono.m_tranCanvas.Find("Tips"), tip.transform.parent);
                Assert.Equal("金币不足！", tip.transform.GetChild(1).GetComponent<Text>().text);
                Game.Run(0.5f);
                Assert.True(tip.activeSelf);
                Game.Run(0.7f);
                Assert.False(tip.activeSelf);
            }
            finally
            {
                Time.timeScale = 1;
            }
        }

        [Fact]
        public void UIFly_DropsThenFliesChildrenToTheTargetAndDespawns()
        {
            Game.Start();
            GameObject prefab = new GameObject("FlyCoins");
            prefab.SetActive(false);
            for (int i = 0; i < 2; i++)
            {
                new GameObject("c" + i).transform.SetParent(prefab.transform, false);
            }
            prefab.AddComponent<UIFly>();
            Transform fly = PathologicalGames.PoolManager.Pools["UIPool"].Spawn(prefab.transform);
            Vector3 from = new Vector3(0, 0, 0), to = new Vector3(5, 0, 0);
            fly.GetComponent<UIFly>().Fly(from, to);
            Assert.Equal(from + Vector3.up * 2, fly.position);
            Game.Run(1.2f);
            Assert.Equal(from, fly.position);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(to, fly.GetChild(i).position);
                Assert.Equal(Vector3.zero, fly.GetChild(i).localScale);
            }
            Game.Run(1f);
            Assert.False(fly.gameObject.activeSelf);
            UnityEngine.Object.Destroy(prefab);
        }

        [Fact]
        public void ResourceLoads_InstantiateWhatExists_CreateMapBuildsTheLevel_SwitchObj()
        {
            MainMono mono = Game.Start();
            Transform parent = mono.m_tranCanvas.Find("PeopleTips");
            GameObject tip = TM.ResourcesLoad("UI/TipItem", Vector3.one, Quaternion.identity, parent);
            Assert.Equal("TipItem(Clone)", tip.name);
            Assert.Same(parent, tip.transform.parent);
            Assert.Null(TM.ResourcesLoad("UI/NoSuchView"));
            Assert.NotNull(TM.ResourcesLoadTexture("LobbyPicture/house0"));
            Assert.NotEmpty(TM.LoadDataConfig("TabtoyDataBaseBin/DataConfig_RailwayConfig"));
            Assert.Null(TM.LoadDataConfig("TabtoyDataBaseBin/NoSuchConfig"));

            MM.CreateMap(MM.GetGameData().currentLV);
            GameObject lv = GameObject.Find("Lv_0(Clone)");
            Assert.NotNull(lv);
            foreach (Transform area in lv.transform)
            {
                Assert.True(area.Find("EnemyPosList").childCount > 0);
                Assert.True(area.Find("CoinPoolPosList").childCount > 0);
            }

            TM.SwitchObj(lv, false);
            Assert.False(lv.activeSelf);
            TM.SwitchObj(null, true);
            TM.DestroyObj(lv);
            TM.DestroyObj(tip);
            Game.Run(0.1f);
            Assert.True(lv == null && tip == null);
        }
    }
}
