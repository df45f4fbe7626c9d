/*
 * Keeps co-op game records in static fields and turns server strings into them. A CoGameData
 * splits its ID on ':' into requester and friend IDs, and setData parses comma-separated
 * "KEY:value" pairs. Both countdown getters subtract the seconds elapsed since setData from the
 * parsed values. getCoopGameList returns the stored records ordered by status from highest to
 * lowest.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace lormevex{
	public class CoopData
	{
		public static CoGameData lastCoGameData;
		public static int leftCount = 0;
		public static int reqCount = 0;
		public static List<string> reqIDs = new List<string>();
		public static Dictionary<string, CoGameData> coGameDataList = new Dictionary<string, CoGameData>();
		


		public static List<CoGameData> getCoopGameList()
		{
			if(coGameDataList.Count <=0 ){
				return new List<CoGameData>();
			}
			List<CoGameData> tList = coGameDataList.Values.ToList<CoGameData>();
			// Comparing d1 to d0 reverses the order: statuses 0, 2, 1 come out as 2, 1, 0.
			tList.Sort((CoGameData d0, CoGameData d1)=>{
				return d1.status.CompareTo(d0.status);
			});
			
			return tList;
		}
		
	}
	
	public class CoGameData
	{
		public string gameID;
		public string reqId;
		public int reqScore;
		
		public string fr_ID;
		public int fr_Score;
		public int status;
		
		public int expTime;//비교 시간
		public DateTime expTimeDate; //비교 시간
		
		public int reqTime; //리퀘스트 받은 시간 (초)
		public DateTime reqTimeDate; //리퀘스트 받은 시간 (시간)
		
		public int goalScore;
		public int rewardMoney;
		
		public CoGameData (string cogameID)
		{
			gameID = cogameID;
			// An ID without ':' throws IndexOutOfRangeException at idSplit[1].
			string[] idSplit = gameID.Split(':');
			reqId = idSplit [0];
			fr_ID = idSplit [1];
		}
		
		public void setData (string dataStr)
		{
			Dictionary<string, string> dataList = new Dictionary<string, string>();
			
			string[] dataSplit = dataStr.Split(',');
			foreach(string item in dataSplit){
				string[] itemSplit = item.Split(':');
				// A repeated key throws here, and a missing one among the seven read below throws
				// KeyNotFoundException.
				dataList.Add(itemSplit[0],itemSplit[1]);
			}
			
			reqScore = int.Parse(dataList["SCORE1"]);
			fr_Score = int.Parse(dataList["SCORE2"]);
			status = int.Parse(dataList["STATUS"]);
			goalScore = int.Parse(dataList["GOAL"]);
			rewardMoney = int.Parse(dataList["REWARD"]);
			
			expTime = int.Parse(dataList["EXPTIME"]);
			// Countdowns start from this local moment, not from any server time.
			expTimeDate = DateTime.Now;

			reqTime = int.Parse(dataList["REQTM"]);
			reqTimeDate = DateTime.Now;
		}



		public int getExpTime () // 남은 시간 구하기
		{
			if(expTime <= 0) return 0;
			TimeSpan timeSpan = DateTime.Now - expTimeDate;
			// Example: EXPTIME 300 read 120 seconds before this call gives 180; the result turns
			// negative once that time has passed.
			return (expTime - (int)timeSpan.TotalSeconds );
		}

		public int getReqTime () // 남은 시간 구하기
		{
			// A negative REQTM returns 99999 instead of counting down.
			if(reqTime < 0) return 99999;
			TimeSpan timeSpan = DateTime.Now - reqTimeDate;
			return (reqTime - (int)timeSpan.TotalSeconds );
		}

	}

}
