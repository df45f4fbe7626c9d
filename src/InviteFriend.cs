/*
 * Invite panel that lists, in a scrollable list grid, the player's friends who have not been
 * invited yet, headed by one fixed placeholder entry. Show refreshes the heart slot and rebuilds
 * the list every time the panel opens. The close button returns to the main ranking UI. On
 * platforms other than Android and iPhone, Awake also builds 15 FriendGrid rows for RemoveGrid to
 * clear.
 */
using UnityEngine;
using System.Collections;

public class InviteFriend : MonoBehaviour {
	public GameObject closeBtn;
	public LobbyMain lobbyMain;
	public listGrid uiGrid;
	public FriendGrid friendGrid;
	public HeartSlot heartSlot;
	
	public string nameTailString;
	public string inviteString;
	
	public UIDraggablePanel panel;
	
	[HideInInspector]
	public Vector2 originPos;
	
	[HideInInspector]
	public Vector3 originGridPos;
	
	private float gridHeight;
	
	private ArrayList gridList;
		
	// Use this for initialization
	void Awake () {
		originGridPos = uiGrid.transform.position;
		gridList = new ArrayList();
		originPos = new Vector2(transform.position.x, transform.position.y);
		gridHeight = uiGrid.cellHeight;
		if(Application.platform != RuntimePlatform.Android
			&& Application.platform != RuntimePlatform.IPhonePlayer)
		{
			SetGrid(15);
		}

		UIEventListener lis = UIEventListener.Get(closeBtn);
		lis.onClick = Close;
		
	}
	
	void SetItemShop(GameObject ob){
		lobbyMain.SetItemShop();
	}

    public void Hide(){
		gameObject.SetActiveRecursively(false);
	}
    public void Show(){
		gameObject.SetActiveRecursively(true);
		// The heart count is refreshed before the grid is rebuilt.
		heartSlot.UpdateHeart();
		SetGrid();
    }
	
    public void SetUI(){
		Show();
	}
	
	public void RemoveGrid(){
		foreach(FriendGrid g in gridList)
		{
			g.gameObject.active = true;
			Destroy(g.gameObject);	
		}
		gridList = new ArrayList();
	}

    private void SetGrid(){
            FaceDownLoadTexture.init();
        
        System.Collections.Generic.List<lormevex.GameUser> list = lormevex.GAME_DATA.getSortedFriendList();

        System.Collections.Generic.List<object> convertedList = new System.Collections.Generic.List<object>();
        // The first entry is a placeholder GameUser with the fixed ID "addUserSecretUid" and no
        // image URL. It is added even when the friend list is empty, so the grid never has fewer
        // than one row.
        lormevex.GameUser u = new lormevex.GameUser();
        u.userID = "addUserSecretUid";
        u.image_url = string.Empty;
        convertedList.Add( u );
        if ( list.Count > 0 )
        {
            foreach ( lormevex.GameUser user in list )
            {
				// Friends already invited are left out, so friends [A invited, B, C] give
				// [placeholder, B, C].
				if ( user.isInvited == false )
				{
					convertedList.Add( user );
				}
            }
        }

        uiGrid.setData( convertedList );
        
        panel.ResetPosition();
		
	}

	private void SetGrid(int gridCount){
		for(int i = 0; i < gridCount; i++)
		{
			FriendGrid grid = (FriendGrid)Instantiate(friendGrid);
			grid.transform.parent = this.uiGrid.gameObject.transform;
			// Row i sits at y = 300 + i * cellHeight in world space, with z = 200.
			grid.transform.position = new Vector3(56, i * gridHeight + 300, 200);
			gridList.Add(grid);
			grid.Reset();
		}
		
	}
	
	private void Close(GameObject go){
		gameObject.SetActiveRecursively(false);
		lobbyMain.SetMainRankingUI();
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
	}
}
