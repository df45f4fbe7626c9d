/*
 * Shows one row of an invite list. setData resets the row and then either shows the add-friend
 * placeholder for the "addUserSecretUid" sentinel or fills in the nickname, face and invite
 * button. The button is hidden for users who are already invited. Clicking invite stores the uid,
 * nickname and button in GameData and opens the INVITE_FRIEND confirm.
 */
using UnityEngine;
 
public class FriendGrid : MonoBehaviour {
	
	
	public FaceDownLoadTexture faceTexture;
	
	public UILabel nickNameText;
	public UILabel inviteText;
	public UILabel inviteTextFirst;
	
	public GameObject inviteFriendBtn;
    public GameObject addFriendBg;
	
	public GameObject bg;
	
	[HideInInspector]
	public string uid =string.Empty; 
	
	private int _idx;
	
	// Use this for initialization
	void Awake ()
	{
		UIEventListener lie = UIEventListener.Get(inviteFriendBtn);
		lie.onClick = InviteFriend;
	}
	
	public void Reset()
	{
		inviteText.gameObject.active = false;
		inviteTextFirst.gameObject.active = false;
		
		// Reset shows the button again; setData then hides it for the sentinel row and for invited
		// users.
		inviteFriendBtn.SetActiveRecursively(true);
		addFriendBg.gameObject.active = false;
		bg.gameObject.active = false;
	}

	public void setIndex(int idx)
	{
		_idx = idx;
	}

	public void setData(object Obj)
	{
		Reset();
		
		lormevex.GameUser _user = (lormevex.GameUser)Obj;

		uid = _user.userID;
		
		// The sentinel row returns early, so it never gets a nickname or a face url.
		if(uid == "addUserSecretUid")
		{	
			addFriendBg.gameObject.active = true;
			inviteFriendBtn.SetActiveRecursively(false);
			inviteTextFirst.gameObject.active = true;
			bg.gameObject.active = false;
			return;
		}
		else
		{
			inviteText.gameObject.active = true;
			inviteFriendBtn.SetActiveRecursively(true);
			bg.gameObject.active = true;
		}
		
		nickNameText.text = _user.f_Nick;
		
		if(_user.isInvited == true)
		{
			inviteFriendBtn.SetActiveRecursively(false);
		}
		
		faceTexture.url = _user.image_url;
		faceTexture.ready();
	}
	
	public void setLoad()
	{
		faceTexture.addStack();
	}
	
	// Update is called once per frame
	void Update ()
	{		
	}
	
	public void InviteFriend(GameObject go)
	{
		 GameData.sendUid = this.uid;
         GameData.sendNickname = this.nickNameText.text;
		 GameData.inviteBtn = inviteFriendBtn.gameObject;
		 LobbyMain.instance.errorPopUp.UpdateConfirm(CONFIRM_TYPE.INVITE_FRIEND);
	}

}
