/*
 * Runs the lobby as a scene singleton. It switches which menu panel is visible, reacts to server
 * and login replies, and decides which popup appears after login. Awake registers the instance,
 * clears the four chosen-item slots, wires the bottom-menu clicks and reads the volume settings.
 * On a phone, ServerCheck then subscribes to the server and purchase managers and starts a server
 * check, which leads to auto login and the "INIT" reply. Most screen methods call HideAllMenu, set
 * GameData.gameState and show their own panel, keeping that state and the visible panel in step;
 * shared state lives in the static GameData and lormevex.GAME_DATA.
 */
using UnityEngine;
using System.Collections.Generic;

using lormevex;

public class LobbyMain : MonoBehaviour {
	/// <summary>
	/// Set in Awake; reading instance before that logs an error and returns null.
	/// </summary>
	private static LobbyMain _instance = null;
	
	public static LobbyMain instance {
		get {
			if (_instance == null) {
				Debug.LogError("LobbyMain is not instance");
			}
			
			return _instance;
		}
	}
	
	
	public AudioSource lobbyBgm;
	public GameObject blackScreen;
	public MainTitle mainTitle;
	
	public GameObject kakaoLogInBtn;
	public GameObject guestLogInBtn;
	
	public GameMain gameMain;
	public RankingUIMain rankingUIMain;
	public RankingUIChatMain rankingUIChatMain;
	public ItemShopMain itemShopMain;
	public MainTitleBar mainTitleBar;
	public ResultMain resultMain;
	public MoreHeartPopUp moreHeartPopUp;
	public HeartShop heartShop;
	public CookieShop cookieShop;
	public GoldShop goldShop;
	public GiftShop giftShop;
	public Setting setting;
	public InviteFriend inviteFriend;
	public LevelUpPopUp levelUpPopUp;
	public RankUpPopUp rankUpPopUp;
	public Message message;
	public ErrorPopUp errorPopUp;
	public EventPopUp eventPopUp;
	public LastWeekRanking lastWeekRanking;
	public WithFriend withFriend;
	public WithFriendResult withFriendResult;
	public ChoiceCoOpFriend choiceCoOpFriend;
	public Terms terms;
	public InGameNotice inGameNotice;
	
	public GameObject bg;
	public GameObject gameUI;
	public GameObject resultBoard;
	public GameObject blockBoard;
	public GameObject bottomMenu;
	public GameObject withFriendBtn;
	public GameObject giftBtn;
	public GameObject eventBtn;
	public GameObject nomalGameBtn;
	public GameObject inviteFriendMenuBtn;
	public GameObject settingMenuBtn;
	public GameObject messageMenuBtn;
	public GameObject messageDot;
	public GameObject countResult;
	public UILabel messageCount;
	public UILabel withPlayDotCount;
	
	public string loadingText;
	public string[] connectionString;
	public string[] chattingRankingString;
	
	public AudioSource[] uiSound;
	
	private Sint totalTouchCount = 0;
	private Sint autoTouchCount = 0;
	
	private float rankingOriginX = 0;
	/// <summary>
	/// Counts auto-login retries after level-2 server errors: values 0, 1 and 2 schedule a retry,
	/// and at 3 the error popup is shown and the count goes back to 0.
	/// </summary>
	private int tryAutoLogInCount = 0;
	/// <summary>
	/// Allows one automatic resend of a finish request after error 10001. The resend sets it to 1,
	/// and START or COGAMESTART replies set it back to 0, so each game gets at most one resend.
	/// </summary>
	private int REQUEST_TIMEOUT_COUNT = 0;
	
	private Vector3 touchPoint;
	
	private Vector3 giftBtnPosition;
	
	/// <summary>
	/// Makes CheckEvent open the event popup on its own only once for the life of this component.
	/// </summary>
	private bool isShowFirstEventPopUp;
	
	/// <summary>
	/// Receipts fetched by CheckGift on phones; CheckPurchase sends the first one and removes it,
	/// so repeated calls work through the list one receipt at a time.
	/// </summary>
	private List<string>PurchasedList;
	
	/// <summary>
	/// Keys that getExecInfo accepts as the start of a parameter; an '&amp;' followed by anything
	/// else is kept inside the previous value.
	/// </summary>
	string[] executURLKind = new string[]{"chatRoomId","clientToken","title","state","userNames"};
	
	void Awake() {
		
		// Stops the device screen from dimming or sleeping while the app runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// Set before anything else here can reach instance through the static property.
		_instance = this;
		
		rankingOriginX = rankingUIMain.gameObject.transform.position.x;
		
		// -1 marks an empty item slot. SendStartGame skips -1 entries, so with all four cleared a
		// start request carries no items.
		GameData.buyItemList[0] = -1;
		GameData.buyItemList[1] = -1;
		GameData.buyItemList[2] = -1;
		GameData.buyItemList[3] = -1;
		
		giftBtnPosition = giftBtn.transform.position;
		
		// Each handler receives the clicked GameObject. Several handlers are also called in code
		// with null, and SetEvent treats null as an automatic opening rather than a click.
		UIEventListener.Get(giftBtn).onClick = SetGift;
		UIEventListener.Get(withFriendBtn).onClick = ReSetWithFriend;
		UIEventListener.Get(eventBtn).onClick = SetEvent;
		UIEventListener.Get(nomalGameBtn).onClick = goNomalGame;
		UIEventListener.Get(settingMenuBtn).onClick = SetSetting;
		UIEventListener.Get(inviteFriendMenuBtn).onClick = SetInviteFriendLoad;
		UIEventListener.Get(messageMenuBtn).onClick = CheckMessage;
		UIEventListener.Get(guestLogInBtn).onClick = CheckGuestGameCount;
		
		float bgmV = GameConfig.GetBgmVolume();
		float effectV = GameConfig.GetEffectVolume();
		
		// Any stored volume under 1 turns the sound off. A missing key counts as full volume, so a
		// first launch starts with the sound on.
		if( bgmV < 1 ) {
			GameData.isMusicOn = false;
		}
		else {
			GameData.isMusicOn = true;
		}
		
		if( effectV < 1 ) {
			GameData.isSoundOn = false;
		}
		else {
			GameData.isSoundOn = true;
		}
		
		SetUI();
	}
	
	void Update() {
		// Guest games ignore the back key entirely.
		if( GameData.isGuestGame ) {
			return;
		}
		
		// On Android, Unity reports the hardware back button as Escape.
		if( Input.GetKeyDown(KeyCode.Escape) ) {
			// While a finish request is being sent, back does nothing, so neither a pause nor a
			// quit prompt can start during the send.
			if( GameData.isSendFinish ) {
				return;
			}
			
			// During play with no error popup showing, back pauses the game. On any other screen
			// it asks to confirm quitting, with a separate prompt in chat-room mode. With an error
			// popup up, nothing happens.
			if( GameData.gameState == GAME_STATE.GAME && !GameData.isErrorPopUp ) {
				GameData.SoundOff();
				gameMain.PauseGame(null);
				// Combo sound 17 is stopped together with the pause.
				SoundManager.instance.Stop(gameMain.blockComboSound[17]);
			}
			else {
				if( !GameData.isErrorPopUp ) {
					if( lormevex.GAME_DATA.isChattingPlus ) {
						errorPopUp.UpdateConfirm(CONFIRM_TYPE.CHATTING_PLUS_QUIT);
					}
					else {
						errorPopUp.UpdateConfirm(CONFIRM_TYPE.QUIT);
					}
				}
			}
		}
	}
	
	
	void OnApplicationPause(bool pause) {
		// Runs on every resume, even in guest or editor runs, so a launch link that brought the
		// app forward is read again through KakaoReqComplete. The rest applies only to non-guest
		// sessions on a phone.
		if( !pause ) {
			PandoraManager.instance.kakaoGetExecuteStr();
		}
		if( !GameData.IsPhone() || GameData.isGuestGame ) {
			return;
		}
		
		if( pause ) {
			// Going to the background during play pauses the game just as the back key does.
			if( GameData.gameState == GAME_STATE.GAME && !GameData.isErrorPopUp ) {
				GameData.SoundOff();
				gameMain.PauseGame(null);
				SoundManager.instance.Stop(gameMain.blockComboSound[17]);
			}
		}
		else if( GameData.isOpenCuponUrl ) {
			// The flag is cleared before the login call, so a single return from the page causes
			// only one fresh auto login.
			GameData.isOpenCuponUrl = false;
			TryAutoLogIn();
		}
	}
	
	/// <summary>
	/// Splits the query on '&amp;' only where the text after the '&amp;' starts with a known key.
	/// Example: "&amp;chatRoomId=7&amp;title=a&amp;b&amp;state=x" gives "chatRoomId=7",
	/// "title=a&amp;b" and "state=x", because "b&amp;state..." does not start with a key. The input
	/// must begin with '&amp;'; KakaoReqComplete adds it.
	/// </summary>
	private string[] getExecInfo(char c, string orgStr) {
		
		int start=0;
		int end=0;
		int count = 0;
		var ret = new List<string>();
		while(start!=-1){
			count++;
			// Caps the total loop passes at 1000. Reaching the cap returns null, which the caller
			// treats as nothing to read.
			if(count>1000){
				return null;
			}
			start = orgStr.IndexOf(c, start);
			if(checkExeURL(orgStr.Substring(start+1))){
				end = start+1;
				while(end!=-1){
					count++;
					if(count>1000){
						return null;
					}
					end = orgStr.IndexOf(c, end);
					// No further '&' means the current value runs to the end of the string; the
					// list is returned at once.
					if(end==-1){
						ret.Add(orgStr.Substring(start+1));
						return ret.ToArray();
					}
					if(checkExeURL(orgStr.Substring(end+1))){
						ret.Add(orgStr.Substring(start+1,end-start-1));
						// The next pair starts at this '&'. Setting end to -1 leaves the inner
						// loop, and the outer IndexOf finds this same '&' again.
						start = end;
						end = -1;
					}
					else{
						// An '&' not followed by a known key stays inside the value, and the
						// search goes on past it.
						end++;
					}
				}
			}else{
				start++;
			}
		}
		
		return ret.ToArray();
	}
	
	/// <summary>
	/// Prefix match only, so "titleX=1" also counts as a "title" parameter. An empty string matches
	/// no key and returns false.
	/// </summary>
	private bool checkExeURL(string str){
		foreach(string s in executURLKind){
			if(str.StartsWith(s)){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Reads the launch URL after a launch-string request. It takes the text after the first '?',
	/// splits it into key=value pairs and, if it names a chat room without a state key, switches
	/// into chat-room mode.
	/// </summary>
	private void KakaoReqComplete(PandoraManager.KakaoRequest req) {
		if( req == PandoraManager.KakaoRequest.EXECURL ) {
			Debug.Log("KAKAO EXECURL");
			if( PandoraManager.instance.kakaoExecuteURL == null ) {
				return;
			}
			string execInfo = PandoraManager.instance.kakaoExecuteURL;
			
			// Without '?' there is no query to read.
			if(execInfo.IndexOf('?')==-1) {
				return;
			}
			
			if( execInfo != string.Empty && execInfo != "null" && execInfo != null && execInfo != "(null)" ) {
				string orgStr = execInfo.Substring(execInfo.IndexOf('?')+1);
				
				Dictionary<string,string> dic = new Dictionary<string, string>();
				
				// The leading '&' lets getExecInfo find the first parameter the same way as the
				// others.
				var strs = getExecInfo('&', "&"+orgStr);
				if(strs==null){
					return;
				}
				foreach(string s in strs){
					// The value is the text between the first and second '=', so "title=a=b"
					// stores "a".
					var info = s.Split(new char[]{'='});
					
					// For a repeated key the last value wins.
					if(dic.ContainsKey(info[0])) {
						dic[info[0]] = info[1];
					}
					else {
						dic.Add(info[0], info[1]);
					}
				}
				
				if( !dic.ContainsKey("state") && dic.ContainsKey("chatRoomId") ) {
					GAME_DATA.isChattingPlus = true;
					
					Debug.Log("is Chatting Plus!!");
					
					// Only a different room resets the session; relaunching into the same room
					// changes nothing. TryGetValue stores null for a token or title that is
					// missing.
					if( lormevex.GAME_DATA.chatroomId != dic["chatRoomId"] ) {
						lormevex.GAME_DATA.chatroomId = dic["chatRoomId"];
						dic.TryGetValue("clientToken",out GAME_DATA.chatroomToken);
						dic.TryGetValue("title",out GAME_DATA.chatRoomTitle);
						
						// Returning to the title first means the "INIT" reply after AutoLogin
						// rebuilds the lobby for the new room.
						SetTitleUI();
						
						LormevexServer.instance.AutoLogin();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Ignores its argument, which is there to match the click-handler signature.
	/// </summary>
	public void ShowRankingUI( GameObject go ) {
		SetMainRankingUI();
	}
	
	/// <summary>
	/// On a phone outside test mode it shows the title and, through Invoke, plays the bell after
	/// 1.5 s and starts the server check after 2 s. Elsewhere it goes straight to the ranking
	/// screen with lobby music and 5 lives.
	/// </summary>
	private void SetUI() {
		if( GameData.IsPhone() && !GameData.isTest ) {
			SetTitleUI();
			
			SoundManager.instance.Play(gameMain.voiceSound[6]);
			
			// Invoke finds the method by its name string, so renaming ServerCheck or PlayBellSound
			// silently stops these calls.
			Invoke("ServerCheck", 2.0f);
			
			Invoke("PlayBellSound", 1.5f);
		}
		else {
			SoundManager.instance.Play(gameMain.voiceSound[6]);
			SoundManager.instance.PlayBGM(lobbyBgm);
			
			SetMainRankingUI();
			
			lormevex.GAME_DATA.life = 5;
		}
	}
	
	/// <summary>
	/// Leaves chat-room mode, clears both the current and old room ids, returns to the title and
	/// logs in again, so the "INIT" reply builds the normal lobby.
	/// </summary>
	public void gotoNomalGame() {
		
		GAME_DATA.isChattingPlus = false;
		
		lormevex.GAME_DATA.chatroomId = lormevex.GAME_DATA.oldChatroomId = string.Empty;
		
		SetTitleUI();
		
		LormevexServer.instance.AutoLogin();
	}
	
	private void PlayBellSound() {
		SoundManager.instance.Play(uiSound[6]);
	}
	
	private void ServerCheck() {		

		// Removing these three handlers before adding them stops a repeated call from subscribing
		// them twice. The other four below have no removal, so each call to ServerCheck adds them
		// again.
		LormevexServer.instance.onServerReqComplete -= onSeverComplete;
		LormevexServer.instance.onServerReqError -= onSeverError;
		LormevexServer.instance.onServerState -= SeverState;
		LormevexServer.instance.onServerReqComplete += onSeverComplete;
		LormevexServer.instance.onServerReqError += onSeverError;
		LormevexServer.instance.onServerState += SeverState;
		LormevexServer.instance.onEvent+= onEvent;
		LormevexServer.instance.onServerCheck += ServerCheckComplete;
		
		// The result comes back through ServerCheckComplete.
		LormevexServer.instance.serverCheck();
		
		PandoraManager.instance.onPurchaseFail += GoldPurchaseFail;
		PandoraManager.instance.onKakaoReqComplete += KakaoReqComplete;
		// Both handlers are subscribed before this request, so the reply reaches KakaoReqComplete.
		PandoraManager.instance.kakaoGetExecuteStr();
	}
	
	/// <summary>
	/// Hides whatever popup is up, such as a waiting one, before showing the failure confirm; the
	/// message text is not used.
	/// </summary>
	private void GoldPurchaseFail(string msg) {
		errorPopUp.Hide();
		errorPopUp.UpdateConfirm(CONFIRM_TYPE.BUYGOLD_FAIL);
	}
	
	/// <summary>
	/// Every reply updates the title tip. Kind 0 goes on to auto login, and 1 and 2 store the
	/// message for the alert or down confirm. Any other kind stops here, on the title.
	/// </summary>
	private void ServerCheckComplete(int kind,string msg) {
		mainTitle.SetTip(lormevex.GAME_DATA.todayTip);
		
		switch( kind ) {
		
		case 0 :
			
			TryAutoLogIn();
			
			break;
			
		case 1 :
			
			GameData.serverCheckAlertMsg = msg;
			errorPopUp.UpdateConfirm(CONFIRM_TYPE.SERVERCHECK_ALERT);
			
			break;
			
		case 2 :
			GameData.serverCheckDownMsg = msg;
			errorPopUp.UpdateConfirm(CONFIRM_TYPE.SERVERCHECK_DOWN);
			
			break;
		}
	}
	
	/// <summary>
	/// Parks every optional button, then lays out only the ones that apply from left to right at
	/// 100-unit steps starting at x = 70. Example: in chat-room play with an event, normal-game is
	/// at 70, with-friend at 170, gift at 270, event at 370.
	/// </summary>
	private void CheckBottomMenuBtn() {
		
		// Each optional button is parked at x = -300 and turned off, so a button the loop below
		// does not add stays hidden.
		eventBtn.transform.localPosition = new Vector3(-300,0,0);
		
		giftBtn.transform.localPosition = new Vector3(-300,0,0);
		
		nomalGameBtn.transform.localPosition = new Vector3(-300,0,0);
		
		withFriendBtn.transform.localPosition = new Vector3(-300,0,0);
		withFriendBtn.SetActiveRecursively(false);

		nomalGameBtn.SetActiveRecursively(false);
		giftBtn.SetActiveRecursively(false);
		eventBtn.SetActiveRecursively(false);
		
		List<GameObject> btnList = new List<GameObject>();
		
		// Chat-room mode adds the normal-game button first and hides the message and invite menus.
		if(GAME_DATA.isChattingPlus) {
			btnList.Add(nomalGameBtn);
			
			messageMenuBtn.SetActiveRecursively(false);
			inviteFriendMenuBtn.SetActiveRecursively(false);
		}
		else {
			messageMenuBtn.SetActiveRecursively(true);
			inviteFriendMenuBtn.SetActiveRecursively(true);
		}
		
		btnList.Add(withFriendBtn);
		btnList.Add(giftBtn);
		
		if( lormevex.GAME_DATA.getEventMode() != 0 ) {
			btnList.Add(eventBtn);
		}
		
		int btnIndex = 0;
		
		foreach(GameObject go in btnList) {
			go.transform.localPosition = new Vector3(70+btnIndex*100,0,0);
			go.SetActiveRecursively(true);
			btnIndex++;
		}
		
		btnList.Clear();
		
		// The badge counts are refreshed after layout, because the buttons have just been
		// reactivated.
		CheckWithPlayDotCount();
		UpdateMessageCount(lormevex.GAME_DATA.msgCount);
	}
	
	public void SetTitleUI() {
		// Clearing every with-friend flag here keeps a later SetMainRankingUI from sending the
		// player into the with-friend screens.
		GameData.gameState = GAME_STATE.TITLE;
		GameData.isWithFriendGame = false;
		GameData.isWithFriendGameItemShop = false;
		GameData.isWithFriendResult = false;
		GameData.isWithFriendGamePlayed = false;
		GameData.isMyCoOpGame = false;
		
		HideAllMenu();
		
		mainTitleBar.gameObject.SetActiveRecursively(false);
		bottomMenu.SetActiveRecursively(false);
		
		mainTitle.gameObject.SetActiveRecursively(true);
		
		mainTitle.PlayBird();
		
		// Both login buttons stay hidden on the title until ShowLogInBtn shows them, for example
		// after logout or a failed login check.
		kakaoLogInBtn.gameObject.SetActiveRecursively(false);
		guestLogInBtn.gameObject.SetActiveRecursively(false);
		
		bg.gameObject.SetActiveRecursively(true);
	}
	
	public void ShowLogInBtn() {
		kakaoLogInBtn.gameObject.SetActiveRecursively(true);
		// The guest button is offered everywhere except Android.
		if(Application.platform == RuntimePlatform.Android) {
			guestLogInBtn.gameObject.SetActiveRecursively(false);
		}
		else {
			guestLogInBtn.gameObject.SetActiveRecursively(true);
		}
	}
	
	public void SetChoiceCoOpFriend() {
		GameData.gameState = GAME_STATE.CHOICE_COOPFRIEND;
		HideAllMenu();

		GameData.isSendFinish = false;
		
		choiceCoOpFriend.Show();
		
		mainTitleBar.gameObject.SetActiveRecursively(false);
		
		// Clearing isErrorPopUp lets the back key in Update prompt again.
		GameData.isErrorPopUp = false;
		
	}
	
	/// <summary>
	/// Shows the weekly ranking. If a with-friend game is under way it shows the item shop or the
	/// with-friend result instead and returns without touching gameState.
	/// </summary>
	public void SetMainRankingUI() {
		
		GameData.isLastWeekRanking = false;

		if( GameData.isWithFriendGame ) {
			if(GameData.isWithFriendGameItemShop) {
				SetItemShop();
			}
			else {
				SetWithFriendResult();
			}
			
			return;
		}
		
		// The new-week alert is raised only outside chat-room mode.
		if(lormevex.GAME_DATA.resetRecordMsg != string.Empty && !lormevex.GAME_DATA.isChattingPlus) {
			errorPopUp.UpdateConfirm(CONFIRM_TYPE.NEWWEEK_ALERT);
		}
		
		GameData.isSendFinish = false;
		GameData.gameState = GAME_STATE.RANKING;
		
		HideAllMenu();
		
		if( lormevex.GAME_DATA.isChattingPlus ) {
			rankingUIChatMain.Show();
			rankingUIChatMain.heartSlot.UpdateHeart();
		}
		else {
			rankingUIMain.Show();
			rankingUIMain.heartSlot.UpdateHeart();
		}
		
		mainTitleBar.gameObject.SetActiveRecursively(true);
		setting.gameObject.SetActiveRecursively(false);
		
		bottomMenu.SetActiveRecursively(true);
		
		CheckBottomMenuBtn();
		
		mainTitleBar.UpdateMydInfo();
		
		bg.gameObject.SetActiveRecursively(true);
		
		// Ends by walking pending gifts and then pending purchases, so they surface each time the
		// ranking screen opens.
		CheckGift();
	}
	
	public void SetLastWeekRanking() {
		GameData.gameState = GAME_STATE.LASTWEEKRANKING;
		
		HideAllMenu();
		
		lastWeekRanking.Show();
		
		mainTitleBar.gameObject.SetActiveRecursively(true);
		setting.gameObject.SetActiveRecursively(false);
		
		bottomMenu.SetActiveRecursively(true);
		
		CheckBottomMenuBtn();

		mainTitleBar.UpdateMydInfo();
	}
	
	public void SetLevelUp() {
		GameData.gameState = GAME_STATE.LEVELUP;
		
		HideAllMenu();
		
		blockBoard.SetActiveRecursively(false);
		gameUI.gameObject.SetActiveRecursively(false);
		resultBoard.gameObject.SetActiveRecursively(false);
		
		levelUpPopUp.gameObject.SetActiveRecursively(true);
		
		levelUpPopUp.SetLevelUp();
	}
	
	/// <summary>
	/// Checks whether the player passed a friend. Positions count from 1. Example: stored myRank 5
	/// with the player found at position 3 sets myRank to 3, and the user at position 4 becomes the
	/// passed friend. The popup appears only if that friend's recentScore is above 0; otherwise the
	/// flow goes on to ranking, with-friend or the item shop.
	/// </summary>
	public void CheckRankUp() {
		FaceDownLoadTexture.init();
		
		List<GameUser>userList = lormevex.GAME_DATA.getFriendRanking();
		
		GameUser localUser = new GameUser();
		GameUser rankUpUser = new GameUser();
		
		// An empty friend list returns without changing the screen.
		if( userList.Count == 0 ) {
			return;
		}
		int rankUpUserIndex = -1;
		int index = 0;
		foreach(GameUser u in userList) {
			index++;
			if( lormevex.GAME_DATA.localUser.userID == u.userID ) {
				localUser = u;
				if(GameData.myRank > index) {
					rankUpUserIndex = index;
					GameData.myRank = rankUpUserIndex;
				}
			}
			
			// When no rank change is found, rankUpUserIndex stays -1 and no user is picked. The
			// same is true when the player is last, since no user follows.
			if(index == rankUpUserIndex + 1 && rankUpUserIndex != -1) {
				rankUpUser = u;
				break;
			}
		}
		
		if( rankUpUser.recentScore > 0 ) {
			resultBoard.gameObject.SetActiveRecursively(false);
			GameData.gameState = GAME_STATE.RANKUP;
			levelUpPopUp.gameObject.SetActiveRecursively(false);
			rankUpPopUp.gameObject.SetActiveRecursively(true);
			rankUpPopUp.SetRankUp();
			
			rankUpPopUp.uid_0 = localUser.userID;
			rankUpPopUp.nickName_0.text = localUser.f_Nick;
			rankUpPopUp.score_0.text = localUser.recentScore.ToString();
			rankUpPopUp.face_0.size = 110.0f;
			rankUpPopUp.face_0.url = localUser.image_url;
			rankUpPopUp.face_0.addStack();
			rankUpPopUp.rankNum_0.text = GameData.myRank.ToString();
			
			rankUpPopUp.myNewRank = rankUpUserIndex.ToString();
			
			rankUpPopUp.uid_1 = rankUpUser.userID;
			rankUpPopUp.nickName_1.text = rankUpUser.f_Nick;
			rankUpPopUp.score_1.text = rankUpUser.recentScore.ToString();
			rankUpPopUp.face_1.size = 110.0f;
			rankUpPopUp.face_1.url = rankUpUser.image_url;
			rankUpPopUp.face_1.addStack();
			rankUpPopUp.rankNum_1.text = (rankUpUserIndex + 1).ToString();
			
			// Random.Range with int bounds leaves out the upper bound, so voice 7 or 8 is played.
			SoundManager.instance.Play( gameMain.voiceSound[ UnityEngine.Random.Range(7,9) ] );
		}
		else if(GameData.isGotoRankingWhenResultClose){
			GameData.isWithFriendResult = false;
			GameData.isGotoRankingWhenResultClose = false;
			SetMainRankingUI();
		}else{
			if(GameData.isWithFriendResult) { 
				ReSetWithFriend(null);
			}
			else {
				SetItemShop();
			}
			
			GameData.isWithFriendResult = false;
		}
	}
	
	public void SetRankUp() {}
	
	/// <summary>
	/// Leaves a guest game for the title, with the login buttons shown again.
	/// </summary>
	public void ResetGuestGame() {
		blackScreen.active = true;
		SoundManager.instance.PlayBGM(lobbyBgm);
		
		blockBoard.SetActiveRecursively(false);
		gameUI.gameObject.SetActiveRecursively(false);
		
		errorPopUp.Hide();
		SetTitleUI();
		ShowLogInBtn();
	}
	
	public void SetResultUI() {
		HideAllMenu();
		withFriendResult.gameObject.SetActiveRecursively(false);
		
		GameData.isSendFinish = false;
		
		GameData.gameState = GAME_STATE.RESULT;
		blackScreen.active = true;
		
		SoundManager.instance.PlayBGM(lobbyBgm);
		
		blockBoard.SetActiveRecursively(false);
		gameUI.gameObject.SetActiveRecursively(false);
		
		inviteFriend.gameObject.SetActiveRecursively(false);

		resultMain.heartSlot.UpdateHeart();

		mainTitleBar.gameObject.SetActiveRecursively(true);
		mainTitleBar.UpdateMydInfo();
		
		// Snapshots gold and money, so later title-bar updates show the change since this result
		// screen.
		GameData.oldGold = lormevex.GAME_DATA.gold;
		
		GameData.oldCookie = lormevex.GAME_DATA.money;
		
		resultBoard.gameObject.SetActiveRecursively(true);
		
		bg.gameObject.SetActiveRecursively(true);
		
		CheckGift();
	}
	
	public void SetItemShop() {
		GameData.isSendFinish = false;
		GameData.isWithFriendResult = false;
		
		GameData.gameState = GAME_STATE.ITEMSHOP;
		
		HideAllMenu();
		
		mainTitleBar.gameObject.SetActiveRecursively(true);
		mainTitleBar.UpdateMydInfo();
		
		bottomMenu.SetActiveRecursively(true);
		
		CheckBottomMenuBtn();
		
		mainTitleBar.UpdateMydInfo();
		
		rankingUIMain.Hide();
		rankingUIChatMain.Hide();
		itemShopMain.Show();

		bg.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Hides everything else and shows the heart popup; gameState is left unchanged.
	/// </summary>
	public void SetMoreHeartPopUp() {
		HideAllMenu();
		moreHeartPopUp.gameObject.SetActiveRecursively(true);
	}
	
	public void SetHeartShop() {
		if( GameData.gameState == GAME_STATE.HEARTSHOP ) {
			return;
		}
		
		// isSendStart is true from SendStartGame until a START or COGAMESTART reply. Shop, gift
		// and settings screens refuse to open while it is set.
		if( GameData.isSendStart ) {
			return;
		}
		
		GameData.gameState = GAME_STATE.HEARTSHOP;

		HideAllMenu();
		
		heartShop.gameObject.SetActiveRecursively(true);
		
		mainTitleBar.gameObject.SetActiveRecursively(true);
		
		mainTitleBar.UpdateMydInfo();
		
		CheckBottomMenuBtn();
		
		heartShop.heartSlot.UpdateHeart();
		heartShop.SetUI();
	}
	
	public void SetGoldShop() {
		
		if( GameData.gameState == GAME_STATE.GOLDSHOP ) {
			return;
		}
		
		if( GameData.isSendStart ) {
			return;
		}
		
		SoundManager.instance.Play(uiSound[0]);
		SoundManager.instance.Play(uiSound[1]);
		
		GameData.gameState = GAME_STATE.GOLDSHOP;
		
		HideAllMenu();
		
		mainTitleBar.UpdateMydInfo();
		
		goldShop.gameObject.SetActiveRecursively(true);
		
		goldShop.SetUI();
		
		// The gold and cookie shops hide the bottom menu; the heart shop keeps it and lays it out
		// again.
		bottomMenu.gameObject.SetActiveRecursively(false);
	}
	
	public void SetCookieShop() {
		if( GameData.gameState == GAME_STATE.COOKIESHOP ) {
			return;
		}
		
		if( GameData.isSendStart ) {
			return;
		}

		SoundManager.instance.Play(uiSound[0]);
		SoundManager.instance.Play(uiSound[1]);
		
		GameData.gameState = GAME_STATE.COOKIESHOP;
		
		HideAllMenu();
		
		mainTitleBar.UpdateMydInfo();
		
		cookieShop.gameObject.SetActiveRecursively(true);
		
		message.gameObject.SetActiveRecursively(false);
		
		cookieShop.SetUI();
		
		bottomMenu.gameObject.SetActiveRecursively(false);
	}
	
	private void SetGift(GameObject go) {
		if( GameData.gameState == GAME_STATE.GIFT || GameData.isSendStart) {
			return;
		}
		
		SoundManager.instance.Play(uiSound[0]);
		SoundManager.instance.Play(uiSound[1]);
		
		GameData.gameState = GAME_STATE.GIFT;
		
		HideAllMenu();
		
		giftShop.Show();
	}
	
	/// <summary>
	/// Only raises the confirm; the switch itself is done by gotoNomalGame.
	/// </summary>
	private void goNomalGame(GameObject go) {
		errorPopUp.UpdateConfirm(CONFIRM_TYPE.RETURN_TO_NOMAL_GAME);
	}
	
	/// <summary>
	/// Shows the event popup. A null argument marks an automatic call, which is skipped in event
	/// mode 1 when the popup was already shown today and goes to CheckGift instead. The message has
	/// '@'-separated fields, and the first field picks the layout. Example: "0@L@T@1" shows text T,
	/// keeps link L and turns on both buttons.
	/// </summary>
	private void SetEvent(GameObject go) {
		
		string dateStr = System.DateTime.Now.ToString("MM/dd/yyyy");
		
		string oldEventEate = GameData.GetEventDate();
		
		int eventMode = lormevex.GAME_DATA.getEventMode();
		
		// The date is compared as text in MM/dd/yyyy form against the date stored by the last
		// UpdateEventDate.
		if(dateStr == oldEventEate && go == null && PlayerPrefs.HasKey("EventDate") && eventMode == 1) {
			CheckGift();
			
			return;
		}
		
		GameData.UpdateEventDate();
		
		eventPopUp.gameObject.SetActiveRecursively(true);
		eventPopUp.SetConfirm();
		
		GameData.eventLink = string.Empty;
		
		string eventMsg = lormevex.GAME_DATA.eventMsg;
		
		// Only these two escapes are decoded, so links in the message can carry '=' and '&'.
		eventMsg = eventMsg.Replace("%3D","=").Replace("%26","&");
		
		string[] msg = eventMsg.Split(new char[]{'@'});
		
		if( msg[0] == "0" ) {
			eventPopUp.eventText.text = msg[2];
			GameData.eventLink = msg[1];
			
			if(msg.Length == 4 && msg[3] == "1"){
				eventPopUp.SetBoth();
			}
		} else if( msg[0] == "1" ) {
			eventPopUp.eventText.text = msg[2];
			// Types 1 and 4 append the local user id to the link.
			GameData.eventLink = msg[1] + PandoraManager.instance.localUser.userID;
			
			if(msg.Length == 4 && msg[3] == "1"){
				eventPopUp.SetBoth();
			}
		} else if( msg[0] == "2" ) {
			eventPopUp.eventText.text = loadingText;
			eventPopUp.eventImage.url = msg[1];
			eventPopUp.eventImage.startDownload();
			
			// Type 2 has no link field, so its both-buttons flag sits in the third field.
			if(msg.Length == 3 && msg[2] == "1"){
				eventPopUp.SetBoth();
			}
		} else if( msg[0] == "3" ) {
			eventPopUp.eventText.text = loadingText;
			eventPopUp.eventImage.url = msg[1];
			eventPopUp.eventImage.startDownload();
			GameData.eventLink = msg[2];
			
			if(msg.Length == 4 && msg[3] == "1"){
				eventPopUp.SetBoth();
			}
		} else if( msg[0] == "4" ) {
			eventPopUp.eventText.text = loadingText;
			eventPopUp.eventImage.url = msg[1];
			eventPopUp.eventImage.startDownload();
			GameData.eventLink = msg[2] + PandoraManager.instance.localUser.userID;
			
			if(msg.Length == 4 && msg[3] == "1"){
				eventPopUp.SetBoth();
			}
		} else {
			eventPopUp.eventText.text = lormevex.GAME_DATA.eventMsg;
			GameData.eventLink = string.Empty;
		}
	}
	
	/// <summary>
	/// Handles the first gift message only. GOLD50 shows a friend gift with the sender's nickname;
	/// any other kind shows a system gift. The ACCEPTGOLD and SYSTEMGIFT replies call this again.
	/// With no gift messages it moves on to pending purchase receipts.
	/// </summary>
	public void CheckGift() {
		if( lormevex.GAME_DATA.goldGiftMsgList.Count > 0 ) {
			lormevex.MsgData msg = lormevex.GAME_DATA.goldGiftMsgList[0];
			
			if(msg.msgKind == "GOLD50"){
				GameData.sendUid = msg.userData.f_Nick;
				errorPopUp.UpdateConfirm(CONFIRM_TYPE.RECEIVE_GIFT);
			}
			else{
				GameData.systemGiftMsg = msg.textMsg;
				GameData.systemGiftOrgMsg = msg.orgMsg;
				errorPopUp.UpdateConfirm(CONFIRM_TYPE.SYSTEM_GIFT);
			}
		}
		else {
			if( GameData.IsPhone() ) {
				PurchasedList = LormevexServer.instance.getPuchasedList();
			}
			
			CheckPurchase();
		}
	}
	
	/// <summary>
	/// Sends one receipt per call under a 12 s waiting popup, then drops it from the list whatever
	/// the outcome. A PAYMENT error calls this again for the next receipt. Off the phone the list
	/// is not touched, but the restore call still runs.
	/// </summary>
	public void CheckPurchase() {
		if( GameData.IsPhone() ) {
			if( PurchasedList.Count > 0 ) {
				errorPopUp.Waiting(12.0f,true);
				
				string receipt = PurchasedList[0];
				
				LormevexServer.instance.purchaseCheck(receipt);
				
				PurchasedList.Remove(receipt);
			}
			else {
				errorPopUp.Hide();
			}
		}
		
		PandoraManager.instance.resotreIAP();
	}
	
	private void SetSetting(GameObject go) {
		
		if( GameData.gameState == GAME_STATE.SETTING ) {
			return;
		}
		
		if( GameData.isSendStart ) {
			return;
		}
		
		SoundManager.instance.Play(uiSound[0]);
		SoundManager.instance.Play(uiSound[1]);
		
		GameData.gameState = GAME_STATE.SETTING;
		
		HideAllMenu();
		
		mainTitleBar.UpdateMydInfo();
		
		setting.gameObject.SetActiveRecursively(true);
		
		message.gameObject.SetActiveRecursively(false);
		
		setting.UpdateCheckbox();
	}
	
	/// <summary>
	/// On a phone it requests the invited list, and the INVITEDLIST reply opens the screen.
	/// Elsewhere it opens the screen at once.
	/// </summary>
	public void SetInviteFriendLoad(GameObject go) {
		if( !GameData.IsPhone() ) {
			SetInviteFriend();
			return;
		}
		
		if( GameData.gameState == GAME_STATE.INVITEFRIEND ) {
			return;
		}
		
		LormevexServer.instance.getInvitedList();
		
		errorPopUp.Waiting(12.0f,true);
	}
	
	public void SetInviteFriend() {
		
		if( GameData.isSendStart ) {
			return;
		}
		
		SoundManager.instance.Play(uiSound[0]);
		SoundManager.instance.Play(uiSound[1]);
		
		GameData.gameState = GAME_STATE.INVITEFRIEND;
		
		HideAllMenu();
		
		mainTitleBar.UpdateMydInfo();
			
		inviteFriend.Show();
	}
	
	/// <summary>
	/// The click sounds play before the guard, so a click while already on the message screen still
	/// sounds. The LIFEMSGLIST reply decides whether SetMessage runs.
	/// </summary>
	public void CheckMessage(GameObject go) {
		SoundManager.instance.Play(uiSound[0]);
		SoundManager.instance.Play(uiSound[1]);
		
		if( GameData.gameState == GAME_STATE.MESSAGE ) {
			return;
		}
		
		LormevexServer.instance.getMessages();
		
		errorPopUp.Waiting(12.0f,true);
	}
	
	/// <summary>
	/// Called through Invoke by name from the LIFEMSGLIST reply, 1.5 s after the waiting popup.
	/// </summary>
	private void SetMessage() {
		if( GameData.gameState == GAME_STATE.MESSAGE ) {
			return;
		}
		
		GameData.gameState = GAME_STATE.MESSAGE;
		
		HideAllMenu();
		
		mainTitleBar.UpdateMydInfo();
		
		errorPopUp.Hide();
		
		message.Show();
		message.SetMessageGrid();
	}
	
	/// <summary>
	/// On a phone it requests the co-game list, and the COGAMELIST reply calls SetWithFriend.
	/// Elsewhere it opens the screen at once.
	/// </summary>
	public void ReSetWithFriend(GameObject ob) {
		CheckWithPlayDotCount();
		
		if( !GameData.IsPhone() ) {
			SetWithFriend();
			return;
		}
		
		if( GameData.gameState == GAME_STATE.WITHFRIEND ) {
			return;
		}
		
		LormevexServer.instance.getCoGameList();
		
		errorPopUp.Waiting(12.0f,true);
	}
	
	public void SetWithFriend() {	
		if( GameData.gameState == GAME_STATE.WITHFRIEND ) {
			return;
		}
		
		errorPopUp.Hide();
		
		// Entering the with-friend list clears all with-friend game flags, ending any earlier
		// co-op flow.
		GameData.isWithFriendGame = false;
		GameData.isWithFriendGameItemShop = false;
		GameData.isWithFriendGamePlayed = false;
		GameData.isWithFriendResult = false;
		GameData.gameState = GAME_STATE.WITHFRIEND;
		
		HideAllMenu();
		
		bottomMenu.gameObject.SetActiveRecursively(true);
		
		CheckWithPlayDotCount();
		
		withFriend.gameObject.SetActiveRecursively(true);
		withFriend.SetUI();
		
		CheckGift();
		
		CheckBottomMenuBtn();
	}
	
	/// <summary>
	/// Leaves the lobby for play. blackScreen is the one panel turned off here, and gameState
	/// becomes GAME only after the game has been started.
	/// </summary>
	public void StartGame() {
		errorPopUp.Hide();
		
		SoundManager.instance.Stop(lobbyBgm);
		
		GameData.isReceiveStart = false;
		
		HideAllMenu();
		
		blackScreen.active = false;
		
		mainTitleBar.gameObject.SetActiveRecursively(false);
		bottomMenu.SetActiveRecursively(false);
		
		gameMain.StartGameFromItemShop();
		
		GameData.gameState = GAME_STATE.GAME;
		
		bg.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Shows the co-op result panel. On a phone, the player who made the request owns the game, and
	/// the other side's id comes from fr_ID or reqId to match. The two flags pick one of four panel
	/// states, and only the played-but-no-result case restarts the lobby music and hides the bottom
	/// menu.
	/// </summary>
	public void SetWithFriendResult() {
		GameData.gameState = GAME_STATE.WITHFIREND_RESULT;
		GameData.isSendFinish = false;
		
		HideAllMenu();
		
		bottomMenu.SetActiveRecursively(false);
		
		mainTitleBar.gameObject.SetActiveRecursively(true);
		
		withFriendResult.gameObject.SetActiveRecursively(true);
		
		if( GameData.IsPhone() ) {  
			if(lormevex.GAME_DATA.localUser.userID == lormevex.CoopData.lastCoGameData.reqId){
				GameData.isMyCoOpGame = true;

				GameData.coOpMyId = lormevex.GAME_DATA.localUser.userID;
				GameData.coOpFriendId = lormevex.CoopData.lastCoGameData.fr_ID;
			}
			else{
				GameData.isMyCoOpGame = false;

				GameData.coOpMyId = lormevex.GAME_DATA.localUser.userID;
				GameData.coOpFriendId = lormevex.CoopData.lastCoGameData.reqId;
			}
		}
		
		if( GameData.isWithFriendGamePlayed ) {
			if(GameData.isWithFriendResult) {
				withFriendResult.SetClockStopRetryState();
			}
			else {
				SoundManager.instance.PlayBGM(lobbyBgm);
				
				GameData.isWithFriendGameItemShop = false;
				GameData.withPlayResultTime = 60;
				iTween.Stop(withFriendResult.gameObject);
				
				withFriendResult.ShowResult();
				
				bottomMenu.SetActiveRecursively(false);
			}
		}
		else {
			if(GameData.isWithFriendResult) {
				withFriendResult.SetClockStopState();
			}
			else{
				GameData.withPlayResultTime = 15;
				iTween.Stop(withFriendResult.gameObject);
				
				withFriendResult.SetDestScore();
			}
		}
		
		bg.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Shown by CheckInit when the terms are not yet agreed; the login popups in CheckInitPopUp are
	/// skipped on that path.
	/// </summary>
	private void SetTermsAgree() {
		HideAllMenu();
		
		bottomMenu.gameObject.SetActiveRecursively(false);
		mainTitleBar.gameObject.SetActiveRecursively(false);
		
		rankingUIMain.gameObject.SetActiveRecursively(false);
		rankingUIChatMain.gameObject.SetActiveRecursively(false);
		
		terms.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// The baseline for every screen change: it turns blackScreen on and hides the popups and
	/// panels. bottomMenu, mainTitleBar, bg and eventPopUp are not touched, so each caller sets
	/// them itself.
	/// </summary>
	public void HideAllMenu() {
		errorPopUp.Hide();
		
		blackScreen.active = true;

		blockBoard.SetActiveRecursively(false);
		lastWeekRanking.gameObject.SetActiveRecursively(false);
		levelUpPopUp.gameObject.SetActiveRecursively(false);
		
		inviteFriend.gameObject.SetActiveRecursively(false);
		
		goldShop.gameObject.SetActiveRecursively(false);
		cookieShop.gameObject.SetActiveRecursively(false);
		
		heartShop.gameObject.SetActiveRecursively(false);
		moreHeartPopUp.gameObject.SetActiveRecursively(false);
		
		rankUpPopUp.gameObject.SetActiveRecursively(false);
		
		inGameNotice.gameObject.SetActiveRecursively(false);
		
		rankingUIMain.Hide();
		rankingUIChatMain.Hide();
		
		gameUI.gameObject.SetActiveRecursively(false);
		resultBoard.gameObject.SetActiveRecursively(false);
		
		giftShop.gameObject.SetActiveRecursively(false);
		
		itemShopMain.gameObject.SetActiveRecursively(false);
		setting.gameObject.SetActiveRecursively(false);
		message.gameObject.SetActiveRecursively(false);
		withFriend.gameObject.SetActiveRecursively(false);
		withFriendResult.gameObject.SetActiveRecursively(false);
		
		terms.gameObject.SetActiveRecursively(false);
		
		choiceCoOpFriend.gameObject.SetActiveRecursively(false);
		
		mainTitle.gameObject.SetActiveRecursively(false);
		
		kakaoLogInBtn.gameObject.SetActiveRecursively(false);
		guestLogInBtn.gameObject.SetActiveRecursively(false);
	}
	
	private void UpdateMessageCount(int count) {
		// In chat-room mode the message badge is always hidden, whatever the count.
		if( lormevex.GAME_DATA.isChattingPlus ) {
			messageDot.gameObject.SetActiveRecursively(false);
			
			return;
		}
		
		if( count <= 0 ) {
			messageDot.gameObject.SetActiveRecursively(false);

			messageCount.text = string.Empty;
			
			// On the message screen, the receive-all button follows the count: hidden at 0 or
			// below, shown above 0.
			if( GameData.gameState == GAME_STATE.MESSAGE && message.receiveAllHeartBtn.active ) {
				message.receiveAllHeartBtn.active = false;
			}
		}
		else {
			messageDot.gameObject.SetActiveRecursively(true);
			
			messageCount.text = count.ToString();
			
			if( GameData.gameState == GAME_STATE.MESSAGE && !message.receiveAllHeartBtn.active ) {
				message.receiveAllHeartBtn.active = true;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		if( lormevex.GAME_DATA.isChattingPlus ) {
			rankingUIChatMain.heartSlot.UpdateHeart();
		}
		else {
			rankingUIMain.heartSlot.UpdateHeart();
		}
	}
	
	public void TryAutoLogIn() {
		LormevexServer.instance.AutoLogin();
	}
	
	private void onEvent(string evtcode, string evtdata, string evtresult, string evtReward) {
		switch(evtcode){
		case "EVT_REVIEW":
			mainTitleBar.UpdateMydInfo();
			break;
		}
	}
	
	private void SeverState(string msg) {
		mainTitle.UpdateMsg(msg);
	}
	
	public void SendStartGame() {
		// Off the phone or in test mode no start request is sent.
		if( GameData.IsPhone() && !GameData.isTest ) {
			GameData.isSendStart = true;
			GameData.isReceiveFinish = false;
			
			List<string>itemStr = new List<string>();
			
			for(int i=0;i < 4;i++) {
				if(GameData.buyItemList[i] != -1) {
					// Slot values are offset by one into itemPriceList, so a slot holding 0 sends
					// the name of entry 1.
					itemStr.Add( lormevex.Shop.itemPriceList[GameData.buyItemList[i]+1].name );
				}
			}
			
			if(GameData.isWithFriendGame) {
				LormevexServer.instance.sendCoopStart(itemStr.ToArray());
			}
			else {
				LormevexServer.instance.sendStart(itemStr.ToArray());
			}
		}
	}
	
	/// <summary>
	/// Compares versions part by part, so "1.10" is newer than "1.9".
	/// </summary>
	bool CheckUpdateVersion() {
		// System.Version throws if either string is not a valid version.
		if( new System.Version(LormevexServer.instance.clientVer) < new System.Version(lormevex.GAME_DATA.rcmClientVer) ) {
			errorPopUp.UpdateConfirm(CONFIRM_TYPE.VERSION_ALERT);
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// A server notice takes priority. Event mode 0 hides the event button. The first time an event
	/// is on, the popup opens by itself; after that only gifts and purchases are checked.
	/// </summary>
	public void CheckEvent() {
		if(lormevex.GAME_DATA.noticeMsg != string.Empty){
			errorPopUp.UpdateConfirm(CONFIRM_TYPE.SERVER_NOTICE);
			
			return;
		}
		
		int eventMode = lormevex.GAME_DATA.getEventMode();
		
		if( eventMode == 0 ) {
			errorPopUp.Hide();
			
			eventBtn.gameObject.SetActiveRecursively(false);
			
			CheckGift();
		} else if( eventMode > 0 && !isShowFirstEventPopUp ) {
			errorPopUp.Hide();
			
			SetEvent(null);
			
			eventBtn.gameObject.SetActiveRecursively(true);
			
			isShowFirstEventPopUp = true;
		} else {
			errorPopUp.Hide();
			
			CheckGift();
		}
	}

	/// <summary>
	/// Picks the first popup after login in this order: version alert, the chat-room invite (once
	/// per session), server notice, then events. The login flags are set either way, and the
	/// new-week alert is raised last.
	/// </summary>
	public void CheckInitPopUp() {
		
		if( !CheckUpdateVersion() ) {
			if( lormevex.GAME_DATA.isChattingPlus && !GameData.isSendInviteChatMsg ) {
				GameData.isSendInviteChatMsg = true;
				errorPopUp.UpdateConfirm(CONFIRM_TYPE.FROM_CHATTING_PLUS);
			}
			else {
				if(lormevex.GAME_DATA.noticeMsg != string.Empty){
					errorPopUp.UpdateConfirm(CONFIRM_TYPE.SERVER_NOTICE);
				}
				else{
					CheckEvent();
				}
			}
		}
		
		GameData.isLogin = true;
		LormevexServer.instance.isReceivePurchase = true;

		if(lormevex.GAME_DATA.resetRecordMsg != string.Empty) {
			errorPopUp.UpdateConfirm(CONFIRM_TYPE.NEWWEEK_ALERT);
		}
	}
	
	private void SetInGameNotice() {
		HideAllMenu();
		
		inGameNotice.Show();
	}
	
	public void CheckInit() {
		
		inGameNotice.gameObject.SetActiveRecursively(false);
		
		// Snapshots gold and money as the base for the title-bar changes shown later.
		GameData.oldGold = lormevex.GAME_DATA.gold;
		GameData.oldCookie = lormevex.GAME_DATA.money;
		
		if( lormevex.GAME_DATA.isChattingPlus ) { // 채팅방
			rankingUIChatMain.SetUI();
			rankingUIChatMain.heartSlot.UpdateHeart();
		}
		else {
			rankingUIMain.SetUI();
			rankingUIMain.heartSlot.UpdateHeart();
		}

		kakaoLogInBtn.SetActiveRecursively(false);
		guestLogInBtn.gameObject.SetActiveRecursively(false);
		
		bottomMenu.SetActiveRecursively(true);
		
		CheckBottomMenuBtn();
		
		mainTitle.gameObject.SetActiveRecursively(false);
		
		SoundManager.instance.PlayBGM(lobbyBgm);
		
		UpdateMessageCount(lormevex.GAME_DATA.msgCount);
		
		if( !lormevex.GAME_DATA.isAgreed ) {
			SetTermsAgree();
		}
		else {
			CheckInitPopUp();
		}
	}

	/// <summary>
	/// Handles successful server replies, which arrive as command strings. Unknown commands are
	/// ignored.
	/// </summary>
	void onSeverComplete(string cmd) {
		switch(cmd) {
		
		case "kakao_login" :
			kakaoLogInBtn.SetActiveRecursively(false);
			guestLogInBtn.gameObject.SetActiveRecursively(false);

			GameData.isGuestGame = false;
			GameData.isTest = false;
			break;
		
		case "INIT" :
			// An empty notice id goes straight to the lobby. A new id is stored and the notice is
			// shown. For a known id the notice shows again when no date is stored or the stored
			// date is already past, for example a stored date of yesterday.
			if( lormevex.GAME_DATA.imageNoticeId == string.Empty ) {
				CheckInit();	
			}
			else {
				if( GameData.GetNoticeId() != lormevex.GAME_DATA.imageNoticeId ) {
					GameData.UpdateNoticeId();
					
					SetInGameNotice();
				}
				else {
					string dateStr = GameData.GetNoticeDate();
					
					if( dateStr == null ) {
						SetInGameNotice();
						
						return;
					}
					
					// DateTime.Parse uses the current culture to read the stored text.
					System.DateTime dstr = System.DateTime.Parse( dateStr );
					
					if( dstr.CompareTo( System.DateTime.Now ) < 0 ) {
						SetInGameNotice();
					}
					else {
						CheckInit();	
					}
				}
			}
			break;

		case "INVITEDLIST" :
			
			errorPopUp.Hide();
			
			SetInviteFriend();
			
			break;
			
		case "LIFETICK":
			// Only heart slots that are currently active are refreshed.
			if(rankingUIMain.heartSlot.gameObject.active){
				rankingUIMain.heartSlot.UpdateHeart();
			}
			
			if(rankingUIChatMain.heartSlot.gameObject.active){
				rankingUIChatMain.heartSlot.UpdateHeart();
			}
			
			if(resultMain.heartSlot.gameObject.active){
				resultMain.heartSlot.UpdateHeart();
			}
			break;
			
		case "START" :
			// playcheck "1" turns on the bad-user check for the game about to start, and the raw
			// value is also copied to badUserCheck.
			if(lormevex.GAME_DATA.playcheck == "1") {
				GameData.isCheckBadUser = true;
			}
			else {
				GameData.isCheckBadUser = false;
			}
			
			GameData.isSendStart = false;
			GameData.isReceiveStart = true;
			REQUEST_TIMEOUT_COUNT = 0;
			
			switch( GameData.gameState ) {
			case GAME_STATE.ITEMSHOP :
				GameData.isReceiveStart = true;
				// Starting from the item shop turns isReceivePurchase off; the FINISH reply turns
				// it back on.
				LormevexServer.instance.isReceivePurchase = false;
				
				break;
			}
			
			GameData.badUserCheck = lormevex.GAME_DATA.playcheck;
			
			break;
		
		case "FINISH" :
			errorPopUp.Hide();
			// A 1.5 s waiting popup follows the finish reply.
			errorPopUp.Waiting(1.5f,true);
			
			GameData.isReceiveFinish = true;
			GameData.isSendFinish = false;
			LormevexServer.instance.isReceivePurchase = true;
			
			UpdateMessageCount(lormevex.GAME_DATA.msgCount);
			break;
			
		case "kakao_loginCekck" :
			kakaoLogInBtn.gameObject.SetActiveRecursively(false);
			guestLogInBtn.gameObject.SetActiveRecursively(false);
			break;
			
		case "kakao_logout" :
			GameData.buyItemList[0] = -1;
			GameData.buyItemList[1] = -1;
			GameData.buyItemList[2] = -1;
			GameData.buyItemList[3] = -1;
			
			SetTitleUI();
			
			ShowLogInBtn();
			break;
			
		case "BUYCOIN" :

			UpdateMainTitleBar();
			
			errorPopUp.UpdateConfirm(CONFIRM_TYPE.BUYCOIN_COMPLETE);
			break;
			
		case "BUYLIFE" :
			
			// The change is measured against the oldGold snapshot, which BUYLIFE and PAYMENT leave
			// as it is. SENDLIFE and ACCEPTGOLD move it. Example: oldGold 100 and gold 80 after
			// SENDLIFE shows -20, then oldGold becomes 80.
			mainTitleBar.UpdateGold(lormevex.GAME_DATA.gold-GameData.oldGold);
			
			errorPopUp.UpdateConfirm(CONFIRM_TYPE.BUYHEART_COMPLETE);
			
			break;
			
		case "LIFEMSGLIST" :
			// The count is rebuilt from the received list before the badge is updated.
			lormevex.GAME_DATA.msgCount = lormevex.GAME_DATA.messageList.Count;
			
			UpdateMessageCount(lormevex.GAME_DATA.msgCount);
			
			if( lormevex.GAME_DATA.msgCount > 0 ) {
				errorPopUp.Hide();
				errorPopUp.Waiting(1.5f,true);
				Invoke("SetMessage",1.5f);	
			}
			else {
				errorPopUp.UpdateConfirm(CONFIRM_TYPE.NOMESSAGE);
			}
			
			break;
			
		case "SENDLIFE" :
			errorPopUp.Hide();
			errorPopUp.Waiting(1.5f,true);
			
			mainTitleBar.UpdateGold(lormevex.GAME_DATA.gold-GameData.oldGold);
			
			GameData.oldGold = lormevex.GAME_DATA.gold;
			
			break;
			
		case "ACCEPTLIFE" :
			
			UpdateMessageCount(lormevex.GAME_DATA.msgCount);
			
			errorPopUp.Hide();
			errorPopUp.Waiting(1.5f,true);
			break;
			
		case "INVITEFRIEND" :
			
			errorPopUp.Hide();
			errorPopUp.UpdateConfirm(CONFIRM_TYPE.EVENT_INVITE);
			
			break;
			
		case "PAYMENT" :
			
			mainTitleBar.UpdateGold(lormevex.GAME_DATA.gold-GameData.oldGold);
			
			errorPopUp.UpdateConfirm(CONFIRM_TYPE.BUYGOLD_COMPLETE);
			
			break;
			
		case "GIFTGOLDTO" :
			mainTitleBar.UpdateGold(lormevex.GAME_DATA.gold-GameData.oldGold);
			mainTitleBar.UpdateMydInfo();
			errorPopUp.Hide();
			errorPopUp.Waiting(1.5f,true);
			
			break;
			
		case "ACCEPTGOLD" :
			mainTitleBar.UpdateGold(lormevex.GAME_DATA.gold-GameData.oldGold);
			
			GameData.oldGold = lormevex.GAME_DATA.gold;
			
			CheckGift();
			
			break;
			
		case "REMOVEDATA" :
			errorPopUp.Hide();
			
			// Clearing the data resets the item slots and returns to the title with the login
			// buttons, the same as a logout.
			GameData.buyItemList[0] = -1;
			GameData.buyItemList[1] = -1;
			GameData.buyItemList[2] = -1;
			GameData.buyItemList[3] = -1;
			
			SetTitleUI();
			
			ShowLogInBtn();
			
			break;
			
		case "COGAMELIST" :
			SetWithFriend();
			break;
			
		case "COGAMEREQUEST" :
			errorPopUp.Hide();
			errorPopUp.Waiting(1.5f,true);
			
			GameData.isReceiveFinish = true;
			GameData.isSendFinish = false;
			break;
			
		case "COGAMECREATE" :
			errorPopUp.Hide();
			SetWithFriendResult();
			break;
			
		case "COGAMESTART" :
			if(lormevex.GAME_DATA.playcheck == "1") {
				GameData.isCheckBadUser = true;
			}
			else {
				GameData.isCheckBadUser = false;
			}
			
			GameData.isSendStart = false;
			GameData.isReceiveStart = true;
			GameData.isWithFriendGameItemShop = false;
			REQUEST_TIMEOUT_COUNT = 0;
			
			switch( GameData.gameState ) {
			case GAME_STATE.ITEMSHOP :
				GameData.isReceiveStart = true;
				LormevexServer.instance.isReceivePurchase = false;
				
				break;
			}
			
			GameData.badUserCheck = lormevex.GAME_DATA.playcheck;
			
			break;
			
		case "COGAMEFINISH" :
			SetWithFriendResult();
			
			break;
			
		case "COGAMERETRY" :
			errorPopUp.Hide();
			GameData.isWithFriendGame = true;
			
			// A retry goes to the item shop in with-friend mode with itemShopTime set to 60.
			GameData.itemShopTime = 60;
			
			SetItemShop();
			break;
			
		case "COGAMERESULT" :
			// The player who owns the co-op game picks a friend next; the other side waits, as
			// after a normal finish.
			if(GameData.isMyCoOpGame){
				SetChoiceCoOpFriend();
			}else{
				errorPopUp.Hide();
				errorPopUp.Waiting(1.5f,true);
				
				GameData.isReceiveFinish = true;
				GameData.isSendFinish = false;
			}
			break;
		
		case "COGAMERESPOND" :
			GameData.isWithFriendGame = true;
			
			GameData.withPlayResultTime = 20;
			
			errorPopUp.Hide();
			
			SetWithFriendResult();
			
			break;
			
		case "SYSTEMGIFT" :
			UpdateMainTitleBar();
			
			GameData.oldGold = lormevex.GAME_DATA.gold;
			GameData.oldCookie = lormevex.GAME_DATA.money;
			
			CheckGift();
		
			break;
			
		case "COGAMEMSGREQ":
			errorPopUp.Hide();
			break;
			
		case "CHATROOMREFRESH":
			break;
			
		default :
			
			break;
		}
	}
	
	/// <summary>
	/// Shows the changes since the snapshot without moving it.
	/// </summary>
	private void UpdateMainTitleBar() {
		mainTitleBar.UpdateGold(lormevex.GAME_DATA.gold-GameData.oldGold);
		mainTitleBar.UpdateCookie(lormevex.GAME_DATA.money-GameData.oldCookie);
	}

	/// <summary>
	/// Handles server failures. Error 10005 shows its message straight away. Other errors hide the
	/// popup first, then a few commands get their own handling, and errorLevel decides the rest:
	/// levels 0 and 1 stay silent, level 2 retries the auto login, and any other level shows the
	/// message.
	/// </summary>
	void onSeverError(string cmd, string msg, int errorCode, int errorLevel) {
		if( errorCode == 10005 ) {
			GameData.isErrorCode10005 = true;
			
			errorPopUp.UpdateErrorMsg(cmd, msg, errorLevel);
		}
		else {
			
			if( errorCode == 170 ) {
				GameData.isErrorCode170 = true;
			}
			
			errorPopUp.Hide();
			
			switch( cmd ) {
				
			case "kakao_loginCekck" :
				// A failed login check shows the second connection string and the login buttons,
				// with no error popup.
				mainTitle.UpdateMsg( connectionString[1] );
				ShowLogInBtn();
				return;
				
			case "FINISH" :
				// A finish that fails with 10001 is resent once with the same score, money and
				// bad-user values.
				if( errorCode == 10001 && REQUEST_TIMEOUT_COUNT == 0 ) {
					GameData.isSendFinish = false;
					REQUEST_TIMEOUT_COUNT += 1;
					LormevexServer.instance.sendFinish(GameData.score, GameData.finishMoney, GameData.badUser);
					return;
				}
				break;
				
			case "COGAMEFINISH" :
				if( errorCode == 10001 && REQUEST_TIMEOUT_COUNT == 0 ) {
					GameData.isSendFinish = false;
					REQUEST_TIMEOUT_COUNT += 1;
					LormevexServer.instance.sendCoopFinish(GameData.score, GameData.finishMoney, GameData.badUser);
					return;
				}
				break;
				
			case "PAYMENT" :
				// A failed payment check moves on to the next stored receipt before the level
				// handling below.
				CheckPurchase();
				break;
			}
			
			switch( errorLevel ) {
			
			case 0 :
				return;
				
			case 1 :
				return;
				
			case 2 :
				if( tryAutoLogInCount >= 3 ) {
					errorPopUp.UpdateErrorMsg(cmd, msg, errorLevel);
					tryAutoLogInCount = 0;
				}
				else {
					// Retries after 0.5 s, again through Invoke by name.
					Invoke("TryAutoLogIn", 0.5f);
					tryAutoLogInCount +=1;
					return;
				}
				break;
				
			case 3 :
				break;
				
			case 4 :
				break;
				
			case 5 :
				break;
				
			case 6 :
				break;
			}
			
			errorPopUp.UpdateErrorMsg(cmd, msg, errorLevel);
		}
	}
	
	/// <summary>
	/// Tracks guest plays per day. If today's date and both keys are stored, the stored count
	/// decides between the normal guest confirm and the zero-count confirm. Otherwise the count
	/// starts at 5 and is saved. Example: the first guest tap of a day gives 5, and SetGuestGame
	/// lowers it to 4.
	/// </summary>
	private void CheckGuestGameCount( GameObject go ) {
		
		string dateStr = System.DateTime.Now.ToString("MM/dd/yyyy");
		
		string guestGameDateStr = GameData.GetGuestGameDate();
		
		if( dateStr == guestGameDateStr && PlayerPrefs.HasKey("GuestGameDate") && PlayerPrefs.HasKey("GuestGameCount") ) {
			int guestCount = PlayerPrefs.GetInt("GuestGameCount");
			
			if( guestCount == 0 ) {
				GameData.guestGameCount = 0;
				errorPopUp.UpdateConfirm(CONFIRM_TYPE.GUESTLOGIN_ZERO);
			}
			else {
				GameData.guestGameCount = guestCount;
				errorPopUp.UpdateConfirm(CONFIRM_TYPE.GUESTLOGIN);
			}
		}
		else {
			GameData.guestGameCount = 5;
			errorPopUp.UpdateConfirm(CONFIRM_TYPE.GUESTLOGIN);
			GameData.UpdateGuestGameData();
		}
	}
	
	public void CheckWithPlayDotCount() {
		if( GameData.IsPhone() ) {
			int count = lormevex.CoopData.reqCount;

			withPlayDotCount.text = count.ToString();
			
			if( count <= 0 ) {
				countResult.gameObject.SetActiveRecursively(false);
			}
			else {
				countResult.gameObject.SetActiveRecursively(true);
			}
		}
		else {
			// Off the phone the label always shows "99" and countResult stays as it is.
			withPlayDotCount.text = "99";
		}
	}
	
	/// <summary>
	/// Lowers the stored guest count by one and starts play. isTest keeps SendStartGame from
	/// sending, and isGuestGame makes Update and OnApplicationPause skip their handling.
	/// </summary>
	public void SetGuestGame() {		
		int curCount = PlayerPrefs.GetInt("GuestGameCount");
		curCount--;
		PlayerPrefs.SetInt("GuestGameCount",curCount);
		
		GameData.isGuestGame = true;
		GameData.isTest = true;
		
		StartGame();
	}
	
	void OnGUI() {
	}
}
