/*
 * Runs the settings panel. The music and sound toggles save 1 or 0 to PlayerPrefs. UpdateCheckbox
 * reads those values back into the checkboxes and GameData flags, then schedules UpdateInfo 0.1s
 * later to fill the info labels with the user id, versions and support address. Other buttons
 * raise logout or withdrawal confirms, open the policy URL, compose a mail, or return to the main
 * ranking.
 */
using UnityEngine;

public class Setting : MonoBehaviour {
	public LobbyMain lobbyMain;
	public UICheckbox musicCheckbox;
	public UICheckbox soundCheckbox;
	
	public GameObject mailToBtn;
	
	public UILabel[] infoText;
	public string[] infoTitle;
	
	public GameObject closeBtn;
	public GameObject logOutBtn;
    public GameObject cyronexAgreeBtn;
	public GameObject withdrawalBtn;
	
	public string mailSubject;	
	public string mailBody;
	
	public string email;

	void Awake(){
        UIEventListener listener;

		listener = UIEventListener.Get(musicCheckbox.gameObject);
		listener.onClick = MusicCheck;
		listener = UIEventListener.Get(soundCheckbox.gameObject);
		listener.onClick = SoundCheck;
		listener = UIEventListener.Get(closeBtn);
		listener.onClick = CloseSetting;
		listener = UIEventListener.Get(logOutBtn);
		listener.onClick = LogOut;
        listener = UIEventListener.Get(cyronexAgreeBtn);
        listener.onClick = cyronexAgree;
		listener = UIEventListener.Get(mailToBtn);
		listener.onClick = MailTo;
        listener = UIEventListener.Get(withdrawalBtn);
        listener.onClick = Withdrawal;
		
		email = "support@gamehelp.example";
	}

	void MusicCheck(GameObject ob){
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		if (musicCheckbox.isChecked){
			// Only the music volume goes to SoundManager right away; the effect setting acts
			// through prefs and GameData.isSoundOn.
			SoundManager.instance.SetBGMVolume(1f);
			PlayerPrefs.SetFloat("BgmVolume", 1f);
		}else{
			SoundManager.instance.SetBGMVolume(0.0f);
			PlayerPrefs.SetFloat("BgmVolume", 0f);	
		}
		UpdateCheckbox();
	}
	
	void SoundCheck(GameObject ob){
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		if (soundCheckbox.isChecked){
			PlayerPrefs.SetFloat("EffectVolume", 1f);
		}else{
			PlayerPrefs.SetFloat("EffectVolume", 0f);
		}
		UpdateCheckbox();
	}
	
	public void UpdateCheckbox(){
		// GetFloat returns 0 for a missing key, so before either toggle is used both show as off.
		float bgmVolume = PlayerPrefs.GetFloat("BgmVolume");
		float effectVolume = PlayerPrefs.GetFloat("EffectVolume");

		// Anything below 1 counts as off; this class only writes 0 or 1.
		if (bgmVolume < 1f){
			musicCheckbox.isChecked = false;
			GameData.isMusicOn = false;	
		}else{
			musicCheckbox.isChecked = true;
			GameData.isMusicOn = true;
		}
		
		if (effectVolume < 1f){
			soundCheckbox.isChecked = false;
			GameData.isSoundOn = false;			
		}else{
			soundCheckbox.isChecked = true;
			GameData.isSoundOn = true;
		}
		// Invoke calls UpdateInfo by name after 0.1s.
		Invoke("UpdateInfo", 0.1f);		
	}
	
	void LogOut(GameObject go){
		lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.LOGOUT);
	}

    void cyronexAgree(GameObject go)
    {
        Application.OpenURL(lormevex.GAME_DATA.policyURL);
    }

	/// <summary>
	/// Closing always returns to the main ranking.
	/// </summary>
	void CloseSetting(GameObject ob){
		gameObject.SetActiveRecursively(false);
		lobbyMain.SetMainRankingUI();
	}
	
	
	void UpdateInfo(){
		// In test mode, infoText[0] is left as it was.
		if (!GameData.isTest){
            infoText[0].text = infoTitle[0] + PandoraManager.instance.localUser.userID;            
		}
		infoText[1].text = infoTitle[1] + LormevexServer.instance.clientVer;
		infoText[2].text = infoTitle[2] + lormevex.GAME_DATA.rcmClientVer;
		infoText[3].text = infoTitle[3] + "support@gamehelp.example";
         
	}
	
	void MailTo(GameObject go){
		// Only the subject and body are escaped; the user id and closing parenthesis are appended
		// raw after the body.
		string mail = "mailto:" + email + "?subject=" + WWW.EscapeURL(mailSubject) + "&body=" + WWW.EscapeURL("\n\n\n" + mailBody) + PandoraManager.instance.localUser.userID + ")";
		Application.OpenURL(mail);
	}	

	void Withdrawal(GameObject go){
		lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.WITHDRAWAL);
	}
	

}
