/*
 * Static state shared across scenes: scores, touch counts, purchase and friend-play values, server
 * messages and many mode flags that other classes read and write. Small helpers sit beside them:
 * turning sound off and on through SoundManager, reading and stamping PlayerPrefs keys that hold
 * dates as MM/dd/yyyy strings, and building a chat ranking message from the friend ranking.
 */
using System;
using UnityEngine;
public static class GameData
{ 
	public static Vector3 touchPoint;
    public static Sint score = 0;
	public static Sint finishMoney = 0;

	public static Sint buttonTotalTouchCount = 0;
	public static Sint totalTouchCount = 0;
	public static Sint sameTouchCount = 0;
	public static Sfloat buttonSameTouchRatio = 0;

	public static int heartCount = 0;
	public static int[] buyItemList = new int[4];
	public static int myRank;
	public static int buyGoldNum;
	public static int buyCandyNum;
	public static int buyHeartNum;
	public static int itemShopOldTime = 0;
	public static int oldCookie;
	public static int oldGold;
	public static int withPlayResultOldTime = 0;
	public static float itemShopTime = 0;
	public static float withPlayResultTime = 220F;
	
	public static string sendUid;
	public static string sendNickname;	
	public static string badUserCheck = "0";
	public static string badUser = "BPD|";
	public static string coOpMyId = string.Empty;
	public static string coOpFriendId = string.Empty;
	public static string systemGiftMsg = string.Empty;
	public static string systemGiftOrgMsg = string.Empty;
	public static string sendWithPlayResultFriendNick = string.Empty;
	public static string sendWithPlayResultFriendUid = string.Empty;
	public static string cheerNick = string.Empty;
	public static string cheerId = string.Empty;
	public static string serverNotice;
	public static string serverCheckAlertMsg;
	public static string serverCheckDownMsg;
	public static string eventLink;
	public static GameObject inviteBtn;
	
	public static bool isGuestGame = false;
	public static Sint guestGameCount = 0;
	public static bool isTest = false;
	public static bool isMusicOn;
	public static bool isSoundOn;
	public static bool isSendStart = false;
	public static bool isSendFinish = false;
    public static bool isReceiveStart = false;
	public static bool isReceiveFinish = false;
	public static bool isLogin = false;
	public static bool isErrorPopUp = false;
	public static bool isPlayCatMode = false;
	public static bool isGotoRankingWhenResultClose  = false;
	public static bool isLastWeekRanking = false;
	public static bool isCheckBadUser = false;
	public static bool hasEventLink = false;
	public static bool isErrorCode170 = false;
	public static bool isErrorCode10005 = false;
	public static bool isWithFriendGame = false;
	public static bool isWithFriendGameItemShop = false;
	public static bool isWithFriendResult = false;
	public static bool isWithFriendGamePlayed = false;
	public static bool isMyCoOpGame = false;
	public static bool isGotoWithFriendMenu = false;
	public static bool isOpenCuponUrl = false;
	public static bool isRankTopPromoEvent = false;
	public static bool hasRankTopPromoEventLink = false;
	public static bool isChattingPlusMode = false;
	public static bool isSendInviteChatMsg = false;
	public static bool isApplyPrevPurchaseItem = false;
	public static GAME_STATE gameState =GAME_STATE.LOGO;
	public static CONFIRM_TYPE confirmType = CONFIRM_TYPE.NONE;
	
	/// <summary>
	/// Only Android and iPhone players count as phones; the editor and desktop builds return false.
	/// </summary>
	public static bool IsPhone()
	{
		if( Application.platform == RuntimePlatform.Android 
		   ||  Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return true;
		}
		return false;
	}
	
	public static void SoundOff()
	{
		SoundManager.instance.SetVolume( 0 );
		SoundManager.instance.SetBGMVolume( 0 );
	}
	
	/// <summary>
	/// Each channel goes back to full volume only when its own flag is set, so a channel the player
	/// muted stays silent after SoundOff.
	/// </summary>
	public static void SoundOn()
	{
		if( isSoundOn ) {
			SoundManager.instance.SetVolume( 1 );	
		}
		if( isMusicOn ) {
			SoundManager.instance.SetBGMVolume( 1 );	
		}
	}
	
	/// <summary>
	/// These getters return null when the key was never written, so callers can tell a first run
	/// from a stored date.
	/// </summary>
	public static string GetEventDate()
	{
		if( PlayerPrefs.HasKey("EventDate") ) {
			return PlayerPrefs.GetString("EventDate");
		}
		return null;
	}
	
	public static string GetExitPopUpDate()
	{
		if( PlayerPrefs.HasKey("ExitPopUpDate") ) {
			return PlayerPrefs.GetString("ExitPopUpDate");
		}
		return null;
	}
	
	public static string GetNoticeDate()
	{
		if( PlayerPrefs.HasKey("NoticeDate") ) {
			return PlayerPrefs.GetString("NoticeDate");
		}
		return null;
	}
	
	/// <summary>
	/// The slash in a custom format pattern is the culture's date separator, so readers should
	/// parse with the same pattern and culture.
	/// </summary>
	public static void UpdateEventDate()
	{
		DateTime date = DateTime.Now;
		PlayerPrefs.SetString("EventDate", date.ToString("MM/dd/yyyy") );
	}
	
	public static void UpdateExitPopUpDate()
	{
		DateTime date = DateTime.Now;
		PlayerPrefs.SetString("ExitPopUpDate", date.ToString("MM/dd/yyyy") );
	}
		
	/// <summary>
	/// Stores midnight today plus day days, so 3 on the 10th gives the 13th; a negative value moves
	/// the date back.
	/// </summary>
	public static void UpdateNoticeDate(int day)
	{
		DateTime date = DateTime.Today.AddDays(day);
		PlayerPrefs.SetString("NoticeDate", date.ToString("MM/dd/yyyy") );
	}
	
	public static string GetGuestGameDate()
	{
		if( PlayerPrefs.HasKey("GuestGameDate") ) {
			return PlayerPrefs.GetString("GuestGameDate");
		}
		return null;
	}
	
	public static string GetNoticeId()
	{
		if( PlayerPrefs.HasKey("NoticeId") ) {
			return PlayerPrefs.GetString("NoticeId");
		}
		return null;
	}
	
	/// <summary>
	/// Restamps today and sets the stored count back to 5; the static guestGameCount is not
	/// touched.
	/// </summary>
	public static void UpdateGuestGameData()
	{
		PlayerPrefs.SetString("GuestGameDate", DateTime.Now.ToString("MM/dd/yyyy"));
		PlayerPrefs.SetInt("GuestGameCount", 5);
	}
	
	public static void UpdateNoticeId()
	{
		PlayerPrefs.SetString("NoticeId",lormevex.GAME_DATA.imageNoticeId);
	}
	
	/// <summary>
	/// Lists each friend as rank, nickname and score in the order getFriendRanking returns. The #
	/// pattern drops insignificant zeros, so 1234567 becomes 1,234,567 while 0 becomes an empty
	/// string, which is replaced by 0.
	/// </summary>
	public static string GetRankingString() 
	{
		string str = ChatPlusRankingMsg.INTRO_MSG;
		System.Collections.Generic.List<lormevex.GameUser> rankingList = lormevex.GAME_DATA.getFriendRanking();
		string goodStr = string.Empty;
		string badStr = string.Empty;
		for (int j = 0; j < rankingList.Count; j++) {
			lormevex.GameUser tmpUser = rankingList[j];
			string scoreStr = string.Format("{0:###,###,###}", tmpUser.recentScore);
			if( scoreStr == null || scoreStr == string.Empty ) scoreStr = "0";
			
			// The last entry gets the crying suffix and extra blank lines; with one friend that
			// single entry is both first and last.
			if( j == rankingList.Count-1 ) {
				str = str+(j+1)+ChatPlusRankingMsg.RANK_UNIT+" "+tmpUser.f_Nick+" "+ scoreStr+ChatPlusRankingMsg.SCORE_UNIT+ChatPlusRankingMsg.EMT_CRY+"\n\n\n";	
				badStr = tmpUser.f_Nick;
			} else {
				str = str+(j+1)+ChatPlusRankingMsg.RANK_UNIT+" "+tmpUser.f_Nick+" "+ scoreStr+ChatPlusRankingMsg.SCORE_UNIT+"\n\n";	
			}	
			if( j == 0 ) {
				goodStr = tmpUser.f_Nick;
			}
		}
		// The closing line names the first and last nicknames and needs two entries; an empty list
		// leaves only the intro.
		if( rankingList.Count >= 2 )
			str = str+string.Format( ChatPlusRankingMsg.LAST_MSG, goodStr, badStr);
		return str;
	}

	/// <summary>
	/// True when no friend has a recent score above zero, and also for an empty list.
	/// </summary>
	public static bool CheckNoScore() {
		bool isNoScore = true;
		System.Collections.Generic.List<lormevex.GameUser> rankingList = lormevex.GAME_DATA.getFriendRanking();
		for (int j = 0; j < rankingList.Count; j++) {
			lormevex.GameUser tmpUser = rankingList[j];
			if( tmpUser.recentScore > 0 ) isNoScore = false;
		}
		return isNoScore;
	}
}
