using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class LoginChainTests : IDisposable
{
	readonly GameServerStub gameServer = new GameServerStub();
	readonly LormevexServer client;
	readonly List<string> log = new List<string>();

	public LoginChainTests()
	{
		EngineHost.Reset();
		AndroidActivityStub.Reset();
		new GameObject("PandoraManager").AddComponent<PandoraManager>();
		client = new GameObject("LormevexServer").AddComponent<LormevexServer>();
		client._currentServerInfo = new ServerInfo(LormevexServer.SERVER.ALPHA) { URL = gameServer.Start() };
		client.onServerReqComplete += cmd => log.Add(cmd);
		client.onServerReqError += (cmd, msg, code, level) => log.Add(cmd + " error " + code + " level " + level);
		EngineHost.Frame();
	}

	public void Dispose() { gameServer.Stop(); }

	/// <summary>Runs frames (each a little real time, so loopback replies come in) until the log holds <paramref name="entry"/>.</summary>
	void RunUntil(string entry)
	{
		for (int i = 0; i < 2000 && !log.Contains(entry); i++) { EngineHost.Frame(); Thread.Sleep(8); }
		Assert.Contains(entry, log);
	}

	[Fact]
	public void AutoLoginFailsCheckThenLoginLoadsPlayerAndFriendsAndAGameChangesHeartsAndScore()
	{
		client.AutoLogin();
		RunUntil("kakao_loginCekck error 0 level 0");
		client.kakaoLogin();
		RunUntil("INIT");
		Assert.Equal(new[] { "kakao_loginCekck error 0 level 0", "kakao_login", "AUTH", "INIT" }, log.ToArray());
		Assert.Equal("Player", lormevex.GAME_DATA.localUser.nickname);
		Assert.Equal(16, lormevex.GAME_DATA.appFriendDic.Count);
		GameServerStub.User me = gameServer.users["10000000000000000"];
		Assert.Equal(me.life, lormevex.GAME_DATA.life);
		Assert.Equal(me.money, lormevex.GAME_DATA.money);
		Assert.Equal(me.gold, lormevex.GAME_DATA.gold);
		Assert.Equal(me.level, lormevex.GAME_DATA.localUser.level);

		int hearts = lormevex.GAME_DATA.life;
		client.sendStart(new string[0]);
		RunUntil("START");
		Assert.Equal(hearts - 1, lormevex.GAME_DATA.life);
		client.sendFinish(190000, 120, lormevex.GAME_DATA.playcheck);
		RunUntil("FINISH");
		Assert.True(lormevex.PlayResult.FINALSCORE >= 190000);
		Assert.Equal(lormevex.PlayResult.FINALSCORE, lormevex.GAME_DATA.localUser.recentScore);
		Assert.Equal(lormevex.PlayResult.FINALSCORE, me.weekScore);
	}

	/// <summary>Answers every request with one fixed body, and points the client's game URL at itself.</summary>
	string Answer(string body)
	{
		HttpListener fake = new HttpListener();
		int port = new System.Random().Next(20000, 60000);
		fake.Prefixes.Add("http://127.0.0.1:" + port + "/");
		fake.Start();
		new Thread(() =>
		{
			HttpListenerContext ctx = fake.GetContext();
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
			fake.Close();
		}) { IsBackground = true }.Start();
		typeof(LormevexServer).GetField("gameServerURL", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, "http://127.0.0.1:" + port + "/game.php");
		return body;
	}

	[Fact]
	public void ForgedStartReplyIsRejectedWith10002AndChangesNoHearts()
	{
		lormevex.GAME_DATA.life = 3;
		Answer("K022=forged&K012=5&K013=0&K021=&K026=1&K016=999&K027=0");
		client.sendStart(new string[0]);
		RunUntil("START error 10002 level " + lormevex.ErrorMsgString.msgDic[10002].errlevel);
		Assert.Equal(3, lormevex.GAME_DATA.life);
	}

	[Fact]
	public void ErrorCodeReplyReachesTheErrorHandlerWithTheTablesLevel()
	{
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
		Assert.DoesNotContain((byte)'4', i._value);
	}
}
