using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace lormevex{
	/// <summary>
	/// The player's state as last sent by the server. Remaining times are stored with the local
	/// time they arrived, and the get-methods count them down from there in seconds.
	/// </summary>
	public class GAME_DATA
	{
		public static GameUser localUser = new GameUser();
		public static Dictionary<string, GameUser> appFriendDic = new Dictionary<string, GameUser>(); //게임 하는 친구
		public static Dictionary<string, GameUser> friendDic = new Dictionary<string, GameUser>(); //카카오 친구
		
		public static int life;
		public static int lifeTime; //다음 하트까지 남은 시간 (초)
		public static DateTime lifeTimeRefreshDate;
		public static int resetLiftTime; //주간 랭킹 초기화까지 남은 시간 (초)
		public static DateTime resetLiftDate;
		
		public static int money;
		public static int gold;
		public static int startExp;
		public static int exp;
		public static int endExp;
		
		public static int msgCount;
		public static List<MsgData> messageList = new List<MsgData>();
		public static List<MsgData> goldGiftMsgList = new List<MsgData>();
		
		public static int premiumHeartN;
		public static int kakaoMsgN;
		public static int invitedCount;
		public static Dictionary<string, int> invitedReward = new Dictionary<string, int>();
		
		public static int eventMode;
		public static string eventMsg = string.Empty;
		public static Dictionary<string, string> EventDatas = new Dictionary<string, string>();
		public static Dictionary<string, string> gameOptions = new Dictionary<string, string>();
		public static string usingItems = string.Empty;
		
		public static string GAME_NOTICE = string.Empty;
		public static string noticeMsg = string.Empty;
		public static string rcmClientVer = string.Empty;
		public static string rcmClientMsg = string.Empty;
		public static string resetRecordMsg = string.Empty;
		public static string todayTip = string.Empty;
		public static string playcheck = "0";
		public static bool isAgreed;
		public static string policyURL = string.Empty;
		public static string couponURL = string.Empty;
		
		public static string imageNoticeId = string.Empty;
		public static string imageNoticeURL = string.Empty;
		public static string imageNoticeAlarmDay = string.Empty;
		
		public static string exitPopUp = string.Empty;
		public static string invitePopupText = string.Empty;
		public static string topSlotData = string.Empty;
		public static string topSlotPopUp = string.Empty;
		public static string seasonGiftEvent = string.Empty;
		public static string seasonGiftPopUpText = string.Empty;
		
		public static bool isChattingPlus;
		public static string chatroomId = string.Empty;
		public static string oldChatroomId = string.Empty;
		public static string chatroomToken = string.Empty;
		public static string chatRoomTitle = string.Empty;
		public static string chatRoomInviteMsg = string.Empty;
		public static string chatRoomInvitePopUp = string.Empty;
		public static string chatRoomKakaoPopUp = string.Empty;
		public static string chatRoomExitPopUp = string.Empty;
		public static string chatRoomResultPopUp = string.Empty;
		public static string chatRoomNomalGamePopup = string.Empty;
		
		/// <summary>
		/// Seconds until the next heart; negative once it is due.
		/// </summary>
		public static int getLifeTick()
		{
			return secondsLeft(lifeTime, lifeTimeRefreshDate);
		}
		
		/// <summary>
		/// Seconds until a heart can be sent to this friend again; 0 or less means now.
		/// </summary>
		public static int getLifeTick(string uid)
		{
			GameUser user = getUser(uid);
			if(user == null) return 0;
			return secondsLeft(user.nextMessage, user.nextMessageDate);
		}
		
		/// <summary>
		/// Seconds until the weekly ranking resets.
		/// </summary>
		public static int getResetLiftTime()
		{
			return secondsLeft(resetLiftTime, resetLiftDate);
		}
		
		/// <summary>
		/// What is left of <paramref name="seconds"/> counted from <paramref name="since"/>.
		/// </summary>
		private static int secondsLeft(int seconds, DateTime since)
		{
			return seconds - (int)(DateTime.Now - since).TotalSeconds;
		}
		
		/// <summary>
		/// Seconds until the chat room ranking resets, which is the weekly reset.
		/// </summary>
		public static int getChatRoomTick()
		{
			return getResetLiftTime();
		}
		
		public static int getEventMode()
		{
			return eventMode;
		}
		
		/// <summary>
		/// The app friend, messenger friend or local user with this ID, or null.
		/// </summary>
		public static GameUser getUser(string uid)
		{
			if(uid == null) return null;
			if(appFriendDic.ContainsKey(uid)) return appFriendDic[uid];
			if(friendDic.ContainsKey(uid)) return friendDic[uid];
			if(localUser.userID == uid) return localUser;
			return null;
		}
		
		/// <summary>
		/// A new list of the app friends and the local user, highest recentScore first. On a tie
		/// the local user comes after the friends.
		/// </summary>
		public static List<GameUser> getFriendRanking()
		{
			return getRankingUsers().OrderByDescending(u => u.recentScore).ToList();
		}
		
		/// <summary>
		/// As getFriendRanking, ordered by last week's score.
		/// </summary>
		public static List<GameUser> getFriendLastRanking()
		{
			return getRankingUsers().OrderByDescending(u => u.lastWeekScore).ToList();
		}
		
		private static List<GameUser> getRankingUsers()
		{
			List<GameUser> list = new List<GameUser>();
			foreach(GameUser u in appFriendDic.Values){
				if(u.userID != localUser.userID) list.Add(u);
			}
			list.Add(localUser);
			return list;
		}
		
		/// <summary>
		/// A new list of the messenger friends by name.
		/// </summary>
		public static List<GameUser> getSortedFriendList()
		{
			return friendDic.Values.OrderBy(u => u.f_Nick, StringComparer.Ordinal).ToList();
		}
		
		/// <summary>
		/// A new list of the app friends by name.
		/// </summary>
		public static List<GameUser> getSortedAppFriendList()
		{
			return appFriendDic.Values.OrderBy(u => u.f_Nick, StringComparer.Ordinal).ToList();
		}
	}
}
