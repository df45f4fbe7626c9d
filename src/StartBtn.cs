/*
 * Runs the start button: a click checks the item shop allows starting, shows a waiting popup, and
 * on a phone with no hearts opens the heart popup instead. Otherwise it sends the start request
 * and marks the heart slot being spent. Awake saves heart and alpha heart positions so Reset can
 * restore them and stop their tweens. On desktop or in test mode the game starts at once; on a
 * phone Update starts it once GameData.isReceiveStart is set.
 */
using UnityEngine;
using System.Collections;

public class StartBtn : MonoBehaviour
{	
	public LobbyMain	lobbyMain;
	public GameMain		gameMain;
	
	public ItemShopMain		itemShopMain;
	
	public HeartSlot	heartSlot;
	public tk2dSprite	alphaHeart;	
	GameObject go;
	
	public bool			isClick = false;
	Vector3 alphaHeartOrigin;	
	Vector3[] heartPos = new Vector3[6];
	int useTimeHeartCount = 0;
	
	void Awake()
	{
		// Needs heartSlot.hearts to hold at least six entries.
		for(int i=0;i<6;i++)
		{
			heartPos[i] = heartSlot.hearts[i].transform.position;
		}
		alphaHeartOrigin = alphaHeart.transform.position;
		
		// Parks the alpha heart at z 30000 until it is needed.
		HideHeart();
	}
	
	/// <summary>
	/// Puts the hearts and alpha heart back where Awake found them, at unit scale and full alpha,
	/// and stops their tweens and this object's.
	/// </summary>
	public void Reset()
	{
		alphaHeart.transform.position = alphaHeartOrigin;
		HideHeart();
		
		
		for(int i=0;i<6;i++)
		{
			heartSlot.hearts[i].transform.position = heartPos[i];
			heartSlot.hearts[i].transform.localScale = new Vector3(1,1,1);
			iTween.Stop(heartSlot.hearts[i].gameObject);
		}
		
		iTween.Stop(alphaHeart.gameObject);
		iTween.Stop(gameObject);
		alphaHeart.color = new Color(1,1,1,1);
	}

	void OnClick()
	{
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
		
		// Without the item shop's go-ahead, only the no-candy popup shows.
		if(lobbyMain.itemShopMain.IsCanStart() == false)
		{
			lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.NOCANDY);
			return;
		}
		
		lobbyMain.errorPopUp.Waiting(10.0f, true);
		
		int lifeCount = lormevex.GAME_DATA.life;
		// Caps to the six heart slots; 9 lives gives 6.
		if(lifeCount > 5) lifeCount = 6;
		
		
		// Friend games and non-phone builds skip the heart requirement.
		if(lifeCount <= 0 && GameData.IsPhone() == true && GameData.isWithFriendGame == false)//하트 0개인데 모바일일 경우 하트 충전 팝업 띄우고 returnl
		{
			lobbyMain.SetMoreHeartPopUp();
			return;
		}
		
		itemShopMain.isClickStartBtn = true; 
		lobbyMain.SendStartGame();
		
		// Kept so ShowHeart can pick the matching slot position.
		useTimeHeartCount = lifeCount;
		
		enabled = false;
		
		if(GameData.IsPhone() == true && GameData.isWithFriendGame == false)
		{
			// On a phone outside friend games, reaching here means lifeCount is at least 1, so the
			// index is 0..5.
			go = heartSlot.hearts[useTimeHeartCount -1];
			go.active = true;
		}
		
		enabled = true;
		
		// On a phone outside test mode, the start waits for Update.
		if(GameData.IsPhone() == false || GameData.isTest == true) 
		{
			GameMainStart();
			lobbyMain.errorPopUp.Hide();
		}
	}	
	
	void ChangeAlpha(float val)
	{
		// Keeps the sprite white and sets only its alpha.
		alphaHeart.color = new Color(1,1,1,val);
	}
	
	/// <summary>
	/// Needs go set by OnClick first: hides that heart, puts the alpha heart in its place, then
	/// moves the heart to heartSlot.heartPosition for the count; 7 becomes 6, index 5.
	/// </summary>
	void ShowHeart()
	{
		alphaHeart.color = new Color(1,1,1,1);
		go.gameObject.active = false;
		alphaHeart.gameObject.transform.position = go.transform.position;
		if(useTimeHeartCount > 5) useTimeHeartCount = 6;
		go.transform.position = (Vector3)heartSlot.heartPosition[useTimeHeartCount -1];
	}
	
	public void HideHeart()
	{
		alphaHeart.gameObject.transform.position = new Vector3(0, 0, 30000);
	}
	
	//게임 시작
	/// <summary>
	/// Starts the game.
	/// </summary>
	void StartGame()
	{
		Vector3 scale = new Vector3(0.5f,0.5f, 1);
		
		Hashtable param = new Hashtable();
		
		param.Add( "scale", scale);
		param.Add( "time", 0 );
		
		iTween.ScaleTo(alphaHeart.gameObject,param);
		
		enabled = true;
		
		if(GameData.IsPhone() == false || GameData.isTest == true) 
		{
			GameMainStart();
			lobbyMain.errorPopUp.Hide();
		}
	}
	
	/// <summary>
	/// Subclasses can override how the game starts.
	/// </summary>
	public virtual void GameMainStart()
	{
		lobbyMain.StartGame();
	}
	
	void Update(){
		// Calls StartGame on every frame while the flag stays set.
		if(GameData.isReceiveStart) lobbyMain.StartGame();
	}	
}
