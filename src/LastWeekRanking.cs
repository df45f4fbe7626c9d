/*
 * Shows last week's friend ranking and hands back to the main ranking screen when the start button
 * is pressed. SetGrid sets GameData.isLastWeekRanking, loads the friend list from
 * getFriendLastRanking into the list grid and resets the draggable panel. Confirm clears that flag
 * and then asks the lobby for the main ranking and a gift check. Awake fills the grid at once,
 * except in the Windows and macOS standalone players. SetGrid(int) and RemoveGrid manage hand-made
 * rows kept in gridList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LastWeekRanking : MonoBehaviour {

	public LobbyMain lobbyMain;
	
	public GameObject startBtn;

	public listGrid rankingUIGrid;
	
	public FriendRankingGrid friendRankingGrid;

	public MainTitleBar mainTitleBar;

	public UIDraggablePanel panel;

	float gridHeight;
	ArrayList gridList;
	
	void Awake(){
		gridList = new ArrayList();
		gridHeight= rankingUIGrid.cellHeight;
		if(Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXPlayer){ 
			SetGrid();
		}
		UIEventListener listener = UIEventListener.Get(startBtn);
		listener.onClick = Confirm;
	}
	
	private void Confirm(GameObject ob) {
		GameData.isLastWeekRanking = false;
		
		lobbyMain.SetMainRankingUI();
		
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
		
		lobbyMain.CheckGift();	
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
		foreach(FriendRankingGrid grid in gridList){
			grid.gameObject.active = true;
			Destroy(grid.gameObject);
		}
		gridList = new ArrayList();
	}
	
	private void SetGrid(){
	
		GameData.isLastWeekRanking = true;
		
		FaceDownLoadTexture.init();
		
		List<lormevex.GameUser> userList = lormevex.GAME_DATA.getFriendLastRanking();
		
		// The list grid takes objects, so each user is passed through unchanged by the identity
		// converter.
		rankingUIGrid.setData(userList.ConvertAll<object>(convertGameUserToObject));		
		panel.ResetPosition();
	}
	
	private object convertGameUserToObject(lormevex.GameUser gu) {
		return gu;
	}
	
	private void SetGrid(int gridCount){
		for(int i=0;i<gridCount;i++){ 
			FriendRankingGrid grid = (FriendRankingGrid)Instantiate(friendRankingGrid);
			grid.transform.parent = rankingUIGrid.gameObject.transform;
			// Rows stack upward from y 300; with a cell height of 80, row 2 sits at y 460.
			grid.transform.position = new Vector3(56.0f,i*gridHeight+300.0f,65.0f);
			gridList.Add(grid);
			grid.Reset();
		}
	}

}
