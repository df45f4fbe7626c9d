/*
 * Runs the chat-room version of the lobby ranking screen. SetGrid builds the row list from the
 * friend ranking, adds an optional promo row at the top and an add-friend row at the end, records
 * GameData.myRank, and hands the list to listGrid. Update polls the server on a 5-second cadence
 * and rebuilds the list when the ranking text changes. Show rebuilds the list too, then shows
 * either the single start button or the small start and send-result pair, depending on whether the
 * player has a score. Button handlers either open the item shop or raise confirm popups.
 */
using UnityEngine;
using System;
using System.Collections;

public class RankingUIChatMain : MonoBehaviour {
	public LobbyMain lobbyMain;
	
	public GameObject startBtn;
    public GameObject smallStartBtn;
    public GameObject kakaoReturnBtn;
    public GameObject sendResultBtn;
    
	public listGrid rankingUIGrid;
	/// <summary>
	/// Row prefab, used only by SetGrid(int).
	/// </summary>
	public FriendRankingGrid friendRankingGrid;
	public HeartSlot heartSlot;
	public MainTitleBar mainTitleBar;
	public UIDraggablePanel panel;
	public Vector2 originPos;
	public Vector3 originGridPos;
    public UILabel resetTime;
	/// <summary>
	/// [0] takes days and hours; [1] takes hours, minutes and seconds.
	/// </summary>
	public string[] dateString;
    public string[] addFriendString;
	
	private float gridHeight;
	/// <summary>
	/// The last getResetLiftTime value that triggered a refresh. Update runs many frames within one
	/// value, so this keeps it to one request per qualifying value.
	/// </summary>
	private int chatroomRequestTime;
	
	/// <summary>
	/// Rows created by SetGrid(int); RemoveGrid destroys them.
	/// </summary>
	private ArrayList gridList;
    
    /// <summary>
    /// Ranking text last rendered; it starts empty, so the first non-empty ranking text causes a
    /// rebuild.
    /// </summary>
    string rankingOldString = string.Empty;

	void Update(){
        // For example, 93784 seconds is 1 day 2 hours, which fills dateString[0]; 7384 seconds is
        // 0 days and 2:03:04, which fills dateString[1].
        TimeSpan atime = TimeSpan.FromSeconds(lormevex.GAME_DATA.getChatRoomTick());
        string resetTimeStr = string.Empty;
        if (atime.Days > 0){
            resetTimeStr = string.Format(dateString[0], atime.Days, atime.Hours);
        }else{
            resetTimeStr = string.Format(dateString[1], atime.Hours, atime.Minutes, atime.Seconds);                              
        }
        
        // With 125, a refresh is sent once and 126 to 129 are skipped. A reading of 0 does nothing
        // until chatroomRequestTime holds some other value, because the field starts at 0.
        if (lormevex.GAME_DATA.getResetLiftTime() % 5 == 0 && chatroomRequestTime != lormevex.GAME_DATA.getResetLiftTime()){
            chatroomRequestTime = lormevex.GAME_DATA.getResetLiftTime();
            LormevexServer.instance.sendChatroomRefresh();
            
            // Rebuilds only when the ranking text differs from the one last rendered.
            if (rankingOldString != GameData.GetRankingString())
            {
                RemoveGrid();
                SetGrid();
                rankingOldString = GameData.GetRankingString();
            }
                
        }
        resetTime.text = string.Empty;
	}
	
	/// <summary>
	/// The list is built here only on a device; in the Windows or OSX editor it waits for Show.
	/// </summary>
	void Awake(){
        originGridPos = rankingUIGrid.transform.position;
		gridList = new ArrayList();
		originPos = new Vector2(transform.position.x, transform.position.y);
		gridHeight = rankingUIGrid.cellHeight;
        if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor){
			SetGrid();
		}
		UIEventListener listener;
		listener = UIEventListener.Get(startBtn);
		listener.onClick = SetItemShop;
        listener = UIEventListener.Get(smallStartBtn);
        listener.onClick = SetItemShop;
        listener = UIEventListener.Get(kakaoReturnBtn);
        listener.onClick = ReturnToKakao;
        listener = UIEventListener.Get(sendResultBtn);
        listener.onClick = SendResult;		
	}
	
	/// <summary>
	/// Clears the with-friend flag before opening the item shop, so a start from here is not marked
	/// as a friend game.
	/// </summary>
	void SetItemShop(GameObject ob){
		GameData.isWithFriendGame = false;
		lobbyMain.SetItemShop();
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
	}

    void ReturnToKakao(GameObject ob)
    {
        lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.RETURN_TO_KAKAO);
    }

    void SendResult(GameObject ob)
    {
        lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.SEND_CHATTINGPLUS_RESULT);
    }
	
	public void Hide(){
        gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Every call rebuilds the list. When CheckNoScore is true, only the large start button shows;
	/// otherwise the small start and send-result buttons show.
	/// </summary>
	public void Show(){
        gameObject.SetActiveRecursively(true);
		SetGrid();

        if (GameData.CheckNoScore())
        {
            smallStartBtn.gameObject.SetActiveRecursively(false);
            sendResultBtn.gameObject.SetActiveRecursively(false);
            startBtn.gameObject.SetActiveRecursively(true);
        }
        else
        {
            smallStartBtn.gameObject.SetActiveRecursively(true);
            sendResultBtn.gameObject.SetActiveRecursively(true);
            startBtn.gameObject.SetActiveRecursively(false);
        }
	}
	
	public void SetUI(){
        gameObject.SetActiveRecursively(true);
		mainTitleBar.UpdateMydInfo();
		mainTitleBar.gameObject.SetActiveRecursively(true);
		Show();
	}
	
	/// <summary>
	/// Each row is activated before Destroy, and the list is replaced, not cleared.
	/// </summary>
	public void RemoveGrid(){
		
		foreach(FriendRankingGrid removeGrid in gridList){
			removeGrid.gameObject.active = true;
			Destroy(removeGrid.gameObject);
		}
		gridList = new ArrayList();		
	}
	
	void SetGrid(){
		FaceDownLoadTexture.init();
        
        // The Insert and Add below act on the list returned by getFriendRanking.
        System.Collections.Generic.List<lormevex.GameUser> ranking = lormevex.GAME_DATA.getFriendRanking();
        
        bool isTopDisPromoEvent = false;

        lormevex.GameUser topPromo = new lormevex.GameUser();
        // When topSlotData is non-empty, the promo row takes index 0, so the player's rank equals
        // their index. A player at index 3 with the promo row is rank 3; at index 2 without it,
        // also rank 3. If the player is not found, myRank keeps its old value.
        if (lormevex.GAME_DATA.topSlotData != string.Empty)
        {
            topPromo.userID = "topPromoEvent";
            topPromo.f_Nick = string.Empty;
            topPromo.image_url = string.Empty;

            ranking.Insert(0, topPromo);
            isTopDisPromoEvent = true;
        }
        
        for (int i = 0; i < ranking.Count; i++ )
        {
            lormevex.GameUser gu = ranking[i];
            if (gu.userID == lormevex.GAME_DATA.localUser.userID)
            {
                if (isTopDisPromoEvent)
                {
                    GameData.myRank = i;
                }
                else
                {
                    GameData.myRank = i + 1;
                }
                break;
            }
        }

        // Added after the rank search, so this always-last placeholder never affects myRank.
        lormevex.GameUser addFriendUser = new lormevex.GameUser();
        addFriendUser.userID = "addUserSecretUid";
        addFriendUser.f_Nick = addFriendString[0];
        addFriendUser.image_url = string.Empty;
        
        ranking.Add(addFriendUser);


		// The identity converter gives a List of object that holds the same GameUser instances.
		rankingUIGrid.setData(ranking.ConvertAll(convertGameUserToObject));
		// Returns the scroll panel to its start after new data.
		panel.ResetPosition();		
	}
    
    private System.Object convertGameUserToObject(lormevex.GameUser gu)
    {
        return gu;
    }

	/// <summary>
	/// Places gridCount row copies under the grid at world x 56 and z 65, with y at 300 plus i
	/// times cellHeight. With a cellHeight of 100, the rows sit at 300, 400 and 500.
	/// </summary>
	void SetGrid(int gridCount){
		for(int i=0;i<gridCount;i++){
			FriendRankingGrid fridRankingGrid = Instantiate(friendRankingGrid) as FriendRankingGrid;
			fridRankingGrid.transform.parent = rankingUIGrid.gameObject.transform;
			fridRankingGrid.transform.position = new Vector3(56, i * gridHeight + 300, 65);
			gridList.Add(fridRankingGrid);
			fridRankingGrid.Reset();
		}     
	}
	
    
}
