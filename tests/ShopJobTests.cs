/*
 * Drives the game's shop screens end to end through a Host, clicking named UI objects and running
 * frames until popups and title bar texts change, then checking the stub server's record of the
 * player. Each test logs in through LogIn, whose seed edits the server record and captures the
 * starting gold and coins that later sums count from. xUnit builds a new instance for each test,
 * so the constructor resets the Android stub and two GameData flags first, and Dispose stops the
 * scene server afterwards. Prices come from the Shop lists, and paid gold goes through the Android
 * store stub.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using lormevex;
using UnityEngine;
using Xunit;

/// <summary>The shops, from the start as a player reaches them; the popup's texts are set to the confirm types' names so a test can read which one shows.</summary>
public class ShopJobTests : IDisposable
{
	readonly Host host = new Host(TextWriter.Null);
	GameServerStub.User me;
	int gold, money; // the player's at login, before any gift

	public ShopJobTests()
	{
		// Resets the stub and the two flags so no test inherits another's state.
		AndroidActivityStub.Reset();
		GameData.isSendStart = false;
		GameData.isWithFriendGame = false;
	}

	public void Dispose() { SceneTable.server.Stop(); }

	/// <summary>Runs frames until the condition holds, at about 150 a second so a loopback reply comes well inside the game's timeouts.</summary>
	void Until(Func<bool> condition) { Frames.Until(host, condition); }


	/// <summary>Logs in from the title; <paramref name="seed"/> changes the player's server record first (gifts are taken out unless it keeps them).</summary>
	void LogIn(Action<GameServerStub.User> seed, bool keepGifts = false)
	{
		// gold and money are read inside the callback after seed runs, so they include the test's
		// edits; in the no-gold test they are 3 gold.
		me = Frames.LogIn(host, u => { seed(u); gold = u.gold; money = u.money; }, keepGifts);
	}

	[Fact]
	public void WithNoHeartLeftStartOffersTheHeartShopWhereGoldBuysHearts()
	{
		LogIn(u => u.life = 0);
		host.Command("click RankingUIMain/startBtn");
		host.Command("click ItemShopMain/startBtn");
		Until(() => GameObject.Find("MoreHeartPopUp") != null);
		host.Command("click MoreHeartPopUp/buyHeartBtn");
		for (int i = 0; i < 5; i++)
		{
			Assert.Equal("x " + Shop.lifePriceList[i].amount, Frames.Text("HeartShop/heartNum_" + i));
			Assert.Equal(Shop.lifePriceList[i].gold.ToString(), Frames.Text("HeartShop/price_" + i));
		}
		host.Command("click HeartShop/buyBtn_4");
		// Both texts are awaited because the title bar changes only after the server replies; with
		// pack 4 the bar should show gold minus that pack's price.
		Until(() => Frames.Popup() == "BUYHEART_COMPLETE" && Frames.Text("MainTitleBar/goldText") == (gold - Shop.lifePriceList[4].gold).ToString());
		// Life started at 0, so after the buy it equals the pack's amount.
		Assert.Equal(Shop.lifePriceList[4].amount, me.life);
		Assert.Equal(me.life, GAME_DATA.life);
	}

	[Fact]
	public void WithoutEnoughGoldAHeartOfferShowsTheNoGoldPopupAndSendsNothing()
	{
		LogIn(u => u.gold = 3);
		int life = me.life;
		Application.platform = RuntimePlatform.WindowsPlayer; // off a phone the shop keeps its own labels
		host.Command("click RankingUIMain/heartSlot/buyHeartBtn");
		Application.platform = RuntimePlatform.Android;
		host.Command("click HeartShop/buyBtn_2");
		// Nothing is sent here, so there is no reply to wait for; a fixed second lets any stray
		// reply show before the checks.
		host.Wait(1);
		Assert.Equal("NOGOLD_TO_BUYHEART", Frames.Popup());
		Assert.Equal(life, me.life);
		Assert.Equal(3, me.gold);
		Assert.Equal("3", Frames.Text("MainTitleBar/goldText"));
		// Confirming the no-gold popup leads to the gold shop.
		host.Command("click confirmBtn");
		Assert.NotNull(GameObject.Find("GoldShop"));
	}

	[Fact]
	public void TheCoinShopSellsCoinsForGoldAndOpensTheCouponLink()
	{
		LogIn(u => { });
		host.Command("click cookieShopBtn");
		for (int i = 0; i < 5; i++) Assert.Equal(Shop.moneyPriceList[i].gold.ToString(), Frames.Text("CookieShop/price_" + i));
		host.Command("click CookieShop/buyBtn_2");
		Until(() => Frames.Popup() == "BUYCOIN_COMPLETE" && Frames.Text("MainTitleBar/cookieText") == (money + Shop.moneyPriceList[2].amount).ToString());
		Assert.Equal((gold - Shop.moneyPriceList[2].gold).ToString(), Frames.Text("MainTitleBar/goldText"));
		Assert.Equal(money + Shop.moneyPriceList[2].amount, me.money);

		host.Command("click confirmBtn");
		host.Command("click cuponBtn");
		// The coupon link is written to the console, so output is captured here and restored in
		// finally even if the click throws.
		TextWriter console = Console.Out;
		StringWriter opened = new StringWriter();
		Console.SetOut(opened);
		try { host.Command("click confirmBtn"); }
		finally { Console.SetOut(console); }
		// The expected link is server text K075 with each "%3D" turned back into "=".
		Assert.Equal("[OpenURL] " + SceneTable.server.texts["K075"].Replace("%3D", "="), opened.ToString().Trim());
	}

	[Fact]
	public void AGoldPackGoesToTheStoreWhichFailsUnpaidAndWhenPaidTheServerAddsThePack()
	{
		LogIn(u => { });
		host.Command("click goldShopBtn");
		for (int i = 0; i < 5; i++) Assert.Equal("x " + Shop.goldPriceList[i].gold, Frames.Text("GoldShop/goldNum_" + i));
		host.Command("click GoldShop/buyBtn_1");
		Assert.Equal("BUYGOLD", Frames.Popup());
		host.Command("click confirmBtn");
		// The store stub has not been told to pay yet, so this first attempt ends in BUYGOLD_FAIL
		// and gold stays the same.
		Until(() => Frames.Popup() == "BUYGOLD_FAIL");
		host.Wait(1);
		Assert.Equal(gold.ToString(), Frames.Text("MainTitleBar/goldText"));
		Assert.Equal(gold, me.gold);

		host.Command("click confirmBtn");
		string receipt = null;
		// Keeps the signed data and signature joined by "|" so the same receipt can be sent again
		// below.
		PandoraManager.instance.onPurchaseAuth += (kind, signedData, signature) => receipt = signedData + "|" + signature + "|";
		AndroidActivityStub.AnswerPaidForTest();
		host.Command("click GoldShop/buyBtn_1");
		host.Command("click confirmBtn");
		Until(() => Frames.Popup() == "BUYGOLD_COMPLETE" && Frames.Text("MainTitleBar/goldText") == (gold + Shop.goldPriceList[1].gold).ToString());
		Assert.Equal(gold + Shop.goldPriceList[1].gold, me.gold);

		// The same receipt again, as one kept after a lost reply is sent: its one order is already paid.
		host.Command("click confirmBtn");
		LormevexServer.instance.purchaseCheck(receipt);
		// Error 5007's message is expected, and gold must not grow a second time.
		Until(() => Frames.Popup() == ErrorMsgString.msgDic[5007].msg);
		Assert.Equal(gold + Shop.goldPriceList[1].gold, me.gold);
	}

	[Fact]
	public void GiftsReceivedAddToGoldAndCoinsAndAGoldGiftToAFriendTakesFifty()
	{
		// keepGifts keeps the gifts, and the first SYSTEM message is given 10 gold and 100 coins.
		LogIn(u => u.msgs.Find(m => m.code.StartsWith("SYSTEM")).reward = "GOLD:10,MONEY:100", true);
		Until(() => Frames.Popup() == "RECEIVE_GIFT");
		host.Command("click confirmBtn");
		// Another gift brings in 50 gold first; the system gift then brings the total to gold + 60
		// and coins to money + 100.
		Until(() => Frames.Text("MainTitleBar/goldText") == (gold + 50).ToString() && Frames.Popup() == GameData.systemGiftMsg);
		host.Command("click confirmBtn");
		Until(() => Frames.Text("MainTitleBar/goldText") == (gold + 60).ToString() && Frames.Text("MainTitleBar/cookieText") == (money + 100).ToString());

		host.Command("click giftBtn");
		// The gift list should match the sorted app friends without the player.
		List<string> expected = GAME_DATA.getSortedAppFriendList().ConvertAll(u => u.f_Nick);
		expected.Remove(GAME_DATA.localUser.f_Nick);
		List<string> shown = new List<string>();
		GiftGrid first = null;
		foreach (Transform row in GameObject.Find("GiftShop/uiGrid").transform)
		{
			shown.Add(row.GetComponent<GiftGrid>().nickNameText.text);
			first = first ?? row.GetComponent<GiftGrid>();
		}
		Assert.Equal(expected, shown);
		first.inviteFriendBtn.SendMessage("OnClick");
		host.Wait(0.1f);
		Assert.Equal("SENDGIFT", Frames.Popup());
		host.Command("click confirmBtn");
		// Sending costs 50, so gold goes from gold + 60 down to gold + 10.
		Until(() => Frames.Text("MainTitleBar/goldText") == (gold + 10).ToString());
		Assert.Equal(gold + 10, me.gold);
		// The recipient's messages should hold one coded GOLD50 followed by this player's id.
		Assert.Contains(SceneTable.server.users[first.uid].msgs, m => m.code.StartsWith("GOLD50:" + me.id));
	}
}
