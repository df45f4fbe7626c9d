using UnityEngine;
using System;

namespace lormevex{
	/// <summary>
	/// A player in the rankings: the local user, an app friend from the server's friend list, or a
	/// messenger friend. Names and picture come from the messenger, scores and level from the server.
	/// </summary>
	public class GameUser
	{
		public string userID = string.Empty;
		public string nickname = string.Empty;
		public string f_Nick = string.Empty;
		public string image_url = string.Empty;
		
		public int level;
		public int highScore;
		public int recentScore;
		public int lastWeekScore;
		
		public bool isInvited;
		public bool isKakaoBlock;
		
		public int nextMessage; //하트 보내기까지 남은 시간 (초)
		public DateTime nextMessageDate; //받은 시간
	}
}
