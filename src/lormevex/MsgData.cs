using UnityEngine;

namespace lormevex{
	/// <summary>
	/// One message of the server's message list, "KIND:SENDERID:TEXT". The whole item is the
	/// message code posted back when it is accepted. KIND is e.g. LIFE, LIFE2, XMAS, GOLD50 or
	/// SYSTEM; TEXT may be empty and may hold ':'. userData is null when the sender is unknown.
	/// </summary>
	public class MsgData
	{
		public string orgMsg;
		public string msgKind;
		public string textMsg = string.Empty;
		public GameUser userData;
		
		public MsgData(string msg)
		{
			orgMsg = msg;
			string[] msgArr = msg.Split(new char[]{':'}, 3);
			msgKind = msgArr[0];
			if(msgArr.Length > 1) userData = GAME_DATA.getUser(msgArr[1]);
			if(msgArr.Length > 2) textMsg = msgArr[2];
		}
	}
}
