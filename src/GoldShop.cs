/*
 * Runs the gold shop, where gold is bought with real money. Awake sets placeholder counts and
 * wires the five buy buttons plus close and coupon. On a phone only, SetUI loads
 * Shop.goldPriceList into the row labels and HOT/SALE marks, then shows fixed won prices over the
 * won background. BuyGold records the chosen row in GameData.buyGoldNum. On iPhone it starts a
 * store purchase straight away; elsewhere it opens the BUYGOLD confirm popup.
 */
using UnityEngine;
using System.Collections.Generic; 

using lormevex;

public class GoldShop : MonoBehaviour {
	public LobbyMain lobbyMain;
	public UILabel[] goldNum;
	public UILabel[] price;
	public UILabel[] saleRatio;
	public GameObject[] buyBtn; 
	public GameObject closeBtn;
	public HotSale hotSale;
    public GameObject wonBg;
    public GameObject dollarBg;
	
    public GameObject cuponBtn;
	
	// Use this for initialization
	void Awake () {
		goldNum[0].text = "X 5";
		goldNum[1].text = "X 11";
		goldNum[2].text = "X 23";
		goldNum[3].text = "X 50";
		goldNum[4].text = "X 100";
		
		UIEventListener lis = null;
		for(int i = 0; i < 5; i++)
		{
			lis = UIEventListener.Get(buyBtn[i]);
			lis.onClick = BuyGold;
		}
		
		lis = UIEventListener.Get(closeBtn);
		lis.onClick = CloseGoldShop;

        lis = UIEventListener.Get(cuponBtn);
        lis.onClick = OpenCuponUrl;
    }
	
	public void SetUI()
	{
		if(!GameData.IsPhone()) return;
        itemPriceList = Shop.goldPriceList;
		hotSale.gameObject.SetActiveRecursively(false);
		for(int i = 0 ; i < 5; i++)
		{
            // Amounts come from the gold field of each price entry; the format prints 5500 as
            // "5,500".
            goldNum[i].text = "x " + string.Format("{0:###,###,###}", itemPriceList[i].gold);
			
			if( itemPriceList[i].icon == "HOT" )
				hotSale.SetHot(i);
            if( itemPriceList[i].icon == "SALE" )
				hotSale.SetSale(i);
			
            if( i > 0 && itemPriceList[i].dc != string.Empty)
                saleRatio[i-1].text = itemPriceList[i].dc;
		}	
        if ( GameData.isWithFriendGame == true )
        {
			cuponBtn.gameObject.SetActiveRecursively(false);	
        }
        wonBg.gameObject.SetActiveRecursively(true);
        dollarBg.gameObject.SetActiveRecursively(false);
            // The displayed prices are fixed strings and are not taken from itemPriceList.
            price[0].text = "1,100";
            price[1].text = "5,500";
            price[2].text = "11,000";
            price[3].text = "29,700";
            price[4].text = "49,500";
    }
	
	private int buyItemNum;
	
	private List<ItemPrice> itemPriceList;
	
	private void BuyGold(GameObject go)
	{
		// The account is sent and oldGold snapshotted before either purchase path, so both paths
		// start from the same recorded balance.
		LormevexServer.instance.sendAccount();
        GameData.oldGold = GAME_DATA.gold;
        // Same row decoding as CookieShop: one digit, the eighth character of the button's string
        // form.
        buyItemNum = int.Parse( go.ToString().Substring( 7 , 1 ));
        GameData.buyGoldNum = buyItemNum;
        if ( Application.platform == RuntimePlatform.IPhonePlayer )
        {
	        lobbyMain.errorPopUp.Waiting(60, true);
            // The product id is built from the row, so row 2 requests "gold_2".
            LormevexServer.instance.buyItem( "gold_" + GameData.buyGoldNum );
        }
        else
        {
            lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.BUYGOLD);	
        }
        SoundManager.instance.Play(lobbyMain.uiSound[0]);
    }
	
	private void CloseGoldShop(GameObject go)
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
