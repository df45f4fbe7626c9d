using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>PandoraManager and LormevexServer on objects in the engine stand-in, with the server stand-in running.</summary>
public class ClientFixture : IDisposable
{
	protected readonly GameServerStub gameServer = new GameServerStub();
	protected readonly LormevexServer client;
	/// <summary>
	/// Tests compare the whole array as well as single entries, so the order in which the two
	/// handlers add entries matters.
	/// </summary>
	protected readonly List<string> log = new List<string>();

	public ClientFixture()
	{
		// Runs before any GameObject is built, since each new GameObject adds itself to
		// EngineHost.objects.
		EngineHost.Reset();
		AndroidActivityStub.Reset();
		// Made before the client; tests reach it only through PandoraManager.instance.
		new GameObject("PandoraManager").AddComponent<PandoraManager>();
		client = new GameObject("LormevexServer").AddComponent<LormevexServer>();
		// The stub's Start gives the base URL it listens on, and that becomes the server the
		// client talks to.
		client._currentServerInfo = new ServerInfo(LormevexServer.SERVER.ALPHA) { URL = gameServer.Start() };
		client.onServerReqComplete += cmd => log.Add(cmd);
		client.onServerReqError += (cmd, msg, code, level) => log.Add(cmd + " error " + code + " level " + level);
		EngineHost.Frame();
	}

	public void Dispose() { gameServer.Stop(); }

	/// <summary>Runs frames (each a little real time, so loopback replies come in) until the log holds <paramref name="entry"/>.</summary>
	protected void RunUntil(string entry)
	{
		// At most 2000 frames with 8 ms sleeps, about 16 s of wall time, then Assert.Contains
		// fails and shows the log.
		for (int i = 0; i < 2000 && !log.Contains(entry); i++) { EngineHost.Frame(); Thread.Sleep(8); }
		Assert.Contains(entry, log);
	}

	protected GameServerStub.User Login()
	{
		client.kakaoLogin();
		// INIT is the last entry of a full login; the first test checks the order "kakao_login",
		// "AUTH", "INIT".
		RunUntil("INIT");
		return gameServer.users["10000000000000000"];
	}

	/// <summary>Answers the next request with one fixed body, and points the client's game URL at itself.</summary>
	protected string Answer(string body)
	{
		HttpListener fake = new HttpListener();
		// Next leaves out its upper bound, so the port is between 20000 and 59999.
		int port = new System.Random().Next(20000, 60000);
		fake.Prefixes.Add("http://127.0.0.1:" + port + "/");
		fake.Start();
		// The thread serves exactly one request and then closes the listener, so each reply needs
		// its own Answer call. It is a background thread, so a GetContext still waiting does not
		// keep the test process alive.
		new Thread(() =>
		{
			HttpListenerContext ctx = fake.GetContext();
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
			fake.Close();
		}) { IsBackground = true }.Start();
		// Called only after fake.Start, so the listener is open before the client can send
		// anything.
		PointAt(port);
		return body;
	}

	/// <summary>Points the client's game URL at a port of this machine.</summary>
	protected void PointAt(int port)
	{
		// Only the private game URL is replaced; the rest of _currentServerInfo stays as the
		// fixture set it.
		typeof(LormevexServer).GetField("gameServerURL", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, "http://127.0.0.1:" + port + "/game.php");
	}
}

public class LoginChainTests : ClientFixture
{
	[Fact]
	public void AutoLoginFailsCheckThenLoginLoadsPlayerAndFriendsAndAGameChangesHeartsAndScore()
	{
		client.AutoLogin();
		// With no messenger login yet, the check ends in code 0 at level 0.
		RunUntil("kakao_loginCekck error 0 level 0");
		GameServerStub.User me = Login();
		Assert.Equal(new[] { "kakao_loginCekck error 0 level 0", "kakao_login", "AUTH", "INIT" }, log.ToArray());
		Assert.Equal("Player", lormevex.GAME_DATA.localUser.nickname);
		Assert.Equal(16, lormevex.GAME_DATA.appFriendDic.Count);
		Assert.Equal(me.life, lormevex.GAME_DATA.life);
		Assert.Equal(me.money, lormevex.GAME_DATA.money);
		Assert.Equal(me.gold, lormevex.GAME_DATA.gold);
		Assert.Equal(me.level, lormevex.GAME_DATA.localUser.level);

		int hearts = lormevex.GAME_DATA.life;
		// An empty item list; the only change expected is one heart fewer.
		client.sendStart(new string[0]);
		RunUntil("START");
		Assert.Equal(hearts - 1, lormevex.GAME_DATA.life);
		client.sendFinish(190000, 120, lormevex.GAME_DATA.playcheck);
		RunUntil("FINISH");
		// The final score may be above the 190000 that was sent, so only a lower bound is checked.
		// That same number must then be the local recent score and the stub's weekly score.
		Assert.True(lormevex.PlayResult.FINALSCORE >= 190000);
		Assert.Equal(lormevex.PlayResult.FINALSCORE, lormevex.GAME_DATA.localUser.recentScore);
		Assert.Equal(lormevex.PlayResult.FINALSCORE, me.weekScore);
	}

	[Fact]
	public void AutoLoginWhoseProfileRequestFailsWithNothingKeptEndsAsAFailedCheckAndALaterAutoLoginLogsIn()
	{
		PandoraManager.instance.kakaoLogin();
		EngineHost.Frame();
		client.AutoLogin();
		PandoraManager.instance.kakaoLogout(); // the messenger signs out before it answers the profile request
		RunUntil("kakao_loginCekck error 0 level 0");
		// The first kakaoLogin logs "kakao_login", and the failed profile request ends the
		// auto-login as a failed check and not as an error of its own.
		Assert.Equal(new[] { "kakao_login", "kakao_loginCekck error 0 level 0" }, log.ToArray());
		PandoraManager.instance.kakaoLogin();
		EngineHost.Frame();
		client.AutoLogin();
		// Reaching INIT shows the failed attempt left nothing behind that blocks a second
		// auto-login.
		RunUntil("INIT");
	}

	[Fact]
	public void InviteWhoseReplyHasNoRewardsCompletesWithNone()
	{
		Login();
		// K064, left empty, is the case under test. The test expects invitedCount to become 1 and
		// no rewards.
		Answer("K063=1&K064=&K012=5&K013=0&K016=100&K062=DEFAULT");
		client.inviteFriend("10000000000000001");
		RunUntil("INVITEFRIEND");
		Assert.Equal(1, lormevex.GAME_DATA.invitedCount);
		Assert.Empty(lormevex.GAME_DATA.invitedReward);
	}

	[Fact]
	public void ForgedStartReplyIsRejectedWith10002AndChangesNoHearts()
	{
		lormevex.GAME_DATA.life = 3;
		// K012=5 would set the hearts to 5 if it were read (the LIFETICK test shows K012=4 giving
		// 4), so a life of 3 at the end shows the whole reply was dropped.
		Answer("K022=forged&K012=5&K013=0&K021=&K026=1&K016=999&K027=0");
		client.sendStart(new string[0]);
		// The level is read from ErrorMsgString.msgDic, so the test follows the table and does not
		// repeat its number.
		RunUntil("START error 10002 level " + lormevex.ErrorMsgString.msgDic[10002].errlevel);
		Assert.Equal(3, lormevex.GAME_DATA.life);
	}

	[Fact]
	public void ErrorCodeReplyReachesTheErrorHandlerWithTheTablesLevel()
	{
		// The client must look code 104 up in its error table and report level 3.
		Answer("ERRCODE=104");
		client.checkLifeTick();
		RunUntil("LIFETICK error 104 level 3");
	}

	[Fact]
	public void SecuredValuesKeepTheirNumbersThroughArithmetic()
	{
		Sint i = 41;
		i++;
		Sfloat f = 1.5f;
		Assert.Equal(42, (int)i);
		Assert.Equal("42", i.ToString());
		Assert.Equal(1.5f, (float)f);
		// The raw bytes of the value that holds 42 must not contain the character '4'.
		Assert.DoesNotContain((byte)'4', i._value);
	}
}

/// <summary>The lobby's commands that the old client lacked: each reply must reach GAME_DATA or CoopData.</summary>
public class ServerCommandTests : ClientFixture
{
	const string Friend = "10000000000000001";

	[Fact]
	public void GoldGiftsMoveGoldBetweenPlayers()
	{
		Login();
		int gold = lormevex.GAME_DATA.gold;
		// The first gold gift from the login; accepting it must add exactly 50.
		lormevex.MsgData gift = lormevex.GAME_DATA.goldGiftMsgList[0];
		client.acceptGift(gift.orgMsg);
		RunUntil("ACCEPTGOLD");
		Assert.Equal(gold + 50, lormevex.GAME_DATA.gold);
		client.sendGift(Friend, 50);
		RunUntil("GIFTGOLDTO");
		// Sending 50 to Friend brings the gold back to its value before the gift, and the stub
		// must keep a message for Friend whose code starts with "GOLD50:".
		Assert.Equal(gold, lormevex.GAME_DATA.gold);
		Assert.Contains(gameServer.users[Friend].msgs, m => m.code.StartsWith("GOLD50:"));
	}

	[Fact]
	public void CoGameIsCreatedAskedForAndListed()
	{
		Login();
		client.createCoGame();
		RunUntil("COGAMECREATE");
		client.reqCoGame(Friend);
		RunUntil("COGAMEREQUEST");
		// The id is read after the request, from the record that the request's reply leaves in
		// lastCoGameData.
		string id = lormevex.CoopData.lastCoGameData.gameID;
		client.getCoGameList();
		RunUntil("COGAMELIST");
		Assert.True(lormevex.CoopData.coGameDataList.ContainsKey(id));
		Assert.Contains(Friend, lormevex.CoopData.reqIDs);
	}

	[Fact]
	public void AgreeingSetsTheFlagAndWithdrawalRemovesThePlayer()
	{
		GameServerStub.User me = Login();
		// Cleared first, so only the AGREE reply can set it back to true.
		lormevex.GAME_DATA.isAgreed = false;
		client.sendAgree();
		RunUntil("AGREE");
		Assert.True(lormevex.GAME_DATA.isAgreed);
		client.unregister();
		RunUntil("REMOVEDATA");
		Assert.False(gameServer.users.ContainsKey(me.id));
	}

	[Fact]
	public void ACommandWithNoReplyTimesOutAtTheConfiguredTime()
	{
		// Port 0 lets the system choose a free port, which LocalEndpoint then reports. Connections
		// are accepted by the backlog, but nothing is ever read or written.
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0); // takes the request and never answers
		silent.Start();
		PointAt(((IPEndPoint)silent.LocalEndpoint).Port);
		float start = Time.time;
		client.sendAgree();
		// Up to 660 frames with no sleep; the loop stops at the first log entry. The timeout must
		// come as code 10001 at level 4 after 10 to 11 seconds of game time.
		for (int i = 0; i < 11 * 60 && log.Count == 0; i++) EngineHost.Frame();
		silent.Stop();
		Assert.Equal(new[] { "AGREE error 10001 level 4" }, log.ToArray());
		Assert.InRange(Time.time - start, 10f, 11f);
	}

	[Fact]
	public void RepliesWithATrailingSeparatorAreRead()
	{
		lormevex.GAME_DATA.isAgreed = false;
		// The trailing "&" leaves an empty last field, which the reply parsing must skip.
		Answer("K073=Y&");
		client.sendAgree();
		RunUntil("AGREE");
		Assert.True(lormevex.GAME_DATA.isAgreed);
		lormevex.GAME_DATA.life = 0;
		Answer("K012=4&K013=0&");
		client.checkLifeTick();
		RunUntil("LIFETICK");
		Assert.Equal(4, lormevex.GAME_DATA.life);
	}

	[Fact]
	public void ChatRoomRefreshReloadsTheFriendRanking()
	{
		Login();
		// Cleared so the refresh alone has to bring the count back to 16.
		lormevex.GAME_DATA.appFriendDic.Clear();
		client.sendChatroomRefresh();
		RunUntil("CHATROOMREFRESH");
		Assert.Equal(16, lormevex.GAME_DATA.appFriendDic.Count);
	}
}
