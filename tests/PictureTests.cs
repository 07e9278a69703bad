/*
 * Covers pictures and bundle loads through ToolsManager and MainManager: render textures saved to
 * persistentDataPath and read back, house pictures, images over HTTP and file URLs, digit
 * pictures, and panels from asset bundles. Many loads finish over several frames, so StepUntil
 * steps frames until a condition holds or five real seconds pass. The assertions after it then
 * fail if time ran out. The network case serves a 3 by 2 PNG from an HttpListener on a free
 * loopback port, so loaded textures can be told apart by size.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using IXRALIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>Pictures (saved render textures, house pictures, net images) and asset bundles.</summary>
	public class PictureTests
	{
		static ToolsManager Tools { get { return ToolsManager.Instance; } }

		// Steps frames until done, at most 5 s of real time (files and HTTP are read off the frame loop).
		static void StepUntil(Func<bool> done)
		{
			// Real time, not game time, bounds the loop because the awaited file and HTTP work
			// does not move with the frame clock. Each step is one 30-a-second frame.
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.Elapsed.TotalSeconds < 5) Engine.Step(1f / 30);
		}

		static RawImage NewRaw(Transform parent = null)
		{
			GameObject go = new GameObject("raw", typeof(RectTransform), typeof(RawImage));
			// A null parent leaves the object at the scene root. The false argument keeps its
			// local layout.
			go.transform.SetParent(parent, false);
			return go.GetComponent<RawImage>();
		}

		static void AssertSize(Texture expected, Texture actual)
		{
			Assert.NotNull(actual);
			Assert.Equal((expected.width, expected.height), (actual.width, actual.height));
		}

		// The file is a PNG (whatever its name says) of the render texture's size.
		static void AssertPngOf(RenderTexture rt, string file)
		{
			// The first four bytes must match the PNG signature. LoadImage then replaces the 2 by
			// 2 placeholder with the decoded image, whose size must equal the render texture's.
			byte[] bytes = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, file));
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, bytes[..4]);
			Texture2D read = new Texture2D(2, 2);
			Assert.True(read.LoadImage(bytes));
			AssertSize(rt, read);
		}

		[Fact]
		public void WinPictureIsSavedAsPngAndShownBack()
		{
			MainMono mono = Game.Start();
			// SaveWinPictrue returns a texture the size of m_renWin and writes Win.jpg.
			Texture saved = Tools.SaveWinPictrue();
			AssertSize(mono.m_renWin, saved);
			AssertPngOf(mono.m_renWin, "Win.jpg");

			RawImage raw = NewRaw();
			MainManager.Instance.GetWinPictrue(raw);
			// GetWinPictrue fills the RawImage asynchronously from the saved file.
			StepUntil(() => raw.texture != null);
			AssertSize(mono.m_renWin, raw.texture);
		}

		[Fact]
		public void GetPictrueShowsBundledHouseThenSavedFileThenDefault()
		{
			MainMono mono = Game.Start();
			// House 37 is saved first so it has a file to be read from.
			AssertSize(mono.m_renGet, Tools.SavePictrue(37));
			AssertPngOf(mono.m_renGet, "House37.jpg");
			RawImage bundled = NewRaw(), saved = NewRaw(), none = NewRaw();

			Tools.GetPictrue(36, bundled);
			Tools.GetPictrue(37, saved);
			Tools.GetPictrue(38, none);
			// House 36 comes from a bundle and is set in the same call. 37 is read from its file
			// and 38 has none, so it gets the default texture, and both arrive later.
			Assert.Equal("house36", bundled.texture.name);
			StepUntil(() => saved.texture != null && none.texture != null);
			AssertSize(mono.m_renGet, saved.texture);
			Assert.Equal("6666667", none.texture.name);
		}

		[Fact]
		public void NetImagesLoadAtTheirSizeAndTheSdkButtonShows()
		{
			MainMono mono = Game.Start();
			// A 3 by 2 image, so a loaded texture shows by its size where it came from.
			Texture2D image = new Texture2D(3, 2);
			byte[] png = image.EncodeToPNG();
			string file = Path.Combine(Application.persistentDataPath, "net.png");
			File.WriteAllBytes(file, png);
			// Port 0 lets the system pick a free port. The listener is stopped so HttpListener can
			// take that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			using HttpListener http = new HttpListener();
			http.Prefixes.Add(url);
			http.Start();
			Task.Run(async () =>
			{
				try
				{
					while (true)
					{
						HttpListenerContext c = await http.GetContextAsync();
						// Every path gets the same PNG bytes.
						c.Response.OutputStream.Write(png);
						c.Response.Close();
					}
				}
				catch (Exception) { } // stopped
			});

			GameObject go = new GameObject("btnSdk", typeof(RectTransform), typeof(Image), typeof(Button));
			// Starts inactive. CheckSDKButtonCoroutine activates the button once the image
			// arrives, sets its sprite and sizes it to the image, 3 by 2.
			go.SetActive(false);
			MainManager.Instance.CheckSDKButtonCoroutine(go.GetComponent<Button>(), url + "sdk.png");
			RawImage raw = NewRaw();
			// The texture keeps the image's 3 by 2 size whatever size is passed.
			Tools.ReadNetImage2(url + "img.png", new Vector2(1, 1), raw);
			Texture fromFile = null;
			mono.ReadNetImage("file://" + file, t => fromFile = (Texture)t);
			StepUntil(() => go.activeSelf && raw.texture != null && fromFile != null);

			Assert.True(go.activeSelf);
			Assert.Equal(new Vector2(3, 2), ((RectTransform)go.transform).sizeDelta);
			Assert.NotNull(go.GetComponent<Image>().sprite);
			AssertSize(image, raw.texture);
			AssertSize(image, fromFile);
		}

		[Fact]
		public void ShowPictrueNumFillsTheLastSlotsAndHidesTheLeadingOnes()
		{
			Game.Start();
			Transform row = new GameObject("row").transform;
			RawImage[] slots = { NewRaw(row), NewRaw(row), NewRaw(row), NewRaw(row) };

			UIManager.Instance.ShowPictrueNum(row, 1234);
			// The digits are shown by texture name, with one slot a digit and the number
			// right-aligned.
			StepUntil(() => slots[0].texture != null && slots[3].texture?.name == "4");
			UIManager.Instance.ShowPictrueNum(row, 7); // shorter by three: all three leading slots hidden
			StepUntil(() => slots[3].texture?.name == "7");
			// Five digits do not fit four slots, so the call leaves every slot as the previous
			// call left it. The hidden slots still hold 1, 2 and 3.
			UIManager.Instance.ShowPictrueNum(row, 12345); // more digits than slots: left as it was
			Game.Run(0.2f);

			Assert.Equal(new[] { false, false, false, true }, Array.ConvertAll(slots, s => s.gameObject.activeSelf));
			Assert.Equal(new[] { "1", "2", "3", "7" }, Array.ConvertAll(slots, s => s.texture?.name));
			UnityEngine.Object.Destroy(row.gameObject);
		}

		[Fact]
		public void BundledPanelLoadsCentredUnderItsCanvasLevel()
		{
			MainMono mono = Game.Start();
			// The synchronous load goes under the Tips canvas level. The asynchronous one goes
			// under Window, centred at anchored position zero.
			GameObject tips = Tools.ABLoadPanel("Panel/Panel_Picture", panelLevel.Tips);
			GameObject window = null, obj = null;
			Tools.ABLoadPanelAsync("Panel/Panel_Picture", g => window = g, panelLevel.Window);
			// ABLoadObjAsync places the object at the given world position under the given parent.
			Tools.ABLoadObjAsync("Panel/Panel_Picture", new Vector3(1, 2, 3), Quaternion.identity, mono.m_tranEffectGroup, g => obj = g);
			StepUntil(() => window != null && obj != null);

			Assert.Same(mono.m_tranCanvas.Find("Tips"), tips.transform.parent);
			Assert.Same(mono.m_tranCanvas.Find("Window"), window.transform.parent);
			Assert.Equal(Vector2.zero, window.GetComponent<RectTransform>().anchoredPosition);
			Assert.NotNull(window.transform.Find("raw").GetComponent<RawImage>());
			Assert.Same(mono.m_tranEffectGroup, obj.transform.parent);
			Assert.Equal(new Vector3(1, 2, 3), obj.transform.position);
			foreach (GameObject g in new[] { tips, window, obj }) UnityEngine.Object.Destroy(g);
		}

		[Fact]
		public void MissingOrDroppedBundleLoadsNeitherCallBackNorThrow()
		{
			Game.Start();
			int errors = 0, called = 0;
			// Counts only logged exceptions, so errors proves nothing was thrown.
			Application.LogCallback count = (text, stack, type) => errors += type == LogType.Exception ? 1 : 0;
			Application.logMessageReceived += count;
			Tools.ABLoadAnyAsync<Texture>("Num/x", t => called++);
			Tools.ABLoadPanelAsync("Panel/None", g => called++);
			Assert.Null(Tools.ABLoadPanel("Panel/None"));
			// Num/1 is requested and RemoveAtAll drops it while still loading, so its callback
			// must not run either.
			Tools.ABLoadAnyAsync<Texture>("Num/1", t => called++);
			Tools.ABH.RemoveAtAll(); // the load still in flight is no longer wanted
			Game.Run(0.5f);
			Application.logMessageReceived -= count;

			Assert.Equal(0, called);
			Assert.Equal(0, errors);
			// The missing bundle is not recorded as loaded.
			Assert.False(Tools.CheckIsLoad(Tools.GetReadStreamingABPath() + "Num/x"));
		}
	}
}
