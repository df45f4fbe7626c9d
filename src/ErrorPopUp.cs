/*
 * Runs one shared pop-up that serves as a confirmation dialog chosen by CONFIRM_TYPE
 * (UpdateConfirm), as a server error message (UpdateErrorMsg) and as a blocking spinner overlay
 * (Waiting and the Wait coroutine). Each show method records currentConfirmType,
 * currentErrorLevel, currentCmd and eventLink, and the Confirm and Cancel click handlers read that
 * state later to pick an action. Message strings can carry an '@'- or '|'-separated header that is
 * split into label text, an image URL to download, a link to open and a flag for the cancel
 * button. GameData.isErrorPopUp is set while the pop-up or spinner is up and cleared when it
 * closes.
 */
using UnityEngine;
using System.Collections;

public class ErrorPopUp : MonoBehaviour {
	public LobbyMain lobbyMain;
	public EventImageDownLoader eventImage;
	
	public GameObject confirmBtn;
	public GameObject cancelBtn;
	
	public GameObject loadingBird;
	
	public UILabel errorText;
	
	/// <summary>
	/// Indexed by (int)CONFIRM_TYPE to get each type's default text, so it needs an entry for every
	/// type passed to UpdateConfirm or the lookup throws.
	/// </summary>
	public string[] commandString;
	
	/// <summary>
	/// Label text shown while an event image downloads in place of a message.
	/// </summary>
	public string loadingText;
	/// <summary>
	/// Only index 1 is read, as a format string whose {0} is filled with a newline for
	/// CHATROOM_INVITE.
	/// </summary>
	public string[] chattingPlusMsg;
	
	/// <summary>
	/// -1 marks confirm mode. UpdateErrorMsg stores the server's level here, and Confirm takes its
	/// error branch only when the value is above 0.
	/// </summary>
	int currentErrorLevel = -1;
	/// <summary>
	/// Command name passed to UpdateErrorMsg. UpdateConfirm empties it, so its pop-ups hit the
	/// empty case of Confirm's command switch.
	/// </summary>
	string currentCmd;
	CONFIRM_TYPE currentConfirmType;
	
	/// <summary>
	/// X positions SetBoth uses to place the two buttons side by side. SetConfirm and SetCancel
	/// center a single button at 0 instead.
	/// </summary>
	int cancelX = -128;
	int confirmX = 130;
	
	/// <summary>
	/// Link parsed out of the current message. Confirm opens it after its switches unless a case
	/// returned first or cleared it.
	/// </summary>
	string eventLink = string.Empty;
	
	/// <summary>
	/// Wires both buttons to Confirm and Cancel through NGUI's event listener. On a non-phone
	/// platform it opens the server notice pop-up right away.
	/// </summary>
	void Awake() {
		UIEventListener listener = UIEventListener.Get(confirmBtn);
		listener.onClick = Confirm;	
		listener = UIEventListener.Get(cancelBtn);
		listener.onClick = Cancel;
		
		if(!GameData.IsPhone())
		{
			UpdateConfirm(CONFIRM_TYPE.SERVER_NOTICE);	
		}
	}
	
	/// <summary>
	/// Handles the confirm button in four stages: the two GameData error flags, then the error
	/// level or confirm type, then currentCmd, then the pending link and the hide step. A case that
	/// returns skips every later stage, hiding included. Cases that call Waiting swap the dialog
	/// for the spinner.
	/// </summary>
	void Confirm(GameObject go) {
		// These flags win over every other state. Each one clears itself before acting, so a later
		// click goes through the normal path.
		if(GameData.isErrorCode10005)
		{
			GameData.isErrorCode10005 = false;
			lobbyMain.SetTitleUI();
			lobbyMain.ShowLogInBtn();
			return;
		}
		else if(GameData.isErrorCode170)
		{
			GameData.isErrorCode170 = false;
			LormevexServer.instance.unregister();
			return;
		}
		
		// Levels 2, 4 and 5 return to the title, start auto-login and hide. Level 1, or any other
		// positive level without a case, falls through to the command switch.
		if(currentErrorLevel > 0) //error
		{
			switch(currentErrorLevel)
			{
				case 2 :	if(GameData.gameState != GAME_STATE.TITLE)
							{
								lobbyMain.SetTitleUI();
							}
							
							LormevexServer.instance.AutoLogin();
							this.gameObject.SetActiveRecursively(false);
							return;
				// Returns without hiding, so the pop-up stays up after the market opens.
				// The hide check at the end of Confirm also keeps level 3 open.
				case 3 :	LormevexServer.instance.goMarket();
							return;
				case 4 :	if(eventLink != string.Empty)
							{
								Application.OpenURL(eventLink);   
							}
							
							if(GameData.gameState != GAME_STATE.TITLE)
							{
								lobbyMain.SetTitleUI();
							}
							LormevexServer.instance.AutoLogin();
							this.gameObject.SetActiveRecursively(false);
							return;
				case 5 :	if(GameData.gameState != GAME_STATE.TITLE)
							{
								lobbyMain.SetTitleUI();
							}
							LormevexServer.instance.AutoLogin();
							this.gameObject.SetActiveRecursively(false);
							return;
			}
		}
		else
		{
			// Confirm mode. A pop-up from UpdateErrorMsg with level 0 or below also lands here,
			// usually with type NONE.
			switch(currentConfirmType) {
				// NONE returns without hiding, and CheckEvent runs.
				case CONFIRM_TYPE.NONE:
								lobbyMain.CheckEvent();
								
								return;
				// With no exit pop-up text set, this quits at once. Otherwise the exit pop-up
				// shows at most once a day: the stored date string is compared with today's in
				// MM/dd/yyyy form. A match (with the key present) quits; a mismatch stores today
				// and reuses this pop-up as EXITPOPUP.
				case CONFIRM_TYPE.QUIT:
								if(lormevex.GAME_DATA.exitPopUp == string.Empty)
								{
									Application.Quit();
								}
								else
								{
									System.DateTime theTime = System.DateTime.Now;
									string currentDate = theTime.ToString("MM/dd/yyyy");
									string beforeDate = GameData.GetExitPopUpDate();
									
									if((currentDate == beforeDate)&&(PlayerPrefs.HasKey("ExitPopUpDate")))
									{
										Application.Quit();
									}
									else
									{
										GameData.UpdateExitPopUpDate();
										UpdateConfirm(CONFIRM_TYPE.EXITPOPUP);
									}
									return;
								}
								break;
				case CONFIRM_TYPE.NOCANDY:
								lobbyMain.SetCookieShop();
								break;
				case CONFIRM_TYPE.BUYGOLD:
								// The item id is "gold_" plus buyGoldNum, so a value of 3 gives
								// "gold_3".
								LormevexServer.instance.buyItem("gold_"+GameData.buyGoldNum);
								break;
				case CONFIRM_TYPE.BUYCANDY:
								break;
				case CONFIRM_TYPE.BUYHEART:
								break;
				case CONFIRM_TYPE.NOGOLD_TO_BUYCANDY:
								lobbyMain.SetGoldShop();
								break;
				case CONFIRM_TYPE.NOGOLD_TO_BUYHEART:
								lobbyMain.SetGoldShop();
								break;
				case CONFIRM_TYPE.LOGOUT:
								LormevexServer.instance.kakaoLogout();
								break;
				// Waiting replaces the dialog with the spinner for up to 12 seconds while the
				// request is pending.
				case CONFIRM_TYPE.SENDHEART:
								LormevexServer.instance.sendLife(GameData.sendUid);
								Waiting(12.0f, true);
								return;
				case CONFIRM_TYPE.NOMESSAGE:
								break;
				case CONFIRM_TYPE.SERVER_NOTICE:
								// Clears the notice so Cancel on a VERSION_ALERT will not show it
								// again.
								lormevex.GAME_DATA.noticeMsg = string.Empty;
								lobbyMain.CheckEvent();
								return;			
				case CONFIRM_TYPE.BUYCOIN_COMPLETE:
								break;
				case CONFIRM_TYPE.BUYHEART_COMPLETE:
								break;
				case CONFIRM_TYPE.RANKUP_SENDHEART:
								LormevexServer.instance.winSendLife(GameData.sendUid);
								lobbyMain.rankUpPopUp.HideSendHeartBtn();
								Waiting(12.0f, true);	
								return;
				case CONFIRM_TYPE.PREMIUM_SENDHEART:
								LormevexServer.instance.sendLife(GameData.sendUid);
								Waiting(12.0f, true);
								return;
				case CONFIRM_TYPE.VERSION_ALERT:
								LormevexServer.instance.goMarket();
				
								break;
				case CONFIRM_TYPE.INVITE_FRIEND:
								LormevexServer.instance.inviteFriend(GameData.sendUid);
								// Marks the friend as invited locally and hides the invite button
								// held in GameData before any reply arrives.
								lormevex.GAME_DATA.getUser(GameData.sendUid).isInvited = true;
								GameData.inviteBtn.gameObject.SetActiveRecursively(false);
								
								Waiting(12.0f, true);
								return;			
				case CONFIRM_TYPE.EVENT_REVIEW:
								LormevexServer.instance.goReview();
								
								break;
				
				case CONFIRM_TYPE.EVENT_INVITE:
								lobbyMain.mainTitleBar.UpdateMydInfo();
								
								break;
								
				case CONFIRM_TYPE.SERVERCHECK_ALERT:
								lobbyMain.TryAutoLogIn();
								
								break;
								
				case CONFIRM_TYPE.SERVERCHECK_DOWN:
								// Confirm and Cancel both quit the app here; Confirm first opens
								// the maintenance link if one was parsed.
								if(eventLink != string.Empty)
								{
									Application.OpenURL(eventLink);   
								}
								Application.Quit();
								
								return;
				case CONFIRM_TYPE.SENDGIFT:
								// Stores the current gold in GameData.oldGold before sending a
								// gift of 50.
								GameData.oldGold = lormevex.GAME_DATA.gold;
								
								LormevexServer.instance.sendGift(GameData.sendUid, 50);
								Waiting(12.0f, true);	
								return;
				
				case CONFIRM_TYPE.NOGOLD_TO_SENDGIFT:
								lobbyMain.SetGoldShop();
								break;
								
				// Withdrawal takes two confirms. The first only swaps in WITHDRAWAL_REQUESTION;
				// the second calls unregister.
				case CONFIRM_TYPE.WITHDRAWAL:
								UpdateConfirm(CONFIRM_TYPE.WITHDRAWAL_REQUESTION);
								return;
								
				case CONFIRM_TYPE.WITHDRAWAL_REQUESTION:
								LormevexServer.instance.unregister();
								Waiting(12.0f, true);	
								return;
								
				case CONFIRM_TYPE.RECEIVE_GIFT:
								// Accepts and then removes the entry at index 0, so the list must
								// hold at least one gift.
								LormevexServer.instance.acceptGift(lormevex.GAME_DATA.goldGiftMsgList[0].orgMsg);
								lormevex.GAME_DATA.goldGiftMsgList.RemoveAt(0);
								Waiting(12.0f, true);	
								return;
								
				case CONFIRM_TYPE.NOT_PREMIUM_SENDHEART:
								LormevexServer.instance.sendLife(GameData.sendUid);
								Waiting(12.0f, true);
								return;
								
				case CONFIRM_TYPE.NEWWEEK_ALERT:
								GameData.gameState = GAME_STATE.NONE;
								lobbyMain.SetLastWeekRanking();
								break;
				
				case CONFIRM_TYPE.BUYGOLD_COMPLETE:
								lobbyMain.CheckPurchase();
								return;
				
				case CONFIRM_TYPE.GUESTLOGIN:
								lobbyMain.SetGuestGame();
								break;
				case CONFIRM_TYPE.SYSTEM_GIFT:
								LormevexServer.instance.acceptSystemGift(GameData.systemGiftOrgMsg);
								// The accept uses GameData.systemGiftOrgMsg, but the removal still
								// drops index 0 of goldGiftMsgList.
								lormevex.GAME_DATA.goldGiftMsgList.RemoveAt(0);
								Waiting(12.0f, true);	
								return;
				
				case CONFIRM_TYPE.OPEN_CUPONURL:
								lobbyMain.goldShop.gameObject.SetActiveRecursively(false);
								lobbyMain.cookieShop.gameObject.SetActiveRecursively(false);
								GameData.gameState = GAME_STATE.NONE;
								GameData.isOpenCuponUrl = true;
								// Decodes %3D and %26 to = and & before opening the coupon page.
								// The 120000-second wait keeps the spinner up until Hide or
								// another pop-up stops the coroutine.
								Application.OpenURL(lormevex.GAME_DATA.couponURL.Replace("%3D", "=").Replace("%26", "&"));
								
								Waiting(120000.0f, true);	
								return;
				
				case CONFIRM_TYPE.WITHPLAY_ALERT:
								// The spinner goes up before the co-game request so that further
								// clicks are blocked during it.
								Waiting(12.0f, true);	
								GameData.isWithFriendGame = true;
								LormevexServer.instance.createCoGame();
								return;
				
				case CONFIRM_TYPE.NOGOLD_TO_WITHPLAY:
								lobbyMain.SetGoldShop();
								break;
				
				case CONFIRM_TYPE.WITHPLAY_USEGOLD:
								Waiting(12.0f, true);	
								GameData.isWithFriendGame = true;
								LormevexServer.instance.createCoGame();
								return;
		
				case CONFIRM_TYPE.NOHEART_TO_WITHPLAY:
								lobbyMain.SetHeartShop();
								break;
								
				case CONFIRM_TYPE.SEND_WITHPLAY_RESULT:		
								lobbyMain.withFriendResult.SendResultToFriend();
								return;
				
				case CONFIRM_TYPE.REQUEST_WITHPLAY:
								Waiting(12.0f, true);
								LormevexServer.instance.reqCoGame(GameData.sendWithPlayResultFriendUid);
								return;
				
				case CONFIRM_TYPE.CHEER:
								Waiting(12.0f, true);
								LormevexServer.instance.sendReqMsg(GameData.cheerId);
								return;
								
				// Notifies the server, opens the exit pop-up's link and then quits.
				case CONFIRM_TYPE.EXITPOPUP:
								LormevexServer.instance.exitGame();
								Application.OpenURL(eventLink);
								Application.Quit();
								return;
								
				case CONFIRM_TYPE.RANKTOP_PROMOEVENT :
								if(eventLink != string.Empty)
								{
									Application.OpenURL(eventLink);   
									// Opened here, so the link step after the command switch skips it.
									eventLink = string.Empty;
								}
								break;
				
				case CONFIRM_TYPE.SEASON_GIFT :
								LormevexServer.instance.sendLife(GameData.sendUid);
								Waiting(12.0f, true);
								return;
								
				case CONFIRM_TYPE.FROM_CHATTING_PLUS :
							// Fills {from} in the invite template with the local user's nickname
							// before sending it to the chat room.
							string kakaoMsg = lormevex.GAME_DATA.chatRoomInviteMsg.Replace("{from}", lormevex.GAME_DATA.localUser.nickname);
							
							PandoraManager.instance.kakaoSendRoomMessage(lormevex.GAME_DATA.chatroomId, kakaoMsg, string.Empty);
							lobbyMain.CheckInitPopUp();
							
							return;
							
				case CONFIRM_TYPE.RETURN_TO_KAKAO :
							// On Android the chat room token is appended to the URL; other
							// platforms open the bare scheme.
							if(Application.platform == RuntimePlatform.Android)
							{
								Application.OpenURL("kakaolink://sendurl?clientToken="+lormevex.GAME_DATA.chatroomToken);
							}
							else
							{
								Application.OpenURL("kakaolink://");
							}
							
							break;
							
				// Same once-a-day exit pop-up flow as QUIT.
				case CONFIRM_TYPE.CHATTING_PLUS_QUIT :
								if(lormevex.GAME_DATA.exitPopUp == string.Empty)
								{
									Application.Quit();
								}
								else
								{
									System.DateTime theTime = System.DateTime.Now;
									string currentDate = theTime.ToString("MM/dd/yyyy");
									string beforeDate = GameData.GetExitPopUpDate();
									
									if((currentDate == beforeDate)&&(PlayerPrefs.HasKey("ExitPopUpDate")))
									{
										Application.Quit();
									}
									else
									{
										GameData.UpdateExitPopUpDate();
										UpdateConfirm(CONFIRM_TYPE.EXITPOPUP);
									}
									return;
								}
								break;
								
				case CONFIRM_TYPE.CHATROOM_INVITE :
						// The sent text is the local nickname in single quotes followed by
						// chattingPlusMsg[1] with a newline in its {0}.
						string sSend = string.Format(chattingPlusMsg[1], "\n");
						PandoraManager.instance.kakaoSendRoomMessage(lormevex.GAME_DATA.chatroomId, "\'"+lormevex.GAME_DATA.localUser.nickname+"\'"+sSend, string.Empty);
						break;
						
				case CONFIRM_TYPE.SEND_CHATTINGPLUS_RESULT :
						PandoraManager.instance.kakaoSendRoomMessage(lormevex.GAME_DATA.chatroomId, GameData.GetRankingString(), string.Empty);
						break;
						
				case CONFIRM_TYPE.RETURN_TO_NOMAL_GAME :
						lobbyMain.gotoNomalGame();
						break;
			}
		}
		
		// Reached by the error branch's level-1 path and by every confirm case that breaks. Any
		// command not listed here refreshes the title bar info.
		switch(currentCmd) {
			case "AUTH":			LormevexServer.instance.AutoLogin();
									break;
			case "INIT":			lobbyMain.kakaoLogInBtn.gameObject.SetActiveRecursively(true);
									lobbyMain.mainTitle.HideMsg();
									lobbyMain.mainTitle.StopBird();
									break; 
			case "INVITEDLIST":
									break;
			case "kakao_loginCekck":	lobbyMain.kakaoLogInBtn.gameObject.SetActiveRecursively(true);
										break;
			case "BUYCOIN":				lobbyMain.SetCookieShop();
										break;
			case "LIFEMSGLIST":			lobbyMain.message.Show();
										break;
			case "START":			
										// Clears the start flags held in GameData, the StartBtn
										// component and itemShopMain, then returns to the ranking
										// UI.
										GameData.isSendStart = false;
										lobbyMain.itemShopMain.startBtn.GetComponent<StartBtn>().isClick = false;
										lobbyMain.itemShopMain.isClickStartBtn = false;
										lobbyMain.SetMainRankingUI();
										break;
			case "FINISH":
										lobbyMain.SetMainRankingUI();
										break;
			case "" :
										break;
			default :	lobbyMain.mainTitleBar.UpdateMydInfo();
						break;
		}
		
		// Opens the link parsed by CheckLinkMsg, CheckPopUpMsg or UpdateErrorMsg.
		if(eventLink != string.Empty)
		{
			Application.OpenURL(eventLink);   
		}
		
		// UpdateErrorMsg normally sets the type to NONE, so an error pop-up that reaches this
		// point stays open, as do SENDHEART and level 3.
		if((currentConfirmType != CONFIRM_TYPE.NONE)&&(currentConfirmType != CONFIRM_TYPE.SENDHEART)&&(currentErrorLevel != 3))
		{
			GameData.isErrorPopUp = false;
			this.gameObject.SetActiveRecursively(false);	
		}
		
	}
	
	
	/// <summary>
	/// Runs type-specific cleanup first; some types return here to keep the pop-up open or to quit.
	/// Level 4 then goes back to the title, and ClosePopUp hides the rest.
	/// </summary>
	void Cancel(GameObject go) {
		switch(currentConfirmType) {
			case CONFIRM_TYPE.QUIT:
			case CONFIRM_TYPE.CHATTING_PLUS_QUIT:
							// Undoes the pause and mute that UpdateConfirm set for both quit prompts.
							Time.timeScale = 1.0f;
							GameData.SoundOn();
							break;
			case CONFIRM_TYPE.NOCANDY:
							GameData.buyItemList[0] = -1;
							GameData.buyItemList[1] = -1;
							GameData.buyItemList[2] = -1;
							GameData.buyItemList[3] = -1;
							lobbyMain.mainTitleBar.UpdateMydInfo();
							lobbyMain.itemShopMain.RefreshSlot();
							break;
			case CONFIRM_TYPE.NOGOLD_TO_BUYCANDY:
							break;
			case CONFIRM_TYPE.NOGOLD_TO_BUYHEART:
							
							break;
			case CONFIRM_TYPE.LOGOUT:
							
							break;
			case CONFIRM_TYPE.SENDHEART:
							
							break;
			// When a notice is queued, this reuses the pop-up to show it instead of closing.
			// SetConfirm resets the buttons before CheckLinkMsg, so a trailing flag can still call
			// SetBoth. The type is set afterwards because CheckLinkMsg leaves it unchanged.
			case CONFIRM_TYPE.VERSION_ALERT:
							if(lormevex.GAME_DATA.noticeMsg != string.Empty)
							{
								SetConfirm();
								CheckLinkMsg(lormevex.GAME_DATA.noticeMsg);
								currentConfirmType = CONFIRM_TYPE.SERVER_NOTICE;
								lormevex.GAME_DATA.noticeMsg = string.Empty;
								return;
							}
							break;
							
			case CONFIRM_TYPE.SERVERCHECK_DOWN:
							Application.Quit();
							return;
							
			case CONFIRM_TYPE.SERVERCHECK_ALERT:
							lobbyMain.TryAutoLogIn();
							break;
							
			// Returns without closing; CheckEvent decides what comes next.
			case CONFIRM_TYPE.SERVER_NOTICE:
							lormevex.GAME_DATA.noticeMsg = string.Empty;
							lobbyMain.CheckEvent();
							return;	
			
			case CONFIRM_TYPE.SEND_WITHPLAY_RESULT:
							lobbyMain.withFriendResult.ContinueTimer();
							break;
							
			case CONFIRM_TYPE.EXITPOPUP:
							Application.Quit();
			
							return;	
							
			case CONFIRM_TYPE.FROM_CHATTING_PLUS :
						lobbyMain.CheckInitPopUp();
										return;
		}
		
		// Level 4 returns to the title on cancel without the auto-login that Confirm starts.
		switch(currentErrorLevel) {
			case 4:		if(GameData.gameState != GAME_STATE.TITLE)
						{
							lobbyMain.SetTitleUI();
						}
						break;		
		}
		
		ClosePopUp();
	}

	/// <summary>
	/// Turns the pop-up into a dialog of the given type. It resets the error state, loads the
	/// default text from commandString and shows a single centered confirm button. The switch below
	/// then overrides the text or adds the cancel button.
	/// </summary>
	public void UpdateConfirm(CONFIRM_TYPE confirmType) {
		
		eventLink = string.Empty;
		
		GameData.isErrorPopUp = true;
		// Stops a pending Wait timer so it cannot hide this new pop-up when it fires.
		StopCoroutine("Wait");
		// Turning the object off and back on leaves every child active, which is why the spinner
		// is hidden and SetConfirm turns cancel off right after.
		this.gameObject.SetActiveRecursively(false);
		
		currentErrorLevel = -1;
		currentCmd = string.Empty;
		currentConfirmType = confirmType;
		this.gameObject.SetActiveRecursively(true);
		
		loadingBird.gameObject.SetActiveRecursively(false);
		
		errorText.text = commandString[(int)confirmType];
		
		eventImage.RemoveImage();
		
		SetConfirm();
		
		switch(confirmType) {
			case CONFIRM_TYPE.QUIT:
								// Pauses game time and mutes sound while asking. Cancel undoes
								// both; Confirm may quit instead.
								Time.timeScale = 0.0f;
								GameData.SoundOff();
								SetBoth();
								break;
			case CONFIRM_TYPE.NOCANDY:
								SetBoth();
								break;
			case CONFIRM_TYPE.BUYCANDY:
								SetBoth();
								break;
			case CONFIRM_TYPE.BUYHEART:
								SetBoth();
								
								break;
			case CONFIRM_TYPE.NOGOLD_TO_BUYCANDY:
								SetBoth();
								
								break;
			case CONFIRM_TYPE.NOGOLD_TO_BUYHEART:
								SetBoth();
								
								break;
			case CONFIRM_TYPE.LOGOUT:
								SetBoth();
								
								
								break;
			case CONFIRM_TYPE.SENDHEART:
								errorText.text = GameData.sendNickname+commandString[(int)confirmType];
								
								SetBoth();
								break;
			// The notice string may add a link, an image or a cancel button through its '@'
			// header.
			case CONFIRM_TYPE.SERVER_NOTICE:
								CheckLinkMsg(lormevex.GAME_DATA.noticeMsg);
								break;
			case CONFIRM_TYPE.RANKUP_SENDHEART:
								// No SetBoth call here, so only the confirm button shows.
								errorText.text = GameData.sendNickname+string.Empty+commandString[(int)confirmType];
								
								break;
			case CONFIRM_TYPE.PREMIUM_SENDHEART:
								errorText.text = string.Format(commandString[(int)confirmType], lormevex.GAME_DATA.premiumHeartN);
								SetBoth();
								break;
			case CONFIRM_TYPE.VERSION_ALERT:
								if(lormevex.GAME_DATA.rcmClientMsg != string.Empty)
								{
									errorText.text = lormevex.GAME_DATA.rcmClientMsg;
								}
								SetBoth();
								break;
			case CONFIRM_TYPE.INVITE_FRIEND:
								// The {from} in invitePopupText becomes sendNickname, followed by
								// commandString formatted with invitedCount.
								errorText.text = lormevex.GAME_DATA.invitePopupText.Replace("{from}", GameData.sendNickname)+string.Format(commandString[(int)confirmType], lormevex.GAME_DATA.invitedCount);
								SetBoth();
								
								break;
			case CONFIRM_TYPE.EVENT_REVIEW:
								SetBoth();
								break;
			case CONFIRM_TYPE.EVENT_INVITE:
								// An invite the server gives no reward for shows 0.
								int inviteReward;
								lormevex.GAME_DATA.invitedReward.TryGetValue("MONEY", out inviteReward);
								// The invite count (as a string) and the reward are the first and
								// second format arguments.
								errorText.text = string.Format(commandString[(int)confirmType], lormevex.GAME_DATA.invitedCount.ToString(), inviteReward);
								break;
			
			case CONFIRM_TYPE.SERVERCHECK_ALERT:
								CheckLinkMsg(GameData.serverCheckAlertMsg);
								break;
			
			case CONFIRM_TYPE.SERVERCHECK_DOWN:
								CheckLinkMsg(GameData.serverCheckDownMsg);
								
								break;
								
			case CONFIRM_TYPE.SENDGIFT:
								// The nickname is wrapped in an NGUI color tag and its [-] closing
								// tag.
								errorText.text = string.Format(commandString[(int)confirmType], "[6699FF]"+GameData.sendNickname+"[-]");
								SetBoth();
								
								break;
								
			case CONFIRM_TYPE.NOGOLD_TO_SENDGIFT:
								SetBoth();
								
								break;
								
			case CONFIRM_TYPE.RECEIVE_GIFT:
								errorText.text = string.Format(commandString[(int)confirmType], GameData.sendUid);
								break;
								
			case CONFIRM_TYPE.WITHDRAWAL:
								SetBoth();
								break;
			
			case CONFIRM_TYPE.WITHDRAWAL_REQUESTION:
								SetBoth();
								break;
								
			case CONFIRM_TYPE.NOT_PREMIUM_SENDHEART:
								errorText.text = string.Format(commandString[(int)confirmType], lormevex.GAME_DATA.premiumHeartN);
								SetBoth();
								break;
								
			case CONFIRM_TYPE.NEWWEEK_ALERT:
								// Clears the message after reading it so it is shown only once.
								errorText.text = lormevex.GAME_DATA.resetRecordMsg;
								lormevex.GAME_DATA.resetRecordMsg = string.Empty;
								break;
								
			case CONFIRM_TYPE.GUESTLOGIN:
								errorText.text = string.Format(commandString[(int)confirmType], GameData.guestGameCount);
								SetBoth();
								break;
								
			case CONFIRM_TYPE.GUESTLOGIN_ZERO:
								errorText.text = string.Format(commandString[(int)confirmType], GameData.guestGameCount);
								break;
								
			case CONFIRM_TYPE.SYSTEM_GIFT:
								// The system gift text uses the '|' form that CheckPopUpMsg
								// parses.
								CheckPopUpMsg(GameData.systemGiftMsg);
								break;
								
			case CONFIRM_TYPE.OPEN_CUPONURL:
								SetBoth();
								break;
								
			case CONFIRM_TYPE.NOGOLD_TO_WITHPLAY:
								SetBoth();
								
								break;
								
			case CONFIRM_TYPE.WITHPLAY_USEGOLD:
								SetBoth();
								break;
								
			case CONFIRM_TYPE.NOHEART_TO_WITHPLAY:
								SetBoth();
								
								break;
								
			case CONFIRM_TYPE.REQUEST_WITHPLAY:
								SetBoth();
								
								break;
								
			case CONFIRM_TYPE.SEND_WITHPLAY_RESULT:
								SetBoth();
								
								break;
								
			case CONFIRM_TYPE.EXITPOPUP:
								CheckPopUpMsg(lormevex.GAME_DATA.exitPopUp);
								SetBoth();
								
								break;
			
			case CONFIRM_TYPE.RANKTOP_PROMOEVENT :
								CheckPopUpMsg(lormevex.GAME_DATA.topSlotPopUp);
								SetBoth();
								
								break;
			
			case CONFIRM_TYPE.SEASON_GIFT :
								errorText.text = lormevex.GAME_DATA.seasonGiftPopUpText.Replace("{premiumcount}", lormevex.GAME_DATA.premiumHeartN.ToString());
								
								SetBoth();
								break;
								
			case CONFIRM_TYPE.FROM_CHATTING_PLUS :
								errorText.text = lormevex.GAME_DATA.chatRoomInvitePopUp;
								SetBoth();
								break;
								
			case CONFIRM_TYPE.RETURN_TO_KAKAO :
								errorText.text = lormevex.GAME_DATA.chatRoomKakaoPopUp;
								SetBoth();
								break;
								
			case CONFIRM_TYPE.CHATTING_PLUS_QUIT :
								errorText.text = lormevex.GAME_DATA.chatRoomExitPopUp;
								Time.timeScale = 0.0f;
								GameData.SoundOff();
								SetBoth();
								break;
								
			case CONFIRM_TYPE.CHATROOM_INVITE :
								errorText.text = lormevex.GAME_DATA.chatRoomInviteMsg;
								
								SetBoth();
								break;
								
			case CONFIRM_TYPE.SEND_CHATTINGPLUS_RESULT :
								errorText.text = lormevex.GAME_DATA.chatRoomResultPopUp;
								SetBoth();
								break;
								
			case CONFIRM_TYPE.RETURN_TO_NOMAL_GAME :
								errorText.text = lormevex.GAME_DATA.chatRoomNomalGamePopup;
								SetBoth();
								break;
		}
		
		// Hides the spinner even when a case above reactivated children.
		loadingBird.SetActiveRecursively(false);
	}

	/// <summary>
	/// Parses the '|' form "TEXT_OR_IMAGEURL|LINK" after decoding %3D and %26. A second part
	/// becomes eventLink. A message starting with "http" downloads parts[0] as an image and shows
	/// loadingText; any other message shows parts[0] as text. An empty message yields one empty
	/// part: empty text and no link.
	/// </summary>
	void CheckPopUpMsg(string sMsg)
	{
		string msg = sMsg.Replace("%3D", "=").Replace("%26", "&");
		eventLink = string.Empty;
		
		string[] parts = msg.Split('|');
		
		if(parts.Length > 1)
		{
			eventLink = parts[1];
		}
		
		if(msg.StartsWith("http"))
		{
			errorText.text = loadingText;
		
			eventImage.url = parts[0];
			eventImage.startDownload();
		}
		else
		{
			errorText.text = parts[0];
		}
	}
	
	/// <summary>
	/// Parses the '@' form, whose first field picks the layout: "0@LINK@TEXT" and "1@LINKBASE@TEXT"
	/// (user ID appended) give a link and text; "2@IMAGE" downloads an image; "3@IMAGE@LINK" and
	/// "4@IMAGE@LINKBASE" (user ID appended) do both. A last field of "1" adds the cancel button,
	/// so "0@L@Hi@1" shows Hi with both buttons and link L. Any other first field leaves the whole
	/// decoded message as the text.
	/// </summary>
	void CheckLinkMsg(string msg)
	{
		msg = msg.Replace("%3D", "=").Replace("%26", "&");
		eventLink = string.Empty;
		
		string[] parts = msg.Split('@');
		
		if(parts[0] == "0")
		{
			eventLink = parts[1];
			msg = parts[2];
			
			if((parts.Length == 4)&&(parts[3] == "1"))
			{
				SetBoth();
			}
		}
		else if(parts[0] == "1")
		{
			eventLink = parts[1]+PandoraManager.instance.localUser.userID;
			msg = parts[2];
			if((parts.Length == 4)&&(parts[3] == "1"))
			{
				SetBoth();
			}
		}
		else if(parts[0] == "2")
		{
			msg = loadingText;
			eventImage.url = parts[1];
			eventImage.startDownload();
			
			// Type 2 has no link field, so its flag sits in the third field rather than the
			// fourth.
			if((parts.Length == 3)&&(parts[2] == "1"))
			{
				SetBoth();
			}
		}
		else if(parts[0] == "3")
		{
			msg = loadingText;
			eventImage.url = parts[1];
			eventImage.startDownload();
			eventLink = parts[2];
			
			if((parts.Length == 4)&&(parts[3] == "1"))
			{
				SetBoth();
			}
		}
		else if(parts[0] == "4")
		{
			msg = loadingText;
			eventImage.url = parts[1];
			eventImage.startDownload();
			eventLink = parts[2]+PandoraManager.instance.localUser.userID;
			
			if((parts.Length == 4)&&(parts[3] == "1"))
			{
				SetBoth();
			}
		}
		
		errorText.text = msg;
	}
	
	/// <summary>
	/// Shows a server error. It uses the same '@' header as CheckLinkMsg but tracks in setCancelBtn
	/// whether the flag asked for cancel. SetConfirm runs before parsing so that SetBoth from the
	/// flag wins. The cmd and level are stored for Confirm and Cancel.
	/// </summary>
	public void UpdateErrorMsg(string cmd, string msg, int errorLevel) {
		
		msg = msg.Replace("%3D", "=").Replace("%26", "&");
		
		eventImage.RemoveImage();
		
		eventLink = string.Empty;
		
		SetConfirm();
		
		string[] parts = msg.Split('@');
		bool setCancelBtn = false;
		
		if(parts[0] == "0")
		{
			eventLink = parts[1];
			msg = parts[2];
			
			if((parts.Length == 4)&&(parts[3] == "1"))
			{
				SetBoth();
				setCancelBtn = true;
			}
		}
		else if(parts[0] == "1")
		{
			eventLink = parts[1]+PandoraManager.instance.localUser.userID;
			msg = parts[2];
			
			if((parts.Length == 4)&&(parts[3] == "1"))
			{
				SetBoth();
				setCancelBtn = true;
			}
		}
		else if(parts[0] == "2")
		{
			msg = loadingText;
			eventImage.url = parts[1];
			eventImage.startDownload();
			
			if((parts.Length == 3)&&(parts[2] == "1"))
			{
				SetBoth();
				setCancelBtn = true;
			}
		}
		else if(parts[0] == "3")
		{
			msg = loadingText;
			eventImage.url = parts[1];
			eventImage.startDownload();
			eventLink = parts[2];
			
			if((parts.Length == 4)&&(parts[3] == "1"))
			{
				SetBoth();
				setCancelBtn = true;
			}
		}
		else if(parts[0] == "4")
		{
			msg = loadingText;
			eventImage.url = parts[1];
			eventImage.startDownload();
			eventLink = parts[2]+PandoraManager.instance.localUser.userID;
			
			if((parts.Length == 4)&&(parts[3] == "1"))
			{
				SetBoth();
				setCancelBtn = true;
			}
		}
		
		errorText.text = msg;
		
		GameData.isErrorPopUp = true;
		StopCoroutine("Wait");
		if(!GameData.isErrorCode170 || !GameData.isErrorCode10005)
		{
			currentConfirmType = CONFIRM_TYPE.NONE;
		}
		currentCmd = cmd;
		currentErrorLevel = errorLevel;
		
		// LIFEMSGLIST opens the message window now, and Confirm shows it again through the command
		// switch.
		if(currentCmd == "LIFEMSGLIST")
		{
			lobbyMain.message.Show();
		}
		
		// Activating everything also turns the cancel button on, so it is turned back off below
		// unless the header asked for it.
		this.gameObject.SetActiveRecursively(true);
		loadingBird.SetActiveRecursively(false);
		
		if(!setCancelBtn)
		{
			cancelBtn.SetActiveRecursively(false);
		}
		
	}
	
	/// <summary>
	/// Hides the pop-up and clears the flag, leaving any running Wait timer alone.
	/// </summary>
	void ClosePopUp() {
		GameData.isErrorPopUp = false;
		this.gameObject.SetActiveRecursively(false);	
	}
	
	/// <summary>
	/// Centers the confirm button at x 0, keeping its y and z, and hides cancel.
	/// </summary>
	void SetConfirm() {
		confirmBtn.transform.localPosition = new Vector3(0.0f, confirmBtn.transform.localPosition.y, confirmBtn.transform.localPosition.z);
		confirmBtn.SetActiveRecursively(true);
		cancelBtn.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Centers the cancel button at x 0 and hides confirm.
	/// </summary>
	void SetCancel() {
		cancelBtn.transform.localPosition = new Vector3(0.0f, cancelBtn.transform.localPosition.y, cancelBtn.transform.localPosition.z);
		confirmBtn.SetActiveRecursively(false);
		cancelBtn.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Confirm goes to x 130 and cancel to x -128. Cancel takes its y and z from the confirm
	/// button.
	/// </summary>
	void SetBoth() {
		confirmBtn.transform.localPosition = new Vector3(confirmX, confirmBtn.transform.localPosition.y, confirmBtn.transform.localPosition.z);
		cancelBtn.transform.localPosition = new Vector3(cancelX, confirmBtn.transform.localPosition.y, confirmBtn.transform.localPosition.z);
		
		confirmBtn.SetActiveRecursively(true);
		cancelBtn.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Turns the pop-up into a blocking overlay: all children off, only the root object on, so no
	/// text or buttons show; the spinner is optional. The coroutine is started by name so the
	/// StopCoroutine("Wait") calls in this class can cancel it.
	/// </summary>
	public void Waiting(float timesec, bool isShowSpinIcon) {
		GameData.isErrorPopUp = true;
		StopCoroutine("Wait");
		this.gameObject.SetActiveRecursively(false);
		this.gameObject.active = true;
		
		if(isShowSpinIcon)
		{
			loadingBird.SetActiveRecursively(true);
		}
	
		StartCoroutine("Wait", timesec);
	}
	
	/// <summary>
	/// After the delay it hides the overlay. If GameData.isReceiveFinish was set meanwhile, it
	/// clears the flag and shows the game-over finish screen. This runs only if no later
	/// UpdateConfirm, UpdateErrorMsg, Waiting or Hide stopped it first.
	/// </summary>
	IEnumerator Wait(float seconds) {
		yield return new WaitForSeconds(seconds);
		GameData.isErrorPopUp = false;
		this.gameObject.SetActiveRecursively(false);
		
		if(GameData.isReceiveFinish)
		{
			GameData.isReceiveFinish = false;
			lobbyMain.gameMain.ShowGameOverFinish();
		}
	}
	
	/// <summary>
	/// Hides the pop-up and also stops a pending Wait, unlike ClosePopUp.
	/// </summary>
	public void Hide() {
		GameData.isErrorPopUp = false;
		StopCoroutine("Wait");
		this.gameObject.SetActiveRecursively(false);	
	}
}
