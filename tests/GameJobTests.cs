/*
 * Plays the puzzle through the Game scene. The constructor loads the scene and takes the player's
 * server record. Play logs in, picks items and starts, then waits for isOnGame. Tests read
 * GameMain's private fields by reflection: Group flood-fills blocksNum on the 7×7 board, Find
 * scans for a cell whose group size passes a test, and Tap turns the cell into screen pixels. The
 * tests then check score, coins, experience and the result, level-up and rank-up screens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class GameJobTests
{
	const string Me = "10000000000000000";
	readonly Host host = new Host(System.IO.TextWriter.Null);
	readonly GameServerStub.User me;

	public GameJobTests()
	{
		AndroidActivityStub.Reset();
		host.Load("Game");
		// Read after Load, so this is the record the loaded scene's server holds.
		me = SceneTable.server.users[Me];
	}

	/// <summary>Runs frames, each with a little real time so loopback replies come in, until <paramref name="done"/>.</summary>
	void Until(Func<bool> done) { Frames.Until(host, done); }

	void Click(string name)
	{
		// Waits for the object to exist first, since a click by name on a missing object would not
		// reach anything.
		Until(() => GameObject.Find(name) != null);
		host.Command("click " + name);
	}

	static int Score(GameMain game) { return (Sint)Frames.Field(game, "score"); }

	/// <summary>Login, the item shop with the given item buttons, start; returns once the blocks have landed.</summary>
	GameMain Play(params string[] items)
	{
		Click("kakaoLogInBtn");
		Click("RankingUIMain/startBtn");
		foreach (string item in items) host.Command("click " + item);
		host.Command("click ItemShopMain/startBtn");
		GameMain game = LobbyMain.instance.gameMain;
		// isOnGame turns true only when the blocks have landed, so taps made after this reach the
		// board.
		Until(() => (bool)Frames.Field(game, "isOnGame"));
		return game;
	}

	/// <summary>The cells of the same colour joined to (row, col).</summary>
	static List<Vector2> Group(GameMain game, int row, int col)
	{
		int[][] board = (int[][])Frames.Field(game, "blocksNum");
		List<Vector2> group = new List<Vector2> { new Vector2(row, col) };
		// The list grows while it is walked, and k goes up to the current count, so cells added
		// this pass are expanded too; an isolated cell gives a group of 1.
		for (int k = 0; k < group.Count; k++)
			foreach (Vector2 d in new[] { new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0) })
			{
				Vector2 n = new Vector2(group[k].x + d.x, group[k].y + d.y);
				// Only in-range neighbours (0 to 6) of the same value as the start cell are taken;
				// Contains stops a cell from being added twice.
				if (n.x >= 0 && n.x < 7 && n.y >= 0 && n.y < 7 && board[(int)n.x][(int)n.y] == board[row][col] && !group.Contains(n)) group.Add(n);
			}
		return group;
	}

	/// <summary>A cell whose group size passes <paramref name="size"/>.</summary>
	static Vector2 Find(GameMain game, Func<int, bool> size)
	{
		for (int i = 0; i < 7; i++)
			for (int j = 0; j < 7; j++)
				if (((int[][])Frames.Field(game, "blocksNum"))[i][j] < 10 && size(Group(game, i, j).Count)) return new Vector2(i, j);
		// Throwing fails the test if the random board has no group that passes the test.
		throw new Exception("no such group on the board");
	}

	/// <summary>A touch on the middle of the block at (row, col): blocks are 90 wide, row 0 hangs from y 736, column 0 starts at x 5.</summary>
	void Tap(Vector2 cell) { host.Command("tap " + (50 + 90 * (int)cell.y) + " " + (691 - 90 * (int)cell.x)); }

	/// <summary>
	/// 64 s covers the 61 s that TimeOverEndsPlay shows are enough to end play, plus margin; then
	/// it waits for the result screen.
	/// </summary>
	void WaitOutTheTime() { host.Wait(64); Until(() => LobbyMain.instance.resultMain.gameObject.active); }

	[Fact]
	public void ItemShopStartTapsTimeOverResultLevelUpAndRankUp()
	{
		me.exp = 595; // ten more to level 4
		me.weekScore = 10;
		SceneTable.server.users["10000000000000012"].weekScore = 11; // the friend just above
		Click("kakaoLogInBtn");
		Click("RankingUIMain/startBtn");
		MainTitleBar bar = LobbyMain.instance.mainTitleBar;
		host.Command("click 1_itemBtn");
		host.Wait(1);
		// Starting from 2000 coins, item 1 costs 500 (1500), deselecting it refunds it (2000), and
		// item 0 costs 300 (1700).
		Assert.Equal("1500", bar.cookieText.text);
		host.Command("click selectedItem_0/1_itemIcon");
		host.Wait(1);
		Assert.Equal("2000", bar.cookieText.text);
		host.Command("click 0_itemBtn");
		host.Wait(1);
		Assert.Equal("1700", bar.cookieText.text);
		host.Command("click ItemShopMain/startBtn");
		GameMain game = LobbyMain.instance.gameMain;
		Until(() => (bool)Frames.Field(game, "isOnGame"));
		Assert.Equal("ITM2", lormevex.GAME_DATA.usingItems);
		Assert.Equal(4, lormevex.GAME_DATA.life);
		Assert.Equal(1700, me.money);
		// 49 is the full 7×7 board.
		Assert.Equal(49, game.blockBoard.GetComponentsInChildren<BlockMain>(true).Length);

		Tap(Find(game, n => n >= 3));
		Assert.True(Score(game) > 0);
		WaitOutTheTime();
		ResultMain result = LobbyMain.instance.resultMain;
		host.Wait(1);
		Assert.Equal(string.Format("{0:###,###,###}", lormevex.PlayResult.FINALSCORE), result.finalScore.text);
		// The final score is the game score plus the bonus.
		Assert.Equal((int)GameData.score + lormevex.PlayResult.BONUSSCORE, lormevex.PlayResult.FINALSCORE);
		Assert.Equal(lormevex.PlayResult.ADDEXP.ToString(), result.finishExp.text);
		Assert.Equal(GameData.finishMoney.ToString(), result.finishCandyCount.text);
		// Coins are the 1700 left after the shop, plus the game's coins, plus the level-up money.
		Assert.Equal(1700 + GameData.finishMoney + lormevex.PlayResult.LVUPMONEY, me.money);

		host.Command("click resultBoardCloseBtn");
		Assert.True(LobbyMain.instance.levelUpPopUp.gameObject.active);
		Assert.Equal(4, lormevex.GAME_DATA.localUser.level);
		LevelUpPopUp levelUp = LobbyMain.instance.levelUpPopUp;
		host.Wait(1); // ShowLevel runs when the 0.5 s cloud tween ends
		Assert.Equal("4", levelUp.levelNumber.GetComponent<UILabel>().text);
		Assert.Equal(lormevex.PlayResult.LVUPGOLD.ToString(), levelUp.goldCount.text);
		host.Command("click LevelUpPopUp/confirmBtn");
		Assert.True(LobbyMain.instance.rankUpPopUp.gameObject.active);
		lormevex.GameUser passed = lormevex.GAME_DATA.getFriendRanking().Find(u => u.f_Nick == LobbyMain.instance.rankUpPopUp.nickName_1.text);
		// The friend passed scored more than the 11 seeded above but no more than the player's new
		// score.
		Assert.InRange(passed.recentScore, 11, lormevex.GAME_DATA.localUser.recentScore);
	}

	[Fact]
	public void AGroupOfThreeOrMoreIsRemovedAndScoredASmallerOneIsNot()
	{
		GameMain game = Play();
		Vector2 small = Find(game, n => n < 3);
		tk2dAnimatedSprite block = ((tk2dAnimatedSprite[][])Frames.Field(game, "blocks"))[(int)small.x][(int)small.y];
		Tap(small);
		Assert.Equal(0, Score(game));
		// A miss leaves the very same sprite object in that cell.
		Assert.Same(block, ((tk2dAnimatedSprite[][])Frames.Field(game, "blocks"))[(int)small.x][(int)small.y]);

		Vector2 cell = Find(game, n => n >= 3 && n <= 10);
		int n = Group(game, (int)cell.x, (int)cell.y).Count;
		block = ((tk2dAnimatedSprite[][])Frames.Field(game, "blocks"))[(int)cell.x][(int)cell.y];
		Tap(cell);
		// For a group of 3, (135 + 0) × 3 = 405; for a group of 5, (135 + 90) × 5 = 1125.
		Assert.Equal((135 + (n - 3) * 45) * n, Score(game));
		Assert.True(block.transform.position.y > 736); // it drops in anew from above the board
		host.Wait(1);
		// After a second the refilled board is back to 49 blocks.
		Assert.Equal(49, game.blockBoard.GetComponentsInChildren<BlockMain>(true).Length);
	}

	[Fact]
	public void TheBombTimerPlacesNoBombOnCellsAFireBallLeftEmpty()
	{
		GameMain game = Play("0_itemBtn");
		int[][] board = (int[][])Frames.Field(game, "blocksNum");
		tk2dAnimatedSprite[][] blocks = (tk2dAnimatedSprite[][])Frames.Field(game, "blocks");
		// Fire-ball mode is forced on, with every cell emptied, so the bomb timer meets a board
		// with no blocks.
		typeof(GameMain).GetField("isFireBallMode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(game, true);
		for (int i = 0; i < 7; i++)
			for (int j = 0; j < 7; j++) { board[i][j] = -1; blocks[i][j] = null; } // cleared, the fire ball still flying
		TextWriter stderr = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try { host.Wait(3); } // the first bomb is due 2 s in
		finally { Console.SetError(stderr); }
		// The bomb timer must run without logging an error and without setting a bomb.
		Assert.DoesNotContain("[error]", log.ToString());
		Assert.False((bool)Frames.Field(game, "isSetBombItem"));
	}

	[Fact]
	public void CoinsAreTenLessOneForEveryFourMisses()
	{
		GameMain game = Play();
		Vector2 small = Find(game, n => n < 3);
		// Four taps on a group of fewer than 3 are four misses; the one real hit afterwards makes
		// the score above zero.
		for (int i = 0; i < 4; i++) Tap(small);
		Tap(Find(game, n => n >= 3));
		WaitOutTheTime();
		// 10 coins less one for the four misses gives 9.
		Assert.Equal(9, (int)GameData.finishMoney);
		Assert.Equal(2000 + 9 + lormevex.PlayResult.LVUPMONEY, me.money);
	}

	[Fact]
	public void TimeOverEndsPlayAndAScoreOfNothingEarnsNoCoins()
	{
		GameMain game = Play();
		host.Wait(61);
		Assert.False((bool)Frames.Field(game, "isOnGame"));
		Assert.True(game.timeOver.gameObject.active);
		// After time over a tap on a real group scores nothing.
		Tap(Find(game, n => n >= 3));
		Assert.Equal(0, Score(game));
		Until(() => LobbyMain.instance.resultMain.gameObject.active);
		Assert.Equal(0, (int)GameData.finishMoney);
		Assert.Equal(0, lormevex.PlayResult.ADDEXP);
		Assert.Equal("", me.skey); // FINISH taken
	}

	[Fact]
	public void WithNoHeartStartOffersTheHeartShop()
	{
		// With no hearts, start opens MoreHeartPopUp instead of the game.
		me.life = 0;
		Click("kakaoLogInBtn");
		Click("RankingUIMain/startBtn");
		host.Command("click ItemShopMain/startBtn");
		Assert.True(LobbyMain.instance.moreHeartPopUp.gameObject.active);
		host.Command("click MoreHeartPopUp/buyHeartBtn");
		Assert.True(LobbyMain.instance.heartShop.gameObject.active);
	}
}
