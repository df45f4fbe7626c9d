/*
 * Keeps one game result in static fields that the whole program shares; nothing here fills them
 * in, and clearData sets every field back to zero or false.
 */
using UnityEngine;

namespace lormevex{
	/// <summary>
	/// The result of the last game as sent with FINISH.
	/// </summary>
	public class PlayResult
	{
		public static int NEXTLVBONUS;
		public static int LEVELBONUS;
		public static int BONUSSCORE;
		public static int FINALSCORE;
		public static int ADDEXP;
		public static bool LEVELUP;
		public static int LVUPGOLD;
		public static int LVUPMONEY;
		public static int NEWHIGHSCORE;
		public static int NEWRECENTSCORE;
		public static bool REFRESHWEEKRECORD;
		
		/// <summary>
		/// Resets all eleven fields. Until new values are written, readers see zero or false rather
		/// than the previous game's numbers.
		/// </summary>
		public static void clearData()
		{
			NEXTLVBONUS = 0;
			LEVELBONUS = 0;
			BONUSSCORE = 0;
			FINALSCORE = 0;
			ADDEXP = 0;
			LEVELUP = false;
			LVUPGOLD = 0;
			LVUPMONEY = 0;
			NEWHIGHSCORE = 0;
			NEWRECENTSCORE = 0;
			REFRESHWEEKRECORD = false;
		}
	}
}
