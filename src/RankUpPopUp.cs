/*
 * Plays the rank-up animation that swaps two ranking rows, then lets the player share the result.
 * Awake records the resting positions that Reset later uses to put everything back. SetRankUp
 * calls Reset to hide and scale down the pieces, then starts iTween tweens and chains them by name
 * callbacks: ShowRank, then ShowBird. The ranking rows slide in, trade places, and the new rank is
 * written last. Only one share button is shown: a chat-room message button or a send-heart button.
 * Confirm sends the player to the ranking or the item shop, depending on a flag that ResultMain
 * sets.
 */
using UnityEngine;
using System.Collections;

public class RankUpPopUp : MonoBehaviour {
	public LobbyMain lobbyMain;
	
	public GameObject blackLight;
	
	public GameObject cloudBg;
	public GameObject titleText;
	public GameObject bear;
	public tk2dAnimatedSprite bird;
	public GameObject rank_0;
	public GameObject rank_1;
	public GameObject confirmBtn;
	public GameObject sendHeartBtn;
    public GameObject sendChatRoomBtn;
	public UILabel nickName_0;
	public UILabel nickName_1;
	public UILabel rankNum_0;
	public UILabel rankNum_1;
	public UILabel score_0;
	public UILabel score_1;
	
	public FaceDownLoadTexture face_0;
	public FaceDownLoadTexture face_1;
	
	/// <summary>
	/// The heart recipient; SendHeart does nothing while this is null.
	/// </summary>
	public string uid_0;
	public string uid_1;

    /// <summary>
    /// Format string filled by SendChatroomMsg with {0} first nickname, {1} formatted first score,
    /// {2} second nickname, {3} first rank label.
    /// </summary>
    public string chatRoomMsg;
	
	private float titleTextOriginY;
	private float birdOriginPosx;
	
	private Vector3 bearOriginPos;
	
	private Vector3 originPosRank_0;
	private Vector3 originPosRank_1;

    /// <summary>
    /// Shown in rankNum_0 only when ShowBird runs, so the row keeps its old rank text while the
    /// swap animates.
    /// </summary>
    public string myNewRank;

    /// <summary>
    /// Layout x values captured in Awake, so Reset can undo the shifts made by HideSendHeartBtn.
    /// </summary>
    private float confirmBtnX;
    private float sendHeartBtnX;

	/// <summary>
	/// Has to run before SetRankUp, because Reset places pieces using these captured positions.
	/// Rows, title and bear are recorded in world space; the button x values are local.
	/// </summary>
	void Awake(){
		titleTextOriginY = titleText.transform.position.y;
		birdOriginPosx = bird.transform.position.x;
		
		bearOriginPos = bear.transform.position;
		
		originPosRank_0 = rank_0.transform.position;
		originPosRank_1 = rank_1.transform.position;
		
		UIEventListener listener;
		listener = UIEventListener.Get(confirmBtn);
		listener.onClick = Confirm;
		listener = UIEventListener.Get(sendHeartBtn);
		listener.onClick = SendHeart;
        
        listener = UIEventListener.Get(sendChatRoomBtn);
        listener.onClick = SendChatroomMsg;

        confirmBtnX = confirmBtn.transform.localPosition.x;
        sendHeartBtnX = sendHeartBtn.transform.localPosition.x;
	}
	
	/// <summary>
	/// The recipient reaches the confirm popup only through the GameData.sendUid and sendNickname
	/// statics, so they are set before RANKUP_SENDHEART is raised.
	/// </summary>
	void SendHeart(GameObject go){
		if (uid_1 != null){
			GameData.sendUid = uid_1;
            GameData.sendNickname = nickName_1.text;
			LobbyMain.instance.errorPopUp.UpdateConfirm(CONFIRM_TYPE.RANKUP_SENDHEART);
			SoundManager.instance.Play(lobbyMain.uiSound[0]);
		}
	}

    void SendChatroomMsg(GameObject go)
    {

        // int.Parse throws if score_0 holds anything but plain digits. The all-# pattern groups
        // thousands: 1234567 becomes "1,234,567", while 0 becomes an empty string.
        string msg = string.Format(chatRoomMsg, nickName_0.text, string.Format("{0:###,###,###}", int.Parse(score_0.text)), nickName_1.text, rankNum_0.text);

        msg = msg + "\n\n" + GameData.GetRankingString();

        PandoraManager.instance.kakaoSendRoomMessage(lormevex.GAME_DATA.chatroomId, msg, string.Empty);

        // After one share, the confirm button is centred and both share buttons are pushed off
        // screen, so the player cannot share again.
        HideSendHeartBtn();
    }
	
	/// <summary>
	/// The flag is consumed here, so any later close that does not set it again goes to the item
	/// shop.
	/// </summary>
	void Confirm(GameObject go){
		gameObject.SetActiveRecursively(false);
		if (GameData.isGotoRankingWhenResultClose){
			GameData.isGotoRankingWhenResultClose = false;
			lobbyMain.SetMainRankingUI();
		}else{
			lobbyMain.SetItemShop();
		}
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
	}
	
	/// <summary>
	/// Activates the whole hierarchy, children included, then leaves exactly one share button
	/// active.
	/// </summary>
	void Start(){
		gameObject.SetActiveRecursively(true);
        CheckSendBtn();
	}
	
	#region setRankUp
	/// <summary>
	/// Reset runs first so every tween starts from zero scale and off-screen rows. Cloud and title
	/// scale up over 0.5s; the bear starts at 0.2s and lasts 0.3s, so all three finish at 0.5s.
	/// </summary>
	public void SetRankUp(){
        Reset();
		
		Vector3 newScale = new Vector3(1, 1, 1);
		
		Hashtable args = new Hashtable();	
		args.Add("time", .5f);
		args.Add("scale", newScale);
		args.Add("easeType", "spring");
		// iTween calls the named method on onCompleteTarget when this tween ends.
		args.Add("oncomplete", "ShowLevel");
		args.Add("onCompleteTarget", this.gameObject);
		iTween.ScaleTo(cloudBg.gameObject, args);

		args = new Hashtable();	
		args.Add("time", .5f);
		args.Add("scale", Vector3.one);
		args.Add("easeType", "spring");
		iTween.ScaleTo(titleText.gameObject, args);

		args = new Hashtable();	
		args.Add("delay", .2f);
		args.Add("time", .3f);
		args.Add("scale", newScale);
		args.Add("easeType", "spring");
		iTween.ScaleTo(bear.gameObject, args);
		
		args = new Hashtable();	
		args.Add("delay", .5f);
		args.Add("y", 200);
		args.Add("time", 1.8f);
		args.Add("looptype", "loop");
		
		args = new Hashtable();
		args.Add("delay", .5f);
		args.Add("y", 100);
		args.Add("time", .8f);
		args.Add("loopType","pingPong");
		args.Add("easeType", "spring");

		// Reset put the title at y 480; this drops it back to its recorded y.
		args = new Hashtable();
		args.Add("delay", .1f);
		args.Add("y", titleTextOriginY);
		args.Add("time", .3f);
		args.Add("easeType", "spring");
		iTween.MoveTo(titleText, args);
		
		// Moving by x 0 over zero time changes nothing; with its 0.5s delay it works as a timer
		// that starts ShowRank as the scale-in ends.
		args = new Hashtable();
		args.Add("delay", .5f);
		args.Add("x", 0);
		args.Add("time", 0);
		args.Add("oncomplete", "ShowRank");
		args.Add("onCompleteTarget", this.gameObject);
		iTween.MoveBy(this.gameObject, args);
	}
	
	void ShowLevel(){
	}
	
	/// <summary>
	/// rank_0 slides in over 0 to 0.3s and rank_1 over 0.1 to 0.4s. At 0.8s each row moves to the
	/// other's recorded position, so the two swap by 1.1s. ShowBird fires when rank_1 arrives.
	/// </summary>
	void ShowRank(){
		Hashtable args = new Hashtable();
		args.Add("x", originPosRank_0.x);
		args.Add("time", .3f);
		args.Add("easeType", "spring");
		iTween.MoveTo(rank_0, args);

		args = new Hashtable();
		args.Add("delay", .1f);
		args.Add("x", originPosRank_1.x);
		args.Add("time", .3f);
		args.Add("oncomplete", "MoveRank");
		args.Add("onCompleteTarget", this.gameObject);
		args.Add("easeType", "spring");
		iTween.MoveTo(rank_1, args);

		args = new Hashtable();
		args.Add("delay", .8f);
		// This tween uses the full position, so y and z move as well, while the slide-ins only
		// change x.
		args.Add("position", originPosRank_1);
		args.Add("time", .3f);
		args.Add("easeType", "spring");
		iTween.MoveTo(rank_0, args);
		
		args = new Hashtable();	
		args.Add("delay", .8f);
		args.Add("position", originPosRank_0);
		args.Add("time", .3f);
		args.Add("oncomplete", "ShowBird");
		args.Add("onCompleteTarget", this.gameObject);
		args.Add("easeType", "spring");
		iTween.MoveTo(rank_1, args);
	}
	
	void ShowBird(){
        rankNum_0.text = myNewRank;
		bird.gameObject.SetActiveRecursively(true);
	}
	#endregion
	
	/// <summary>
	/// Rows go to world x -600 and keep their y and z, so ShowRank's x-only tweens bring them in.
	/// Scales are zeroed in x and y but keep z at 1.
	/// </summary>
	void Reset(){
		rank_0.transform.position = new Vector3(-600, originPosRank_0.y, originPosRank_0.z);
		rank_1.transform.position = new Vector3(-600, originPosRank_1.y, originPosRank_1.z);
		bird.gameObject.SetActiveRecursively(false);
		
		cloudBg.transform.localScale = new Vector3(0, 0, 1);
		
		bear.transform.position = bearOriginPos;
		bear.transform.localScale = new Vector3(0, 0, 1);
		
		titleText.transform.localScale = new Vector3(0, 0, 1);
		titleText.transform.position = new Vector3(titleText.transform.position.x, 480, titleText.transform.position.z);
		
		// Undoes HideSendHeartBtn. The chat button takes the heart button's slot (sendHeartBtnX
		// plus the heart button's y and z), since CheckSendBtn leaves only one of them active.
		confirmBtn.transform.localPosition = new Vector3(confirmBtnX, confirmBtn.transform.localPosition.y, confirmBtn.transform.localPosition.z);
		sendHeartBtn.transform.localPosition = new Vector3(sendHeartBtnX, sendHeartBtn.transform.localPosition.y, sendHeartBtn.transform.localPosition.z);
        sendChatRoomBtn.transform.localPosition = new Vector3(sendHeartBtnX, sendHeartBtn.transform.localPosition.y, sendHeartBtn.transform.localPosition.z);
        CheckSendBtn();
	}

    private void CheckSendBtn()
    {
        // Both buttons are switched off first, so exactly one ends up active: chat when
        // isChattingPlus is set, heart otherwise.
        sendChatRoomBtn.gameObject.SetActiveRecursively(false);
        sendHeartBtn.gameObject.SetActiveRecursively(false);
        
        if (lormevex.GAME_DATA.isChattingPlus)
        {
            sendChatRoomBtn.gameObject.SetActiveRecursively(true);
        }
        else
        {
            sendHeartBtn.gameObject.SetActiveRecursively(true);
        }
        
    }

    /// <summary>
    /// The buttons stay active and are only moved to x 5000. Moving them back in Reset is therefore
    /// enough to show them again.
    /// </summary>
    public void HideSendHeartBtn()
    {
        confirmBtn.transform.localPosition = new Vector3(0, confirmBtn.transform.localPosition.y, confirmBtn.transform.localPosition.z);
        sendHeartBtn.transform.localPosition = new Vector3(5000, sendHeartBtn.transform.localPosition.y, sendHeartBtn.transform.localPosition.z);
        sendChatRoomBtn.transform.localPosition = new Vector3(5000, sendHeartBtn.transform.localPosition.y, sendHeartBtn.transform.localPosition.z);
    }
}
