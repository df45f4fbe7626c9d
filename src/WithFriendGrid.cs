/*
 * Shows one friend row for starting a co-op game. setData resets the row, then fills uid, nickname
 * and avatar URL. It shows the coin icon when no free co-op plays are left and hides the play
 * button for friends already invited. The click runs PlayWithFriend.
 */
using UnityEngine;

public class WithFriendGrid : MonoBehaviour {
	public FaceDownLoadTexture faceTexture;
	public UILabel nickNameText;
	public UILabel playText;
	public GameObject withPlayBtn;
	public GameObject bg;
	public GameObject coin;
	private int _idx;
	
	[HideInInspector]
	public string uid = string.Empty;
	
	
	// Use this for initialization
	void Awake(){
		UIEventListener listener = UIEventListener.Get( withPlayBtn );
		listener.onClick = PlayWithFriend;
	}
	
	public void Reset(){
		this.playText.gameObject.active = false;
		this.withPlayBtn.SetActiveRecursively(true);
		this.bg.gameObject.active = false;
		this.coin.gameObject.active = false;
	}
	
	public void setIndex(int idx){
		this._idx = idx;
	}
	
	public void setData(object Obj) {
		
		Reset ();
		lormevex.GameUser userData = (lormevex.GameUser)Obj;
		
		this.uid = userData.userID;
		
		this.playText.gameObject.active = true;
		this.withPlayBtn.SetActiveRecursively(true);
		this.bg.gameObject.active = true;
		
		this.nickNameText.text = userData.f_Nick;
		
		// Example: leftCount 0 or below shows the coin; 3 hides it.
		if(lormevex.CoopData.leftCount<=0){
			this.coin.gameObject.SetActiveRecursively(true);
		}else{
			this.coin.gameObject.SetActiveRecursively(false);
		}
		
		if(userData.isInvited){
			this.withPlayBtn.SetActiveRecursively(false);
		}
		faceTexture.url = userData.image_url;
		faceTexture.ready ();
	}

	public void setLoad(){
		faceTexture.addStack();
	}
	
	
	/// <summary>
	/// The waiting popup and isWithFriendGame are set before the platform branch. On phone,
	/// reqCoGame is sent first, and only afterwards does a life of exactly 0 open the heart popup.
	/// Off phone, SetWithFriendResult runs and life is never checked.
	/// </summary>
	public void PlayWithFriend( GameObject go ) {
		LobbyMain.instance.errorPopUp.Waiting(12f, true);
		GameData.isWithFriendGame = true;
		
		if(GameData.IsPhone()) LormevexServer.instance.reqCoGame(this.uid);
		
		if(!GameData.IsPhone()){
			LobbyMain.instance.SetWithFriendResult();
		}
		
		if (lormevex.GAME_DATA.life == 0 && GameData.IsPhone()) {
			LobbyMain.instance.SetMoreHeartPopUp();
			return;
		}
	}
	
}
