/*
 * Plays co-op games through the loaded "Game" scene by clicking objects by path and tapping screen
 * points, running frames until the objects or records a step waits for appear. It checks the
 * labels on screen against the GameServerStub records that the scene's server keeps
 * (SceneTable.server) and against the static CoopData, GAME_DATA and PlayResult. The constructor
 * clears the static co-op flags and lists first, so one test cannot leave co-op state behind for
 * the next. Two smaller tests check how CoGameData reads its id and fields and how its countdowns
 * are computed.
 */
using System;
using System.Linq;
using System.Threading;
using lormevex;
using UnityEngine;
using Xunit;

/// <summary>Co-op play ("with friend") from the start as a player reaches it, and the game records it rests on.</summary>
public class CoopJobTests : IDisposable
{
	/// <summary>
	/// The host's text output goes to TextWriter.Null and is thrown away.
	/// </summary>
	readonly Host host = new Host(System.IO.TextWriter.Null);

	public CoopJobTests()
	{
		AndroidActivityStub.Reset();
		GameData.isSendStart = GameData.isWithFriendGame = GameData.isWithFriendGameItemShop = false;
		GameData.isWithFriendResult = GameData.isWithFriendGamePlayed = GameData.isMyCoOpGame = false;
		CoopData.lastCoGameData = null;
		CoopData.reqIDs.Clear();
		CoopData.coGameDataList.Clear();
	}

	/// <summary>
	/// Only a test that loaded the scene has a server to stop.
	/// </summary>
	public void Dispose() { if (SceneTable.server != null) SceneTable.server.Stop(); }

	/// <summary>Runs frames, each with a little real time so loopback replies come in, until <paramref name="done"/>.</summary>
	void Until(Func<bool> done) { Frames.Until(host, done); }

	void Click(string name)
	{
		// GameObject.Find returns only active objects, so this waits until the button is both
		// built and shown.
		Until(() => GameObject.Find(name) != null);
		host.Command("click " + name);
	}

	static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }
	/// <summary>
	/// "###,###,###" groups the digits, so 190000 gives "190,000", and with no "0" placeholder a
	/// score of 0 gives an empty string.
	/// </summary>
	static string Score(int n) { return string.Format("{0:###,###,###}", n); }

	/// <summary>Start from the co-op screen, a touch on every block, then the time run out until <paramref name="resultButton"/> shows.</summary>
	void Play(string resultButton)
	{
		Click("WithFriendResult/startBtn");
		Click("ItemShopMain/startBtn");
		// isOnGame is read by name through Frames.Field, as it is not public.
		Until(() => (bool)Frames.Field(LobbyMain.instance.gameMain, "isOnGame"));
		Assert.Equal(Score(CoopData.lastCoGameData.goalScore), LobbyMain.instance.gameMain.missionScoreText.text);
		for (int i = 0; i < 7; i++)
			for (int j = 0; j < 7; j++) host.Command("tap " + (50 + 90 * j) + " " + (691 - 90 * i));
		host.Wait(64);
		Until(() => GameObject.Find("WithFriendResult/" + resultButton) != null);
		host.Wait(1.5f);
	}

	[Fact]
	public void OwnGameIsPlayedAndOfferedAndAFriendsGameIsAnsweredPlayedAndItsWinSent()
	{
		host.Load("Game");
		GameServerStub server = SceneTable.server;
		GameServerStub.User me = server.users["10000000000000000"];
		me.msgs.Clear();
		// A game that friend 10000000000000002 asked this player to help with, which the stub
		// keeps from the start.
		GameServerStub.CoGame asked = server.coGames.Single(g => g.req == "10000000000000002" && g.fr == me.id);
		Click("kakaoLogInBtn");
		Click("withFriendBtn");
		Until(() => GameObject.Find("WithFriend/resultUIGrid/rowPrefab/helpBtn") != null);
		Assert.Equal("Friend02", Text("WithFriend/resultUIGrid/rowPrefab/nickNameText"));
		// The expiry countdown must be at most COOP_SECONDS and less than a minute below it.
		Assert.InRange(CoopData.coGameDataList.Values.Single().getExpTime(), GameServerStub.COOP_SECONDS - 60, GameServerStub.COOP_SECONDS);

		host.Command("click WithFriend/startBtn");
		host.Command("click ErrorPopUp/confirmBtn");
		// The stub gets a record with this player as the one who asks only once the start has been
		// confirmed.
		Until(() => server.coGames.Any(g => g.req == me.id));
		GameServerStub.CoGame mine = server.coGames.Single(g => g.req == me.id);
		Play("choiceFriendBtn");
		Assert.True(mine.score1 > 0);
		// score1 holds the score of the player who asks, and it must equal this run's final score.
		Assert.Equal(PlayResult.FINALSCORE, mine.score1);
		Assert.Equal(Score(mine.score1), Text("WithFriendResult/totalScore"));
		Assert.Equal(Score(mine.goal), Text("WithFriendResult/destScore"));

		host.Command("click WithFriendResult/choiceFriendBtn");
		host.Command("click ErrorPopUp/confirmBtn");
		Until(() => GameObject.Find("ChoiceCoOpFriend/rankingUIGrid/rowPrefab") != null);
		// The uid of the first row is kept, so the test can check that the invite went to that
		// friend.
		string friend = GameObject.Find("ChoiceCoOpFriend/rankingUIGrid/rowPrefab").GetComponent<ChoiceFriendGrid>().uid;
		host.Command("click ChoiceCoOpFriend/rankingUIGrid/rowPrefab/inviteFriendBtn");
		host.Command("click ErrorPopUp/confirmBtn");
		Until(() => LobbyMain.instance.resultMain.gameObject.active);
		Assert.Equal(friend, mine.fr);

		// The stub sets nextCheer, the time from which the friend may be hurried again.
		mine.nextCheer = DateTime.Now; // the friend may be hurried from now on
		host.Command("click resultBoardCloseBtn");
		Click("withFriendBtn");
		Until(() => CoopData.coGameDataList.Count == 2);
		// Over a second of real time passes, so a whole-second countdown started at nextCheer has
		// gone below zero, which means the friend may be hurried.
		Thread.Sleep(1100);
		Click("WithFriend/resultUIGrid/rowPrefab/requestBtn");
		host.Command("click ErrorPopUp/confirmBtn");
		// Hurrying must push nextCheer about CHEER_SECONDS ahead, with up to 60 s of slack.
		Until(() => mine.nextCheer > DateTime.Now.AddSeconds(GameServerStub.CHEER_SECONDS - 60));

		asked.score1 = asked.goal - 1; // any score of the player's wins
		host.Command("click WithFriend/resultUIGrid/rowPrefab/helpBtn");
		// Status 2 is set by the stub once the player has taken up the friend's game.
		Until(() => asked.status == 2);
		Play("sendResultBtn");
		// The total is the two scores added together. With score1 at goal minus one, any positive
		// score reaches the goal, so the win marks must show.
		Assert.Equal(Score(asked.score1 + asked.score2), Text("WithFriendResult/totalScore"));
		Assert.Equal(Score(asked.goal), Text("WithFriendResult/destScore"));
		Assert.NotNull(GameObject.Find("WithFriendResult/birdSuccess"));
		Assert.True(GameObject.Find("WithFriendResult/confettiParent").transform.childCount > 0);
		int money = me.money;
		host.Command("click WithFriendResult/sendResultBtn");
		host.Command("click ErrorPopUp/confirmBtn");
		// Sending the win must reset the record to status 0 and pay its reward, and the local
		// money must then match the stub's.
		Until(() => asked.status == 0 && GAME_DATA.money == money + asked.reward);
		Assert.Equal(GAME_DATA.money, me.money);
	}

	[Fact]
	public void AGameRecordIsReadFromItsIdAndFields()
	{
		// The id splits at ':' into the one who asks and the friend.
		CoGameData cg = new CoGameData("10000000000000002:10000000000000000:4");
		cg.setData("SCORE1:220000,SCORE2:5,STATUS:2,GOAL:240000,REWARD:300,EXPTIME:60,REQTM:-1");
		Assert.Equal("10000000000000002", cg.reqId);
		Assert.Equal("10000000000000000", cg.fr_ID);
		// SCORE1, SCORE2, STATUS, GOAL and REWARD go to reqScore, fr_Score, status, goalScore and
		// rewardMoney.
		Assert.Equal(new[] { 220000, 5, 2, 240000, 300 }, new[] { cg.reqScore, cg.fr_Score, cg.status, cg.goalScore, cg.rewardMoney });
	}

	[Fact]
	public void CountdownsRunFromTheMomentTheRecordWasRead()
	{
		CoGameData cg = new CoGameData("a:b:1");
		cg.setData("SCORE1:0,SCORE2:0,STATUS:1,GOAL:1,REWARD:0,EXPTIME:60,REQTM:10");
		// Both reference times are moved 15 s back: 60 − 15 gives 45, and 10 − 15 gives −5.
		cg.expTimeDate = cg.reqTimeDate = DateTime.Now.AddSeconds(-15);
		Assert.Equal(45, cg.getExpTime());
		Assert.Equal(-5, cg.getReqTime()); // below 0: the friend may be hurried
		cg.setData("SCORE1:0,SCORE2:0,STATUS:0,GOAL:1,REWARD:0,EXPTIME:0,REQTM:-1");
		// An expiry of 0 seconds reads back as 0.
		Assert.Equal(0, cg.getExpTime());
		Assert.Equal(99999, cg.getReqTime()); // no one to hurry
	}
}
