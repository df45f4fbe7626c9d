/*
 * Drives a lobby panel that lists co-op games and starts one. On show, SetUI refreshes the title
 * bar and heart slot and fills the ranking grid from CoopData's game list, using only games whose
 * status is nonzero. On phones it also shows either a remaining-play counter with a heart icon or
 * a gold icon, depending on CoopData.leftCount. It then stores leftCount plus the number of
 * incoming games in CoopData.reqCount before asking the lobby to refresh its badge. The start
 * button opens a confirmation chosen from play count, gold and lives, and the close button returns
 * to the ranking screen.
 */
using UnityEngine;
using System.Collections;
using lormevex;
using System.Collections.Generic;

public class WithFriend : MonoBehaviour {

	//Lobby UI
	public LobbyMain lobbyMain;          // lobby main script
	public listGrid resultUIGrid;        // grid of ranking
    public ResultGrid resultdGrid;
	public HeartSlot heartSlot;
	public MainTitleBar mainTitleBar;
	public UIDraggablePanel resultPanel;    // draggable panel of ranking UI
    
	public GameObject resultList;        // resource of ranking grid
	public GameObject closeBtn;          // ranking UI close btn
	public GameObject startBtn;          // ranking card start btn
	public GameObject countPlayDot;
	
	public GameObject gold;
	
	public GameObject heart;

	public string dateString;
	public UILabel countPlay;
	public UILabel noResultText;

	private float gridHeight;
	private ArrayList gridList;         // save ranking Grid

	// Use this for initialization
	void Awake () {
		gridList = new ArrayList();      // init ranking grid list
		gridHeight = resultUIGrid.cellHeight;   // init ranking grid height
        
		if (!GameData.IsPhone()) {
            SetGrid2();
        }

		// Close button click
		UIEventListener.Get(closeBtn).onClick = Close;
		// Start button click
		UIEventListener.Get(startBtn).onClick = StartCoOpGame;
	}

	void Close(GameObject ob) {
		lobbyMain.SetMainRankingUI();
	}
	

	void StartCoOpGame(GameObject ob) {
		if (GameData.IsPhone()) {
				// Free plays are checked first. With none left, the popup either offers a gold
				// purchase or refuses for lack of gold; otherwise it checks lives. For example,
				// leftCount 0 and gold 5 gives WITHPLAY_USEGOLD, while leftCount 2 and life 0
				// gives NOHEART_TO_WITHPLAY.
				if (lormevex.CoopData.leftCount <= 0) {	
					if (lormevex.GAME_DATA.gold <= 0) {
					  lobbyMain.errorPopUp.UpdateConfirm (CONFIRM_TYPE.NOGOLD_TO_WITHPLAY);
					} else {
					  lobbyMain.errorPopUp.UpdateConfirm (CONFIRM_TYPE.WITHPLAY_USEGOLD);
					}
				} else {	
					if (lormevex.GAME_DATA.life <= 0) {
						lobbyMain.errorPopUp.UpdateConfirm (CONFIRM_TYPE.NOHEART_TO_WITHPLAY);
					} else {
						lobbyMain.errorPopUp.UpdateConfirm (CONFIRM_TYPE.WITHPLAY_ALERT);
					}
				}
		} else {
			// On non-phone builds the flag is set before the lobby's SetWithFriendResult call
			// below.
			GameData.isWithFriendResult = true;
			
		}
        if (!GameData.IsPhone()) {
            LobbyMain.instance.SetWithFriendResult();
        }
	}

	void SetResultList(GameObject ob) {
		FaceDownLoadTexture.init ();
		resultUIGrid.allInit();
		// Only x is forced to a fixed offset; y and z keep their current values.
		resultList.transform.localPosition = new Vector3(-294F,resultList.transform.localPosition.y,resultList.transform.localPosition.z);
	}
	
	//Item Shop btn
	void SetItemShop(GameObject ob) {
		lobbyMain.SetItemShop ();
		SoundManager.instance.Play (lobbyMain.uiSound [0]);
		SoundManager.instance.Play (lobbyMain.uiSound [1]);
	}
	
	public void Hide(){
		gameObject.SetActiveRecursively (false);
	}
	

	public void SetUI () {
		gameObject.SetActiveRecursively (true);
		mainTitleBar.UpdateMydInfo ();
		heartSlot.UpdateHeart ();
        mainTitleBar.gameObject.SetActiveRecursively(true);

		SetGrid ();


		int reqCount = 0;


		if (GameData.IsPhone ()) {
			List<CoGameData> coGameList = CoopData.getCoopGameList();
            foreach (CoGameData coGameData in coGameList) {
                // This counts nonzero-status games requested by someone else, which are the rows
                // SetGrid places ahead of the user's own.
                if(coGameData.status != 0 && GAME_DATA.localUser.userID != coGameData.reqId) {
                    reqCount++;
                }
            }
			// With no free plays left, the counter dot and heart icon are hidden and the gold icon
			// is shown instead.
			if (CoopData.leftCount <= 0) {
				countPlayDot.gameObject.SetActiveRecursively(false);
				gold.gameObject.SetActiveRecursively(true);
				heart.gameObject.SetActiveRecursively(false);
				
			} else {
				countPlay.text = "" + CoopData.leftCount;
				countPlayDot.gameObject.SetActiveRecursively(true);
				gold.gameObject.SetActiveRecursively(false);
				heart.gameObject.SetActiveRecursively(true);
			}
			// The empty message takes the grid's filter, so a list holding only status 0 games
			// shows it.
			if (!coGameList.Exists(cg => cg.status != 0)) {
				noResultText.gameObject.SetActiveRecursively(true);
			} else {
				noResultText.gameObject.SetActiveRecursively(false);
			}
		} else {
			countPlay.text = "99";
		}
        // A negative leftCount is clamped to zero before the sum, so leftCount -1 with 3 incoming
        // games gives reqCount 3, not 2.
        if (CoopData.leftCount < 0) {
            CoopData.leftCount = 0;
        }
		CoopData.reqCount = CoopData.leftCount + reqCount;
		lobbyMain.CheckWithPlayDotCount();
	}

	public void RemoveGrid() {
			// Each row is activated and then destroyed, and the list is replaced afterwards so it
			// holds no references to destroyed rows.
			foreach (FriendRankingGrid grid in gridList) {
				grid.gameObject.active = true;
				GameObject.Destroy (grid.gameObject);
			}
		gridList = new ArrayList();
	}

	// fill the grid with open co-op games, friends' requests first
	void SetGrid() {
		// Two passes over the nonzero-status games keep the original order within each group:
		// other players' requests first, then the user's own. For example, A (own), B (friend), C
		// (friend) becomes B, C, A.
		FaceDownLoadTexture.init ();
        List<CoGameData> coGameList = CoopData.getCoopGameList();
		List<CoGameData> validGame = new List<CoGameData>();
		foreach (CoGameData coGameData in coGameList) {
			if (coGameData.status != 0) {
				validGame.Add(coGameData);
			}
		}
		List<object> gs = new List<object> ();
		foreach (CoGameData cg in validGame) {
			if (GAME_DATA.localUser.userID != cg.reqId) {
				gs.Add(cg);
			}
		}
		foreach (CoGameData cg in validGame) {
			if (GAME_DATA.localUser.userID == cg.reqId) {
				gs.Add(cg);
			}
		}
        resultUIGrid.setData(gs);
        // The panel is reset after the new data is set, so scrolling starts from its reset
        // position for the new list.
        resultPanel.ResetPosition();
	}

    private object convertGameUserToObject(GameUser gu) {
        return gu;
    }

	private object convertCoGameUserToObject(CoGameData gu) {
		return gu;
    }

    private void SetGrid2() {
        GameObject temp = Object.Instantiate(resultdGrid) as GameObject;
    }
}
