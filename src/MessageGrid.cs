/*
 * Shows one inbox row and lets the player accept what it carries. Awake points every button,
 * including the four seasonal ones, at ReceiveHeart. Reset hides the seasonal buttons and clears
 * all three labels so a reused row starts blank. It does not touch receiveHeartBtn2 or
 * receiveSystemGiftBtn, so those keep their last visibility. ReceiveHeart hides the clicked
 * button, lowers the shared message count, sends orgMsg to the server and asks message to drop
 * this row.
 */
using UnityEngine;

public class MessageGrid : MonoBehaviour {
	public FaceDownLoadTexture faceTexture;
	public UILabel nickNameText;
	public UILabel msgText;
	public UILabel systemGiftText;
	public GameObject receiveHeartBtn;
	public GameObject receiveHeartBtn2;
	public GameObject receiveSystemGiftBtn;
	public GameObject xmasBtn;
	public GameObject newyearBtn;
	public GameObject valentineBtn;
	public GameObject whitedayBtn;
	
	[HideInInspector]
	public string orgMsg = string.Empty;
	
	public GameObject photo;
	public Message message;
	
	
	// Use this for initialization
	void Awake(){
		UIEventListener listener = UIEventListener.Get(receiveHeartBtn);
		listener.onClick = ReceiveHeart;
		
		 listener = UIEventListener.Get(receiveHeartBtn2);
		listener.onClick = ReceiveHeart;
		
		 listener = UIEventListener.Get(receiveSystemGiftBtn);
		listener.onClick = ReceiveHeart;
		
		listener = UIEventListener.Get(xmasBtn);
		listener.onClick = ReceiveHeart;
		
		listener = UIEventListener.Get(newyearBtn);
		listener.onClick = ReceiveHeart;
		
		listener = UIEventListener.Get(valentineBtn);
		listener.onClick = ReceiveHeart;

		listener = UIEventListener.Get(whitedayBtn);
		listener.onClick = ReceiveHeart;

	}
	
	public void Reset(){
		photo.gameObject.SetActiveRecursively(true);	//템플릿에 있는 이미지 벝팅 로딩이 사라지기 때문에 기본이미지인데도 true상태가 되어 있음.
		receiveHeartBtn.SetActiveRecursively(true);
		xmasBtn.gameObject.SetActiveRecursively(false);
		newyearBtn.gameObject.SetActiveRecursively(false);
		valentineBtn.gameObject.SetActiveRecursively(false);
		whitedayBtn.gameObject.SetActiveRecursively(false);
		
		nickNameText.text = string.Empty;
		msgText.text = string.Empty;
		systemGiftText.text = string.Empty;
	}
	
	
	public void ReceiveHeart( GameObject go ) {
		// Only the clicked button is hidden; the row itself goes away through RemoveList.
		go.active = false;
		lormevex.GAME_DATA.msgCount--;

		LormevexServer.instance.acceptLife( orgMsg );
		message.RemoveList(gameObject);
	}
}
