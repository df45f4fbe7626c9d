/*
 * Shows a popup that offers more hearts. Either button hides it, then opens the heart shop or
 * returns to the main ranking. On return, a review prompt follows unless EVT_REVIEW is present and
 * parses to nonzero.
 */
using UnityEngine;

public class MoreHeartPopUp : MonoBehaviour {
	public LobbyMain lobbyMain;

	public GameObject buyHeartBtn;
	public GameObject closeBtn;

	void Awake(){
		UIEventListener listener;
		listener = UIEventListener.Get(buyHeartBtn);
		listener.onClick = BuyHeart;
		listener = UIEventListener.Get(closeBtn);
		listener.onClick = ClosePopUp;
	}
	void BuyHeart(GameObject go){
		gameObject.SetActiveRecursively(false);
		lobbyMain.SetHeartShop();
	}
	void ClosePopUp(GameObject go){
		gameObject.SetActiveRecursively(false);
		lobbyMain.SetMainRankingUI();
		if (!lormevex.GAME_DATA.EventDatas.ContainsKey("EVT_REVIEW") || int.Parse(lormevex.GAME_DATA.EventDatas["EVT_REVIEW"]) == 0){
			lobbyMain.errorPopUp.UpdateConfirm(CONFIRM_TYPE.EVENT_REVIEW);		
		}
    }
    
}
