/*
 * Drives the lobby's friend features through a Host. Each test logs in from the title with
 * Frames.LogIn after seeding the player's server record, clicks objects by path, and runs frames
 * with Until until the loopback reply has been applied. It then checks the scene, the server's
 * user records and the captured error log. The constructor clears the static chat-room and invite
 * flags and sends Console.Error into log, so messenger lines can be asserted; Dispose puts stderr
 * back and stops the server. The last test fills GAME_DATA by hand and checks the ranking message
 * text with no scene loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using lormevex;
using UnityEngine;
using Xunit;

/// <summary>Messages, hearts, invites, rankings and the chat-room ranking from the start as a player reaches them; the
/// popup's texts are set to the confirm types' names (the invite reward's to "{0}:{1}"), the log is read for messenger messages.</summary>
public class FriendsJobTests : IDisposable
{
	/// <summary>
	/// ME is the logged-in player's id, the key of its record in SceneTable.server.users; FRIEND03
	/// is the sender written into the gift code that the chat-room test seeds.
	/// </summary>
	const string ME = "10000000000000000", FRIEND03 = "10000000000000003";
	readonly Host host = new Host(TextWriter.Null);
	/// <summary>
	/// Kept so Dispose can restore the real error stream after the test.
	/// </summary>
	readonly TextWriter stderr = Console.Error;
	/// <summary>
	/// Collects everything written to Console.Error during the test; the messenger and LIFETICK
	/// assertions search this text.
	/// </summary>
	readonly StringWriter log = new StringWriter();
	GameServerStub.User me;

	public FriendsJobTests()
	{
		// Static flags live on between tests in one process, so the chat-room and invite flags are
		// reset here; otherwise a value left by an earlier test would carry into this one.
		AndroidActivityStub.Reset();
		GAME_DATA.isChattingPlus = false;
		GAME_DATA.chatroomId = string.Empty;
		GameData.isSendInviteChatMsg = false;
		// Redirected before any scene loads, so the login's own log lines are captured too.
		Console.SetError(log);
	}

	public void Dispose()
	{
		Console.SetError(stderr);
		// Guarded because a test that ends before any scene has loaded has no server to stop.
		if (SceneTable.server != null) SceneTable.server.Stop();
	}

	void Until(Func<bool> condition) { Frames.Until(host, condition); }

	static List<FriendRankingGrid> Rows(string screen)
	{
		// The true argument includes inactive rows; the "addUserSecretUid" row is dropped, so
		// index 0 is the first real ranking row.
		return GameObject.Find(screen + "/rankingUIGrid").GetComponentsInChildren<FriendRankingGrid>(true).Where(r => r.uid != "addUserSecretUid").ToList();
	}

	/// <summary>Logs in from the title after <paramref name="seed"/> changes the player's server record; the gifts are taken out.</summary>
	void LogIn(Action<GameServerStub.User> seed)
	{
		// The seed runs after Frames.LogIn has written each type's name into commandString, so
		// this overwrite of the EVENT_INVITE slot sticks. The reward popup then reads as count and
		// reward, for example "2:" followed by INVITE_REWARD.
		me = Frames.LogIn(host, u => { seed(u); LobbyMain.instance.errorPopUp.commandString[(int)CONFIRM_TYPE.EVENT_INVITE] = "{0}:{1}"; });
	}

	[Fact]
	public void TheMessageListShowsTheHeartWhoseAcceptRaisesTheHeartsThenNoMessageIsLeft()
	{
		// With three hearts, the accepted one shows as hearts_3, the fourth icon counting from 0,
		// and there is no hearts_4.
		LogIn(u => u.life = 3);
		host.Command("click messageMenuBtn");
		Until(() => GameObject.Find("Message/uiGrid/messageGrid/receiveHeartBtn") != null);
		Assert.Equal("Friend03", Frames.Text("Message/uiGrid/messageGrid/nickNameText"));
		host.Command("click Message/uiGrid/messageGrid/receiveHeartBtn");
		Until(() => GameObject.Find("Message/heartSlot/hearts_3") != null);
		Assert.Equal(4, me.life);
		Assert.Null(GameObject.Find("Message/heartSlot/hearts_4"));
		host.Command("click Message/closeBtn");
		host.Command("click messageMenuBtn");
		// Frames.LogIn removed the GOLD and SYSTEM gifts, so once the heart is taken the reopened
		// list has nothing and shows NOMESSAGE.
		Until(() => Frames.Popup() == "NOMESSAGE");
	}

	[Fact]
	public void AHeartFromARankingRowAsksThePremiumConfirmSendsTheMessageAndStartsTheFriendsTimer()
	{
		LogIn(u => { u.day = DateTime.Now.Date; u.premiumHeartN = 1; u.kakaoMsgN = 5; });
		FriendRankingGrid first = Rows("RankingUIMain")[0];
		// Known formats give the timer a checkable shape: a full hour reads "1h0m", anything under
		// an hour reads "59m" plus the seconds.
		first.dateString = new[] { "{0}h{1}m", "{0}m{1}s" };
		host.Command("click rowPrefab/sendHeartBtn");
		Assert.Equal("PREMIUM_SENDHEART", Frames.Popup());
		host.Command("click ErrorPopUp/confirmBtn");
		Until(() => first.sendHeartDisable.active);
		Assert.False(first.sendHeartBtn.active);
		Assert.Matches(@"^(1h0m|59m\d+s)$", first.heartSendRefreshTime.text);
		// One hour less the few seconds of frames run between the send and this check.
		Assert.InRange(GAME_DATA.getLifeTick(first.uid), 3590, 3600);
		Assert.Contains(SceneTable.server.users[first.uid].msgs, m => m.code.StartsWith("LIFE2:" + ME + ":"));
		// The messenger send is only seen as a line in the captured error log, with the code
		// prefixed by the sender's id.
		Assert.Contains("[messenger] to user " + first.uid + " (LIFE2:" + ME, log.ToString());
		Assert.Contains("Player님이 " + first.nickNameText.text + "님께 하트를 보냈습니다.", log.ToString());

		host.Command("click rowPrefab/sendHeartBtn");
		// The first row's send button is now hidden, so the click reaches the next row's button;
		// its popup is that row's nickname followed by the type name.
		Assert.Equal(Rows("RankingUIMain")[1].nickNameText.text + "SENDHEART", Frames.Popup());
	}

	[Fact]
	public void TheInviteListLeavesOutTheInvitedAndAnInviteSendsTheMessageAndShowsCountAndReward()
	{
		// A friend already in the invited list must not be offered again.
		LogIn(u => u.invited.Add("10000000000000002"));
		int money = me.money;
		host.Command("click inviteFriendMenuBtn");
		Until(() => GameObject.Find("InviteFriend/uiGrid/rowPrefab/inviteFriendBtn") != null);
		List<string> listed = GameObject.Find("InviteFriend/uiGrid").GetComponentsInChildren<FriendGrid>(true).Select(g => g.uid).ToList();
		Assert.DoesNotContain("10000000000000002", listed);
		Assert.Equal(16, listed.Count); // the add-friend row and the 15 not invited
		host.Command("click InviteFriend/uiGrid/rowPrefab/inviteFriendBtn");
		// The question text comes first, then the confirm type's name that Frames.LogIn wrote into
		// commandString.
		Assert.Equal("Friend01님을 초대할까요?INVITE_FRIEND", Frames.Popup());
		host.Command("click ErrorPopUp/confirmBtn");
		// "{0}" is the invite count: the one seeded above plus this one gives 2.
		Until(() => Frames.Popup() == "2:" + GameServerStub.INVITE_REWARD);
		Assert.Contains("[messenger] to user 10000000000000001 (invite): " + lormevex.MsgString.INVITE_DEFAULT.Replace("{from}", "Player").Replace("{to}", "Friend01"), log.ToString());
		host.Command("click ErrorPopUp/confirmBtn");
		// The coin label only rises once the reward popup is confirmed.
		Assert.Equal((money + GameServerStub.INVITE_REWARD).ToString(), Frames.Text("MainTitleBar/cookieText"));
	}

	[Fact]
	public void ANewWeekShowsLastWeeksRankingThenThisWeeksWithTheResetTimerAndLifeTickGivesTheDueHeart()
	{
		// Moving the week back seven days makes this login a new week, which brings the K079 popup
		// and last week's ranking; three hearts leave room for the ticked one.
		LogIn(u => { u.week = u.week.AddDays(-7); u.life = 3; });
		Until(() => Frames.Popup() == SceneTable.server.texts["K079"]);
		host.Command("click ErrorPopUp/confirmBtn");
		List<int> last = Rows("LastWeekRanking").Select(r => SceneTable.server.users[r.uid].lastWeekScore).ToList();
		Assert.Equal(17, last.Count);
		Assert.Equal(last.OrderByDescending(s => s), last);
		// The "###,###,###" format groups digits, for example 1234567 becomes "1,234,567".
		Assert.Equal(string.Format("{0:###,###,###}", last[0]), Rows("LastWeekRanking")[0].scoreText.text);

		host.Command("click LastWeekRanking/startBtn");
		List<int> week = Rows("RankingUIMain").Select(r => SceneTable.server.users[r.uid].weekScore).ToList();
		Assert.Equal(week.OrderByDescending(s => s), week);
		// myRank counts from 1, so the player's list index is shifted by one.
		Assert.Equal(Rows("RankingUIMain").FindIndex(r => r.uid == ME) + 1, GameData.myRank);
		RankingUIMain ranking = SceneStandIn.Get<RankingUIMain>();
		// Formats with a known shape, so the reset label can be matched below.
		ranking.dateString = new[] { "{0}d{1}h", "{0}:{1}:{2}" };
		// Lets a frame run, so the timer label is redrawn with the new formats.
		host.Wait(0.05f);
		// The next Monday at midnight. On a Sunday (0), (0+6)%7 is 6, so 7−6 adds one day; on a
		// Monday, (1+6)%7 is 0, so it adds a full week.
		TimeSpan reset = DateTime.Today.AddDays(7 - ((int)DateTime.Today.DayOfWeek + 6) % 7) - DateTime.Now;
		// The range allows for the seconds of frames that passed since the login.
		Assert.InRange(GAME_DATA.getResetLiftTime() - reset.TotalSeconds, -3, 1);
		Assert.Matches(@"^(\d+d\d+h|\d+:\d+:\d+)$", ranking.resetTime.text);

		// The heart timer shows with a leading space, and its minutes are 8 or 7.
		Assert.Matches(@"^ [78]:\d\d$", Frames.Text("RankingUIMain/heartSlot/lifeTickText"));
		Assert.Null(GameObject.Find("RankingUIMain/heartSlot/hearts_3"));
		// Eight minutes pass on both clocks: the heart is due, LIFETICK brings it and the next one's timer.
		SceneTable.server.clockOffset = TimeSpan.FromSeconds(GameServerStub.LIFE_SECONDS);
		// The client's refresh date goes back by the same span, so both sides agree the heart is
		// due.
		GAME_DATA.lifeTimeRefreshDate -= TimeSpan.FromSeconds(GameServerStub.LIFE_SECONDS);
		Until(() => GAME_DATA.life == 4 && GameObject.Find("RankingUIMain/heartSlot/hearts_3") != null);
		Assert.Contains("LIFETICK complete", log.ToString());
		// After the heart arrives, the next heart's timer restarts in the same shape.
		Until(() => System.Text.RegularExpressions.Regex.IsMatch(Frames.Text("RankingUIMain/heartSlot/lifeTickText"), @"^ [78]:\d\d$"));
	}

	[Fact]
	public void AChatRoomLinkSwitchesToTheRoomsRankingWhichRefreshesGoesToTheRoomAndReturnsToTheNormalGame()
	{
		// The launch link carries chat room 777, which the messenger lines and me.chatroom are
		// later checked against.
		AndroidActivityStub.executeURL = "kakao://exec?chatRoomId=777&clientToken=tok&title=Room";
		// The link's own auto login shows the button early; the player taps it once the title's server check has
		// run its auto login too, since a tap while one runs loses the login's handlers when that one ends.
		LogIn(u =>
		{
			// A gold gift is added back after Frames.LogIn removed the gifts; it gives the
			// RECEIVE_GIFT popup that follows the welcome.
			u.msgs.Add(new GameServerStub.Msg { code = "GOLD50:" + FRIEND03 + ":99", reward = "GOLD:50" });
			// Waits inside the seed, before the login click: two auto-login lines and the private
			// isAutologining flag back at false mean both auto logins have ended.
			Until(() => System.Text.RegularExpressions.Regex.Matches(log.ToString(), "==== AutoLogin|Already AutoLogin").Count == 2 && !(bool)Frames.Field(LormevexServer.instance, "isAutologining"));
		});
		Until(() => Frames.Popup() == SceneTable.server.texts["K088"]);
		Assert.True(GAME_DATA.isChattingPlus);
		Assert.NotNull(GameObject.Find("RankingUIChatMain/sendResultBtn"));
		host.Command("click ErrorPopUp/confirmBtn");
		Assert.Contains("[messenger] to chat room 777 (): " + SceneTable.server.texts["K087"].Replace("{from}", "Player"), log.ToString());
		Assert.Equal("RECEIVE_GIFT", Frames.Popup()); // the welcome goes on to the popups that follow it
		host.Command("click ErrorPopUp/confirmBtn");
		// Confirming the gift lets the login finish, and the room id reaches the server record.
		Until(() => me.chatroom == "777");

		host.Command("click sendResultBtn");
		Assert.Equal(SceneTable.server.texts["K091"], Frames.Popup());
		host.Command("click ErrorPopUp/confirmBtn");
		Assert.Contains("[messenger] to chat room 777 (): " + GameData.GetRankingString(), log.ToString());

		host.Command("back");
		// Back opens the quit confirm and pauses time; cancelling sets timeScale back to 1.
		Assert.Equal(0f, Time.timeScale);
		host.Command("click ErrorPopUp/cancelBtn");
		Assert.Equal(1f, Time.timeScale);

		host.Command("click nomalGameBtn");
		host.Command("click ErrorPopUp/confirmBtn");
		// Leaving chat mode rebuilds the normal lobby, so this waits for both its start button and
		// the message menu.
		Until(() => GameObject.Find("RankingUIMain/startBtn") != null && GameObject.Find("messageMenuBtn") != null);
		Assert.False(GAME_DATA.isChattingPlus);
		Assert.Null(GameObject.Find("RankingUIChatMain"));
	}

	static GameUser User(string id, string nick, int score)
	{
		GameUser u = new GameUser();
		u.userID = id;
		u.f_Nick = nick;
		u.recentScore = score;
		return u;
	}

	[Fact]
	public void TheRankingMessageListsTheRankingBestFirstWithTheCryLastAndTheClosingLineFromTwoOn()
	{
		GAME_DATA.appFriendDic.Clear();
		GAME_DATA.localUser = User(ME, "Me", 0);
		string intro = ChatPlusRankingMsg.INTRO_MSG;
		// The player alone is ranked 1 with score 0 and the marked suffix; with one entry there is
		// no closing line.
		Assert.Equal(intro + "1위 Me 0점(눈물)\n\n\n", GameData.GetRankingString());

		GAME_DATA.appFriendDic["a"] = User("a", "A", 1234567);
		// With two entries the closing LAST_MSG is formatted with the top and bottom nicknames.
		Assert.Equal(intro + "1위 A 1,234,567점\n\n2위 Me 0점(눈물)\n\n\n" + string.Format(ChatPlusRankingMsg.LAST_MSG, "A", "Me"), GameData.GetRankingString());

		GAME_DATA.localUser.recentScore = 500;
		GAME_DATA.appFriendDic["b"] = User("b", "B", 500);
		GAME_DATA.appFriendDic["c"] = User("c", "C", 70);
		// B and the player tie at 500, and B is ranked ahead of the player.
		Assert.Equal(new[] { "a", "b", ME, "c" }, GAME_DATA.getFriendRanking().Select(u => u.userID));
		Assert.Equal(intro + "1위 A 1,234,567점\n\n2위 B 500점\n\n3위 Me 500점\n\n4위 C 70점(눈물)\n\n\n" + string.Format(ChatPlusRankingMsg.LAST_MSG, "A", "C"),
			GameData.GetRankingString());
		// appFriendDic is static, so it is emptied again for the tests that follow.
		GAME_DATA.appFriendDic.Clear();
	}
}
