/*
 * Shows one row of a friend-choice list: score, nickname, face image and rank badge, plus a button
 * to pick that friend. Callers set the index, then pass a lormevex.GameUser to setData, which
 * resets the row and fills it; setLoad then queues the face download. Clicking the button either
 * stores the friend for a with-play request or goes straight to the result screen.
 */
using UnityEngine;

public class ChoiceFriendGrid : MonoBehaviour {
	
	public LobbyMain lobbyMain;
	public FaceDownLoadTexture faceTexture;
		
	public UILabel scoreText;
	public UILabel nickNameText;
	public UILabel lowRank;
	
	public GameObject bg;
	
	
	
	[HideInInspector]
	public string uid =string.Empty; 
	private string nick =string.Empty; 
	
	private int _idx;
	
	public GameObject photoFrame;
	
	public GameObject inviteFriendBtn;
	
	public GameObject[] rank;
	
	public string[] dateString;
	
	private bool isBlockMsg;
	
	// Use this for initialization
	void Awake ()
	{
		UIEventListener lie = UIEventListener.Get(inviteFriendBtn);
		lie.onClick = ChoiceFriend;
		
		Reset();
	}
	
	public void setIndex(int idx)
	{
		_idx = idx;
	}
	
	private void ChoiceFriend(GameObject go){
		
        // On phones, the chosen friend's nick and uid are stored in GameData before the
        // REQUEST_WITHPLAY confirm opens. On other platforms the result UI is shown directly.
        if (GameData.IsPhone())
        {

            GameData.sendWithPlayResultFriendNick = this.nick;
            GameData.sendWithPlayResultFriendUid = this.uid;

            LobbyMain.instance.errorPopUp.UpdateConfirm(CONFIRM_TYPE.REQUEST_WITHPLAY);
        }
        else
        {
            LobbyMain.instance.SetResultUI();
        }
	}
	
	/// <summary>
	/// Obj must be a lormevex.GameUser, or the cast throws. Call setIndex first, because the rank
	/// display depends on _idx.
	/// </summary>
	public void setData(object Obj)
	{
		Reset();
		

		lormevex.GameUser _user = (lormevex.GameUser)Obj;
		uid = _user.userID;

        scoreText.gameObject.active = true;
        nickNameText.gameObject.active = true;
        lowRank.gameObject.active = true;
        inviteFriendBtn.gameObject.SetActiveRecursively(true);
        faceTexture.gameObject.active = true;

		// With this pattern, zero formats to an empty string, so zero is replaced by "No Score".
		// For example, 1234567 gives "1,234,567".
		scoreText.text = string.Format("{0:###,###,###}",_user.recentScore);
		if(_user.recentScore == 0) scoreText.text = "No Score";

        nickNameText.text = _user.f_Nick;
        nick = _user.f_Nick;
		
		faceTexture.url = _user.image_url;
		faceTexture.ready();
		
		// The top three rows show a badge from rank. Other rows show a 1-based number, so _idx 5
		// shows "6".
		if(_idx < 3)
		{
			rank[_idx].active = true;
			lowRank.gameObject.active = false;
		}
		else
		{
			lowRank.gameObject.active = true;
			lowRank.text = (_idx + 1).ToString();	
		}
	}
	
	public void setLoad()
	{
		// The sentinel uid has no face url, so no download is queued for it.
		if(uid == "addUserSecretUid") return;
		
		faceTexture.addStack();
	}
	
	public void Reset()
	{
		inviteFriendBtn.gameObject.SetActiveRecursively(false);
		// Reset assumes rank holds at least three objects.
		for(int i = 0 ; i < 3; i++)
		{
			rank[i].active = false;	
		}
	}
}
