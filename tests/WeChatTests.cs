/*
 * Tests run WeChatSingleton requests through a NetMono component against a local WeChatServer,
 * stepping engine frames until each callback fires. Each test starts the server with a signing key
 * and redirects the client's address to the server's port through an environment variable. It then
 * checks the WeChatStruct passed to the callback, or the captured log lines. A wrong key or no
 * listener shows up as a null answer plus a logged error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GameServer;
using LitJson;
using Network;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The WeChat client (WeChatSingleton through NetMono) against the game-server stand-in.</summary>
	public class WeChatTests : IDisposable
	{
		readonly WeChatServer m_server = new WeChatServer();
		readonly NetMono m_mono = new GameObject().AddComponent<NetMono>();
		readonly List<string> m_logs = new List<string>();

		public WeChatTests()
		{
			// The handler is hooked before any request, so errors logged while frames are stepped
			// end up in m_logs.
			Application.logMessageReceived += OnLog;
			WeChatSingleton.Instance.SetMono(m_mono);
		}

		public void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			m_server.Stop();
			UnityEngine.Object.Destroy(m_mono.gameObject);
		}

		void OnLog(string text, string stack, LogType type) { m_logs.Add(text); }

		// Starts the server and points the client's address at it.
		void Serve(string key)
		{
			// Port 0 is passed, and the port in use is read back from Port for the URL map.
			m_server.Start(0, key);
			Environment.SetEnvironmentVariable("UNITY_URL_MAP", "https://game-api.example=http://127.0.0.1:" + m_server.Port);
		}

		// Steps frames until done, at most 5 s of real time.
		static void StepUntil(Func<bool> done)
		{
			// The limit counts real time, not stepped time, so a callback that never fires ends
			// the loop after about 5 s.
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.Elapsed.TotalSeconds < 5) Engine.Step(1f / 30);
		}

		static WeChatStruct Answer(Action<Action<WeChatStruct>> call)
		{
			// The separate flag tells a callback that delivered null apart from one that never
			// ran.
			bool called = false;
			WeChatStruct answer = null;
			call(w => { called = true; answer = w; });
			StepUntil(() => called);
			Assert.True(called);
			return answer;
		}

		[Fact]
		public void LoginAnswersTheUserAskedAndDeleteAnswersCodeZero()
		{
			Serve(WeChatServer.DefaultKey);
			WeChatStruct login = Answer(cb => WeChatSingleton.Instance.WeChatLogin("42", cb));
			Assert.Equal((0, "42"), (login.code, login.data.user_id));
			Assert.Equal(0, Answer(cb => WeChatSingleton.Instance.WeChatTakeBonusDelete(42, cb)).code);
		}

		[Fact]
		public void TakeBonusSignedWithTheServersKeyAnswersTheAmount()
		{
			Serve(WeChatServer.DefaultKey);
			WeChatStruct take = Answer(cb => WeChatSingleton.Instance.WeChatTakeBonus(42, 30, true, cb));
			Assert.Equal((0, 30), (take.code, take.data.total_amount));
		}

		[Fact]
		public void TakeBonusWithAnotherServerKeyLogsTheErrorAndAnswersNull()
		{
			Serve("another key");
			Assert.Null(Answer(cb => WeChatSingleton.Instance.WeChatTakeBonus(42, 30, true, cb)));
			Assert.Contains("Code:1003Msg:sign error", m_logs);
		}

		[Fact]
		public void NothingListeningLogsTheErrorAndAnswersNull()
		{
			Serve(WeChatServer.DefaultKey);
			// Stopping right after starting leaves the mapped port with no listener.
			m_server.Stop();
			Assert.Null(Answer(cb => WeChatSingleton.Instance.WeChatLogin("42", cb)));
			Assert.Contains("Cannot connect to destination host", m_logs);
			Assert.Null(Answer(cb => WeChatSingleton.Instance.WeChatTakeBonus(42, 30, true, cb)));
		}

		[Fact]
		public void LoginInfoGivesSourceGameAndDeviceId()
		{
			JsonData info = m_mono.LoginInfo();
			Assert.Equal(("android", "sgyxl", SystemInfo.deviceUniqueIdentifier), ((string)info["source"], (string)info["game"], (string)info["source_id"]));
		}
	}
}
