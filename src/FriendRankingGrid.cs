/*
 * Drives one row of the friend ranking list. setData picks one of three modes: a promo row for uid
 * "topPromoEvent" built from GAME_DATA.topSlotData, an invite row for "addUserSecretUid", or a
 * normal friend row with score, rank, face and heart-send controls. setIndex must run before
 * setData, because the rank badge comes from _idx. Update then refreshes the heart controls every
 * frame from the friend's life tick, showing either a send button (a seasonal gift button when
 * seasonGiftEvent matches) or a countdown. Last-week ranking mode and isChattingPlus remove these
 * controls through ResetGrid.
 */
using UnityEngine;
using System;

public class FriendRankingGrid : MonoBehaviour {
	
	public LobbyMain lobbyMain;
	public FaceDownLoadTexture faceTexture;
		
	public UILabel scoreText;
	public UILabel nickNameText;
	public UILabel heartSendRefreshTime;
	public UILabel lowRank;
	public UILabel inviteText;
	
	public GameObject blockHeart;
	public GameObject sendHeartBtn;
	public GameObject sendHeartDisable;
	public GameObject bg;
	public GameObject myBg;
	public GameObject addFriendBg;
	public GameObject addPlus;
	
	[HideInInspector]
	public string uid =string.Empty; 
	
	/// <summary>
	/// Holds the rank position within the list; a negative value means no rank is shown.
	/// </summary>
	private int _idx;
	
	public GameObject photoFrame;
	
	public GameObject inviteFriendBtn;
	
	public GameObject starIcon;
	public GameObject topEventBg;
	public GameObject topEventBtn;
	
	public GameObject xmasGiftBtn;
	public GameObject newyrGiftBtn;
	public GameObject whiteDayGiftBtn;
	public GameObject valentineGiftBtn;
	
	public GameObject[] rank;
	
	/// <summary>
	/// Format strings for the countdown: index 0 takes hours and minutes, index 1 takes minutes and
	/// seconds.
	/// </summary>
	public string[] dateString;
	public string inviteStr;
	
	/// <summary>
	/// setData sets this for a blocked friend outside last-week mode, and Update then leaves the
	/// row untouched.
	/// </summary>
	private bool isBlockMsg;
	
	// Use this for initialization
	void Awake ()
	{
		UIEventListener lie = UIEventListener.Get(sendHeartBtn);
		lie.onClick = SendHeart;		

		lie = UIEventListener.Get(inviteFriendBtn);
		lie.onClick = GoInviteFriend;		
		
		lie = UIEventListener.Get(topEventBtn);
		lie.onClick = TopEvent;
		
		lie = UIEventListener.Get(xmasGiftBtn);
		lie.onClick = SendHeart;
		
		lie = UIEventListener.Get(newyrGiftBtn);
		lie.onClick = SendHeart;
		
		lie = UIEventListener.Get(whiteDayGiftBtn);
		lie.onClick = SendHeart;
		
		lie = UIEventListener.Get(valentineGiftBtn);
		lie.onClick = SendHeart;
		
		Reset();
	}
	
	public void setIndex(int idx)
	{
		_idx = idx;	
		
		// When a promo slot is present in the current-week list, positions shift down by one. For
		// example, idx 1 becomes 0 and gets the first badge, and idx 0 becomes -1.
		if(!GameData.isLastWeekRanking && lormevex.GAME_DATA.topSlotData != string.Empty)
			_idx = idx - 1;

	}
	
	private void GoInviteFriend(GameObject go){
		LobbyMain.instance.SetInviteFriendLoad(null);
	}

	public void setData(object Obj)
	{
		// Clears every toggled control so that nothing from a previous setData call stays visible.
		Reset();
		

		lormevex.GameUser _user = (lormevex.GameUser)Obj;
		uid = _user.userID;
		
		if(uid == "topPromoEvent")
		{
			// Deactivates all children and then reactivates the row itself, so only the parts
			// enabled below are shown.
			base.gameObject.SetActiveRecursively(false);
			base.gameObject.active = true;
			
			// topSlotData is a comma-separated list of "KEY;value" items; "NAME;Foo,SCORE;1200"
			// yields the name "Foo" and the score "1200". If a key repeats, its last value wins,
			// and unknown items are ignored.
			string[] slotData = lormevex.GAME_DATA.topSlotData.Split(',');
			string topName = string.Empty;
			string topScore = string.Empty;
			string topImage = string.Empty;
			
			foreach(string item in slotData)
			{
				if(item.StartsWith("NAME;")) topName = item.Substring(5);
				if(item.StartsWith("SCORE;")) topScore = item.Substring(6);
				if(item.StartsWith("IMAGE;")) topImage = item.Substring(6);
			}
			
			if(topImage != string.Empty)
			{
				faceTexture.gameObject.active = true;
				faceTexture.url = topImage;
				faceTexture.ready();
			}
			
			// Without a score, only the name is shown, in inviteText. With a score, int.Parse must
			// succeed, and 1200 is shown as "1,200" inside color tags.
			if(topScore == string.Empty)
			{
				inviteText.text = topName;
				inviteText.gameObject.SetActiveRecursively(true);
			}
			else
			{
				nickNameText.text = "[005464]" + topName + "[-]";
				scoreText.text = "[0A7D82]" + string.Format("{0:###,###,###}",int.Parse(topScore)) + "[-]";
				scoreText.gameObject.active = true;
				nickNameText.gameObject.active = true;
			}
			
			starIcon.gameObject.SetActiveRecursively(true);
			topEventBg.gameObject.SetActiveRecursively(true);
			photoFrame.gameObject.SetActiveRecursively(true);
			
			// The promo button appears only when popup text exists for it.
			if(lormevex.GAME_DATA.topSlotPopUp != string.Empty)
				topEventBtn.gameObject.SetActiveRecursively(true);
			
			return;
		}
		
		// Last-week mode hides the invite and heart controls, and the score below is then taken
		// from lastWeekScore.
		if(GameData.isLastWeekRanking)
		{
			inviteText.gameObject.SetActiveRecursively(false);
			inviteFriendBtn.gameObject.SetActiveRecursively(false);
			ResetGrid();
		}
		else if(uid =="addUserSecretUid")
		{
			base.gameObject.SetActiveRecursively(false);
			base.gameObject.active = true;
			inviteText.gameObject.SetActiveRecursively(true);
			inviteText.text = inviteStr;
			addFriendBg.gameObject.SetActiveRecursively(true);
			addPlus.gameObject.SetActiveRecursively(true);
			photoFrame.gameObject.SetActiveRecursively(true);
			inviteFriendBtn.gameObject.SetActiveRecursively(true);
			return;
		}
		else
		{
			scoreText.gameObject.active = true;
			nickNameText.gameObject.active = true;
            lowRank.gameObject.active = true;
			heartSendRefreshTime.gameObject.active = true;
		}
		
		faceTexture.gameObject.active = true;
		
		// With this pattern, a zero score formats to an empty string, so it is replaced by "No
		// Score".
		if(GameData.isLastWeekRanking)
		{
			scoreText.text = string.Format("{0:###,###,###}",_user.lastWeekScore);
			if(_user.lastWeekScore == 0) scoreText.text = "No Score";
		}
		else
		{
			scoreText.text = string.Format("{0:###,###,###}",_user.recentScore);
			if(_user.recentScore == 0) scoreText.text = "No Score";
		}
		

		nickNameText.text = _user.f_Nick;
		
		// The local player's row uses myBg and gets neither a countdown nor a send button.
		if(lormevex.GAME_DATA.localUser.userID == _user.userID)
		{
			bg.SetActiveRecursively(false);
			myBg.SetActiveRecursively(true);
			heartSendRefreshTime.text = string.Empty;
		}
		else
		{
			bg.SetActiveRecursively(true);
			myBg.SetActiveRecursively(false);
		}
		
		// Blocked friends get the block marker instead of a send button, except in last-week mode.
		if(_user.isKakaoBlock && !GameData.isLastWeekRanking)
		{
			blockHeart.SetActiveRecursively(true);
			heartSendRefreshTime.text = string.Empty;
			
			isBlockMsg = true;
		}
		else
		{	
			if(lormevex.GAME_DATA.localUser.userID != _user.userID)
			{
				// All seasonal gift buttons are wired to SendHeart; the plain heart button is the
				// fallback for any other event value.
				if(lormevex.GAME_DATA.seasonGiftEvent == "XMAS")
					xmasGiftBtn.SetActiveRecursively(true);
				else if(lormevex.GAME_DATA.seasonGiftEvent == "NEWYR")
					newyrGiftBtn.SetActiveRecursively(true);
				else if(lormevex.GAME_DATA.seasonGiftEvent == "VALEN")
					valentineGiftBtn.SetActiveRecursively(true);
				else if(lormevex.GAME_DATA.seasonGiftEvent == "WHDAY")
					whiteDayGiftBtn.SetActiveRecursively(true);
				else
					sendHeartBtn.SetActiveRecursively(true);
			}
			blockHeart.SetActiveRecursively(false);
			
			isBlockMsg = false;
		}
		
		faceTexture.url = _user.image_url;
		faceTexture.ready();
		
		
		// A promo-shifted index of -1 stops here, after the row content is filled but before any
		// rank badge is shown.
		if(_idx < 0) return;

		// For example, _idx 2 shows rank[2], and _idx 7 shows "8".
		if(_idx < 3)
		{
			rank[_idx].active = true;
			lowRank.gameObject.active = false;
		}
		else
		{
			lowRank.gameObject.active = true;
			lowRank.text = (_idx + 1).ToString();	
		}
		
		if(lormevex.GAME_DATA.isChattingPlus)
			ResetGrid();
	}
	
	public void setLoad()
	{
		// The invite row has no face url, so no download is queued for it.
		if(uid == "addUserSecretUid") return;
		
		faceTexture.addStack();
	}
	
	public void Reset()
	{
		starIcon.gameObject.SetActiveRecursively(false);
		topEventBg.gameObject.SetActiveRecursively(false);
		topEventBtn.gameObject.SetActiveRecursively(false);
		
		xmasGiftBtn.gameObject.SetActiveRecursively(false);
		newyrGiftBtn.gameObject.SetActiveRecursively(false);
		whiteDayGiftBtn.gameObject.SetActiveRecursively(false);
		valentineGiftBtn.gameObject.SetActiveRecursively(false);
		
		inviteText.gameObject.SetActiveRecursively(false);
		inviteFriendBtn.gameObject.SetActiveRecursively(false);
		blockHeart.SetActiveRecursively(false);
		sendHeartBtn.SetActiveRecursively(false);
		sendHeartDisable.SetActiveRecursively(false);
		myBg.SetActiveRecursively(false);
		addFriendBg.gameObject.active = false;
		addPlus.gameObject.active = false;
		for(int i = 0 ; i < 3; i++)
			rank[i].active = false;	
		
	}
	
	
	// Update is called once per frame
	void Update ()
	{		
		
		// Blocked, own, invite and promo rows keep the controls that setData gave them.
		if(isBlockMsg) return;

		if(lormevex.GAME_DATA.localUser.userID == uid || uid =="addUserSecretUid" || uid =="topPromoEvent") return;
		
		if(GameData.isLastWeekRanking)
		{
			inviteText.gameObject.SetActiveRecursively(false);
			inviteFriendBtn.gameObject.SetActiveRecursively(false);
			blockHeart.SetActiveRecursively(false);
			sendHeartBtn.SetActiveRecursively(false);
			sendHeartDisable.SetActiveRecursively(false);
			heartSendRefreshTime.text = string.Empty;
			
			starIcon.gameObject.SetActiveRecursively(false);
			topEventBg.gameObject.SetActiveRecursively(false);
			topEventBtn.gameObject.SetActiveRecursively(false);
		
			xmasGiftBtn.gameObject.SetActiveRecursively(false);
			newyrGiftBtn.gameObject.SetActiveRecursively(false);
			whiteDayGiftBtn.gameObject.SetActiveRecursively(false);
			valentineGiftBtn.gameObject.SetActiveRecursively(false);

		}
		else if(uid != string.Empty && lormevex.GAME_DATA.getLifeTick(uid) <= 0)
		{
			//하트보내기 버튼 활성화
			if(lormevex.GAME_DATA.seasonGiftEvent == "XMAS")
				xmasGiftBtn.SetActiveRecursively(true);
			else if(lormevex.GAME_DATA.seasonGiftEvent == "NEWYR")
				newyrGiftBtn.SetActiveRecursively(true);
			else if(lormevex.GAME_DATA.seasonGiftEvent == "VALEN")
				valentineGiftBtn.SetActiveRecursively(true);
			else if(lormevex.GAME_DATA.seasonGiftEvent == "WHDAY")
				whiteDayGiftBtn.SetActiveRecursively(true);
			else
				sendHeartBtn.SetActiveRecursively(true);
			
			// Here uid is set and getLifeTick is zero or less, so a heart can be sent, and the
			// disabled marker and countdown are cleared.
			sendHeartDisable.SetActiveRecursively(false);
			heartSendRefreshTime.text = string.Empty;
		}
		else
		{
			xmasGiftBtn.gameObject.SetActiveRecursively(false);
			newyrGiftBtn.gameObject.SetActiveRecursively(false);
			whiteDayGiftBtn.gameObject.SetActiveRecursively(false);
			valentineGiftBtn.gameObject.SetActiveRecursively(false);
			
			//하트 비활성화 문구
			sendHeartBtn.SetActiveRecursively(false);
			sendHeartDisable.SetActiveRecursively(true);
			
			 
			// getLifeTick is read as seconds left. 3725 gives 1 h 2 m 5 s and uses dateString[0]
			// with 1 and 2; 125 gives 0 h and uses dateString[1] with 2 and 5.
			TimeSpan t =	TimeSpan.FromSeconds(lormevex.GAME_DATA.getLifeTick(uid));
			string timeStr =string.Empty;
			if(t.Hours > 0 )
			{
				timeStr = string.Format(dateString[0],t.Hours,t.Minutes);
			}
			else
			{
				timeStr = string.Format(dateString[1],t.Minutes,t.Seconds);
			}
			
			heartSendRefreshTime.text = timeStr;
		}
		// This runs after the branches above, so in chatting-plus mode it hides, every frame,
		// whatever those branches just turned on.
		if(lormevex.GAME_DATA.isChattingPlus)
			ResetGrid();
	}
	
	/// <summary>
	/// Stores the target uid and shown nickname in GameData, then picks the confirm type. If
	/// premiumHeartN and kakaoMsgN are both above zero, it opens SEASON_GIFT when
	/// seasonGiftPopUpText is set, otherwise PREMIUM_SENDHEART. Premium hearts with kakaoMsgN at
	/// zero or less give NOT_PREMIUM_SENDHEART, and no premium hearts give SENDHEART.
	/// </summary>
	public void SendHeart(GameObject go)
	{
		GameData.sendUid = this.uid;
		GameData.sendNickname = this.nickNameText.text;
		if(lormevex.GAME_DATA.premiumHeartN > 0 )
		{
			if(lormevex.GAME_DATA.kakaoMsgN>0)
			{
				if(lormevex.GAME_DATA.seasonGiftPopUpText != string.Empty)
					LobbyMain.instance.errorPopUp.UpdateConfirm(CONFIRM_TYPE.SEASON_GIFT);
				else
					LobbyMain.instance.errorPopUp.UpdateConfirm(CONFIRM_TYPE.PREMIUM_SENDHEART);
			}
			else
			{
				LobbyMain.instance.errorPopUp.UpdateConfirm(CONFIRM_TYPE.NOT_PREMIUM_SENDHEART);
			}	
		}
		else
		LobbyMain.instance.errorPopUp.UpdateConfirm(CONFIRM_TYPE.SENDHEART);
	}
	
	/// <summary>
	/// Hides the heart, countdown, promo and gift controls, but leaves the score, name, rank and
	/// backgrounds as they are.
	/// </summary>
	public void ResetGrid(){
		blockHeart.SetActiveRecursively(false);
		sendHeartBtn.SetActiveRecursively(false);
		sendHeartDisable.SetActiveRecursively(false);
		heartSendRefreshTime.text = string.Empty;
		starIcon.gameObject.SetActiveRecursively(false);
		topEventBg.gameObject.SetActiveRecursively(false);
		topEventBtn.gameObject.SetActiveRecursively(false);
		
		xmasGiftBtn.gameObject.SetActiveRecursively(false);
		newyrGiftBtn.gameObject.SetActiveRecursively(false);
		whiteDayGiftBtn.gameObject.SetActiveRecursively(false);
		valentineGiftBtn.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Bound to topEventBtn, which setData shows only on the promo row.
	/// </summary>
	private void TopEvent(GameObject go){
		LobbyMain.instance.errorPopUp.UpdateConfirm(CONFIRM_TYPE.RANKTOP_PROMOEVENT);
	}
	
}
