/*
 * On click, asks the lobby to show the item shop and plays the lobby's first two UI sounds.
 */
using UnityEngine;

public class MainUIStartBtn : MonoBehaviour {
	
	public LobbyMain	lobbyMain;
	public GameMain		gameMain;
	public HeartSlot	heartSlot;
	public tk2dSprite	alphaHeart;
	public bool			isClick = false;
	int					useTimeHeartCount = 0;
	public Texture2D	tex;
	
	public GameObject go;
	
	void OnClick()
	{
		lobbyMain.SetItemShop();
		// Both sounds start in the same click.
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
	}	
}
