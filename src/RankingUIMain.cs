/*
 * Runs the standard lobby ranking screen. Update shows a countdown to the ranking reset. SetGrid
 * builds the row list from the friend ranking, adds an optional promo row at the top and an
 * add-friend row at the end, records GameData.myRank, and hands the list to listGrid. Show
 * rebuilds the list each time; the start button opens the item shop.
 */
using UnityEngine;
using System;
using System.Collections;

public class RankingUIMain : MonoBehaviour {
	public LobbyMain lobbyMain;
	
	public GameObject startBtn;
	
	public listGrid rankingUIGrid;
	public FriendRankingGrid friendRankingGrid;
	public HeartSlot heartSlot;
	public MainTitleBar mainTitleBar;
	public UIDraggablePanel panel;
	public Vector2 originPos;
	public Vector3 originGridPos;
    public UILabel resetTime;
	public string[] dateString;
	public string[] addFriendString;
	
	private float gridHeight;
	
	private ArrayList gridList;
	

	void Update(){
        // For example, 93784 seconds left shows dateString[0] with 1 and 2; 7384 seconds shows
        // dateString[1] with 2, 3 and 4.
        TimeSpan atime = TimeSpan.FromSeconds(lormevex.GAME_DATA.getResetLiftTime());
		string resetTimeStr = string.Empty;
		if (atime.Days > 0){
			resetTimeStr = string.Format(dateString[0], atime.Days, atime.Hours);
		}else{
			resetTimeStr = string.Format(dateString[1], atime.Hours, atime.Minutes, atime.Seconds);			
		}
		resetTime.text = resetTimeStr;

	}
	
	void Awake(){
        originGridPos = rankingUIGrid.transform.position;
		gridList = new ArrayList();
		originPos = new Vector2(transform.position.x, transform.position.y);
		gridHeight = rankingUIGrid.cellHeight;
        // The list is built here only on a device; in the editor it waits for Show.
        if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor){
			SetGrid();
		}
		UIEventListener listener;
		listener = UIEventListener.Get(startBtn);
		listener.onClick = SetItemShop;
	}
	
	void SetItemShop(GameObject ob){
		// Leaves friend-game mode before opening the item shop.
		GameData.isWithFriendGame = false;
		lobbyMain.SetItemShop();
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
	}
	
	public void Hide(){
        gameObject.SetActiveRecursively(false);
	}
	
	public void Show(){
        gameObject.SetActiveRecursively(true);
		SetGrid();
	}
	
	public void SetUI(){
        gameObject.SetActiveRecursively(true);
		mainTitleBar.UpdateMydInfo();
		mainTitleBar.gameObject.SetActiveRecursively(true);
		Show();
	}
	
	public void RemoveGrid(){
		
		// Each row is activated before Destroy; gridList is then replaced.
		foreach(FriendRankingGrid removeGrid in gridList){
			removeGrid.gameObject.active = true;
			Destroy(removeGrid.gameObject);
		}
		gridList = new ArrayList();		
	}
	
	void SetGrid(){
		FaceDownLoadTexture.init();
        
        System.Collections.Generic.List<lormevex.GameUser> ranking = lormevex.GAME_DATA.getFriendRanking();
        
        bool isTopDisPromoEvent = false;

        lormevex.GameUser topPromo = new lormevex.GameUser();
        // The promo row at index 0 shifts every index by one, so the player's index is already
        // their rank. Without it, rank is index plus 1. If the player is absent, myRank is left
        // unchanged.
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

        // Added after the rank search so it is never counted; it is always the last row.
        lormevex.GameUser addFriendUser = new lormevex.GameUser();
        addFriendUser.userID = "addUserSecretUid";
        addFriendUser.f_Nick = addFriendString[0];
        addFriendUser.image_url = string.Empty;
        
        ranking.Add(addFriendUser);


		// The identity ConvertAll yields a List of object holding the same GameUser instances for
		// setData.
		rankingUIGrid.setData(ranking.ConvertAll(convertGameUserToObject));
		panel.ResetPosition();		
	}
    
    private System.Object convertGameUserToObject(lormevex.GameUser gu)
    {
        return gu;
    }

	/// <summary>
	/// Spawns gridCount rows under the grid with y at 300 plus i times cellHeight, and records them
	/// in gridList for RemoveGrid.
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
