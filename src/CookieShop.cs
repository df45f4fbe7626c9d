/*
 * Runs the cookie shop panel, where gold is spent on cookies. Awake fills the five rows with
 * placeholder counts and prices and wires every buy, close and coupon button. SetUI must run
 * before a purchase, because it loads Shop.moneyPriceList into itemPriceList, which BuyCookie
 * indexes. On a phone, SetUI then replaces the labels with the live amounts, prices, HOT/SALE
 * marks and discount texts. BuyCookie compares the player's gold with the row price and either
 * reports too little gold or sends the purchase to the server.
 */
using UnityEngine;
using System.Collections.Generic; 

using lormevex;

public class CookieShop : MonoBehaviour {
	public LobbyMain lobbyMain;
	public UILabel[] cookieNum;
	public UILabel[] price;
	public UILabel[] saleRatio;
	public GameObject[] buyBtn; 
	public GameObject closeBtn;	
	public HotSale hotSale;
    public GameObject cuponBtn;
	
	private int buyItemNum;
	
	private List<ItemPrice> itemPriceList;
	
	// Use this for initialization
	void Awake () {
		cookieNum[0].text = "x ";
		cookieNum[1].text = "X 11";
		cookieNum[2].text = "X 23";
		cookieNum[3].text = "X 50";
		cookieNum[4].text = "X 100";
		
        price[0].text = "100";
        price[1].text = "200";
        price[2].text = "350";
        price[3].text = "750";
        price[4].text = "1400";
		
		
		UIEventListener lis = null;
		for(int i = 0; i < 5; i++)
		{
			lis = UIEventListener.Get(buyBtn[i]);
			lis.onClick = BuyCookie;
		}
		
		lis = UIEventListener.Get(closeBtn);
		lis.onClick = CloseCookieShop;
        
        lis = UIEventListener.Get(cuponBtn);
        lis.onClick = OpenCuponUrl;
	}
	
	public void SetUI()
	{
        itemPriceList = Shop.moneyPriceList;
		// Off a phone the labels keep their placeholder texts.
		if(!GameData.IsPhone()) return;
        hotSale.gameObject.SetActiveRecursively(false);
		for(int i = 0 ; i < 5; i++)
		{
            // With this all-# custom format, 1400 shows as "1,400" and 0 shows as an empty string.
            cookieNum[i].text = "x " + string.Format("{0:###,###,###}", itemPriceList[i].amount);
            price[i].text = string.Format("{0:###,###,###}", itemPriceList[i].gold);
			
			// HOT and SALE are checked separately, so each row is matched against both icon
			// strings.
			if(itemPriceList[i].icon == "HOT")
				hotSale.SetHot(i);
            if(itemPriceList[i].icon == "SALE")
				hotSale.SetSale(i);
            
            // Row 0 has no discount label, so rows 1 to 4 write to saleRatio[0] to saleRatio[3];
            // an empty dc leaves that label's earlier text in place.
            if(i > 0 && itemPriceList[i].dc != string.Empty )
                saleRatio[i-1].text = itemPriceList[i].dc;
			
		}	
        // The coupon button is hidden while a friend game is being set up.
        if ( GameData.isWithFriendGame == true )
        {
			cuponBtn.gameObject.SetActiveRecursively(false);	
        }
    }
	private void BuyCookie(GameObject go)
	{
        // The row index is the eighth character of the clicked object's string form, parsed as one
        // digit. It must be 0 to 4 for the price lookups, so a '3' there selects itemPriceList[3].
        buyItemNum = int.Parse( go.ToString().Substring( 7 , 1 ));
        if ( GAME_DATA.gold < itemPriceList[buyItemNum].gold )
        {
			lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.NOGOLD_TO_BUYCANDY);
        }
        else
        {
			lobbyMain.errorPopUp.Waiting(12, true);
			// Balances are snapshotted before the server call, and the price list is reread from
			// Shop just before the row's amount is sent.
			GameData.oldCookie = GAME_DATA.money;
            GameData.oldGold = GAME_DATA.gold;
            itemPriceList = Shop.moneyPriceList;
            LormevexServer.instance.buyCoin(itemPriceList[buyItemNum].amount);
			SoundManager.instance.Play(lobbyMain.uiSound[0]);
        }
	}
	
	private void CloseCookieShop(GameObject go)
	{
		gameObject.SetActiveRecursively(false);
		lobbyMain.SetMainRankingUI();
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
    }
    private void OpenCuponUrl(GameObject go)
	{
        lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.OPEN_CUPONURL);	
    }
}
