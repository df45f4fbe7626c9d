/*
 * Lists friends a player can pick for a co-op game and shows them in a scrollable list grid. The
 * list comes from the friend ranking, minus the local user and anyone already in CoopData.reqIDs.
 * Show and SetUI rebuild the grid each time the panel opens, then raise the with-friend confirm
 * popup. SetItemShop leaves the friend flow by clearing GameData.isWithFriendGame before opening
 * the item shop. On platforms other than Android and iPhone, Awake also builds the grid once at
 * startup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

using lormevex;

public class ChoiceCoOpFriend : MonoBehaviour {
	public LobbyMain lobbyMain;
	public listGrid rankingUIGrid;
	public ChoiceFriendGrid choiceFriendGrid;
	public MainTitleBar mainTitleBar;
    public UIDraggablePanel panel;
	
	public Vector2 originPos;
	public Vector3 originGridPos;
	public string[] addFriendString;
	
	private float gridHeight;
	private ArrayList gridList;

	// Use this for initialization
	void Awake () 
	{
		// Start positions and the grid's cell height are captured once, in Awake; gridHeight is
		// the row spacing used by SetGrid(int).
		originGridPos = rankingUIGrid.transform.position;
		gridList = new ArrayList();
		originPos = new Vector2(transform.position.x, transform.position.y);
		gridHeight = rankingUIGrid.cellHeight;
		if(Application.platform != RuntimePlatform.Android
			&& Application.platform != RuntimePlatform.IPhonePlayer)
		{
			SetGrid();
		}
		
	}
	
	void SetItemShop(GameObject ob){
		// Clearing this flag matters beyond this panel: CookieShop and GoldShop hide their coupon
		// button only while it is true.
		GameData.isWithFriendGame = false;
		lobbyMain.SetItemShop();
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
    }	
    public void Hide()
  	{
  		gameObject.SetActiveRecursively(false);
    }
    public void Show()
  	{
		
		gameObject.SetActiveRecursively(true);
		SetGrid();
		lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.CHOICE_WITHPLAYFRIEND);
    }
	public void SetUI()
  	{
		gameObject.SetActiveRecursively(true);
		mainTitleBar.UpdateMydInfo();
		mainTitleBar.gameObject.SetActiveRecursively(true);
		Show();
    }
	
	public void RemoveGrid(){
		foreach(FriendRankingGrid g in gridList)
		{
			g.gameObject.active = true;
			Destroy(g.gameObject);	
		}
		gridList = new ArrayList();
	}
	
	/// <summary>
	/// Removes the first ranking entry with the local user's ID, then filters again so any further
	/// match is skipped too. It also excludes every user whose ID appears in CoopData.reqIDs.
	/// Example: a ranking of [local, A, B] with reqIDs [B] gives a grid of [A], and an empty
	/// ranking gives an empty grid.
	/// </summary>
	private void SetGrid()
	{
		FaceDownLoadTexture.init();
		List<GameUser> rankingList = GAME_DATA.getFriendRanking();
		for ( int idx = 0 ; idx < rankingList.Count ; ++idx )
		{
			GameUser gu = rankingList[idx];
			if ( gu.userID == GAME_DATA.localUser.userID )
			{
				rankingList.RemoveAt( idx );
				break;	
			}
		}
		
		List<GameUser> convertedList = new List<GameUser>();
		foreach ( GameUser u in rankingList )
		{
			if ( u.userID != GAME_DATA.localUser.userID ) 
			{
				bool isInclude = false;
				foreach ( string s in CoopData.reqIDs ) 
				{
					if ( u.userID == s ) 
					{
						isInclude = true;
					}
				}
				if ( isInclude == false )
				{
					convertedList.Add( u );
				}
			}
		}
		// ConvertAll with the identity converter yields a List<object> holding the same GameUser
		// references, which is the element type setData is given here.
		rankingUIGrid.setData(convertedList.ConvertAll<object>(convertGameUserToObject));
        // The draggable panel's position is reset after the data changes, so the list starts from
        // its start position.
        panel.ResetPosition();
	}
 
	private object convertGameUserToObject( GameUser gu )
	{
		return gu;	
	}
	
	private void SetGrid(int gridCount){
		for(int i = 0; i < gridCount; i++)
		{
			ChoiceFriendGrid grid = (ChoiceFriendGrid)Instantiate(choiceFriendGrid);
			grid.transform.parent = this.rankingUIGrid.gameObject.transform;
			// Rows are stacked upward in world space from y = 300: with a cell height of 100, row
			// 2 sits at y = 500.
			grid.transform.position = new Vector3(56, i * gridHeight + 300, 65);
			gridList.Add(grid);
			grid.Reset();
		}	
	}
}
