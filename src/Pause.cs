/*
 * A pause panel whose continue, retry and go-to-main buttons are wired in Awake. Continue resumes
 * the current game. Retry and go-to-main both run ResetGame, which tears the game down and
 * switches to lobby music, and then open the item shop or the main ranking screen. SetUI lays the
 * panel out for friend games, where only continue is offered.
 */
using UnityEngine;

public class Pause : MonoBehaviour {
	
	public LobbyMain lobbyMain;
	
	public GameObject continueBtn;
	public GameObject retryBtn;
	public GameObject gotoMainBtn;
	
	/// <summary>
	/// Both button heights are captured once in Awake, and SetUI moves the continue button between
	/// them.
	/// </summary>
	private float posy_0;
	private float posy_1;
	
	// Use this for initialization
	void Awake ()
	{
		UIEventListener lie = UIEventListener.Get(continueBtn);
		lie.onClick = Continue;
		
		lie = UIEventListener.Get(retryBtn);
		lie.onClick = Retry;

		lie = UIEventListener.Get(gotoMainBtn);
		lie.onClick = GotoMain;
		
		posy_0 = continueBtn.transform.position.y;
		posy_1 = retryBtn.transform.position.y;
	}
	
	private void Continue(GameObject go) {

        GameData.SoundOn();
        Time.timeScale = 1f;

        GameData.SoundOn();
		lobbyMain.gameMain.isPause = false;
		gameObject.SetActiveRecursively(false);
	}

	private void Retry(GameObject go) {
		ResetGame();
		lobbyMain.SetItemShop();
	}

	private void GotoMain(GameObject go) {
		ResetGame();
		lobbyMain.SetMainRankingUI();
	}
	
	private void ResetGame() {
        GameData.SoundOn();
		gameObject.SetActiveRecursively(false);
		lobbyMain.gameMain.ResetReadyGo();
		lobbyMain.gameMain.ClearGameState();
		lobbyMain.gameMain.ready.gameObject.active = false;
		lobbyMain.gameMain.go.gameObject.active = false;
		lobbyMain.gameMain.timeOver.gameObject.active = false;
		
		lobbyMain.itemShopMain.startBtn.GetComponent<StartBtn>().isClick = false;
		
		// Both game music clips are stopped, whichever one was playing, before the lobby music
		// starts.
		SoundManager.instance.Stop(lobbyMain.gameMain.bgmAudioClip);
        SoundManager.instance.Stop(lobbyMain.gameMain.catBgmAudioClip);
		SoundManager.instance.PlayBGM(lobbyMain.lobbyBgm);
		
		lobbyMain.gameUI.gameObject.SetActiveRecursively(false);
		lobbyMain.blockBoard.SetActiveRecursively(false);

		lobbyMain.gameMain.catBg.SetActiveRecursively(false);
		lobbyMain.gameMain.bg.SetActiveRecursively(true);
        lobbyMain.blackScreen.active = true;

        // timeScale is set back to 1 here too, so time runs normally in the lobby whatever scale
        // the game left.
        Time.timeScale = 1f;

	}
	
	public void SetUI() {
		if(GameData.isWithFriendGame) {
			// In friend games, the continue button takes the retry button's height, filling the
			// gap left by the two hidden buttons.
			continueBtn.transform.position = new Vector3(continueBtn.transform.position.x,posy_1,continueBtn.transform.position.z);
			retryBtn.gameObject.SetActiveRecursively(false);
			gotoMainBtn.gameObject.SetActiveRecursively(false);
		} else {
			continueBtn.transform.position = new Vector3(continueBtn.transform.position.x,posy_0,continueBtn.transform.position.z);
			retryBtn.gameObject.SetActiveRecursively(true);
			gotoMainBtn.gameObject.SetActiveRecursively(true);			
		}
	}
}
