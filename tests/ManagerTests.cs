/*
 * Exercises the MainManager and ToolsManager singletons inside one running game, which Game.Start
 * boots and Game.Run advances in simulated seconds. Each test registers callbacks, delays, sounds,
 * camera moves, effects or loads, runs the clock and checks the outcome. State other tests also
 * see is put back in finally blocks: time scale, player data, the main panel, volumes, the camera
 * and pending delays. Rejoin and Pending reach private members by reflection. Rejoin puts the
 * level handles' tick methods back on the Update tick after a level change unhooks them, and
 * Pending exposes the live delay list so it can be saved and refilled.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using IXRALIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>MainManager's level control and tick registries, ToolsManager's tools.</summary>
	public class ManagerTests
	{
		static MainManager MM { get { return MainManager.Instance; } }
		static ToolsManager TM { get { return ToolsManager.Instance; } }
		/// <summary>
		/// Binding flags for private instance members, used by every reflection lookup below.
		/// </summary>
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		// The game shares this process with other tests: what ExitGame unhooks (the level's handles)
		// and ResetAtAll/Resurgence drop (pending delays) is put back.
		static void Rejoin()
		{
			// The three public handles plus the private Mph field, read through reflection.
			foreach (object h in new object[] { MM.ABH, MM.APH, MM.ATH, typeof(MainManager).GetField("Mph", Private).GetValue(MM) })
			{
				// AllPeopleHandle and AllTipsHandle name their tick method "__Updata", the others
				// "__Update". A wrong name makes GetMethod return null, and the next line then
				// throws.
				MethodInfo m = h.GetType().GetMethod(h is AllPeopleHandle || h is AllTipsHandle ? "__Updata" : "__Update", Private);
				// Binds the private method to that handle instance, so it runs on every Update
				// tick again.
				MM.RegisterUpdate((Action)m.CreateDelegate(typeof(Action), h));
			}
		}

		static List<strDelay> Pending
		{
			// Returns the list object itself, not a copy, which is why AddRange on it in a finally
			// block brings dropped delays back.
			get { return (List<strDelay>)typeof(DelayHandle).GetField("m_listDelay", Private).GetValue(TM.DH); }
		}

		static void Near(Vector3 want, Vector3 got)
		{
			// A tolerance of 1e-3 absorbs float drift in tweens and pooled positions. The message
			// shows both vectors.
			Assert.True(Vector3.Distance(want, got) < 1e-3f, want + " != " + got);
		}

		[Fact]
		public void TickRegistries_RunEachCallbackOnItsTickUntilUnregistered()
		{
			Game.Start();
			Game.Run(0.1f);
			int u = 0, l = 0, f = 0, o = 0, t = 0;
			bool? sw = null;
			Action U = () => u++, L = () => l++, F = () => f++, O = () => o++, T = () => t++;
			Action<bool> E = b => sw = b;
			// U is registered twice on purpose. In 2 s at 30 frames a second, u reaches 60, the
			// same as l, so a duplicate registration does not double the calls.
			MM.RegisterUpdate(U);
			MM.RegisterUpdate(U);
			MM.RegisterLastUpdate(L);
			MM.RegisterFixedUpdate(F);
			MM.RegisterOneSecond(O);
			MM.RegisterFixedTime(T);
			MM.RegisterEFSwitch(E);
			Game.Run(2f);
			// Calls E with true, so sw is set before the counts are checked.
			MM.InvokeEFSwitch(true);
			Assert.Equal(new[] { 60, 60 }, new[] { u, l });
			// Counts are ranges because the frame where the run starts and ends can add or drop
			// one call. About 100 fixed steps in 2 s, and one or two one-second ticks.
			Assert.InRange(f, 99, 101);
			Assert.InRange(o, 1, 2);
			Assert.InRange(t, 29, 31);
			Assert.True(sw);

			MM.UnregisterUpdate(U);
			MM.UnregisterLastUpdate(L);
			MM.UnregisterFixedUpdate(F);
			MM.UnregisterOneSecond(O);
			MM.UnregisterFixedTime(T);
			MM.UnregisterEFSwitch(E);
			// Counts taken after unregistering. The 1.5 s run below must leave every one of them
			// unchanged.
			int[] before = { u, l, f, o, t };
			Game.Run(1.5f);
			MM.InvokeEFSwitch(false);
			Assert.Equal(before, new[] { u, l, f, o, t });
			// E was removed before InvokeEFSwitch(false), so sw keeps the earlier true.
			Assert.True(sw);
		}

		[Fact]
		public void LevelControl_ExitClearsEffects_EnterShowsMainPanelToReturningPlayers_RoundEndRules()
		{
			MainMono mono = Game.Start();
			GameData data = MM.GetGameData();
			bool wasNew = data.isNewPlayer, hadPanel = UIManager.Instance.GetPanel<Panel_Game>() != null;
			// ResetAtAll and Resurgence empty the pending delays, so a copy is kept and added back
			// in the finally block.
			List<strDelay> saved = new List<strDelay>(Pending);
			List<string> log = new List<string>();
			// Collects each logged message so the win and fail output can be checked.
			Application.LogCallback cb = (s, st, ty) => log.Add(s);
			Application.logMessageReceived += cb;
			try
			{
				// Returning player: EnterNext recycles the pooled effect and shows the main panel
				// again.
				data.isNewPlayer = false;
				UIManager.Instance.HidePanel<Panel_Game>();
				GameObject pooled = TM.ShowEffectPool("CoinTX", Vector3.zero, Vector3.zero);
				MM.EnterNext();
				Rejoin();
				Assert.False(pooled.activeSelf);
				Assert.NotNull(UIManager.Instance.GetPanel<Panel_Game>());

				// New player: RestartGame leaves the main panel hidden.
				data.isNewPlayer = true;
				UIManager.Instance.HidePanel<Panel_Game>();
				MM.RestartGame();
				Rejoin();
				Assert.Null(UIManager.Instance.GetPanel<Panel_Game>());

				GameObject plain = TM.ShowEffect("CreateTX", Vector3.zero, Vector3.zero);
				// ExitGame destroys unpooled effects. Unity destroys at the end of the frame, so
				// one short run is needed before the check. The == null test uses Unity's
				// overloaded equality, which a plain null assert would not see.
				MM.ExitGame();
				Rejoin();
				Game.Run(0.1f);
				Assert.True(plain == null);

				// No round running (Empty): win and fail do nothing.
				PlayerPrefs.SetInt("GetSoulTimeByVedio", 0);
				// In Empty state, WinHandle and FailHandle return before logging or touching the
				// stored value.
				MM.State = GameState.Empty;
				MM.WinHandle();
				MM.FailHandle();
				Assert.DoesNotContain(log, s => s.Contains("胜利") || s.Contains("失败了"));
				Assert.Equal(0, PlayerPrefs.GetInt("GetSoulTimeByVedio"));
				// In Stop state, both handlers run. The fail message is checked by prefix, and the
				// stored value becomes 10.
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
				// ResetAtAll sets CurLevel back to 1 and stops every effect source that PlayAudio
				// started.
				MM.ResetAtAll();
				Assert.Equal(1, PlayerPrefs.GetInt("CurLevel"));
				Assert.DoesNotContain(mono.m_listAudio, s => s.isPlaying);

				data.isNewPlayer = false;
				TM.DelayCall(0.1f, () => fired++);
				TM.PlayAudio(2);
				// Resurgence shows the main panel to a returning player, stops sounds and drops
				// both delays queued in this test. Waiting 0.3 s past their 0.1 s then proves
				// neither fires.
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
				// Adds the saved delays back to the live list that Pending returns.
				Pending.AddRange(saved);
				data.isNewPlayer = wasNew;
				if (hadPanel) UIManager.Instance.ShowPanel<Panel_Game>();
				else UIManager.Instance.HidePanel<Panel_Game>();
			}
		}

		[Fact]
		public void Delays_FireOnceAfterTheirTime_NotWhenRemoved_UnscaledOnesWhilePaused()
		{
			Game.Start();
			int a = 0, b = 0, s = 0, un = 0;
			TM.DelayCall(0.5f, () => a++);
			// The handle from DelayCall is removed at once, so b must stay 0.
			TM.RemoveDelay(TM.DelayCall(0.5f, () => b++));
			// At 0.4 s the 0.5 s delay has not fired. By 1.4 s it has fired exactly once.
			Game.Run(0.4f);
			Assert.Equal(0, a);
			Game.Run(1f);
			Assert.Equal(new[] { 1, 0 }, new[] { a, b });

			// With timeScale 0, scaled delays do not advance, while the unscaled one counts real
			// frame time and fires within 0.5 s.
			Time.timeScale = 0;
			try
			{
				TM.DelayCall(0.3f, () => s++);
				TM.DelayCallUnScale(0.3f, () => un++);
				Game.Run(0.5f);
				Assert.Equal(new[] { 0, 1 }, new[] { s, un });
			}
			finally
			{
				Time.timeScale = 1;
			}
			// Scaled time runs again once timeScale is 1, so the 0.3 s delay fires inside the next
			// 0.4 s.
			Game.Run(0.4f);
			Assert.Equal(1, s);
		}

		[Fact]
		public void Audio_PlaysStopsAndMutesByIndex()
		{
			MainMono mono = Game.Start();
			GameData data = MM.GetGameData();
			AudioSource bg = mono.m_auBG, loop = mono.m_auFrontLoop;
			// Volumes and settings are saved so the finally block can restore them for later
			// tests.
			float bgVol = bg.volume, fxVol = mono.m_listAudio[0].volume;
			double yinXiao = data.yinXiaoValue, yinYue = data.yinYueValue;
			try
			{
				// Both settings at full, so only the zero setting further down can mute a sound.
				data.yinXiaoValue = data.yinYueValue = 1;
				TM.SwitchBgAudio(false);
				Assert.False(bg.isPlaying);
				TM.PlayBgAudio(0);
				// PlayBgAudio(0) plays the looping background clip on m_auBG.
				Assert.True(bg.isPlaying && bg.loop && bg.clip.name == "bgmusic");

				TM.PlayAudio(3);
				// A one-shot sound goes to whichever m_listAudio source is free, so it is found by
				// clip name.
				AudioSource one = mono.m_listAudio.Find(x => x.isPlaying && x.clip.name == "levelUp");
				Assert.NotNull(one);
				TM.StopAudio(3);
				Assert.False(one.isPlaying);

				// With the loop flag, index 5 plays on m_auFrontLoop, not on a list source.
				TM.PlayAudio(5, true);
				Assert.True(loop.isPlaying && loop.loop && loop.clip.name == "trainarrive");
				TM.StopAudio(5);
				Assert.False(loop.isPlaying);

				// With yinXiaoValue at 0, PlayAudio starts nothing.
				data.yinXiaoValue = 0;
				TM.PlayAudio(4);
				Assert.DoesNotContain(mono.m_listAudio, x => x.isPlaying && x.clip.name == "fail");

				// ChangeYinXiaoValue sets the volume of every list source, and ChangeBgValue sets
				// the background source.
				TM.ChangeYinXiaoValue(0.5f);
				TM.ChangeBgValue(0.25f);
				Assert.All(mono.m_listAudio, x => Assert.Equal(0.5f, x.volume));
				Assert.Equal(0.25f, bg.volume);
			}
			finally
			{
				data.yinXiaoValue = yinXiao;
				data.yinYueValue = yinYue;
				TM.ChangeYinXiaoValue(fxVol);
				TM.ChangeBgValue(bgVol);
				TM.PlayBgAudio(0);
			}
		}

		[Fact]
		public void Camera_TweensOneMoveAtATime_SnapsWhenNearOrForced()
		{
			Game.Start();
			Game.Run(0.6f);
			Camera cam = Camera.main;
			Vector3 home = cam.transform.position, to = home + new Vector3(10, 0, 5);
			Quaternion rot = cam.transform.rotation;
			float fov = cam.fieldOfView;
			try
			{
				// Snaps the camera home first, so the tween starts from a known point.
				TM.SetMandatoryCamera(home);
				bool done = false;
				TM.SetAnimCamera(to, 0.5f, () => done = true);
				// Issued while the first move is running and ignored: only one camera move runs at
				// a time, so the camera ends near to and not 30 units away.
				TM.SetAnimCamera(home - new Vector3(30, 0, 0), 1f);
				// The field-of-view tween also takes 0.5 s and ends on the exact value.
				TM.SetFieldOfView(fov - 10, 0.5f);
				Game.Run(0.3f);
				Assert.False(done);
				Game.Run(0.3f);
				Assert.True(done);
				Near(to, TM.GetCameraPos());
				Assert.Equal(fov - 10, cam.fieldOfView);

				// A target 0.1 away from the camera is reached at once.
				TM.SetCamera(to + new Vector3(0.1f, 0, 0));
				Near(to + new Vector3(0.1f, 0, 0), TM.GetCameraPos());
				// Home is about 11 units away, so SetCamera tweens. The camera is still more than
				// 1 away right after the call and arrives within 0.3 s.
				TM.SetCamera(home);
				Assert.True(Vector3.Distance(home, TM.GetCameraPos()) > 1);
				Game.Run(0.3f);
				Near(home, TM.GetCameraPos());

				// SetAnimCamera2 moves the camera one unit toward a target 20 units off in the
				// same call, ending at home plus (1,0,0).
				TM.SetAnimCamera2(home + new Vector3(20, 0, 0));
				Near(home + new Vector3(1, 0, 0), TM.GetCameraPos());
				// SetMandatoryCameraRota sets the Euler rotation immediately.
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
		public void Effects_RecycleCtrlAndLifeEndThem_TipsShowTextAndDespawnWhilePaused()
		{
			MainMono mono = Game.Start();
			Vector3 at = new Vector3(1, 2, 3);
			// A pooled effect is placed under m_tranEffectGroup at the given position.
			GameObject pooled = TM.ShowEffectPool("CoinTX", at, Vector3.zero);
			Assert.Same(mono.m_tranEffectGroup, pooled.transform.parent);
			Near(at, pooled.transform.position);
			// Still active at 1.8 s and recycled by 2.2 s, so its life ends in between.
			Game.Run(1.8f);
			Assert.True(pooled.activeSelf);
			Game.Run(0.4f);
			Assert.False(pooled.activeSelf);

			GameObject hidden = TM.ShowEffectPool("CoinTX", at, Vector3.zero);
			// HideEffect recycles a pooled effect at once.
			TM.HideEffect(hidden);
			Assert.False(hidden.activeSelf);
			// An unpooled effect with a 0.5 s life is destroyed by 0.6 s, and an unknown name
			// returns null.
			GameObject timed = TM.ShowEffect("CreateTX", at, Vector3.zero, 0.5f);
			Game.Run(0.6f);
			Assert.True(timed == null);
			Assert.Null(TM.ShowEffect("NoSuchEffect", at, Vector3.zero));

			// Time is frozen, yet the tip is hidden between 0.5 s and 1.2 s, so its life counts
			// unscaled time.
			Time.timeScale = 0;
			try
			{
				GameObject tip = TM.ShowTipsEffect("TipsItem", Vector3.zero, "金币不足！");
				Assert.Same(mono.m_tranCanvas.Find("Tips"), tip.transform.parent);
				// The tip text is written to the Text on the tip's second child.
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
			// The template stays inactive, so only the spawned copy is live.
			prefab.SetActive(false);
			new GameObject("c0").transform.SetParent(prefab.transform, false);
			new GameObject("c1").transform.SetParent(prefab.transform, false);
			prefab.AddComponent<UIFly>();
			// Spawns from the "UIPool" pool so Fly works on a live pooled copy.
			Transform fly = PathologicalGames.PoolManager.Pools["UIPool"].Spawn(prefab.transform);
			Vector3 to = new Vector3(5, 0, 0);
			// Fly first sets the group two units above the start point.
			fly.GetComponent<UIFly>().Fly(Vector3.zero, to);
			Near(Vector3.up * 2, fly.position);
			// After 1.2 s the group has dropped to the start point, and every child sits on the
			// target scaled to zero.
			Game.Run(1.2f);
			Near(Vector3.zero, fly.position);
			foreach (Transform c in fly)
			{
				Near(to, c.position);
				Near(Vector3.zero, c.localScale);
			}
			// One more second and the group has been sent back to its pool.
			Game.Run(1f);
			Assert.False(fly.gameObject.activeSelf);
			UnityEngine.Object.Destroy(prefab);
		}

		[Fact]
		public void ResourceLoads_InstantiateWhatExists_CreateMapBuildsTheLevel_SwitchObj()
		{
			MainMono mono = Game.Start();
			Transform parent = mono.m_tranCanvas.Find("PeopleTips");
			// ResourcesLoad instantiates the prefab under the given parent, and Unity appends
			// "(Clone)" to its name.
			GameObject tip = TM.ResourcesLoad("UI/TipItem", Vector3.one, Quaternion.identity, parent);
			Assert.Equal("TipItem(Clone)", tip.name);
			Assert.Same(parent, tip.transform.parent);
			// Missing resources and configs return null, and a present config gives non-empty
			// bytes.
			Assert.Null(TM.ResourcesLoad("UI/NoSuchView"));
			Assert.NotNull(TM.ResourcesLoadTexture("LobbyPicture/house0"));
			Assert.NotEmpty(TM.LoadDataConfig("TabtoyDataBaseBin/DataConfig_RailwayConfig"));
			Assert.Null(TM.LoadDataConfig("TabtoyDataBaseBin/NoSuchConfig"));

			// With the default save, CreateMap builds the level named Lv_0. Each area child must
			// hold enemy and coin-pool positions.
			MM.CreateMap(MM.GetGameData().currentLV);
			GameObject lv = GameObject.Find("Lv_0(Clone)");
			Assert.NotEqual(0, lv.transform.childCount);
			foreach (Transform area in lv.transform)
			{
				Assert.NotEqual(0, area.Find("EnemyPosList").childCount);
				Assert.NotEqual(0, area.Find("CoinPoolPosList").childCount);
			}

			TM.SwitchObj(lv, false);
			Assert.False(lv.activeSelf);
			// SwitchObj with null returns without throwing.
			TM.SwitchObj(null, true);
			TM.DestroyObj(lv);
			TM.DestroyObj(tip);
			// DestroyObj takes effect at the end of the frame, so one short run comes before the
			// Unity null checks.
			Game.Run(0.1f);
			Assert.True(lv == null && tip == null);
		}
	}
}
