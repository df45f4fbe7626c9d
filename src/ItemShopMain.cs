/*
 * Runs the pre-game item shop panel, where the player picks items into four slots stored in
 * GameData.buyItemList, with -1 marking an empty slot. Slot 3 is reserved for item 5, and slots 0
 * to 2 take the other items. Show turns the panel on and calls SetUI, which rebuilds prices, level
 * locks and button callbacks; Show then reapplies the saved selection. SetItem, RemoveItem and
 * SetHelp edit the slots and move the title bar's cookie count by each item's price. In a friend
 * game, Update counts GameData.itemShopTime down, and at zero CheckStart checks the cost and
 * hearts before starting the game.
 */
using UnityEngine;
using System.Collections;

public class ItemShopMain : MonoBehaviour {
	
	public LobbyMain lobbyMain;
	public HeartSlot heartSlot;

	public GameObject itemShopCloseBtn;
	public GameObject clockParent;
	public GameObject clock;
	public UILabel time;
	
	public StartBtn startBtn;
	
	public UILabel[] itemPrice;
	
	public UILabel itemHelpText;
	
	public UILabel[] itemLevel;
	public ItemShopSelectedItem[] selectedItem;
	
	public GameObject[] itemBtn;
	public GameObject[] disabledItemBtn;
	public GameObject[] iconCandy;
	
	public RePurchaseSale[] rePurchaseSale;
	
	/// <summary>
	/// Cookie prices used off phone, indexed by item number plus one like the shop price list, so
	/// item 0 reads entry 1.
	/// </summary>
	public int[] itemCookiePrice;
	
	public string[] itemHelp;
	public string defaultHelp;

	/// <summary>
	/// Starts at 5; UpdateGameServerData sets it to the last of the first five ITEMLV fields whose
	/// level the user has not reached.
	/// </summary>
	int levelLimit = 5;

	[HideInInspector]
	public bool isClickStartBtn = false;
	float originX;
	bool isStartTimer;
	int useTimeHeartCount;

	void Awake () {
		originX = gameObject.transform.position.x;
	}

	void Update() {
		CheckTimer();
	}

	/// <summary>
	/// Counts the shared itemShopTime down by frame time and punches the clock when the
	/// whole-second part changes, for example 9.02 to 8.99 turns 9 into 8; at zero it stops and
	/// tries to start, but only while the panel is active.
	/// </summary>
	private void CheckTimer() {
		if (isStartTimer) {
			if (GameData.itemShopTime > 0.0f) {
				GameData.itemShopTime -= Time.deltaTime;
				if (GameData.itemShopOldTime != (int)GameData.itemShopTime) {
					PunchClock();
					GameData.itemShopOldTime = (int)GameData.itemShopTime;
				}
				time.text = GameData.itemShopOldTime.ToString();
				GameData.itemShopOldTime = (int)GameData.itemShopTime;
			}
			else {
				isStartTimer = false;
				if (gameObject.active)
					CheckStart();
			}
		}
	}

	private void CheckStart(){

		// The selected items must be affordable before the waiting popup appears or any heart
		// check runs.
		if(!lobbyMain.itemShopMain.IsCanStart()){
			lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.NOCANDY);
			return;
		}
		lobbyMain.errorPopUp.Waiting(12.0f, true);

		int heartCount = lormevex.GAME_DATA.life;        

        // Counts above 5 are capped at 6, so 9 hearts is recorded as 6.
        if (heartCount > 5) heartCount = 6;
		
		// Only a phone build outside a friend game stops for lack of hearts.
		if(heartCount <= 0 && GameData.IsPhone() && !GameData.isWithFriendGame){
			lobbyMain.SetMoreHeartPopUp();
			return;
		}
        lobbyMain.SendStartGame();

        useTimeHeartCount = heartCount;
		// 아이템-하트 사용     
		enabled = false;
		lobbyMain.gameMain.UseHeart();
		
		enabled = true;
		
		// Off phone, or in test mode, the game starts here directly and the waiting popup is
		// hidden.
		if(!GameData.IsPhone() || GameData.isTest){
			GameData.isWithFriendGameItemShop = false;
			lobbyMain.StartGame();
			lobbyMain.errorPopUp.Hide();
		}
	}

	/// <summary>
	/// Rebuilds the panel on each Show: every slot is emptied and the buttons are rewired, so Show
	/// must reapply buyItemList afterwards.
	/// </summary>
	private void SetUI(){
		
		startBtn.Reset();

		UpdateGameServerData();

		UIEventListener listener = null;

		for (int i=0; i < 6; i++) {
			listener = UIEventListener.Get(itemBtn[i]);
			listener.onClick = SetItem;
			listener = UIEventListener.Get(disabledItemBtn[i]);
			listener.onClick = SetHelp;
			if(GameData.IsPhone()){
				int sale = lormevex.Shop.itemPriceList[i+1].use;				
				rePurchaseSale[i].SetSale(sale);
				
				// Items marked in the shop price list are put into the first empty slot once per
				// session; item 5 always goes to slot 3, the slot kept for it, and no other item does.
				if(!GameData.isApplyPrevPurchaseItem && sale > 0){
					for(int k=0; k<4; k++){
						if(GameData.buyItemList[k] < 0 && (k < 3 || i == 5)){
							if(i == 5) 
								GameData.buyItemList[3] = i;
							else 
								GameData.buyItemList[k] = i;
							break;
						}
					}
				}
			}else{
				rePurchaseSale[i].SetSale(0);
			}
			
			// Each of the six passes empties all four slots, leaving them blank for Show to
			// refill.
			for (int j=0; j < 4; j++) {
				listener = UIEventListener.Get(selectedItem[j].itemIcon[i].gameObject);
				listener.onClick = RemoveItem;
				selectedItem[j].Remove();
			}
			disabledItemBtn[i].SetActiveRecursively(false);


				// ITEMLV is '|'-separated with a level after each field's '@'; item i reads field
				// i+1, so item 0 uses the second field.
				if (lormevex.GAME_DATA.gameOptions.ContainsKey("ITEMLV")) {
					string levelString = lormevex.GAME_DATA.gameOptions["ITEMLV"];
					string lvString = levelString.Split('|')[i+1].Split('@')[1];
					
					if(lormevex.GAME_DATA.localUser.level >= int.Parse(lvString)){
						itemLevel[i].text = string.Empty;
						if(!GameData.IsPhone()){
							itemPrice[i].text = itemCookiePrice[i+1].ToString();
						}else{
							itemPrice[i].text = lormevex.Shop.itemPriceList[i+1].money.ToString();
						}						
					}else{
						// A locked item shows only its required level, with both buttons, price
						// and candy icon hidden.
						itemLevel[i].text = "Lv."+lvString;
						itemBtn[i].SetActiveRecursively(false);
						disabledItemBtn[i].SetActiveRecursively(false);
						itemPrice[i].text = string.Empty;
						iconCandy[i].SetActiveRecursively(false);
					}
				}
		}
		
		itemHelpText.text = defaultHelp;

		//timer
		listener = UIEventListener.Get(itemShopCloseBtn.gameObject);
		listener.onClick = ShowRankingUI;
		
		if(GameData.isWithFriendGame){
			GameData.isWithFriendGameItemShop = true;

			clockParent.SetActiveRecursively(true);
			itemShopCloseBtn.SetActiveRecursively(false);
			isStartTimer = true;
		}else{
			GameData.isWithFriendGameItemShop = false;
			
			clockParent.SetActiveRecursively(false);
			itemShopCloseBtn.SetActiveRecursively(true);
			isStartTimer = false;
		}
		
		GameData.isApplyPrevPurchaseItem = true;
	}

	/// <summary>
	/// Reads fields 0 to 4; with levels 1, 3, 5, 7, 9 and a user at level 4, fields 2 to 4 are
	/// locked and levelLimit ends at 4. SetUI later rewrites these labels from field i+1.
	/// </summary>
	private void UpdateGameServerData(){
		if (lormevex.GAME_DATA.gameOptions.ContainsKey("ITEMLV")) {
			string levelString = lormevex.GAME_DATA.gameOptions["ITEMLV"];
			for(int i=0; i<5; i++){
				string lvString = levelString.Split('|')[i].Split('@')[1];
				if(lormevex.GAME_DATA.localUser.level < int.Parse(lvString)){
					levelLimit = i;
					itemLevel[i].text = "Lv."+lvString;
				}else{
					itemLevel[i].text = string.Empty;
				}
			}
		}
	}

	private void SetItem(GameObject btnObj) {
		// The item number is the first character of the button's string form, which begins with
		// its name.
		int itemNum = int.Parse(btnObj.ToString().Substring(0, 1));
		if(GameData.IsPhone()){
			// Checks this item's price alone against the cookie balance; IsCanStart checks the
			// total.
			if(lormevex.GAME_DATA.money - lormevex.Shop.itemPriceList[itemNum+1].money < 0){
				lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.NOCANDY);
				return;
			}
		}

		SoundManager.instance.Play(lobbyMain.uiSound[0]);

		itemHelpText.text = itemHelp[itemNum];

		bool isCanAdd = true;

		// isCanAdd stays true only when slots 0 to 2 are all filled, and then only item 5, with
		// its own slot 3, may be added.
		for (int i = 0; i < 3; i++) {
			if (GameData.buyItemList[i] == -1)
				isCanAdd = false;
		}

		if (isCanAdd) {
			if (itemNum != 5)
				return;
		}
		
		itemBtn[itemNum].SetActiveRecursively(false);
		disabledItemBtn[itemNum].SetActiveRecursively(true);

		UpdateBuyItemList(itemNum);
				
		if(GameData.IsPhone()){
			lobbyMain.mainTitleBar.UpdateCookie(-lormevex.Shop.itemPriceList[itemNum+1].money);
		}
	}

	private void RemoveItem(GameObject btnObj) {
		SoundManager.instance.Play(lobbyMain.uiSound[0]);

		itemHelpText.text = defaultHelp;

		int itemNum = int.Parse(btnObj.ToString().Substring(0, 1));
		// The slot number is the fourteenth character of the parent's name.
		int slotNum = int.Parse(btnObj.transform.parent.name.Substring(13, 1));

		itemBtn[itemNum].SetActiveRecursively(true);
		disabledItemBtn[itemNum].SetActiveRecursively(false);

		// Item 5 always lives in slot 3, whatever slotNum the slot name gives.
		if (itemNum == 5) {
			GameData.buyItemList[3] = -1;
		} 
		else {
			GameData.buyItemList[slotNum] = -1;
		}
		selectedItem[slotNum].Remove();

		if(GameData.IsPhone()){
			lobbyMain.mainTitleBar.UpdateCookie(lormevex.Shop.itemPriceList[itemNum+1].money);
		}
	}

	/// <summary>
	/// Item 5 is written to slot 3 on each pass; any other item takes the first -1 slot and stops,
	/// and nothing changes if none is free.
	/// </summary>
	private void UpdateBuyItemList(int itemNum) {
		
		for (int i = 0; i < 4; i++) {
			if (itemNum == 5) {
				GameData.buyItemList[3] = 5;
				selectedItem[3].SetItem(itemNum);
			}
			else if (GameData.buyItemList[i] == -1) {
				GameData.buyItemList[i] = itemNum;
				selectedItem[i].SetItem(itemNum);
				return;
			}
		}
	}
	
	private void SetHelp(GameObject btnObj) {
		// Disabled button names start with a number 12 above the item, so a name starting 13 maps
		// to item 1.
		int itemNum = int.Parse(btnObj.ToString().Substring(0, 2)) - 12;
		itemHelpText.text = itemHelp[itemNum];

		if(GameData.IsPhone()){
			lobbyMain.mainTitleBar.UpdateCookie(lormevex.Shop.itemPriceList[itemNum+1].money);
		}
		
		// Clicking a disabled button deselects its item, refunding the shown price and clearing
		// every slot that holds it.
		for (int i = 0; i < 4; i++) {
			if (GameData.buyItemList[i] == itemNum) {
				selectedItem[i].Remove();
				itemBtn[itemNum].SetActiveRecursively(true);
				disabledItemBtn[itemNum].SetActiveRecursively(false);
				GameData.buyItemList[i] = -1;
			}
		}
	}

	public void Show(){
		this.transform.gameObject.SetActiveRecursively(true);
		SetUI();
		heartSlot.UpdateHeart();

		// Charges each saved item to the shown cookie count again, since SetUI emptied the slots.
		for (int i = 0; i < 4; i++) {
			int itemNum = GameData.buyItemList[i];

			if (itemNum != -1) {
				if(GameData.IsPhone()){
					lobbyMain.mainTitleBar.UpdateCookie(-lormevex.Shop.itemPriceList[itemNum+1].money);
				}
				
				if (i == 3) {
					selectedItem[i].SetItem(5);
					itemBtn[5].SetActiveRecursively(false);
					disabledItemBtn[5].SetActiveRecursively(true);
				}
				else {
					selectedItem[i].SetItem(itemNum);
					itemBtn[itemNum].SetActiveRecursively(false);
					disabledItemBtn[itemNum].SetActiveRecursively(true);
				}
			}
		}
	}
	
	public void RefreshSlot(){
		gameObject.SetActiveRecursively(false);
		Show();
	}

	public void Hide(){
		gameObject.SetActiveRecursively(false);
	}

	private void ShowRankingUI(GameObject ob) {

		lobbyMain.ShowRankingUI(ob);
		
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
	}

	/// <summary>
	/// Sums the prices of all selected items; with items 0 and 5 chosen, the cost is price entries
	/// 1 and 6.
	/// </summary>
	public bool IsCanStart(){
		if(!GameData.IsPhone()){
			return true;
		}
		int cost = 0;
		for(int i=0; i<4; i++){
			int itemNo = GameData.buyItemList[i];
			if(itemNo > -1){
				cost += lormevex.Shop.itemPriceList[itemNo + 1].money;
			}
		}
		
		if(lormevex.GAME_DATA.money >= cost){
			return true;
		}
		return false;
	}

	private void PunchClock() {
		Hashtable args = new Hashtable();
		
		args.Add("x", 0.15f);
		args.Add("y", 0.15f);
		args.Add("onCompleteTarget", gameObject);
		args.Add("time", 0.8f);
		
		iTween.PunchScale(clock.gameObject, args);
	}
}
