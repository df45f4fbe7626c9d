/*
 * Lists inbox messages from GAME_DATA.messageList as MessageGrid rows under uiGrid. Each row's
 * text and button come from the prefix before the first ':' in its orgMsg, or from a SYSTEM kind.
 * Each row holds a reference back to this panel. ReceiveAllHeart clears the rows and asks the
 * server to accept every life, and RemoveList deletes one row. Close returns to the main ranking
 * screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Message : MonoBehaviour {

	public GameObject closeBtn;
	public LobbyMain lobbyMain;
	
	public UIGrid uiGrid;
	
	public MessageGrid messageGrid;

	public HeartSlot heartSlot;
	
	//grid message
	public string nameTailString;
	public string[] receiveString;
	
	public GameObject receiveAllHeartBtn;

	ArrayList gridList;
	[HideInInspector]
	public Vector2 originPos;
	[HideInInspector]
	public Vector3 originGridPos;

	public UIDraggablePanel panel;
	
	float gridHeight;
	
	private void Awake(){
		originGridPos = uiGrid.transform.position;
		gridList = new ArrayList();
		originPos = new Vector2(transform.position.x, transform.position.y);
		gridHeight= uiGrid.cellHeight;
		// Fifteen rows are built up front, except in the Windows and macOS standalone players.
		if(Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXPlayer){ 
			SetGrid(15);
		}
		
		UIEventListener listener = UIEventListener.Get(closeBtn);
		listener.onClick = Close;
		
		listener = UIEventListener.Get(receiveAllHeartBtn);
		listener.onClick = ReceiveAllHeart;
		
	}

	private void Close(GameObject go){
		SoundManager.instance.Play(lobbyMain.uiSound[0]);	
		SoundManager.instance.Play(lobbyMain.uiSound[1]);	

		gameObject.SetActiveRecursively(false);
		lobbyMain.SetMainRankingUI();
	}

	private void SetItemShop(GameObject ob) {
		lobbyMain.SetItemShop();
	}

	public void Hide(){
		gameObject.SetActiveRecursively(false);
	}
	
	public void Show(){
		gameObject.SetActiveRecursively(true);
		heartSlot.UpdateHeart();
	}
	
	private void SetGrid(){
		RemoveGrid();
		panel.ResetPosition();
		int i = 0;

		FaceDownLoadTexture.init();
	
		List<lormevex.MsgData> list = lormevex.GAME_DATA.messageList;
		
		if(list.Count <= 0){
			receiveAllHeartBtn.gameObject.SetActiveRecursively(false);
			return;
		}
		
		foreach(lormevex.MsgData msg in list) {
			lormevex.GameUser gu = msg.userData;
			
			MessageGrid grid = (MessageGrid)Instantiate(messageGrid);
			grid.Reset();	
			grid.transform.parent = uiGrid.gameObject.transform;
			// Rows run downward from y 300; with a cell height of 100, row 3 sits at y 0.
			grid.transform.position = new Vector3(56.0f, 300.0f - i * gridHeight,200.0f);
			
			string msgPrefix = msg.orgMsg.Split(':')[0];
			
			grid.receiveHeartBtn2.SetActiveRecursively(false);
			grid.receiveHeartBtn.SetActiveRecursively(false);
			grid.receiveSystemGiftBtn.SetActiveRecursively(false);
			// The prefix is tested before msgKind, so a prefixed message uses its prefix text even
			// if it is a system message; receiveString 0 is for LIFE2, 1 for plain hearts, and 2
			// to 5 for the holiday prefixes.
			if(msgPrefix == "XMAS"){
				grid.nickNameText.text = gu.f_Nick + nameTailString;
				grid.msgText.text = receiveString[2];
				grid.xmasBtn.SetActiveRecursively(true);
			}else if(msgPrefix == "NEWYR"){
				grid.nickNameText.text = gu.f_Nick + nameTailString;
				grid.msgText.text = receiveString[3];
				grid.newyearBtn.SetActiveRecursively(true);
			}else if(msgPrefix == "VALEN"){
				grid.nickNameText.text = gu.f_Nick + nameTailString;
				grid.msgText.text = receiveString[4];
				grid.valentineBtn.SetActiveRecursively(true);
			}else if(msgPrefix == "WHDAY"){
				grid.nickNameText.text = gu.f_Nick + nameTailString;
				grid.msgText.text = receiveString[5];
				grid.whitedayBtn.SetActiveRecursively(true);
			}else if(msgPrefix == "LIFE2"){
				grid.nickNameText.text = gu.f_Nick + nameTailString;
				grid.msgText.text = receiveString[0];
				
				grid.receiveHeartBtn2.SetActiveRecursively(true);
			}else if (msg.msgKind == "SYSTEM"){
				grid.systemGiftText.text = msg.textMsg;
				grid.receiveSystemGiftBtn.SetActiveRecursively(true);
				grid.photo.gameObject.SetActiveRecursively(false);
			}else{
				grid.nickNameText.text = gu.f_Nick + nameTailString;
				grid.msgText.text = receiveString[1];
				grid.receiveHeartBtn.SetActiveRecursively(true);
			}
			
			grid.orgMsg = msg.orgMsg;
			
			// The face is loaded only for a message with a user and a non-empty image URL.
			if( gu != null && gu.image_url != string.Empty ) {
				grid.faceTexture.url = gu.image_url;
				grid.faceTexture.addStack();
			}
			grid.message = this;
			gridList.Add(grid);
			i++;
		}	
		if(lormevex.GAME_DATA.messageList.Count == 0) {
			receiveAllHeartBtn.gameObject.SetActiveRecursively(false);
		}		
		// The panel is reset again 0.2 seconds later, after the new rows are placed.
		Invoke("Reposition",0.2f);
	}
	
	private void Reposition(){
		panel.ResetPosition();
	}
	
	public void RemoveList(GameObject go){
		lobbyMain.errorPopUp.Waiting(12.0f, true);
		// Destroying at once lets the grid reposition without the removed row.
		DestroyImmediate(go);
		uiGrid.Reposition();	
		
		Invoke("Reposition",0.2f);
	}

	private void ReceiveAllHeart(GameObject go){
		lobbyMain.errorPopUp.Waiting(12.0f, true);
		RemoveGrid();
		
		// RemoveGrid keeps rows whose photo is off, so this counts only those rows.
		lormevex.GAME_DATA.msgCount = gridList.Count;
		
		LormevexServer.instance.acceptLife("ALL");
		receiveAllHeartBtn.SetActiveRecursively(false);
		panel.ResetPosition();
	}
	
	
	
	public void SetMessageGrid(){
		SetGrid();
	}
	
	public void SetUI(){	
		Show();
	}
	
	public void RemoveGrid(){
		if(gridList == null) {
			return;
		}
		ArrayList keptGrids = new ArrayList();
		foreach(MessageGrid gr in gridList){
			// Only rows with a visible photo are destroyed; rows with the photo off, such as the
			// SYSTEM rows that SetGrid sets up, stay in the scene and in gridList, while destroyed
			// rows are dropped.
			if(gr != null && gr.photo.active == true){
				gr.gameObject.active = true;
				DestroyImmediate(gr.gameObject);
			}else if(gr != null){
				keptGrids.Add(gr);
			}
		}
		gridList = keptGrids;
	}

	private void SetGrid(int gridCount){
		for(int i=0;i<gridCount;i++){ 
			MessageGrid grid = (MessageGrid)Instantiate(messageGrid);
			grid.transform.parent = uiGrid.gameObject.transform;
			grid.transform.position = new Vector3(56.0f,i*gridHeight+300.0f,200.0f);
			gridList.Add(grid);
			grid.Reset();
		}
	}

}
