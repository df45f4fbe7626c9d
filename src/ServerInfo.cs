using UnityEngine;

/// <summary>
/// One game server entry, set in the inspector per scene.
/// </summary>
[System.Serializable]
public class ServerInfo
{
	public string URL = "http://gameserver.example";
	public string gameCode = "psp";
	public string version = "1.0";
	
	public ServerInfo(LormevexServer.SERVER s)
	{
	}
}
