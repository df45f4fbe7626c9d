using UnityEngine;

/// <summary>
/// Row in the gold gift list; one instance is reused per friend, so setData must overwrite every
/// visible field.
/// </summary>
public class GiftGrid : MonoBehaviour {
	public FaceDownLoadTexture faceTexture;
	public UILabel nickNameText;
	public UILabel inviteText;
	public GameObject inviteFriendBtn;
	public GameObject bg;
	private int _idx;
	[HideInInspector]
	public string uid = string.Empty;
	
	// Use this for initialization
	void Awake(){
		UIEventListener listener = UIEventListener.Get(inviteFriendBtn);
		listener.onClick = SendGoldGift;
	}
	
	public void Reset(){
		this.inviteText.gameObject.active = false;
		this.inviteFriendBtn.SetActiveRecursively(true);
		this.bg.gameObject.active = false;
	}

	public void setIndex(int idx){
		this._idx = idx;
	}

	/// <summary>
	/// Obj must be an lormevex.GameUser or the cast throws. Reset runs first so state from the previous
	/// friend never carries over.
	/// </summary>
	public void setData(object Obj) {
		Reset ();
		lormevex.GameUser data = (lormevex.GameUser)Obj;

		this.uid = data.userID;

		this.inviteText.gameObject.active = true;
		this.inviteFriendBtn.SetActiveRecursively(true);
		this.bg.gameObject.active = true;
		
		this.nickNameText.text = data.f_Nick;
		// Already invited friends keep the row but lose the send button.
		if(data.isInvited){
			this.inviteFriendBtn.SetActiveRecursively(false);
		}
		faceTexture.url = data.image_url;
		faceTexture.ready ();
	}

	public void setLoad(){
		faceTexture.addStack();
	}
	
	// Update is called once per frame
	void Update () {
		
		
	}
	
	public void SendGoldGift( GameObject go ) {
		// Under 50 gold only the no-gold confirm is shown; nothing is stored for sending.
		if(lormevex.GAME_DATA.gold<50){
			LobbyMain.instance.errorPopUp.UpdateConfirm( CONFIRM_TYPE.NOGOLD_TO_SENDGIFT );
		}else{
			// The confirm popup reads the target from these GameData fields, so they must be set
			// before UpdateConfirm.
			GameData.sendUid = this.uid;
			GameData.sendNickname = this.nickNameText.text;
			GameData.inviteBtn = inviteFriendBtn.gameObject;
			LobbyMain.instance.errorPopUp.UpdateConfirm( CONFIRM_TYPE.SENDGIFT );
		}
	}
}
