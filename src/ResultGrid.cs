/*
 * Shows one co-op mission row and keeps its buttons and countdown current every frame. setData
 * stores the game in cg and works out the progress percent. It then picks one of two layouts. If
 * the local user made the request, the row shows the partner (fr_ID) with a live or dimmed request
 * button. Otherwise it shows the requester with the help button. Update runs CheckTime, which does
 * nothing until cg is set and then rechecks the timers and rewrites remainTime. SendHelp and
 * RequestCall both read cg, so they need setData to have run first.
 */
using UnityEngine;
using System;

public class ResultGrid : MonoBehaviour {
	public FaceDownLoadTexture faceTexture;
	public UILabel nickNameText;
	public UILabel playText;
	public UILabel remainTime;
	public GameObject helpBtn;
	public GameObject requestBtn;
	public GameObject requestDimBtn;
	public GameObject bg;
	
	/// <summary>
	/// dateString[0] takes hours and minutes and dateString[1] takes minutes and seconds.
	/// missionString[0] and [2] are used when a friend made the request, and [1] and [3] when the
	/// local user did.
	/// </summary>
	public string[] dateString;
	public string[] missionString;

	
	[HideInInspector]
	public string uid = string.Empty;
	string nick = string.Empty;

	lormevex.CoGameData cg;
	
	private int _idx;
	
	// Use this for initialization
	void Awake(){
		UIEventListener listener = UIEventListener.Get(helpBtn);
		listener.onClick = SendHelp;
		
		listener = UIEventListener.Get(requestBtn);
		listener.onClick = RequestCall;
	}
	
	void Update () {
		CheckTime();
	}

	public void Reset(){
		this.playText.gameObject.active = false;
		this.helpBtn.SetActiveRecursively(false);
		this.requestBtn.SetActiveRecursively(false);
		this.requestDimBtn.SetActiveRecursively(false);
		this.bg.gameObject.active = false;
	}
	
	public void setIndex(int idx){
		this._idx = idx;
	}
	
	/// <summary>
	/// Obj must be an lormevex.CoGameData. Example: reqScore 45, goalScore 60 gives progress 75; over
	/// the goal it is capped at 100.
	/// </summary>
	public void setData(object Obj) {
		Reset ();
		this.playText.gameObject.active = true;
		cg = (lormevex.CoGameData)Obj;
		this.uid = cg.reqId;

		lormevex.GameUser friendInfo;
		int progress = (int)( (float)cg.reqScore/ (float)cg.goalScore * 100);
		if(progress>100) progress = 100;
		// If the local user is the requester, uid is switched to the partner so the row shows the
		// partner's name and face.
		if(lormevex.GAME_DATA.localUser.userID == cg.reqId){
			this.uid = cg.fr_ID;
			friendInfo = lormevex.GAME_DATA.getUser( this.uid );
			
			this.playText.text = string.Format( missionString[1],  progress);
			this.nickNameText.text = friendInfo.f_Nick + missionString[3];
			nick = friendInfo.f_Nick;

			// A negative getReqTime enables the request button; otherwise the dimmed copy is
			// shown. CheckTime repeats this every frame.
			if(cg.getReqTime()<0){
				this.requestBtn.SetActiveRecursively(true);
			}else{
				this.requestDimBtn.SetActiveRecursively(true);
			}
		}else{
			friendInfo = lormevex.GAME_DATA.getUser( this.uid );
			this.helpBtn.SetActiveRecursively(true);
			
			this.playText.text = string.Format( missionString[0],  progress);
			this.nickNameText.text = friendInfo.f_Nick + missionString[2];
			
			nick = friendInfo.f_Nick;
		}

		faceTexture.url = friendInfo.image_url;
		faceTexture.ready ();
		bg.gameObject.active = true;
	}
	
	void CheckTime(){
		// cg is null until setData runs, so Update on an empty row does nothing.
		if(cg==null) return;
		
		if(lormevex.GAME_DATA.localUser.userID == cg.reqId){
			if(cg.getReqTime()<0){
				this.requestBtn.SetActiveRecursively(true);
				this.requestDimBtn.SetActiveRecursively(false);
			}else{
				this.requestBtn.SetActiveRecursively(false);
				this.requestDimBtn.SetActiveRecursively(true);
				this.uid = cg.fr_ID;
			}
			
			// Example: 5400 seconds gives TotalHours 1.5, so dateString[0] gets 1 and 30. 754
			// seconds stays under an hour, so dateString[1] gets 12 and 34.
			TimeSpan t = TimeSpan.FromSeconds(cg.getExpTime());
			string s = string.Empty;

			if( t.TotalHours>=1 ){
				s = string.Format( dateString[0], (int)t.TotalHours, t.Minutes );
			}else{
				s = string.Format( dateString[1], t.Minutes, t.Seconds );
			}
			
			
			this.remainTime.text = s;
		}else{
			// Once the game has expired, only the help button is hidden; remainTime keeps the last
			// text it was given.
			if(cg.getExpTime()<=0){
				this.helpBtn.SetActiveRecursively(false);
				return;
			}
			this.helpBtn.SetActiveRecursively(true);
			this.requestDimBtn.SetActiveRecursively(false);
			
			TimeSpan t = TimeSpan.FromSeconds(cg.getExpTime());
			string s = string.Empty;
			
			if( t.TotalHours>=1 ){
				s = string.Format( dateString[0], (int)t.TotalHours, t.Minutes );
			}else{
				s = string.Format( dateString[1], t.Minutes, t.Seconds );
			}
			
			
			this.remainTime.text = s;
		}
	}

	public void setLoad(){
		faceTexture.addStack();
	}
	
	
	public void SendHelp( GameObject go ) {
		// On phone, cg is saved before the life check, so it is stored even when the no-heart
		// popup appears.
		if( GameData.IsPhone() ) lormevex.CoopData.lastCoGameData = cg;
		if( lormevex.GAME_DATA.life <= 0 ) {
			LobbyMain.instance.errorPopUp.UpdateConfirm(CONFIRM_TYPE.NOHEART_TO_WITHPLAY);
		}else{
			LobbyMain.instance.errorPopUp.Waiting(12f, true);
			LormevexServer.instance.resCoGame( cg.gameID );
		}
	}

	
	public void RequestCall( GameObject go ) {
		// nick is the friend's, set by setData.
		GameData.cheerNick = nick;
		// cheerId holds the game's id, while cheerNick holds the friend's name.
		GameData.cheerId = cg.gameID;
		LobbyMain.instance.errorPopUp.UpdateConfirm( CONFIRM_TYPE.CHEER );}
}
