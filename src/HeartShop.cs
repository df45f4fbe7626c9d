/*
 * Runs a heart shop panel with five buy slots and a close button. Awake sets default counts and
 * prices and hooks up the buttons. SetUI loads the shop's life price list, and on phones only it
 * rewrites the labels and marks from that list. A buy click maps the button to a slot, checks gold
 * against that slot's price, and then either shows a no-gold popup or sends the purchase.
 */
using UnityEngine;
using lormevex;

public class HeartShop : MonoBehaviour {
	public LobbyMain lobbyMain;
		
	public UILabel[] heartNum , price , saleRatio;
	public GameObject[] buyBtn;
	public GameObject closeBtn;
	public HeartSlot heartSlot;
	public HotSale hotSale;
	int buyItemNum;
	
	System.Collections.Generic.List<lormevex.ItemPrice> itemPriceList ;

	void Awake () {
		heartNum[0].text = "X 5";
		heartNum[1].text = "X 11";
		heartNum[2].text = "X 23";
		heartNum[3].text = "X 50";
		heartNum[4].text = "X 100";
		
		price[0].text = "100";
		price[1].text = "200";
		price[2].text = "350";
		price[3].text = "750";
		price[4].text = "1400";
		
		UIEventListener listener = null;
		for(int i=0; i<5; i++) {
			listener = UIEventListener.Get(buyBtn[i]);
			listener.onClick = BuyHeart;
		}
		listener = UIEventListener.Get(closeBtn);
		listener.onClick = CloseHeartShop;
	}
	
	public void SetUI() {
		itemPriceList = lormevex.Shop.lifePriceList;
		
		if(!GameData.IsPhone()) {
			return;	
		}
		
		hotSale.gameObject.SetActiveRecursively(false);
		
		for(int i=0; i<5; i++) {
			// The format groups thousands, so 1400 shows as 1,400, and a zero prints as empty
			// text.
			heartNum[i].text = "x " + string.Format("{0:###,###,###}", itemPriceList[i].amount);
			price[i].text = string.Format("{0:###,###,###}", itemPriceList[i].gold);
			
			
			//hot , sale 마크
			if(itemPriceList[i].icon == "HOT") {
				hotSale.SetHot(i);
			}
			if(itemPriceList[i].icon == "SALE") {
				hotSale.SetSale(i);
			}
			
			//  할인율 표시 .
			if(i>0 && itemPriceList[i].dc != string.Empty) {
				saleRatio[i-1].text = itemPriceList[i].dc;
			}
		}
	}
			
	void BuyHeart(GameObject go) {
		// The slot index is the single character at position 7 of the button's string form, so
		// that character in each button's name must be a digit from 0 to 4.
		buyItemNum = int.Parse(go.ToString().Substring(7,1));
		
		// itemPriceList is filled by SetUI, on every platform, before any buy click.
		if(lormevex.GAME_DATA.gold < itemPriceList[buyItemNum].gold) {
			lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.NOGOLD_TO_BUYHEART);
		} else {
			lobbyMain.errorPopUp.Waiting(12f, true);
		
			GameData.oldGold = lormevex.GAME_DATA.gold;
		
			itemPriceList = lormevex.Shop.lifePriceList;
			LormevexServer.instance.buyLife(itemPriceList[buyItemNum].amount);
			
			SoundManager.instance.Play(lobbyMain.uiSound[0]);
		}
	}
	
	void CloseHeartShop(GameObject go) {
		// Closing hides the panel and returns the lobby to its ranking view.
		gameObject.SetActiveRecursively(false);
		lobbyMain.SetMainRankingUI();
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
	}

}
