/*
 * Shows the player's hearts and the time until the next one in the lobby. Awake records the six
 * heart positions, wires the buy button and draws the hearts. Update, once logged in on a phone,
 * redraws them every 30 frames and writes the tick label from lormevex.GAME_DATA.
 */
using System.Collections;
using UnityEngine;

public class HeartSlot : MonoBehaviour 
{	
	public static HeartSlot activeHeartSlot = null;
	public LobbyMain lobbyMain;
	public GameObject[] hearts;
	public UILabel lifeTickText;
	public GameObject lifeTickBg;
	public GameObject buyHeartBtn;
	
	public ArrayList heartPosition;
	
	private bool isCheckLifeTick;
	private int oldHeartCount;
	private int count;
		
	void Awake () 
	{
		heartPosition = new ArrayList();
		// Needs at least six entries in hearts, because index 5 is also read in UpdateHeart.
		for( int i = 0; i < 6; i++ )
		{
			GameObject heart =  hearts[i];
			heartPosition.Add(heart.transform.position); 
		}
		gameObject.SetActiveRecursively(false);	
		lifeTickBg.active = true;
		UpdateHeart();	
		
		UIEventListener evl = UIEventListener.Get(buyHeartBtn);
		evl.onClick = OpenHeartShop;
	}
	
	void OpenHeartShop(GameObject go)
	{
		// Ignored while isSendStart is set or the heart shop is already open.
		if( GameData.isSendStart || GameData.gameState == GAME_STATE.HEARTSHOP ) return;
		
		lobbyMain.SetHeartShop();
		SoundManager.instance.Play(lobbyMain.uiSound[0]);//UI_Touch
		SoundManager.instance.Play(lobbyMain.uiSound[1]);//UI_Touch_02
	}
	
	void Update () 
	{
		
		if(!GameData.isLogin )return;
		if( Application.platform == RuntimePlatform.Android 
		   ||  Application.platform == RuntimePlatform.IPhonePlayer)
		{
			count++;
			if( count % 30 == 0) UpdateHeart();
			if( lormevex.GAME_DATA.life > 5 ) {
				lifeTickText.text = "+"+(lormevex.GAME_DATA.life-5).ToString();	
				return;
			}
			
			if( lormevex.GAME_DATA.life == 5 ) {	
				lifeTickText.text = "MAX";	
				return;
			}
			
			
			int tick;
			tick = lormevex.GAME_DATA.getLifeTick();
			// Ticks above 3000 leave the label and background as they were.
			if( tick > 3000 ) return;

			// A negative tick asks the server once; isCheckLifeTick blocks repeats until a
			// positive tick arrives.
			if( tick < 0 && !isCheckLifeTick )
			{
				LormevexServer.instance.checkLifeTick();
				isCheckLifeTick = true;
			}	
			
			if( isCheckLifeTick && tick > 0 ) {
				isCheckLifeTick = false;	
			}
			
			if( tick < 0 ) lifeTickText.text = " 0:00";
			else
			{
				int sec = tick%60;
				
				string dec = sec.ToString();
				
				if( sec < 10 ) dec = "0"+sec.ToString();
				// A tick of 125 gives seconds 5, padded to 05, and minutes 2, showing 2:05.
				lifeTickText.text = " "+Mathf.Floor(tick/60)+":"+dec;
			}		
		}
		lifeTickBg.SetActiveRecursively(true);
	}
	
	public void UpdateHeart()
	{
		
		int heartCount = lormevex.GAME_DATA.life;
		gameObject.active = true;
		gameObject.SetActiveRecursively(true);
		hearts[5].active = false;
		
		// Up to five hearts are drawn; extra life shows only in the +N label, and the sixth heart
		// object stays hidden.
		if( heartCount > 5 ) {
			heartCount = 5;	
		}
		for( int i = 0; i < 5; i++ )
		{
			GameObject heart =  hearts[i];
			if( i < heartCount )
			{
				heart.active = true;
			}
			else
			{
				heart.active = false;
			}
		}
		oldHeartCount = heartCount;
	}
	
	public void Hide() {		
		gameObject.SetActiveRecursively(false);
		lifeTickText.gameObject.SetActiveRecursively(true);	
	}
}
