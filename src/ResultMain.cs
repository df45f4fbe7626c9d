/*
 * Shows the end-of-play result board. ShowGameOverBoard clears the friend-game flags, sets the
 * RESULT state, fills the labels, counts the score up, chooses the normal or best-score sprite,
 * and picks the cat or normal background. Both buttons stop this object's tweens and set
 * GameData.isGotoRankingWhenResultClose; RankUpPopUp's confirm later reads that flag. CheckLevelUp
 * then routes to the level-up screen or the rank-up check.
 */
using UnityEngine;
using System.Collections;

public class ResultMain : MonoBehaviour {
	public LobbyMain lobbyMain;
	public HeartSlot heartSlot;
	
	public GameObject resultBoardCloseBtn;
	public GameObject startBtn;
	
	public GameObject myScore;
	public GameObject bestScore;
	public UILabel bonusScore;
	
	public UILabel finalScore;
	public UILabel finishCandyCount;
	public UILabel finishExp;
    
    public GameObject bg;
    public GameObject bgCat;
	
	private int soundCount;
	
	void Awake(){
		UIEventListener listener;	
		listener = UIEventListener.Get(resultBoardCloseBtn);
		listener.onClick = ClosePopUp;
		listener = UIEventListener.Get(startBtn);
		listener.onClick = StartBtnCheck;
    }

	void ClosePopUp(GameObject go){
		// Stops the looping alpha blink of the best-score sprite, which runs on this object, before
		// leaving the board.
		iTween.Stop(this.gameObject);
		GameData.isGotoRankingWhenResultClose = true;
		CheckLevelUp();
	}
	
	/// <summary>
	/// With the flag false, a later rank-up confirm leads to the item shop instead of the ranking.
	/// </summary>
	void StartBtnCheck(GameObject go){
		iTween.Stop(this.gameObject);
		GameData.isGotoRankingWhenResultClose = false;
		CheckLevelUp();
	}
	
	public void ShowItemShop(GameObject go){
		lobbyMain.SetItemShop();
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
	}
	
	/// <summary>
	/// A level-up takes priority; the rank-up check runs only when there was no level-up.
	/// </summary>
	void CheckLevelUp(){
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
		if (lormevex.PlayResult.LEVELUP){
			SoundManager.instance.Play(lobbyMain.gameMain.voiceSound[2]);
			lobbyMain.SetLevelUp();
		}else{
			lobbyMain.CheckRankUp();
		}
	}
	
	public void ShowGameOverBoard(){
		GameData.isWithFriendGame = false;
		GameData.isWithFriendGameItemShop = false;
		GameData.isWithFriendGamePlayed = false;
		GameData.isMyCoOpGame = false;
		GameData.gameState = GAME_STATE.RESULT;
		// Reset before the count-up starts after its 0.1s delay, so old values are not shown.
		finalScore.text = "0";
		bonusScore.text = "Bonus : 0";
		
		if (lormevex.PlayResult.BONUSSCORE > 0){
			// For example, a bonus of 25000 reads "Bonus : 25,000".
			bonusScore.text = "Bonus : " + string.Format("{0:###,###,###}",lormevex.PlayResult.BONUSSCORE);
		}
		
		finishCandyCount.text = GameData.finishMoney.ToString();
		finishExp.text = lormevex.PlayResult.ADDEXP.ToString();
		lobbyMain.SetResultUI();
		heartSlot.UpdateHeart();
		ShowScoreIncrease();

		// On a phone outside test mode, the best-score sprite shows only for a new record.
		// Elsewhere it always shows, without blinking.
		if (GameData.IsPhone() && !GameData.isTest){
			if (lormevex.PlayResult.NEWRECENTSCORE > 0) {
				myScore.active = false;
				bestScore.active = true;
				// Alpha runs between 1 and 0.1 every 0.25s in ping-pong until a close handler
				// calls iTween.Stop on this object.
				Hashtable args = new Hashtable();	
				args.Add("from", 1);
				args.Add("to", .1f);
				args.Add("time", .25f);
				args.Add("onupdate","ChangeAlpha");
				args.Add("easeType", "linear");
				args.Add("looptype", "pingpong");
				iTween.ValueTo(this.gameObject, args);

				// The integer Random.Range excludes its upper bound, so this picks voice 7 or 8.
				SoundManager.instance.Play(lobbyMain.gameMain.voiceSound[Random.Range(7,9)]);
			}else{
				myScore.active = true;
				bestScore.active = false;
			}			
		}else{
			myScore.active = false;
			bestScore.active = true;
		}

        if (GameData.isPlayCatMode)
        {
            bg.gameObject.SetActiveRecursively(false);
            bgCat.gameObject.SetActiveRecursively(true);
            SoundManager.instance.Play(lobbyMain.gameMain.voiceSound[10]);
        }
        else
        {
            bg.gameObject.SetActiveRecursively(true);
            bgCat.gameObject.SetActiveRecursively(false);
        }
	}
	
	/// <summary>
	/// Keeps the tint white and changes only alpha.
	/// </summary>
	void ChangeAlpha(float val){
		bestScore.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, val);
	}
	
	/// <summary>
	/// Counts from 0 to the final score over 0.8s; test mode uses GameData.score truncated to int.
	/// </summary>
	void ShowScoreIncrease(){
		Hashtable args = new Hashtable();
		args.Add("delay", .1f);
		args.Add("from", 0);
		if (GameData.isTest){
			args.Add("to", (int)GameData.score);
		}else{
			args.Add("to", lormevex.PlayResult.FINALSCORE);
		}
		args.Add("time", .8f);
		args.Add("onupdate","IncreaseResultScore");
		args.Add("oncomplete","ShowScoreIncreaseComplete");
		args.Add("onCompleteTarget", this.gameObject);
		args.Add("easeType", "easeOutSine");
		iTween.ValueTo(this.gameObject, args);
	}

	private void IncreaseResultScore(float val){
		soundCount++;
		if (GameData.isTest){
			finalScore.text = string.Format("{0:###,###,###}",(int)val);
		}else{
			// A FINALSCORE of 0 leaves the "0" set earlier, because the all-# format would show 0
			// as empty.
			if (lormevex.PlayResult.FINALSCORE > 0){
				finalScore.text = string.Format("{0:###,###,###}",(int)val);
			}
		}
	}
	
	private void ShowScoreIncreaseComplete(){

	}
	
}
