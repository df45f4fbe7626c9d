/*
 * Gift panel that lists the player's app friends, other than the local user, in a scrollable list
 * grid. Show rebuilds the list from GAME_DATA.getSortedAppFriendList each time the panel opens,
 * and the close button returns to the main ranking UI. On platforms other than Android and iPhone,
 * Awake also instantiates 15 GiftGrid rows, which RemoveGrid destroys.
 */
using UnityEngine;
using System.Collections;

public class GiftShop : MonoBehaviour {
	public GameObject closeBtn;
	public LobbyMain lobbyMain;
	public listGrid uiGrid;
	public GiftGrid giftGrid;
	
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
		SetGrid();
    }
	
    public void SetUI(){
		Show();
	}
	
	public void RemoveGrid(){
		// Each row is reactivated before being destroyed, and gridList is replaced by a fresh list
		// so later calls start from zero rows.
		foreach(GiftGrid g in gridList)
		{
			g.gameObject.active = true;
			Destroy(g.gameObject);	
		}
		gridList = new ArrayList();
	}

    private void SetGrid(){
        FaceDownLoadTexture.init();

        System.Collections.Generic.List<lormevex.GameUser> list = lormevex.GAME_DATA.getSortedAppFriendList();
		System.Collections.Generic.List<object> convertedList = new System.Collections.Generic.List<object>();
		
		// Only the local user is filtered out here; an empty friend list yields an empty grid.
		foreach ( lormevex.GameUser u in list )
		{
			if ( u.userID != lormevex.GAME_DATA.localUser.userID ) 
			{
				convertedList.Add( u );
			}
		}
		
		uiGrid.setData( convertedList );
        
        panel.ResetPosition();
		
	}

	private void SetGrid(int gridCount){
		for(int i = 0; i < gridCount; i++)
		{
			GiftGrid grid = (GiftGrid)Instantiate(giftGrid);
			grid.transform.parent = this.uiGrid.gameObject.transform;
			// Rows are placed in world space 300 units up plus one cell per index, e.g. y = 500
			// for index 2 when cellHeight is 100; z is 200.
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
