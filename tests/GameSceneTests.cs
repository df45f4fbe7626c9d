/*
 * Logs in from the title and compares the lobby with the test data. The expected nicknames are
 * parsed from KAKAOTESTDATA's JSON with LitJson; gold, coins, the level digit and the heart icons
 * are compared with the server's record of the player. The server is stopped in finally, so a
 * failed assertion does not leave it running.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

public class GameSceneTests
{
	/// <summary>Runs frames until the condition holds, pausing now and then so loopback replies arrive well inside the game's timeouts.</summary>
	[Fact]
	public void LoginFromTheTitleOpensTheLobbyWithTheServersRankingAndTitleBar()
	{
		AndroidActivityStub.Reset();
		Host host = new Host(System.IO.TextWriter.Null);
		host.Load("Logo");
		try
		{
			Frames.Until(host, () => GameObject.Find("kakaoLogInBtn") != null);
			Assert.Null(GameObject.Find("MainTitleBar"));
			host.Command("click kakaoLogInBtn");
			Frames.Until(host, () => GameObject.Find("MainTitleBar") != null && GameObject.Find("RankingUIMain/rankingUIGrid/rowPrefab") != null);

			LitJson.JsonData friends = LitJson.JsonMapper.ToObject(KAKAOTESTDATA.FRIENDSDATA)["app_friends_info"];
			List<string> expected = new List<string> { LitJson.JsonMapper.ToObject(KAKAOTESTDATA.MYINFO)["nickname"].ToString() };
			for (int i = 0; i < friends.Count; i++)
				expected.Add(friends[i]["friend_nickname"].ToString() != "" ? friends[i]["friend_nickname"].ToString() : friends[i]["nickname"].ToString());
			List<string> shown = new List<string>();
			foreach (Transform row in GameObject.Find("RankingUIMain/rankingUIGrid").transform)
			{
				UILabel nick = row.Find("nickNameText").GetComponent<UILabel>();
				// Only active labels count, so rows that are not shown are left out.
				if (nick.gameObject.active) shown.Add(nick.text);
			}
			// Both lists are sorted because the rows follow ranking order, not the data's order.
			expected.Sort();
			shown.Sort();
			Assert.Equal(expected, shown);

			GameServerStub.User me = SceneTable.server.users[LitJson.JsonMapper.ToObject(KAKAOTESTDATA.MYINFO)["user_id"].ToString()];
			Assert.Equal(me.gold.ToString(), GameObject.Find("MainTitleBar/goldText").GetComponent<UILabel>().text);
			Assert.Equal(me.money.ToString(), GameObject.Find("MainTitleBar/cookieText").GetComponent<UILabel>().text);
			// The sprite frame is the level's last digit, for example level 12 shows frame 2.
			Assert.Equal(me.level % 10, GameObject.Find("levelNumber0").GetComponent<tk2dAnimatedSprite>().GetCurrentFrame());
			int hearts = 0;
			for (int i = 0; i < 5; i++) if (GameObject.Find("RankingUIMain/heartSlot/hearts_" + i) != null) hearts++;
			// At most five icons, hearts_0 to hearts_4, so a life of 7 shows 5.
			Assert.Equal(Math.Min(me.life, 5), hearts);
		}
		finally
		{
			SceneTable.server.Stop();
		}
	}
}
