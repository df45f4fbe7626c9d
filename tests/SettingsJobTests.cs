/*
 * Tests settings, terms, server notices and events, error handling, the guest game and the scene's
 * effects, each through fresh loads of the Game scene. Start builds a new Host, resets the static
 * state these screens read, loads preferences from a given file, and loads the scene. Click waits
 * for an object before clicking it, and Server always reads the current SceneTable.server, which a
 * new load replaces. Tests seed Server.texts before frames run, so the scene's first server check
 * already sees the notices, versions and events set there.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Settings, terms, notices and events, errors, the guest game and the scene's effects, from the Game scene.</summary>
public class SettingsJobTests
{
	const string Me = "10000000000000000";
	/// <summary>
	/// Replaced on every Start; the sound test starts twice.
	/// </summary>
	Host host;

	/// <summary>
	/// A property, so after a second Start it reads the new scene's server, not the old one.
	/// </summary>
	GameServerStub Server { get { return SceneTable.server; } }

	/// <summary>A fresh start of the Game scene (static state the jobs read reset), preferences kept in <paramref name="prefs"/>.</summary>
	void Start(string prefs = null)
	{
		host = new Host(TextWriter.Null);
		AndroidActivityStub.Reset();
		// Passing the same file to two Starts carries the saved settings from the first run into
		// the second.
		PlayerPrefs.Load(prefs);
		// The sound singleton is cleared so the new scene sets up its own.
		SoundManager.m_instance = null;
		// These static flags would otherwise carry over from an earlier test.
		GameData.isGuestGame = GameData.isTest = GameData.isErrorPopUp = false;
		host.Load("Game");
	}

	void Until(Func<bool> done) { Frames.Until(host, done); }

	void Click(string name)
	{
		Until(() => GameObject.Find(name) != null);
		host.Command("click " + name);
	}

	static bool Shown(string name) { return GameObject.Find(name) != null; }
	static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

	void LogIn()
	{
		Click("kakaoLogInBtn");
		Until(() => Shown("MainTitleBar"));
	}

	[Fact]
	public void SettingsSwitchTheSoundsKeepThemAfterARestartAndLogOutAndWithdraw()
	{
		string prefs = Path.GetTempFileName();
		// GetTempFileName creates the file; deleting it makes the first Start begin with no saved
		// preferences, and the path is reused for the restart.
		File.Delete(prefs);
		Start(prefs);
		LogIn();
		Click("settingMenuBtn");
		// The version label reading "1.0" shows the settings panel has been filled.
		Until(() => Text("Setting/infoText_1") == "1.0");
		Assert.True(GameObject.Find("Setting/musicCheckbox").GetComponent<UICheckbox>().isChecked);
		host.Command("click Setting/musicCheckbox");
		host.Command("click Setting/soundCheckbox");
		Assert.Equal(0f, LobbyMain.instance.lobbyBgm.volume);
		// With sound off, Play reports that nothing was played.
		Assert.False(SoundManager.instance.Play(LobbyMain.instance.uiSound[0]));
		StringWriter opened = new StringWriter();
		TextWriter console = Console.Out;
		// The opened address is written to Console.Out, so the output is captured here and
		// restored in finally.
		Console.SetOut(opened);
		try { host.Command("click Setting/cyronexAgreeBtn"); } finally { Console.SetOut(console); }
		Assert.Contains("[OpenURL] " + lormevex.GAME_DATA.policyURL, opened.ToString());

		// The second Start with the same file must come back muted.
		Start(prefs);
		LogIn();
		Assert.Equal(0f, LobbyMain.instance.lobbyBgm.volume);
		Click("settingMenuBtn");
		Assert.False(GameObject.Find("Setting/musicCheckbox").GetComponent<UICheckbox>().isChecked);
		Assert.False(GameObject.Find("Setting/soundCheckbox").GetComponent<UICheckbox>().isChecked);

		host.Command("click Setting/logOutBtn");
		// Logging out asks for a confirm, after which the title and login button return.
		Click("ErrorPopUp/confirmBtn");
		Until(() => Shown("kakaoLogInBtn") && Shown("MainTitle") && !Shown("MainTitleBar"));

		LogIn();
		Click("settingMenuBtn");
		host.Command("click Setting/withdrawalBtn");
		// Withdrawal asks twice; after both confirms the player's record is gone from the server.
		host.Command("click ErrorPopUp/confirmBtn");
		host.Command("click ErrorPopUp/confirmBtn");
		Until(() => Shown("kakaoLogInBtn") && !Server.users.ContainsKey(Me));
		File.Delete(prefs);
	}

	[Fact]
	public void TermsAreAgreedOnlyWithBothBoxesThenTheLobbyOpens()
	{
		Start();
		// A record that has not agreed makes the login show the terms screen first.
		Server.users[Me].agreed = false;
		Click("kakaoLogInBtn");
		Until(() => Shown("Terms"));
		host.Command("click Terms/checkBox_0");
		// With only one box ticked, the screen stays open and nothing reaches the server.
		host.Wait(0.5f);
		Assert.True(Shown("Terms"));
		Assert.False(Server.users[Me].agreed);
		host.Command("click Terms/checkBox_1");
		Until(() => Server.users[Me].agreed && lormevex.GAME_DATA.isAgreed);
		Assert.True(Shown("RankingUIMain") && !Shown("Terms"));
	}

	[Fact]
	public void NoticesComeInTurnFromTheServerCheckToTheEventPopUp()
	{
		Start();
		// The asserts below tie each key to what it shows: noticemsg before the login, K082's
		// days, K081's images split at "|", K071's update question, K001's text after its "@"
		// fields, and K911's event text.
		Server.texts["noticemsg"] = "1|check tonight";
		Server.texts["K001"] = "0@http://notice.example/@new season";
		Server.texts["K070"] = "1.1";
		Server.texts["K071"] = "update?";
		Server.texts["K080"] = "n7";
		Server.texts["K081"] = "http://cdn.example/bg.png|http://cdn.example/7.png";
		Server.texts["K082"] = "3";
		Server.texts["K910"] = "1";
		Server.texts["K911"] = "0@http://event.example/@invite friends@1";
		Until(() => Shown("ErrorPopUp/errorText") && Text("ErrorPopUp/errorText") == "check tonight");
		host.Command("click ErrorPopUp/confirmBtn");
		Click("kakaoLogInBtn");
		Until(() => Shown("InGameNotice"));
		// The alarm label shows K082's day count.
		Assert.Equal("3", Text("InGameNotice/alarmDay"));
		EventImageDownLoader[] images = GameObject.Find("InGameNotice/panel").GetComponentsInChildren<EventImageDownLoader>(true);
		Assert.Equal(new[] { "http://cdn.example/bg.png", "http://cdn.example/7.png" }, Array.ConvertAll(images, i => i.url));
		host.Command("click InGameNotice/checkBox");
		host.Command("click InGameNotice/cancelBtn");
		// Ticking the box and closing stores a date K082's 3 days from today.
		Assert.Equal(DateTime.Today.AddDays(3), DateTime.Parse(GameData.GetNoticeDate()));
		Assert.Equal("update?", Text("ErrorPopUp/errorText"));
		// Cancelling the update question moves on to the next notice.
		host.Command("click ErrorPopUp/cancelBtn");
		Assert.Equal("new season", Text("ErrorPopUp/errorText"));
		host.Command("click ErrorPopUp/confirmBtn");
		Assert.Equal("invite friends", Text("EventPopUp/eventText"));
		// The event popup offers a cancel button as well.
		Assert.True(Shown("EventPopUp/cancelBtn"));
		host.Command("click EventPopUp/confirmBtn");
		Assert.False(Shown("EventPopUp"));
	}

	[Fact]
	public void AServerDownCheckQuitsOnConfirm()
	{
		Start();
		// With this notice the login button never shows, and confirming asks the engine to quit.
		Server.texts["noticemsg"] = "2|down for repairs";
		Until(() => Shown("ErrorPopUp/errorText") && Text("ErrorPopUp/errorText") == "down for repairs");
		Assert.False(Shown("kakaoLogInBtn"));
		host.Command("click ErrorPopUp/confirmBtn");
		Assert.True(EngineHost.quitRequested);
	}

	[Fact]
	public void TheReviewEventGivesAHeartAndTheStartNoticeScrollsOverTheBoard()
	{
		Start();
		LogIn();
		// The heart popup is opened directly; closing it leads to a confirm that marks the review
		// and gives a heart above MAX_LIFE.
		LobbyMain.instance.SetMoreHeartPopUp();
		host.Command("click MoreHeartPopUp/closeBtn");
		Click("ErrorPopUp/confirmBtn");
		Until(() => Server.users[Me].reviewed && lormevex.GAME_DATA.life == GameServerStub.MAX_LIFE + 1);

		Server.texts["K004"] = "double score weekend";
		Click("RankingUIMain/startBtn");
		host.Command("click ItemShopMain/startBtn");
		GameNotice banner = LobbyMain.instance.gameMain.gameNotice;
		Until(() => banner.gameNotice.text == "double score weekend" && banner.gameObject.active);
		float x = banner.transform.localPosition.x;
		host.Wait(0.5f);
		// Half a second later the banner sits 60 units further left (2 × 30); the precision of 0
		// compares whole numbers.
		Assert.Equal(x - 2 * 30, banner.transform.localPosition.x, 0);
	}

	[Fact]
	public void ServerErrorsAreHandledByLevel()
	{
		Start();
		Server.users[Me].msgs.Clear();
		LogIn();
		// The error handler is called directly, so each level is tried without a request having to
		// fail.
		LormevexServer.ServerRequestError error = LormevexServer.instance.onServerReqError;
		int inits = 0;
		LormevexServer.instance.onServerReqComplete += cmd => { if (cmd == "INIT") inits++; };
		// A level-one error shows nothing.
		error("LIFETICK", "level one", 700, 1);
		Assert.False(Shown("ErrorPopUp"));

		for (int i = 0; i < 3; i++)
		{
			// Each of the first three level-two errors shows no popup and leads to a new INIT,
			// counted by the handler added above.
			error("LIFETICK", "level two", 110, 2);
			Assert.False(Shown("ErrorPopUp"));
			int logins = i + 1;
			Until(() => inits == logins);
		}
		// The fourth level-two error shows its text in a popup with no cancel button.
		error("LIFETICK", "level two", 110, 2);
		Assert.Equal("level two", Text("ErrorPopUp/errorText"));
		Assert.False(Shown("ErrorPopUp/cancelBtn"));

		LobbyMain.instance.errorPopUp.Hide();
		// This text makes the server fail FINISH with code 10001.
		Server.texts["fail.FINISH"] = "ERRCODE=10001";
		error("FINISH", "", 10001, 4);
		Assert.False(Shown("ErrorPopUp"));
		Until(() => Shown("ErrorPopUp/errorText"));
		// The popup that follows carries the message listed for 10001, and confirming returns to
		// the title and then the lobby.
		Assert.Equal(lormevex.ErrorMsgString.msgDic[10001].msg, Text("ErrorPopUp/errorText"));
		host.Command("click ErrorPopUp/confirmBtn");
		Assert.Equal(GAME_STATE.TITLE, GameData.gameState);
		Until(() => Shown("MainTitleBar"));

		// An error that opens while the spinner waits outlasts the spinner's timeout.
		LobbyMain.instance.errorPopUp.Waiting(0.5f, true);
		LobbyMain.instance.errorPopUp.UpdateErrorMsg("LIFETICK", "level three", 3);
		// One second is longer than the spinner's 0.5 s timeout.
		host.Wait(1f);
		Assert.Equal("level three", Text("ErrorPopUp/errorText"));
	}

	[Fact]
	public void OffAndroidTheGuestPlaysFiveGamesADayWithItemsOff()
	{
		// Off Android the guest button leads to the guest game; the platform is set back in
		// finally, along with the static flags and the server.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Start();
		try
		{
			Click("guestLogInBtn");
			Assert.True(Shown("ErrorPopUp/cancelBtn"));
			// The guest count is 5 before the confirm and 4 after, so each guest game uses one.
			Assert.Equal(5, PlayerPrefs.GetInt("GuestGameCount"));
			host.Command("click ErrorPopUp/confirmBtn");
			Assert.Equal(4, PlayerPrefs.GetInt("GuestGameCount"));
			Assert.True(GameData.isGuestGame && GameData.gameState == GAME_STATE.GAME);
			host.Wait(0.2f);
			GameMain game = LobbyMain.instance.gameMain;
			Assert.False(game.pauseBtn.gameObject.active);
			// Looked up as public or private, so each item flag is found either way.
			foreach (string item in new[] { "isOnHintItem", "isOnBombItem", "isOnTimeItem", "isOnColorItem" })
				Assert.False((bool)typeof(GameMain).GetField(item, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(game));

			// With the count at 0, the popup has no cancel and confirming stays on the title.
			PlayerPrefs.SetInt("GuestGameCount", 0);
			LobbyMain.instance.ResetGuestGame();
			Click("guestLogInBtn");
			Assert.False(Shown("ErrorPopUp/cancelBtn"));
			host.Command("click ErrorPopUp/confirmBtn");
			Assert.Equal(GAME_STATE.TITLE, GameData.gameState);
		}
		finally
		{
			Application.platform = RuntimePlatform.Android;
			GameData.isGuestGame = GameData.isTest = false;
			Server.Stop();
		}
	}

	[Fact]
	public void TheScenesEffectsRunAndFriendsPicturesLoadOnceAndStay()
	{
		HttpListener pictures = new HttpListener();
		// Binding to port 0 gets a free port from the system; the probe is stopped so the
		// HttpListener can take that port.
		System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		pictures.Prefixes.Add("http://127.0.0.1:" + port + "/");
		pictures.Start();
		int served = 0;
		// Holds back the answer to "/slow.png" until the test sets it.
		ManualResetEventSlim slow = new ManualResetEventSlim();
		new Thread(() =>
		{
			// Every request is answered with the same fixed 33-byte body.
			byte[] png = new byte[33];
			new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 110, 0, 0, 0, 110 }.CopyTo(png, 0);
			try
			{
				while (true)
				{
					HttpListenerContext c = pictures.GetContext();
					// The count of requests made, read by the test to check that each picture is
					// fetched once.
					served++;
					if (c.Request.Url.AbsolutePath == "/slow.png") slow.Wait(); // answered once the test lets it
					c.Response.OutputStream.Write(png, 0, png.Length);
					c.Response.Close();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
		Start();
		try
		{
			float alpha = GameObject.Find("UpdateColor/star").GetComponent<tk2dSprite>().color.a;
			// The FPS label reaching "60.0" shows that several frames have run.
			Until(() => GameObject.Find("FPS").GetComponent<GUIText>().text == "60.0");
			Assert.NotEqual(alpha, GameObject.Find("UpdateColor/star").GetComponent<tk2dSprite>().color.a);
			Camera viewport = GameObject.Find("UIViewport").GetComponent<Camera>();
			// 560/640 gives a width of 0.875, and 640/960 gives a size of about 0.667.
			Assert.Equal(560f / 640, viewport.rect.width, 3);
			Assert.Equal(640f / 960, viewport.orthographicSize, 3);

			LogIn();
			// Waits until the login's own picture downloads are done, so served counts only this
			// test's requests.
			Until(() => !FaceDownLoadTexture.isStackDownload && FaceDownLoadTexture.downloadStack.Count == 0);
			string url = "http://127.0.0.1:" + port + "/f01.png";
			// Two friends share one address, yet the asserts below expect a single request and the
			// same pooled texture on both rows.
			lormevex.GAME_DATA.appFriendDic["10000000000000001"].image_url = url;
			lormevex.GAME_DATA.appFriendDic["10000000000000002"].image_url = url;
			LobbyMain.instance.rankingUIMain.SetUI();
			Until(() => PhotoPool.instance.getTexture(url) != null);
			host.Wait(0.5f);
			Assert.Equal(1, served);
			foreach (FriendRankingGrid row in GameObject.Find("RankingUIMain/rankingUIGrid").GetComponentsInChildren<FriendRankingGrid>(true))
			{
				UITexture face = row.faceTexture.GetComponent<UITexture>();
				if (row.uid == "10000000000000001" || row.uid == "10000000000000002")
				{
					Assert.True(face.enabled && face.material.mainTexture.width == 110);
					Assert.Same(PhotoPool.instance.getTexture(url), face.material.mainTexture); // one texture, the pool's
				}
				if (row.uid == "10000000000000007") Assert.False(face.enabled);
			}

			// The ranking shown again and the co-op screen shown for two games take the pooled picture, which stays.
			LobbyMain.instance.rankingUIMain.SetUI();
			lormevex.GAME_DATA.localUser.image_url = url;
			Click("withFriendBtn");
			Click("WithFriend/resultUIGrid/rowPrefab/helpBtn");
			Click("WithFriendResult/startBtn");
			Click("withFriendBtn");
			Click("WithFriend/startBtn");
			Click("ErrorPopUp/confirmBtn");
			Until(() => Shown("WithFriendResult/startBtn"));
			UITexture mine = LobbyMain.instance.withFriendResult.myPhoto.GetComponent<UITexture>();
			Assert.True(mine.enabled && mine.material.mainTexture != null);
			Assert.Same(PhotoPool.instance.getTexture(url), mine.material.mainTexture);
			Assert.Equal(1, served);

			// A message row taken away while its picture loads lets the next row's picture load.
			string next = "http://127.0.0.1:" + port + "/f04.png";
			lormevex.GAME_DATA.appFriendDic["10000000000000003"].image_url = "http://127.0.0.1:" + port + "/slow.png";
			lormevex.GAME_DATA.appFriendDic["10000000000000004"].image_url = next;
			Server.users[Me].msgs.Add(new GameServerStub.Msg { code = "LIFE:10000000000000004:98", reward = "LIFE:1" });
			Click("messageMenuBtn");
			// The second request is the slow one, now held by the server thread.
			Until(() => served == 2);
			Click("Message/uiGrid/messageGrid/receiveHeartBtn");
			// Taking the first heart removes the row whose picture is still loading.
			Assert.DoesNotContain(GameObject.Find("Message/uiGrid").GetComponentsInChildren<MessageGrid>(true), g => g.orgMsg.Contains("10000000000000003"));
			slow.Set();
			Until(() => PhotoPool.instance.getTexture(next) != null);
			// The third request is the next row's picture, which loads even though the slow one
			// was left behind.
			Assert.Equal(3, served);
		}
		finally
		{
			pictures.Close();
			Server.Stop();
		}
	}

	[Fact]
	public void NoticeDatesAndVolumeDefaults()
	{
		new Host(TextWriter.Null);
		// No date is stored until UpdateNoticeDate has run.
		Assert.Null(GameData.GetNoticeDate());
		GameData.UpdateNoticeDate(3);
		Assert.Equal(DateTime.Today.AddDays(3), DateTime.Parse(GameData.GetNoticeDate()));
		lormevex.GAME_DATA.imageNoticeId = "n9";
		GameData.UpdateNoticeId();
		Assert.Equal("n9", GameData.GetNoticeId());

		Assert.False(PlayerPrefs.HasKey("BgmVolume"));
		Assert.Equal(1f, GameConfig.GetBgmVolume());
		// Reading the volume with no saved key returns 1 and also stores it.
		Assert.Equal(1f, PlayerPrefs.GetFloat("BgmVolume"));
		GameConfig.EffectOff();
		// EffectOff sets the effect volume to 0.
		Assert.Equal(0f, GameConfig.GetEffectVolume());
	}
}
