/*
 * Runs one round of a 7-by-7 tap-to-match board: a touch is raycast to a block sprite,
 * FindSameBlock collects the matching cells, RemoveSameBlock scores them and parks their sprites
 * in a pool, MoveBlock drops the rest and CreateNewBlock refills the gaps from that pool.
 * blocksNum holds each cell's value (-1 empty, 0 to 4 colors, 10 and 11 special items) in step
 * with the sprites in blocks, both indexed [row][column] with row 0 at the top. Update drives the
 * round clock, fever mode, hints and the timed bomb and color items, all measured against
 * Time.time. When time runs out, leftover items fire one at a time before the score is sent.
 * StartGameFromItemShop starts every round, and the first round also builds the board through
 * GameInit.
 */
using UnityEngine;
using System.Collections;

public class GameMain : MonoBehaviour
{	
	public AudioSource bgmAudioClip;
	public AudioSource catBgmAudioClip;
	
	public Camera mainCamera;
	
	public RankingUIMain rankingUIMain;
	public ItemShopMain itemShopMain;
	
	public ResultMain resultMain;
	
	public Pause pause;
	
	public GameObject gameUI;
	
	public GameObject bottomMenu;
	
	public GameObject mainMenuStartBtn;
	public GameObject pauseBtn;

	public GameObject catBg;
	public GameObject bg;
	
	public GameObject feverIconBird;
	public GameObject feverIconCat;
	public GameObject gameNoticeBg;
	
	public GameObject missionScore;
	public UILabel missionScoreText;
	
	public tk2dAnimatedSprite hintFinger;
	
	public tk2dAnimatedSprite block;
	public tk2dAnimatedSprite blockEffect;
	public tk2dAnimatedSprite missionBlock;

	public MainTitleBar mainTitleBar;
	
	public GameObject sideFire;
	public tk2dAnimatedSprite feverBear;
	public tk2dSprite ready;
	public tk2dSprite go;
	public tk2dSprite timeOver;
	
	public GameObject fireBall;
	public tk2dAnimatedSprite fireBallTopAni;
	
	public tk2dAnimatedSprite fireBallLeftAni;
	public tk2dAnimatedSprite fireBallRightAni;
	
	public UISlider feverGauge;
	public UISlider timeGauge;
	public UISlider bonusGauage;
	
	public NumberSet timerSet;
	public UILabel scoreSet;
	public UILabel missionBonus;
	
	public GameNotice gameNotice;

	public UILabel missionBlockCountText;
	public UILabel missionBlockPlusScoreRatioText;
	
	public GameObject blockBoard;
	public GameObject resultBoard;

	public BonusTrail trail;
	
	public AudioSource[] blockComboSound;
	public AudioSource[] timerSound;
	public AudioSource[] voiceSound;
	public static string logString = string.Empty;
	
	[HideInInspector]
	public bool isPause = false;
	
	/// <summary>
	/// The board is rowCount by rowCount, and every grid loop, the gravity code and the fireball
	/// placement use this one value for both rows and columns.
	/// </summary>
	private int rowCount = 7;
	
	/// <summary>
	/// Cell [row][column] sits at x = 5 + column × 90 and y = 736 − row × 90, so the bottom row
	/// (row 6) is at y 196.
	/// </summary>
	private int startPositionX = 5;
	private int startPositionY = 736;
	
	private int blockSize = 90;
	/// <summary>
	/// Set to twice the screen height in GameInit; a new block starts this far above its slot and
	/// falls into place.
	/// </summary>
	private int blockDropY;
	
	private float screenRatio;
	
	/// <summary>
	/// Fever combos, capped at feverModeComboPlusTimeMaxCount by CheckFeverModeTimer, where they
	/// shorten the fever idle timeout.
	/// </summary>
	private Sint feverModeComboCount = 0;
	/// <summary>
	/// A non-fever clear of at least this many cells places a random block item.
	/// </summary>
	private Sint minCreateRandomBlockItemCount = 8;
	
	private Vector3 originCameraPosition;
	/// <summary>
	/// True until the first StartGame; decides whether a round builds the board (GameInit) or
	/// resets it (ReStartGame).
	/// </summary>
	private bool isAllGameFirstStart = true;
	
	private Vector3 originGameNotice;
	/// <summary>
	/// isBlockNumLock and blockNumLockScore are set together in FindLastBonus; when the flag is
	/// set, SendScore submits blockNumLockScore instead of the running score.
	/// </summary>
	private Sint blockNumLockScore = 0;
	private bool isLastBonus;
	private bool isBlockNumLock = false;
	
	/// <summary>
	/// Score bonus in percent, 10 per bonus step; RemoveSameBlock scales every score constant by
	/// it.
	/// </summary>
	private float missionBlockPlusScoreRatio;
	
	private bool isFirstSet;
	private bool isOnGame;
	private bool isStartLastBonus;
	private bool isPlayLastBonusSound;
	private bool isFireBallMode;
	private bool isCountdownStart;
	private bool isOnCameraShake;
	private bool isOnCameraPunch;
	
	/// <summary>
	/// Parallel [row][column] grids: blocks holds the sprite in each cell (null while the cell is
	/// empty), blockEffects the overlay sprite used for hints, item outlines and clear effects, and
	/// blocksNum the cell value.
	/// </summary>
	private tk2dAnimatedSprite[][] blocks;
	private tk2dAnimatedSprite[][] blockEffects;
	private int[][] blocksNum;
	private string[][] blocksName;
	
	/// <summary>
	/// sameBlocks is the working list of Vector2(row, column) cells for the current touch, shared
	/// by the methods a touch runs through; checkedBlocks marks cells already expanded; blockPool
	/// keeps removed sprites until CreateNewBlock reuses them.
	/// </summary>
	private ArrayList sameBlocks;
	private ArrayList checkedBlocks;
	private ArrayList blockPool;
	
	private Vector2[][] defaultBlockPosition;
	
	private Rect resetRect;
	private Rect sameBlockCountRect;
	
	/// <summary>
	/// comboTime is the time of the last combo clear, compared with comboDelayTime in CheckCombo.
	/// </summary>
	private float gameStartTime;
	private float userTouchTime;
	private float comboTime;
	
	private bool isShowHint;
	private bool isFirstTimeHintDealy;
	private bool isFeverMode;
	private bool isWaitingFinish;
	
	private float feverModeStartTime;
	private float feverGaugeDelayComboTimer;
	private float feverGaugeLastComboTimer;
	
	private int feverModeSameBlockCreateCount;
	private int hasSameBlockCallCount;
	private int checkNoSameBlockCreateCallCount;
	
	private bool isUseRandomBlockItem;
	private bool isFindSameBlock;
	private bool isFindBombItem;
	private bool isFindColorItem;
	
	private bool isSetBombItem;
	private bool isCanSetBombItem;
	private float bombItemUseTime;
	
	private bool isSetColorItem;
	private bool isCanSetColorItem;
	private float colorItemUseTime;
	
	private float feverModeTouchTime;
	
	private bool isRandomTouchTestMode;
	private bool isHintOnFeverMode;
	private bool isMainGameStart;
	
	private bool isOnHintItem;
	private bool isOnBombItem;
	private float bombItemMissTime;
	private bool isOnColorItem;
	private float colorItemMissTime;
	private bool isOnTimeItem;
	private bool isUseTimeItem;
	private bool isOnFeverModeStartItem;
	private bool isOn2xMissionItem;
	private bool isOn4ColorItem;
	
	private Sint score = 0;
	private Sfloat sTimer = 1f;
	private Sfloat sDeltaTime = 0f;
	
	/// <summary>
	/// Blocks of the mission color still to clear; values of zero or below stop mission counting (a
	/// bonus random item sets it to −2).
	/// </summary>
	private Sint missionBlockCount = 50;
	private Sint comboCount = 0;
	private int selectedBlockNum = -1;
	private Sint missionBlockNum = 0;
	
	private bool isFirstTimeBombItemDelay = true;
	private bool isFirstTimeColorItemDelay = true;
	
	/// <summary>
	/// gameTime is the round length in seconds; comboDelayTime, feverModeDontTouchResetTime and
	/// hintDelayTime can be replaced by server options in UpdateGameServerData.
	/// </summary>
	private Sfloat gameTime = 60f;
	private float firstTimeHintDelay = 2.5f;
	private float hintDelayTime = 1.5f;
	private float comboDelayTime = 3.2f;
	
	private float feverModeTime = 10f;
	private float feverModeMinTime = 2.5f;
	private float feverModeDontTouchResetTime = 1.5f;
	private float feverModeComboPlusTime = 0.1f;
	private int feverModeComboPlusTimeMaxCount = 4;
	
	private bool isCatModeFirstSound = true;
	
	private int hintItemCount = 20;
	private float hintItemHintDelay = 0.2f;
	
	/// <summary>
	/// The bomb item first appears 2 s into play, then 8 s after its last use, or 0.3 s after one
	/// is discarded; the color item works the same way with 6 s, 11 s and 0.3 s.
	/// </summary>
	private float bombItemStartTime = 2f;
	private float bombItemRegenDelay = 0.3f;
	private float bombItemFullRegenDelay = 8f;
	
	private float colorItemStartTime = 6f;
	private float colorItemRegenDelay = 0.3f;
	private float colorItemFullRegenDelay = 11f;
	
	private Sfloat timeItemBonusTime = 5f;
	
	/// <summary>
	/// Clears of this many cells or more play voiceSound[0]; clears of 16 to 19 cells play
	/// voiceSound 7 or 8.
	/// </summary>
	private int minBlockCountCandySound = 20;
	
	void OnClick()
	{
	}
	
	void OnRelease()
	{
	}
	
	/// <summary>
	/// Shows the server notice when its text is not empty and hides both notice objects otherwise,
	/// then lets the options keyed CMBDLY, FVCMBDLY and HINTDLY replace comboDelayTime,
	/// feverModeDontTouchResetTime and hintDelayTime.
	/// </summary>
	void UpdateGameServerData()
	{
		if(lormevex.GAME_DATA.GAME_NOTICE != string.Empty)
		{
			gameNoticeBg.SetActiveRecursively(true);
			gameNotice.SetNotice(lormevex.GAME_DATA.GAME_NOTICE);
		}
		else
		{
			gameNoticeBg.SetActiveRecursively(false);
			gameNotice.gameObject.SetActiveRecursively(false);
		}
		
		if(lormevex.GAME_DATA.gameOptions.ContainsKey("CMBDLY"))
		{
			// InvariantCulture makes a value such as 3.2 parse the same on a device whose locale
			// writes a comma decimal; a malformed value makes float.Parse throw.
			comboDelayTime = float.Parse(lormevex.GAME_DATA.gameOptions["CMBDLY"], System.Globalization.CultureInfo.InvariantCulture);
		}
		
		if(lormevex.GAME_DATA.gameOptions.ContainsKey("FVCMBDLY"))
		{
			feverModeDontTouchResetTime = float.Parse(lormevex.GAME_DATA.gameOptions["FVCMBDLY"], System.Globalization.CultureInfo.InvariantCulture);
		}
		
		if(lormevex.GAME_DATA.gameOptions.ContainsKey("HINTDLY"))
		{
			hintDelayTime = float.Parse(lormevex.GAME_DATA.gameOptions["HINTDLY"], System.Globalization.CultureInfo.InvariantCulture);
		}
	}
		
	/// <summary>
	/// Sets up the friend-game mission panel, hides the shop and result screens, applies the server
	/// options and the cat-mode background, then either builds the board for the first round or
	/// switches the old board back on, resets it and shows Ready.
	/// </summary>
	public void StartGameFromItemShop()
	{
		GameData.isWithFriendGameItemShop = false;
		
		if(GameData.isWithFriendGame)
		{
			GameData.isWithFriendGamePlayed = true;
			// The panel is put at y 525 and springs down to 440 over half a second; stopping
			// earlier tweens first keeps a previous slide from running against this one.
			missionScore.transform.localPosition = 
				new Vector3(missionScore.transform.localPosition.x, 525f, missionScore.transform.localPosition.z);
			iTween.Stop(missionScore.gameObject);
			Hashtable hash = new Hashtable();
			hash.Add("y", 440);
			hash.Add("time", 0.5f);
			hash.Add("islocal", true);
			hash.Add("easeType", "spring");
			iTween.MoveTo(missionScore.gameObject, hash);
			
			if(GameData.IsPhone())
			{
				this.missionScoreText.text = string.Format("{0:###,###,###}", lormevex.CoopData.lastCoGameData.goalScore);
			}
		}
		else
		{
			GameData.isWithFriendGamePlayed = false;
			missionScore.gameObject.SetActiveRecursively(false);
			missionScore.transform.localPosition = new Vector3(missionScore.transform.localPosition.x, 525f, missionScore.transform.localPosition.z);
		}
		
		// Writes sTimer between 0 and 1 a random 10 to 99 times and leaves it at 1, the full-round
		// value CheckTimeGauge counts down from.
		int random = Random.Range(10, 100);
		for(int i=0; i<random; i++)
		{
			this.sTimer = new Sfloat(0f);
			
			this.sTimer = 1f;
		}
		
		ResetReadyGo();
		itemShopMain.Hide();
		
		resultMain.gameObject.SetActiveRecursively(false);
		gameUI.SetActiveRecursively(true);
		UpdateGameServerData();
		
		// CheckCatMode has to run before GameInit or ReStartGame, since IsCatMode, used by
		// SetOnGame, ShowReady and the item code, reads which background object is active.
		CheckCatMode();
		
		bottomMenu.SetActiveRecursively(false);
		if(isAllGameFirstStart)
		{
			// First round: GameInit builds the arrays and StartGame drops the blocks in, showing
			// Ready itself.
			GameInit();
			StartGame();
		}
		else
		{
			// Later rounds: the board and each cell's block and overlay sprites are switched back
			// on before ReStartGame rebuilds them.
			blockBoard.active = true;
			for(int i=0; i<rowCount; i++)
			{
				for(int j=0; j<rowCount; j++)
				{
					blocks[i][j].gameObject.active = true;
					blockEffects[i][j].gameObject.active = true;
				}
			}
			
			ReStartGame();
			ShowReady();
		}
			
		if(GameData.isGuestGame)
		{
			pauseBtn.gameObject.SetActiveRecursively(false);
		}
		else
		{
			pauseBtn.gameObject.SetActiveRecursively(true);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// The game UI stays hidden until StartGameFromItemShop turns it on.
		gameUI.SetActiveRecursively(false);
	}

	/// <summary>
	/// One-time setup for the first round: reads the item flags, sizes layout values to the screen,
	/// allocates the grids and fills blocks and blocksNum through GetBlockArray. The blockEffects
	/// rows are only allocated here; SetBlock fills them on its first run.
	/// </summary>
	void GameInit()
	{
		CheckUseItem();
		feverGauge.sliderValue = 0f;
		gameStartTime = Time.time;
		userTouchTime = Time.time;
		
		bombItemUseTime = Time.time;
		blockDropY = Screen.height * 2;
		// screenRatio scales the two rects from a 640-wide layout; on a 1080-wide screen it is
		// 1.6875, so resetRect starts at x 742.5.
		screenRatio = Screen.width / 640f;
		
		this.resetRect = new Rect(440f * screenRatio, 0f, 200f * screenRatio, 80f * screenRatio);
		this.sameBlockCountRect = new Rect(0f, 0f, 200f * screenRatio, 100f * screenRatio);
		
		this.blocks = new tk2dAnimatedSprite[this.rowCount][];
		this.blockEffects = new tk2dAnimatedSprite[this.rowCount][];
		this.blocksNum = new int[this.rowCount][];
		this.defaultBlockPosition = new Vector2[this.rowCount][];
		
		this.blockPool = new ArrayList();
		GetBlockArray();
		
		scoreSet.text = "0";
		
		timerSet.ChangeNumber((int)(float)this.gameTime);
		ResetTimecountBool();
		
		missionBonus.text = "0 %";
		bonusGauage.sliderValue = 0f;
		
		UpdateMissionBlock();
		
		this.missionBlockNum = GetBlockColor();
		missionBlock.SetFrame((int)this.missionBlockNum);
	}
	
	/// <summary>
	/// Cat mode is read back from the scene: true only while catBg is active and both bg and the
	/// bird fever icon are inactive, the state CheckCatMode sets up when CATMODE is in the item
	/// list.
	/// </summary>
	private bool IsCatMode()
	{
		if(this.catBg.gameObject.active && !this.bg.gameObject.active && !this.feverIconBird.gameObject.active)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Looks for CATMODE in the comma-separated usingItems list and switches the backgrounds and
	/// GameData.isPlayCatMode to match.
	/// </summary>
	private void CheckCatMode()
	{
		bool isNowCatMode = false;
		GameData.isPlayCatMode = false;
		
		string[] items = lormevex.GAME_DATA.usingItems.Split(',');
		foreach(string item in items)
		{
			switch(item)
			{
				case "CATMODE":
					isNowCatMode = true;
					break;
				default:
					break;
			}
		}
		
		if(isNowCatMode)
		{
			this.catBg.SetActiveRecursively(true);
			this.bg.SetActiveRecursively(false);
			this.feverIconBird.SetActiveRecursively(false);
			
			GameData.isPlayCatMode = true;
		}
		else
		{
			this.bg.SetActiveRecursively(true);
			this.catBg.SetActiveRecursively(false);
			GameData.isPlayCatMode = false;
		}
	}
	
	void OnGUIx() {
	}
	
	/// <summary>
	/// Rebuilds every item flag from usingItems on each call: ITM2 bomb, ITM3 time, ITM4 color,
	/// ITM5 halved mission count, ITM6 start in fever, ITM7 four colors. Guests lose every item
	/// except the mission one, and a level-1 player gets the hint item.
	/// </summary>
	void CheckUseItem()
	{
		isOnHintItem = false;
		isOnBombItem = false;
		isOnTimeItem = false;
		isOnFeverModeStartItem = false;
		isOnColorItem = false;
		isOn2xMissionItem = false;
		isOn4ColorItem = false;
		
		
		string[] items = lormevex.GAME_DATA.usingItems.Split(',');
		foreach(string item in items)
		{
			switch(item)
			{
				case "ITM2":
					isOnBombItem = true;
					break;
				case "ITM3":
					isOnTimeItem = true;
					break;
				case "ITM4":
					isOnColorItem = true;
					break;
				case "ITM5":
					isOn2xMissionItem = true;
					break;
				case "ITM6":
					isOnFeverModeStartItem = true;
					break;
				case "ITM7":
					isOn4ColorItem = true;
					break;
				default:
					break;
			}
		}
		
		if(GameData.isGuestGame)
		{
			isOnHintItem = false;
			isOnBombItem = false;
			isOnTimeItem = false;
			isOnFeverModeStartItem = false;
			isOnColorItem = false;
			isOn4ColorItem = false;
		}
		
		if(lormevex.GAME_DATA.localUser.level == 1)
		{
			isOnHintItem = true;
		}
		
		// The hint item shortens the first hint wait to 0.3 s and allows 2000 hints; these two
		// fields are only written here, so the values stay on this object for later rounds.
		if(isOnHintItem)
		{
			this.firstTimeHintDelay = 0.3f;
			this.hintItemCount = 2000;
			
			this.hintFinger.gameObject.SetActiveRecursively(true);
			this.hintFinger.Play("finger");
		}
		else
		{
			this.hintFinger.gameObject.SetActiveRecursively(false);
		}
		
		if(isOnTimeItem)
		{
			this.timeItemBonusTime = 5f;
		}
		
		this.isUseTimeItem = false;
		
		// A mission takes 25 blocks with the mission item and 50 without.
		if(isOn2xMissionItem)
		{
			this.missionBlockCount = 25;
		}
		else
		{
			this.missionBlockCount = 50;
		}
		
		this.missionBlockCountText.text = "x" + this.missionBlockCount.ToString();
	}
	
	void StartFirstGame()
	{
	}
	
	/// <summary>
	/// Used for the first round to create the touch list and drop the blocks in through SetBlock;
	/// later calls go through ReStartGame instead. Either way Ready is shown, and guests get no
	/// pause button.
	/// </summary>
	public void StartGame()
	{
		CheckUseItem();

		GameData.heartCount = lormevex.GAME_DATA.life;
		
		if(isAllGameFirstStart)
		{
			touchPoints = new ArrayList();
			isAllGameFirstStart = false;
			SetBlock();
			
			resultBoard.SetActiveRecursively(false);
			ShowReady();
		}
		else
		{
			ReStartGame();
			ShowReady();
		}
		
		if(GameData.isGuestGame)
		{
			pauseBtn.gameObject.SetActiveRecursively(false);
		}
		else
		{
			pauseBtn.gameObject.SetActiveRecursively(true);
		}
	}

	// Awake
	void Awake()
	{
		// CheckTimeGauge samples the seconds left every 181 frames, so at this frame rate the
		// samples fall about 3 s apart.
		Application.targetFrameRate = 60;
		
		this.fireBall.SetActiveRecursively(false);
		this.sideFire.SetActiveRecursively(false);
		this.ready.gameObject.active = false;
		this.go.gameObject.active = false;
		this.timeOver.gameObject.active = false;
		
		// ShakeBoard and PuchBoard put the camera back to originCameraPosition before each tween
		// so repeated effects do not drift it.
		this.originCameraPosition = mainCamera.gameObject.transform.position;
		this.originGameNotice = gameNotice.gameObject.transform.position;
		
		UIEventListener eventListener = UIEventListener.Get(this.pauseBtn);
		eventListener.onClick = PauseGame;
		
		ResetReadyGo();
	}
	
	/// <summary>
	/// Time.timeScale 0 freezes Time.time and Time.deltaTime, so every timer in this class stops
	/// with it; Update also returns at once while isPause is set.
	/// </summary>
	public void PauseGame(GameObject go)
	{
		GameData.SoundOff();
		
		isPause = true;
		Time.timeScale = 0f;
		pause.gameObject.SetActiveRecursively(true);
		pause.SetUI();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(this.isPause)
		{
			return;
		}
		
		if(this.isOnGame)
		{
			CheckTimeGauge();
			CheckTouch();
			CheckBombItemTimer();
			CheckColorItemTimer();
			CheckHintTimer();
			CheckFeverModeTimer();
		}
		else
		{
			CheckLastBonusMove();
		}
		
		// Block movement also runs during the last bonus, so blocks keep falling after the round
		// clock has stopped.
		if(this.isMainGameStart || this.isLastBonus)
		{
			CheckBlockMove();
		}
		
		CheckReceiveFinish();
	}
	
	/// <summary>
	/// In fever mode the fourth miss ends fever (count above 3); outside fever, three misses in a
	/// row reset the combo.
	/// </summary>
	private Sint feverModeMaxMissCount = 3;
	private Sint feverModeMissCount = 0;
	
	private Sint totalMissCount = 0;
	
	private Sint missCountForComboFail = 0;
	private Sint missCountForComboFailMax = 3;
	
	private Sint findLastBonusCount = 0;
	
	/// <summary>
	/// Puts every counter, flag and timer back to its start value, rolls a new mission color,
	/// destroys the board's block sprites and rebuilds the grid with GetBlockArray and SetBlock.
	/// SetBlock's last tween calls SetOnGame, which turns play back on.
	/// </summary>
	void ReStartGame()
	{
		// Parks the hint finger far off-screen until a hint places it.
		this.hintFinger.transform.position = new Vector3(-10000f, this.hintFinger.transform.position.y, this.hintFinger.transform.position.z);
		
		ResetTimecountBool();
		
		CheckUseItem();
		
		resultBoard.SetActiveRecursively(false);

		score = 0;
		comboCount = 0;
		selectedBlockNum = -1;
		feverModeComboCount = 0;
		
		totalMissCount = 0;
		missCountForComboFail = 0;
		
		isFireBallMode = false;
	
		isCountdownStart = false;
		
		isShowHint = false;
		isFirstTimeHintDealy = false;
		isFeverMode = false;
		isPause = false;

		this.isOnGame = false;
		this.isStartLastBonus = false;
		this.isPlayLastBonusSound = false;
		this.isLastBonus = false;
		
		this.feverModeStartTime = 0f;
		this.feverGaugeDelayComboTimer = 0f;
		this.feverGaugeLastComboTimer = 0f;
		
		this.feverGaugeValue = 0f;
		
		this.feverModeSameBlockCreateCount = 0;
		
		this.hasSameBlockCallCount = 0;
		this.checkNoSameBlockCreateCallCount = 0;
		this.blockNumLockScore = 0;
		
		feverGauge.sliderValue = 0f;
		sTimer = 1f;
		sDeltaTime = 0f;
		timeGauge.sliderValue = sTimer;
		
		totalTouchCount = 0;
		autoTouchCount = 0;
		prevSameTouchCount = 0;
		
		secureTimeCount = 0;
		secureOldTime = 0;
		
		isOverTouch = false;
		isTimeLock = false;
		
		gameStartTime = Time.time;
		userTouchTime = Time.time;
		
		bombItemUseTime = Time.time;
		
		isFirstTimeHintDealy = false;
		
		isOnCameraShake = false;
		isOnCameraPunch = false;
		isUseRandomBlockItem = false;
		isWaitingFinish = false;
		this.isCatModeFirstSound = true;
		
		isSetBombItem = false;
		isCanSetBombItem = false;
		isFirstTimeBombItemDelay = true;
		bombItemMissTime = 0f;
		
		isSetColorItem = false;
		isCanSetColorItem = false;
		isFirstTimeColorItemDelay = true;
		colorItemUseTime = 0f;
		colorItemMissTime = 0f;
		
		feverModeMissCount = 0;
		
		findLastBonusCount = 0;
		
		missionBlockPlusScoreRatio = 0f;
		missionBonus.text = "0 %";
		bonusGauage.sliderValue = 0f;
		
		bonusStepCount = 0;
		
		missionBlockNum = GetBlockColor();
		missionBlock.SetFrame((int)this.missionBlockNum);
		
		blockPool = new ArrayList();
		sameBlocks = new ArrayList();
		touchPoints = new ArrayList();
		
		sideFire.SetActiveRecursively(false);
		
		scoreSet.text = "0";
		timerSet.ChangeNumber((int)(float)gameTime);
		ResetBombSelect();
		ResetFeverMode();
		// ResetBlock has to run before GetBlockArray replaces the row arrays; otherwise the old
		// sprites would no longer be reachable to destroy.
		ResetBlock();
		ResetHint();
		GetBlockArray();
		SetBlock();
		
		CheckUseItem();
	}
	
	private ArrayList touchPoints;
	private Vector3 touchPoint;
	private bool isOverTouch = false;
	private bool isTimeLock = false;
	
	/// <summary>
	/// Uses at most one new touch per frame: only a single touch in its Began phase counts, and
	/// frames with three or more touches are ignored. The ray starts at Input.mousePosition, and
	/// only a hit carrying a tk2dAnimatedSprite reaches FindSameBlock.
	/// </summary>
	void CheckTouch()
	{
		if(Input.touchCount < 3)
		{
			if(Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
			{
				// Test mode taps a random cell in rows 4 and 5, columns 0 to 5, instead of
				// raycasting.
				if(this.isRandomTouchTestMode)
				{
					FindSameBlock(blocks[UnityEngine.Random.Range(4,6)][UnityEngine.Random.Range(0,6)]);
				}
				else
				{
					RaycastHit hit;
					hit = new RaycastHit();
					Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
				    if(Physics.Raycast(ray, out hit, Mathf.Infinity)
				    && hit.transform.gameObject.GetComponent<tk2dAnimatedSprite>() != null)
					{
						// With GameData.isCheckBadUser on, each touch is counted, and a touch at a
						// screen position already in touchPoints this round raises
						// prevSameTouchCount; SendScore reports these counters.
						if(GameData.isCheckBadUser)
						{
							this.touchPoint = Input.mousePosition;
							totalTouchCount += 1;
						
							if(touchPoints.Contains(Input.mousePosition))
							{
								prevSameTouchCount += 1;
							}
						
							touchPoints.Add(Input.mousePosition);
						}
						
						FindSameBlock(hit.transform.gameObject.GetComponent<tk2dAnimatedSprite>());
					}
				}
			}
			
			// A touch that ends exactly where the last recorded touch began raises autoTouchCount;
			// after more than 10 touches, autoTouchCount above totalTouchCount sets isOverTouch.
			if(GameData.isCheckBadUser && Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended && this.touchPoint == Input.mousePosition)
			{
				autoTouchCount += 1;
				
				if(totalTouchCount > 10)
				{
					if(autoTouchCount > totalTouchCount)
					{
						isOverTouch = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Moves each block whose BlockMain.isStart is set along a straight line from startPoint to
	/// endPoint over duration, and snaps it onto endPoint once within 1 unit. A null cell ends the
	/// whole pass for that frame.
	/// </summary>
	void CheckBlockMove()
	{
		for(int i=0; i<rowCount; i++)
		{
			for(int j=0; j<rowCount; j++)
			{
				if(blocks[i][j] == null)
				{
					return;
				}
				BlockMain block = blocks[i][j].blockMain;
				if(block.isStart)
				{
					block.myTransform.position = Vector3.Lerp(block.startPoint, block.endPoint, (Time.time - block.startTime) / block.duration);
				
					if(Vector3.Distance(block.endPoint, block.myTransform.position) < 1f)
					{
						block.myTransform.position = block.endPoint;
						block.isStart = false;
					}
				}
				
			}
		}
	}
	
	private Sint secureTimeCount = 0;
	private Sint secureOldTime = 0;
	
	/// <summary>
	/// Counts the round down each frame: sTimer drops by deltaTime / gameTime, so it goes from 1 to
	/// 0 in 60 s, and the whole seconds left drive the counter and the final ten-second cues.
	/// </summary>
	void CheckTimeGauge()
	{
		if(this.isOnGame)
		{
			sDeltaTime += Time.deltaTime;
			
			int secondsLeft;
			if(this.isOnTimeItem && this.isUseTimeItem)
			{
				// sTimer runs from 1 down to 0 as a fraction of the round. secondsLeft is the whole
				// seconds left; for example, 0.25 of 60 s gives 15.
				sTimer -= Time.deltaTime / this.timeItemBonusTime;
				this.timeGauge.sliderValue = this.sTimer;
				secondsLeft = (int)((float)sTimer * this.timeItemBonusTime);
			}
			else
			{
				sTimer -= Time.deltaTime / gameTime;
				timeGauge.sliderValue = sTimer;
				secondsLeft = (int)((float)sTimer * gameTime);
			}
			
			timerSet.ChangeNumber(secondsLeft);
			
			// Each of the last ten seconds plays its own timerSound once; ResetTimecountBool
			// clears these flags for the next round.
			if(secondsLeft < 10 && !this.isTimecount[secondsLeft])
			{
				SoundManager.instance.Play(this.timerSound[secondsLeft]);
				isTimecount[secondsLeft] = true;
			}
			
			if(!isCountdownStart && secondsLeft == 10)
			{
				isCountdownStart = true;
			}
			
			// On the first run-out with the time item, the gauge refills once and then drains over
			// timeItemBonusTime, 5 s; otherwise play stops and SetTimeOver begins the time-over
			// sequence.
			if(sTimer <= 0)
			{
				if(isOnTimeItem &&  !this.isUseTimeItem) 
				{
					SoundManager.instance.Play(this.voiceSound[3]);
					this.isUseTimeItem = true;
					sTimer = 1;
					timeGauge.sliderValue = sTimer;
				}
				else
				{
					this.isOnGame = false;
					SetTimeOver();
				}
			}
			
			// Every 181 frames the seconds-left value is sampled; a sample equal to the one before
			// sets isTimeLock for SendScore.
			if(GameData.isCheckBadUser)
			{
				secureTimeCount += 1;
				
				if(secureTimeCount > 180)
				{
					secureTimeCount = 0;
					
					if(secureOldTime == secondsLeft)
					{
						isTimeLock = true;
					}
					
					secureOldTime = secondsLeft;
				}
			}
		}
	}
	
	/// <summary>
	/// Plays the time-over voice, clears hint and item outlines, ends fever and starts the Time
	/// Over banner, whose last tween leads into StartLastBonus.
	/// </summary>
	private void SetTimeOver()
	{
		SoundManager.instance.Play(this.voiceSound[1]);
		
		ResetHint();
		ResetBombSelect();
		ResetFeverMode();
		
		ShowTimeOver();
	}
	
	/// <summary>
	/// Shows a hint after the player has gone a while without a match. Nothing is shown outside
	/// play, during a fireball or while a bomb or color item is placed; in fever it needs the hint
	/// item or isHintOnFeverMode.
	/// </summary>
	void CheckHintTimer()
	{
		if((this.isFeverMode && !this.isHintOnFeverMode && !this.isOnHintItem) || !this.isOnGame || this.isFireBallMode || this.isSetBombItem || this.isSetColorItem)
		{
			return;
		}
		
		// Until the first touch sets isFirstTimeHintDealy, the wait adds firstTimeHintDelay:
		// without the hint item a hint shows 1.5 + 2.5 = 4 s after play starts, then 1.5 s after
		// each match; with it, 0.2 + 0.3 = 0.5 s, then 0.2 s.
		float delay = .0f;
		if(!isFirstTimeHintDealy)
		{
			delay = this.firstTimeHintDelay;
		}
		
		bool isHintTime = false;
		if(this.isOnHintItem && this.hintItemCount > 0)
		{
			if((Time.time - (this.hintItemHintDelay + delay)) > this.userTouchTime && !this.isShowHint)
			{
				this.hintItemCount--;
				isHintTime = true;
			}
		}
		else if((Time.time - (hintDelayTime + delay)) > userTouchTime && !isShowHint)
		{
			isHintTime = true;
		}
		
		if(isHintTime)
		{
			// isShowHint is set before the search, so even when no group exists the hint is not
			// retried until ResetHint clears the flag.
			this.isShowHint = true;
			ArrayList blocks = GetOneSameBlockArray(0);
			
			if(blocks == null)
			{
				return;
			}
			
			float lastBlockX = 0;
			float lastBlockY = 0;
			
			for(int i=0; i<blocks.Count; i++)
			{
				if(blocks[i] == null)
				{
					continue;
				}
				
				// Each entry is Vector2(row, column); the finger ends up on the last cell
				// highlighted.
				int x = (int)((Vector2)blocks[i]).x;
				int y = (int)((Vector2)blocks[i]).y;
				
				if(this.blockEffects[x][y] != null)
				{
					tk2dAnimatedSprite t = this.blockEffects[x][y];
					t.scale = new Vector3(2f, 2f, 1f);
					lastBlockX = t.transform.position.x;
					lastBlockY = t.transform.position.y;
					
					t.gameObject.renderer.enabled = true;
					t.Play("hint");
				}
			}
			
			if(this.isOnHintItem)
			{
				this.hintFinger.gameObject.SetActiveRecursively(true);
				this.hintFinger.transform.position = new Vector3(lastBlockX, lastBlockY, this.hintFinger.transform.position.z);
			}
		}
	}
	
	/// <summary>
	/// After a refill with the hint item on, highlights a fresh group and moves the finger to it at
	/// once, without waiting for the hint timer.
	/// </summary>
	void CheckHintFingerReposition()
	{
		if(!this.isOnHintItem)
		{
			return;
		}
		
		this.isShowHint = true;
		
		ArrayList sameBlocks = this.GetOneSameBlockArray(0);
			
		if(sameBlocks == null)
		{
			return;
		}
		
		float lastBlockX = 0;
		float lastBlockY = 0;
			
		for(int i=0; i<sameBlocks.Count; i++)
		{
			if(sameBlocks[i] == null)
			{
				continue;
			}
			
			int x = (int)((Vector2)sameBlocks[i]).x;
			int y = (int)((Vector2)sameBlocks[i]).y;
			
			if(this.blockEffects[x][y] != null)
			{
				tk2dAnimatedSprite t = this.blockEffects[x][y];
				t.scale = new Vector3(2f, 2f, 1f);
				
				lastBlockX = t.transform.position.x;
				lastBlockY = t.transform.position.y;
				
				t.gameObject.renderer.enabled = true;
				t.Play("hint");
			}
		}
		
		this.hintFinger.gameObject.SetActiveRecursively(true);
		this.hintFinger.transform.position = new Vector3(lastBlockX, lastBlockY, this.hintFinger.transform.position.z);
	}
	
	/// <summary>
	/// Places a bomb item once enough time has passed since bombItemUseTime. The first time, delay
	/// turns the 8 s wait into bombItemStartTime, so the bomb shows 2 s after SetOnGame. After a
	/// discard bombItemMissTime is 8 − 0.3 = 7.7, so Time.time − 8 + 7.7 &gt; bombItemUseTime
	/// passes 0.3 s later.
	/// </summary>
	void CheckBombItemTimer()
	{
		if(!this.isOnBombItem || !this.isOnGame)
		{
			return;
		}
		
		float delay = .0f;
		if(this.isFirstTimeBombItemDelay)
		{
			delay = -this.bombItemFullRegenDelay + this.bombItemStartTime;
		}
		
		// While no bomb is placed this retries CreateBombItem every frame; that call returns
		// without placing when no suitable group exists.
		if((Time.time - (this.bombItemFullRegenDelay + delay) + this.bombItemMissTime) > this.bombItemUseTime && !this.isSetBombItem)
		{
			this.bombItemMissTime = 0f;
			this.isCanSetBombItem = true;
			CreateBombItem();
		}
	}
	
	/// <summary>
	/// Same timing rule as the bomb item, with 6 s for the first item, 11 s between uses and 0.3 s
	/// after a discard.
	/// </summary>
	void CheckColorItemTimer()
	{
		if(!this.isOnColorItem || !this.isOnGame)
		{
			return;
		}
		
		float delay = .0f;
		if(this.isFirstTimeColorItemDelay)
		{
			delay = -this.colorItemFullRegenDelay + this.colorItemStartTime;
		}
		
		if((Time.time - (this.colorItemFullRegenDelay + delay) + this.colorItemMissTime) > this.colorItemUseTime && !this.isSetColorItem)
		{
			this.colorItemMissTime = 0f;
			this.isCanSetColorItem = true;
			CreateColorItem();
		}
	}
	
	/// <summary>
	/// Hides overlay sprites whose current clip id is 0 and allows the next hint; overlays on other
	/// clips, such as item outlines, stay visible.
	/// </summary>
	void ResetHint()
	{
		isShowHint = false;
		
		for(int i=0; i<rowCount; i++)
		{
			for(int j=0; j<rowCount; j++)
			{
				if(blockEffects[i][j] != null)
				{
					tk2dAnimatedSprite t = blockEffects[i][j];
					if(t.clipId == 0)
					{
						t.gameObject.renderer.enabled = false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Hides overlay sprites whose current clip id is 2, the clip left on item outlines, and allows
	/// the next hint.
	/// </summary>
	void ResetBombSelect()
	{
		isShowHint = false;
		
		for(int i=0; i<rowCount; i++)
		{
			for(int j=0; j<rowCount; j++)
			{
				if(blockEffects[i][j] != null)
				{
					tk2dAnimatedSprite t = blockEffects[i][j];
					if(t.clipId == 2)
					{
						t.gameObject.renderer.enabled = false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Creates a new sprite for every cell, placed blockDropY above its slot, and rolls its color.
	/// z is 300 minus a running count, 299 for the top-right cell down to 251 for the bottom-left,
	/// giving each cell its own depth.
	/// </summary>
	void GetBlockArray()
	{
		int blockCount = 0;
		for(int i=0; i<rowCount; i++)
		{
			this.blocks[i] = new tk2dAnimatedSprite[this.rowCount];
			this.blocksNum[i] = new int[this.rowCount];
			
			for(int j=rowCount-1; j>=0; j--)
			{
				blockCount++;
				
				int tempX = startPositionX + j * blockSize;
				int tempY = startPositionY - i * blockSize;
				
				tk2dAnimatedSprite newBlock = (tk2dAnimatedSprite)Instantiate(block, new Vector3(tempX, tempY + blockDropY, 300 - blockCount), Quaternion.identity);
				this.blocks[i][j] = newBlock;
				this.blocksNum[i][j] = GetBlockColor();
			}
		}
		
		// A board with fewer than four groups of three or more is destroyed and rolled again,
		// recursing until one passes.
		int min = 4;
		if(CountSameBlock() < min)
		{
			ResetBlock();
			GetBlockArray();
		}
	}
	
	/// <summary>
	/// Parents each sprite to blockBoard, applies its color, names it block_row_column
	/// (FindSameBlock reads the cell back from this name) and tweens it down to its slot. Overlay
	/// sprites are created only on the first call.
	/// </summary>
	void SetBlock()
	{
		float delay = 0.02f;
		float duration = 0.1f;
		
		int blockCount = 0;
		
		for(int i=0; i<rowCount; i++)
		{
			if(!this.isFirstSet)
			{
				this.blockEffects[i] = new tk2dAnimatedSprite[this.rowCount];
			}
			
			defaultBlockPosition[i] = new Vector2[this.rowCount];
			
			for(int j=rowCount-1; j>=0; j--)
			{
				blockCount++;
				
				int tempX = startPositionX + j * blockSize;
				int tempY = startPositionY - i * blockSize;
				
				if(!this.isFirstSet)
				{
					// Overlays sit 45 units right of and below the block's position, at z −150
					// minus the count, hidden until used.
					tk2dAnimatedSprite newBlockEffect = (tk2dAnimatedSprite)Instantiate(blockEffect, new Vector3(tempX+45, tempY-45, -150 - blockCount), Quaternion.identity);
					newBlockEffect.gameObject.renderer.enabled = false;
					newBlockEffect.gameObject.transform.parent = this.blockBoard.gameObject.transform;
					newBlockEffect.name = "effect_" + i + "_" + j;
					this.blockEffects[i][j] = newBlockEffect;
				}
				
				tk2dAnimatedSprite blockObject = this.blocks[i][j];
				blockObject.gameObject.transform.parent = this.blockBoard.gameObject.transform;
				
				int blockNum = this.blocksNum[i][j];
				
				blockObject.blockMain = blockObject.gameObject.GetComponent<BlockMain>();
				blockObject.blockMain.blockNum = blockNum;
				
				blockObject.SetFrame(blockNum);
		
				blockObject.blockMain.blockNum = blockNum;
				blockObject.name = "block_" + i + "_" + j;
				
				this.blocks[i][j] = blockObject;
				this.blocksNum[i][j] = blockNum;
				
				Hashtable hash = new Hashtable();
				
				hash.Add("y", tempY);
				// blockCount runs 1 to 49 in visit order, so the delay 0.02 × (50 − blockCount)
				// gives the top-right cell 0.98 s and the bottom-left 0.02 s: the board fills from
				// the bottom up.
				hash.Add("delay", delay * (50 - blockCount));
				hash.Add("time", duration);
				hash.Add("islocal", true);
				hash.Add("easeType", moveType);
				// Every fifth block plays the landing sound when its tween completes.
				if(blockCount % 5 == 0)
				{
					hash.Add("oncomplete", "PlayCollideSound");
				}
				
				// The top-right cell has the longest delay and lands last, so its SetOnGame
				// callback starts play once the board is full; its blockCount is 1, so it never
				// also gets the PlayCollideSound key.
				if(i == 0 && j == rowCount -1)
				{
					hash.Add("oncomplete", "SetOnGame");
				}
				
				
				hash.Add("oncompletetarget", gameObject);
				
				iTween.MoveTo(blockObject.gameObject, hash);
			}
		}
		
		isFirstSet = true;
	}
	
	/// <summary>
	/// Starts play once the board has landed: all timers count from now, cat mode places a fever
	/// item at once, and the fever-start item gives a bonus step, a bonus random item and fever
	/// mode.
	/// </summary>
	void SetOnGame()
	{
		gameStartTime = Time.time;
		userTouchTime = Time.time;
		
		bombItemUseTime = Time.time;
		colorItemUseTime = Time.time;
		
		isOnGame = true;
		isMainGameStart = true;
		
		if(IsCatMode())
		{
			CreateFeverItem();
			SoundManager.instance.Play(this.voiceSound[11]);
			this.isCatModeFirstSound = false;
		}
		
		if(this.isOnFeverModeStartItem)
		{
			UpdateBonusStep();
			CreateRandomBlockItem(true);
			SetFeverMode();
		}
	}
	
	/// <summary>
	/// Counts connected same-value groups of three or more cells in blocksNum, using four-way
	/// neighbors. groupBlocks records every sprite already expanded, so each group is counted once,
	/// at its first cell in row order; a line of three 2s plus an L of four 4s counts 2.
	/// </summary>
	int CountSameBlock()
	{
		ArrayList groupBlocks = new ArrayList();
		int sameCount = 0;
		for(int i=0; i<rowCount; i++)
		{
			for(int j=0; j<rowCount; j++)
			{
				ArrayList sameBlocks = new ArrayList();
				int blockNum = this.blocksNum[i][j];
				if(blockNum < 10)
				{
					sameBlocks.Add(new Vector2(i, j));
					
					for(int k=0; k<sameBlocks.Count; k++)
					{
						tk2dAnimatedSprite block = GetBlockBySameBlocks((Vector2)sameBlocks[k]);
						if(!groupBlocks.Contains(block))
						{
							int x = (int)((Vector2)sameBlocks[k]).x;
							int y = (int)((Vector2)sameBlocks[k]).y;
							if(y-1 > -1 && this.blocksNum[x][y-1] == blockNum && !sameBlocks.Contains(new Vector2(x, y-1)))
							{
								sameBlocks.Add(new Vector2(x, y-1));
							}
							if(x-1 > -1 && this.blocksNum[x-1][y] == blockNum && !sameBlocks.Contains(new Vector2(x-1, y)))
							{
								sameBlocks.Add(new Vector2(x-1, y));
							}
							if(y+1 < this.rowCount && this.blocksNum[x][y+1] == blockNum && !sameBlocks.Contains(new Vector2(x, y+1)))
							{
								sameBlocks.Add(new Vector2(x, y+1));
							}
							if(x+1 < this.rowCount && this.blocksNum[x+1][y] == blockNum && !sameBlocks.Contains(new Vector2(x+1, y)))
							{
								sameBlocks.Add(new Vector2(x+1, y));
							}
							groupBlocks.Add(block);
						}
					}
					
					if(sameBlocks.Count > 2)
					{
						sameCount += 1;
					}
				}
			}
		}
		
		return sameCount;
	}
	
	/// <summary>
	/// Re-applies each colored cell's frame and BlockMain.blockNum from blocksNum, so the sprites
	/// match the grid before a search.
	/// </summary>
	void BlockColorSynchronization()
	{
		for(int i=0; i<rowCount; i++)
		{
			for(int j=0; j<rowCount; j++)
			{
				int blockNum = blocksNum[i][j];
				
				if(blockNum != -1)
				{
					tk2dAnimatedSprite block = GetBlockBySameBlocks(new Vector2(i, j));
					if(blockNum < 10)
					{
						block.SetFrame(blockNum);
						block.blockMain.blockNum = blockNum;
						blocksNum[i][j] = blockNum;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns one random group (Vector2 row, column list) of three or more same-colored cells, or
	/// null when there is none. findType 1 drops groups holding a color item (used to place a
	/// bomb), 2 drops groups holding a bomb item (used to place a color item), 0 keeps every group.
	/// </summary>
	ArrayList GetOneSameBlockArray(int findType)
	{
		BlockColorSynchronization();
		
		ArrayList results = new ArrayList();
		ArrayList checkedTotalBlocks = new ArrayList();
		
		for(int i=0; i<rowCount; i++)
		{
			for(int j=0; j<rowCount; j++)
			{
				ArrayList sameBlocks = new ArrayList();
				int blockNum = this.blocksNum[i][j];
				if(blockNum != -1 && blockNum < 10)
				{
					sameBlocks.Add(new Vector2(i, j));
					
					for(int k=0; k<sameBlocks.Count; k++)
					{
						tk2dAnimatedSprite block = GetBlockBySameBlocks((Vector2)sameBlocks[k]);
						// checkedTotalBlocks spans the whole scan, so a cell reached from an
						// earlier start is not expanded again and each group is listed only once.
						if(!checkedTotalBlocks.Contains(block))
						{
							int x = (int)((Vector2)sameBlocks[k]).x;
							int y = (int)((Vector2)sameBlocks[k]).y;
							if(y-1 > -1 && this.blocksNum[x][y-1] == blockNum && !sameBlocks.Contains(new Vector2(x, y-1)))
							{
								
								sameBlocks.Add(new Vector2(x, y-1));
							}
							if(x-1 > -1 && this.blocksNum[x-1][y] == blockNum && !sameBlocks.Contains(new Vector2(x-1, y)))
							{
								sameBlocks.Add(new Vector2(x-1, y));
								
							}
							if(y+1 < this.rowCount && this.blocksNum[x][y+1] == blockNum && !sameBlocks.Contains(new Vector2(x, y+1)))
							{
								sameBlocks.Add(new Vector2(x, y+1));
								
							}
							if(x+1 < this.rowCount && this.blocksNum[x+1][y] == blockNum && !sameBlocks.Contains(new Vector2(x+1, y)))
							{
								sameBlocks.Add(new Vector2(x+1, y));
								
							}
							
							checkedTotalBlocks.Add(block);
						}
					}
					
					if(sameBlocks.Count > 2)
					{
						results.Add(sameBlocks);
					}
				}
			}
		}
		
		if(findType > 0)
		{
			ArrayList filteredResults = new ArrayList();
			for(int i=0; i<results.Count; i++)
			{
				bool hasItem = false;
				ArrayList blockInfo = (ArrayList)results[i];
				for(int j=0; j<blockInfo.Count; j++)
				{
					tk2dAnimatedSprite block = GetBlockBySameBlocks((Vector2)blockInfo[j]);
					if(findType == 1)
					{
						if(block != null && block.blockMain.isColorItem)
						{
							hasItem = true;
						}
					}
					else if(findType == 2)
					{
						if(block != null && block.blockMain.isBombItem)
						{
							hasItem = true;
						}
					}
				}
				
				if(!hasItem)
				{
					filteredResults.Add(blockInfo);
				}
			}
			
			if(filteredResults.Count == 0)
			{
				return null;
			}
			
			return (ArrayList)filteredResults[ Random.Range(0, filteredResults.Count) ];
		}
		else
		{
			if(results.Count == 0)
			{
				return null;
			}
			
			int randomIndex = Random.Range(0, results.Count);
			
			return (ArrayList)results[randomIndex];
		}
	}
	
	/// <summary>
	/// Handles a touched block. A fever item (10) fires the fireball cross; a random block item
	/// (11) takes the color it shows and clears itself plus every cell of one random color; any
	/// other cell flood-fills its group. Touches during a fireball are dropped.
	/// </summary>
	void FindSameBlock(tk2dAnimatedSprite block)
	{
		if(this.isFeverMode)
		{
			// Any touch in fever, even one during a fireball, counts as activity for the fever
			// idle timeout.
			this.feverModeTouchTime = Time.time;
		}
		
		if(this.isFireBallMode)
		{
			return;
		}
		
		this.isFirstTimeHintDealy = true;
		
		sameBlocks = new ArrayList();
		checkedBlocks = new ArrayList();
		
		// Splitting the name on '_' gives block, row, column; SetBlock, MoveBlock and
		// CreateNewBlock keep the name in step with the cell.
		string[] temp = block.name.Split("_"[0]);
		int x = int.Parse(temp[1]);
		int y = int.Parse(temp[2]);
		
		sameBlocks.Add(new Vector2(x, y));
		selectedBlockNum = this.blocksNum[x][y];
		
		// This path only removes; MoveBlock and CreateNewBlock run later from StartFireBallSideAni
		// when the fireball animation reaches its event.
		if(selectedBlockNum == 10)
		{
			ApplyFeverItemBomb();
			
			ResetHint();
			RemoveSameBlock();
		}
		else if(selectedBlockNum == 11)
		{
			selectedBlockNum = block.GetCurrentFrame();
			
			// A random item that carries a bonus advances the bonus step before it is cleared.
			if(block.blockMain.GetActiveBonus() >= 0)
			{
				UpdateBonusStep();
			}
			
			block.SetFrame(selectedBlockNum);
			block.blockMain.blockNum = selectedBlockNum;
			block.blockMain.HideBonus();
			this.blocksNum[x][y] = selectedBlockNum;
			
			ApplyRandomBlockItem();
			
			ResetHint();
			RemoveSameBlock();
			MoveBlock();
			CreateNewBlock();
		}
		else
		{
			CheckSameBlock();
			MoveBlock();
			CreateNewBlock();
		}
		
		// A color item found in the cleared group repaints a 4×4 area after the refill.
		if(isFindColorItem)
		{
			isFindColorItem = false;
			ApplyColorItem();
		}
	}
	
	
	private Sint bonusStepCount = 0;
	/// <summary>
	/// Advances the mission bonus: rolls a new mission color, restores the mission count and raises
	/// the score bonus 10% per step, so the third step gives 30% and a gauge of 0.3. From the tenth
	/// step missionBlockCount is 0, which RemoveSameBlock treats as no mission.
	/// </summary>
	void UpdateBonusStep()
	{
		missionBlockNum = GetBlockColor();
		this.missionBlock.SetFrame((int)this.missionBlockNum);
		
		bonusStepCount += 1;
		if(bonusStepCount > 9)
		{
			missionBlockCount = 0;
		}
		else if(isOn2xMissionItem)
		{
			this.missionBlockCount = 25;
		}
		else
		{
			this.missionBlockCount = 50;
		}
		
		missionBlockPlusScoreRatio = ((int)bonusStepCount * 10f);
		bonusGauage.sliderValue = missionBlockPlusScoreRatio / 100f;
		missionBonus.text = missionBlockPlusScoreRatio.ToString()+ "%";
		
		UpdateMissionBlock();
		
		SoundManager.instance.Play(this.blockComboSound[24]);
	}
	
	/// <summary>
	/// Clears the row and column through the touched fever item and starts the fireball animation;
	/// isFireBallMode drops further touches until FireBallMoveBlock. In cat mode the touched cell
	/// becomes a random block item (11) and stays out of the clear.
	/// </summary>
	void ApplyFeverItemBomb()
	{
		SoundManager.instance.Play(this.blockComboSound[15]);
		
		isFireBallMode = true;
		
		int x = (int)((Vector2)sameBlocks[0]).x;
		int y = (int)((Vector2)sameBlocks[0]).y;
		
		tk2dAnimatedSprite block = blocks[x][y];
		
		
		
		if(IsCatMode())
		{
			sameBlocks.RemoveAt(0);
			
			block.Play("random");
			this.blocksNum[x][y] = 11;
		}
		
		// Moves the item sprite 100 back in z, undoing the −100 that CreateFeverItem applied.
		block.transform.position = new Vector3(block.transform.position.x, block.transform.position.y, block.transform.position.z + 100f);
		
		
		// Row x adds cells (x, 0..6) and column y adds (0..6, y); Contains keeps the crossing cell
		// from being added twice, so the cross holds 13 cells before filtering.
		for(int i=0; i<rowCount; i++)
		{
			if(!sameBlocks.Contains(new Vector2(x, i)))
			{
				sameBlocks.Add(new Vector2(x, i));
			}
			if(!sameBlocks.Contains(new Vector2(i, y)))
			{
				sameBlocks.Add(new Vector2(i, y));
			}
		}
		
		// The top fireball is placed over the column at x = 90 × (column + 1), for example 270 for
		// column 2.
		fireBall.transform.position = new Vector3(blockSize * (y+1), fireBall.transform.position.y, fireBall.transform.position.z);
		fireBall.active = true;
		fireBallTopAni.gameObject.active = true;
		fireBallTopAni.animationCompleteDelegate = FireBallTopAniComplete;
		fireBallTopAni.animationEventDelegate = StartFireBallSideAni;
		fireBallTopAni.Play("fireBall");
		
		// Cells holding items (value 10 or above, bomb or color) are dropped so they survive. Cat
		// mode filters from index 0 because the touched cell was already removed; otherwise the
		// scan starts at 1 so the touched fever item stays in the list and is cleared.
		if(IsCatMode())
		{
			for(int i=0; i<sameBlocks.Count; i++)
			{
				x = (int)((Vector2)sameBlocks[i]).x;
				y = (int)((Vector2)sameBlocks[i]).y;
				
				tk2dAnimatedSprite b = GetBlockBySameBlocks((Vector2)sameBlocks[i]);
				if(this.blocksNum[x][y] >= 10 || b.blockMain.isBombItem || b.blockMain.isColorItem)
				{
					sameBlocks.Remove(sameBlocks[i]);
					i--;
				}
			}
		}
		
		else
		{
			for(int i=1; i<sameBlocks.Count; i++)
			{
				x = (int)((Vector2)sameBlocks[i]).x;
				y = (int)((Vector2)sameBlocks[i]).y;
				
				tk2dAnimatedSprite b = GetBlockBySameBlocks((Vector2)sameBlocks[i]);
				if(this.blocksNum[x][y] >= 10 || b.blockMain.isBombItem || b.blockMain.isColorItem)
				{
					sameBlocks.Remove(sameBlocks[i]);
					i--;
				}
			}
		}
		
		// The blast counts as a chained clear: comboTime is set 3.2 s ahead, and in fever the idle
		// timer is extended by the same amount.
		comboTime = Time.time + comboDelayTime;
		
		if(isFeverMode)
		{
			this.feverModeTouchTime = Time.time + comboDelayTime;
		}
	}
	
	/// <summary>
	/// Adds every cell holding one random color to sameBlocks behind the touched cell. Bomb or
	/// color items in that set are taken off their blocks and set for the 0.3 s quick regen.
	/// </summary>
	void ApplyRandomBlockItem()
	{
		isUseRandomBlockItem = true;
		SoundManager.instance.Play(this.blockComboSound[16]);
		
		int x = (int)((Vector2)sameBlocks[0]).x;
		int y = (int)((Vector2)sameBlocks[0]).y;
		
		// With the four-color item GetBlockColor never returns 1, so the chosen color is always
		// one present on the board.
		int randomNum = GetBlockColor();
		for(int i=0; i<rowCount; i++)
		{
			for(int j=0; j<rowCount; j++)
			{
				if(this.blocksNum[i][j] == randomNum)
				{
					if(x == i && y == j)
					{
						continue;
					}
					
					sameBlocks.Add(new Vector2(i, j));
				}
			}
		}
		
		// Index 0 is the touched item itself, so the filtering starts at 1.
		for(int i=1; i<sameBlocks.Count; i++)
		{
			x = (int)((Vector2)sameBlocks[i]).x;
			y = (int)((Vector2)sameBlocks[i]).y;
			
			if(this.blocksNum[x][y] >= 10)
			{
				sameBlocks.Remove(sameBlocks[i]);
				i--;
			}
			
			tk2dAnimatedSprite b = GetBlockBySameBlocks((Vector2)sameBlocks[i]);
			if(b.blockMain.isBombItem)
			{
				b.blockMain.isBombItem = false;
				b.blockMain.bombItem.gameObject.active = false;
				bombItemMissTime = bombItemFullRegenDelay - bombItemRegenDelay;
				bombItemUseTime = Time.time;
				isSetBombItem = false;
			}
			else if(b.blockMain.isColorItem)
			{
				b.blockMain.isColorItem = false;
				b.blockMain.colorItem.gameObject.active = false;
				colorItemMissTime = colorItemFullRegenDelay - colorItemRegenDelay;
				colorItemUseTime = Time.time;
				isSetColorItem = false;
			}
		}
	}
	
	/// <summary>
	/// Runs on the top fireball's animation event: sends a side fireball along the row, then starts
	/// the drop and refill. Columns 0 to 2 use the left sprite and 4 to 6 the right; the middle
	/// column 3 picks a side at random. The height is 90 × (7 − row + 1) − 10, for example 530 for
	/// row 2.
	/// </summary>
	void StartFireBallSideAni(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
	{
		int x = (int)((Vector2)sameBlocks[0]).x;
		int y = (int)((Vector2)sameBlocks[0]).y;
		
		if(y == 3)
		{
			if(Random.Range(0,2)== 0)
			{
				y = 0;
			}
			else
			{
				y = 4;
			}
		}
		

		
		if(y < 3)
		{
			fireBallLeftAni.transform.position = new Vector3(fireBallLeftAni.transform.position.x, blockSize * (rowCount - x + 1) - 10, fireBallLeftAni.transform.position.z);
			fireBallLeftAni.gameObject.active = true;
			fireBallLeftAni.animationCompleteDelegate = FireBallAniComplete;
			fireBallLeftAni.Play("fireBall");
		}
		
		if(y > 3)
		{
			fireBallRightAni.transform.position = new Vector3(fireBallRightAni.transform.position.x, blockSize * (rowCount - x + 1) - 10, fireBallRightAni.transform.position.z);
			fireBallRightAni.gameObject.active = true;
			fireBallRightAni.animationCompleteDelegate = FireBallAniComplete;
			fireBallRightAni.Play("fireBall");
		}
		
		FireBallMoveBlock();
	}
	
	/// <summary>
	/// Ends fireball mode and fills the cleared cross.
	/// </summary>
	void FireBallMoveBlock()
	{
		isFireBallMode = false;
		
		fireBall.SetActiveRecursively(false);
		
		MoveBlock();
		CreateNewBlock();
	}
	
	void FireBallTopAniComplete(tk2dAnimatedSprite sprite, int clipId)
	{
		this.fireBallTopAni.gameObject.active = false;
	}
	
	void FireBallAniComplete(tk2dAnimatedSprite sprite, int clipId)
	{
		this.fireBallLeftAni.gameObject.active = false;
		this.fireBallRightAni.gameObject.active = false;
	}
	
	/// <summary>
	/// When fewer than three groups remain, makes one by painting three side-by-side cells in a row
	/// one color. The first 20 tries pick row 2 to 5 and start column 0 to 4 at random. A try fails
	/// if any of the three cells is empty, holds an item or passes CheckHasSameBlock; after more
	/// than 54 failures the counter resets and the board is left as it is.
	/// </summary>
	void CheckNoSameBlock()
	{
		if(isShowHint)
		{
			return;
		}
		
		if(CountSameBlock() < 3)
		{
			int startY = UnityEngine.Random.Range(rowCount-5, rowCount-1);
			int startX = GetBlockColor();
			int blockNum = GetBlockColor();
			
			int blankCount = 0;
			
			// After 20 failed tries, the start steps through cells in order: try 27 gives (27 −
			// 20) / 5 = row 1 and (27 − 20) % 5 = column 2.
			if(this.checkNoSameBlockCreateCallCount > 20)
			{
				startY = (int)Mathf.Floor((this.checkNoSameBlockCreateCallCount - 20) / (rowCount - 2));
				startX = (this.checkNoSameBlockCreateCallCount - 20) % (rowCount - 2);
			}
			
			for(int i=startX; i<startX+3; i++)
			{
				if(CheckHasSameBlock(startY, i))
				{
					blankCount = 0;
					break;
				}
				
				tk2dAnimatedSprite anyBlock = blocks[startY][i];
				if(this.blocksNum[startY][i] < 10 && !anyBlock.blockMain.isColorItem && !anyBlock.blockMain.isBombItem)
				{
					blankCount += 1;
				}
			}
			
			if(blankCount == 3)
			{
				for(int i=startX; i<startX+3; i++)
				{
					tk2dAnimatedSprite temp = blocks[startY][i];
	
					temp.SetFrame(blockNum);
					temp.blockMain.blockNum = blockNum;
					this.blocksNum[startY][i] = blockNum;
				}
				
				this.checkNoSameBlockCreateCallCount = 0;
			}
			else
			{
				this.checkNoSameBlockCreateCallCount += 1;
				
				if(this.checkNoSameBlockCreateCallCount > 54)
				{
					this.checkNoSameBlockCreateCallCount = 0;
					RefreshBlock();
					
					return;
				}
				
				// Each failed try recurses, and every level ends with RefreshBlock, so frames are
				// re-applied once per try.
				CheckNoSameBlock();
			}
		}
		
		RefreshBlock();
	}
	
	/// <summary>
	/// Takes (row, column). An empty cell returns true. Otherwise, for each matching neighbor it
	/// counts one, plus the next cell in the same direction and the two cells beside that neighbor;
	/// two or more in any single direction returns true, for example when both cells to the left
	/// match.
	/// </summary>
	bool CheckHasSameBlock(int y, int x)
	{
		int blockNum = this.blocksNum[y][x];
		if(blockNum == -1)
		{
			return true;
		}
		
		int count = 0;
		if(x-1 > -1 && this.blocksNum[y][x-1] == blockNum)
		{
			count += 1;
			if(x-2 > -1 && this.blocksNum[y][x-2] == blockNum)
			{
				count += 1;
			}
			if(y > 0 && x > 0 && this.blocksNum[y-1][x-1] == blockNum)
			{
				count += 1;
			}
			if(y + 1 < this.rowCount && x > 0 && this.blocksNum[y+1][x-1] == blockNum)
			{
				count += 1;
			}
		}
		if(count > 1)
		{
			return true;
		}
		
		count = 0;
		if(y-1 > -1 && this.blocksNum[y-1][x] == blockNum)
		{
			count += 1;
			if(y-2 > -1 && this.blocksNum[y-2][x] == blockNum)
			{
				count += 1;
			}
			if(y > 0 && x > 0 && this.blocksNum[y-1][x-1] == blockNum)
			{
				count += 1;
			}
			if(y > 0 && x + 1 < this.rowCount && this.blocksNum[y-1][x+1] == blockNum)
			{
				count += 1;
			}
		}
		if(count > 1)
		{
			return true;
		}
		
		count = 0;
		if(x+1 < this.rowCount && this.blocksNum[y][x+1] == blockNum)
		{
			count += 1;
			if(x+2 < this.rowCount && this.blocksNum[y][x+2] == blockNum)
			{
				count += 1;
			}
			if(y > 0 && y+1 < this.rowCount && x + 1 < this.rowCount && this.blocksNum[y-1][x+1] == blockNum)
			{
				count += 1;
			}
			if(y + 1 < this.rowCount && x +1  < this.rowCount && this.blocksNum[y+1][x+1] == blockNum)
			{
				count += 1;
			}
		}
		if(count > 1)
		{
			return true;
		}
		
		count = 0;
		if(y+1 < this.rowCount && this.blocksNum[y+1][x] == blockNum)
		{
			count += 1;
			if(y+2 < this.rowCount && this.blocksNum[y+2][x] == blockNum)
			{
				count += 1;
			}
			if(y+1 < this.rowCount && x > 0 && this.blocksNum[y+1][x-1] == blockNum)
			{
				count += 1;
			}
			if(y+1 < this.rowCount && x+1 < this.rowCount && this.blocksNum[y+1][x+1] == blockNum)
			{
				count += 1;
			}
		}
		if(count > 1)
		{
			return true;
		}
		

		
		return false;
	}
	
	/// <summary>
	/// Flood-fills from the touched cell over four-way neighbors of the same value, noting bomb and
	/// color items; finding one restarts that item's timer from now. In fever or with a bomb in the
	/// group, a group of three or more then takes in every neighbor of its cells, one ring wider,
	/// and item cells (10 and above, except 12) are dropped.
	/// </summary>
	void CheckSameBlock()
	{
		this.isFindColorItem = false;
		
		for(int i=0; i<sameBlocks.Count; i++)
		{
			tk2dAnimatedSprite block = GetBlockBySameBlocks((Vector2)sameBlocks[i]);
			if(!checkedBlocks.Contains(block))
			{
				int x = (int)((Vector2)sameBlocks[i]).x;
				int y = (int)((Vector2)sameBlocks[i]).y;
				if(y-1 > -1 && blocksNum[x][y-1] == selectedBlockNum && !sameBlocks.Contains(new Vector2(x, y-1)))
				{
					sameBlocks.Add(new Vector2(x, y-1));
				}
				if(x-1 > -1 && blocksNum[x-1][y] == selectedBlockNum && !sameBlocks.Contains(new Vector2(x-1, y)))
				{
					sameBlocks.Add(new Vector2(x-1, y));
				}
				if(y+1 < this.rowCount && blocksNum[x][y+1] == selectedBlockNum && !sameBlocks.Contains(new Vector2(x, y+1)))
				{
					sameBlocks.Add(new Vector2(x, y+1));
				}
				if(x+1 < this.rowCount && blocksNum[x+1][y] == selectedBlockNum && !sameBlocks.Contains(new Vector2(x+1, y)))
				{
					sameBlocks.Add(new Vector2(x+1, y));
				}
				
				if(block.blockMain.isBombItem)
				{
					this.isFindBombItem = true;
					this.isSetBombItem = false;
					this.isCanSetBombItem = true;
					this.bombItemUseTime = Time.time;
				}
				if(block.blockMain.isColorItem)
				{
					this.isFindColorItem = true;
					this.isSetColorItem = false;
					this.isCanSetColorItem = true;
					this.colorItemUseTime = Time.time;
				}
				
				checkedBlocks.Add(block);
			}
		}
		
		if(this.isFeverMode || this.isFindBombItem)
		{
			if(sameBlocks.Count >= this.minSameBlockCount)
			{
				checkedBlocks = new ArrayList();
				for(int i=0; i<sameBlocks.Count; i++)
				{
					int x = (int)((Vector2)sameBlocks[i]).x;
					int y = (int)((Vector2)sameBlocks[i]).y;
					
					if(y-1 > -1 && !checkedBlocks.Contains(new Vector2(x, y-1)))
					{
						checkedBlocks.Add(new Vector2(x, y-1));
					}
					if(x-1 > -1 && !checkedBlocks.Contains(new Vector2(x-1, y)))
					{
						checkedBlocks.Add(new Vector2(x-1, y));
					}
					if(y+1 < this.rowCount && !checkedBlocks.Contains(new Vector2(x, y+1)))
					{
						checkedBlocks.Add(new Vector2(x, y+1));
					}
					if(x+1 < this.rowCount && !checkedBlocks.Contains(new Vector2(x+1, y)))
					{
						checkedBlocks.Add(new Vector2(x+1, y));
					}
				}
				
				for(int i=0; i<checkedBlocks.Count; i++)
				{
					if(!sameBlocks.Contains(checkedBlocks[i]))
					{
						sameBlocks.Add(checkedBlocks[i]);
					}
				}
				
				for(int i=0; i<sameBlocks.Count; i++)
				{
					int x = (int)((Vector2)sameBlocks[i]).x;
					int y = (int)((Vector2)sameBlocks[i]).y;
					
					if(this.blocksNum[x][y] >= 10 && this.blocksNum[x][y] != 12)
					{
						sameBlocks.Remove(sameBlocks[i]);
						i--;
					}
				}
			}
		}
		
		RemoveSameBlock();
	}
	
	/// <summary>
	/// Repaints a 4×4 square whose top-left is row 1 or 2 and column 1 or 2 with one random color,
	/// so it covers rows 1–4 or 2–5. Empty and special cells are left alone, and a bomb item in the
	/// square is removed instead of repainted. Items are re-checked afterward since the new colors
	/// change the groups.
	/// </summary>
	void ApplyColorItem()
	{
		int blockNum = GetBlockColor();
		int startX = UnityEngine.Random.Range(1, 3);
		int startY = UnityEngine.Random.Range(1, 3);
		
		ArrayList changeBlocks = new ArrayList();
		
		for(int i=startX; i<startX + 4; i++)
		{
			for(int j=startY; j<startY + 4; j++)
			{
				changeBlocks.Add(new Vector2(i, j));
			}
		}
		
		for(int i=0; i<changeBlocks.Count; i++)
		{
			tk2dAnimatedSprite b = GetBlockBySameBlocks((Vector2)changeBlocks[i]);
			int x = (int)((Vector2)changeBlocks[i]).x;
			int y = (int)((Vector2)changeBlocks[i]).y;
			
			
			if(this.blocksNum[x][y] < 10 && this.blocksNum[x][y] != -1)
			{
				if(b.blockMain.isBombItem)
				{
					b.blockMain.isBombItem = false;
					b.blockMain.bombItem.gameObject.active = false;
					bombItemUseTime = Time.time;
					isSetBombItem = false;
					isCanSetColorItem = true;
				}
				else
				{
					this.blocksNum[x][y] = blockNum;
					b.SetFrame(blockNum);
					b.blockMain.blockNum = blockNum;
				}
			}
		}
		
		CheckBombColorItemReposition();
		ResetHint();
	}
	
	private Sfloat feverGaugeValue = 0f;
	private string moveType = "linear";
	/// <summary>
	/// Clears and scores the cells in sameBlocks. A set of three or more, or a random-item set, is
	/// cleared: effect played, sprite moved 2000 left into blockPool and cell set to −1. Smaller
	/// sets are a miss: each block is disabled and the fever gauge drops 0.15 per block.
	/// </summary>
	void RemoveSameBlock()
	{
		// Each score constant grows by the bonus percent, rounded: at 20%, 135 becomes 162, 45
		// becomes 54, 10 becomes 12 and 425 becomes 510.
		float bonusScoreRatio = missionBlockPlusScoreRatio / 100f;
		
		int baseScore = 135;
		baseScore += (int)Mathf.Round(baseScore * bonusScoreRatio);
		
		int addNormalScore = 45;
		addNormalScore += (int)Mathf.Round(addNormalScore * bonusScoreRatio);
		
		int changeScoreValue = 10;
		changeScoreValue += (int)Mathf.Round(changeScoreValue * bonusScoreRatio);
		
		int feverModeScore = 425;
		feverModeScore += (int)Mathf.Round(feverModeScore * bonusScoreRatio);
		
		int fireBallModeScore = 630;
		fireBallModeScore += (int)Mathf.Round(fireBallModeScore * bonusScoreRatio);
		
		int bombItemScore = 1000;
		bombItemScore += (int)Mathf.Round(bombItemScore * bonusScoreRatio);
		
		int missionBlockClearCount = 0;
		
		if(sameBlocks.Count >= this.minBlockCountCandySound)
		{
			SoundManager.instance.Play(this.voiceSound[0]);
		}
		else if(sameBlocks.Count > 15)
		{
			SoundManager.instance.Play(this.voiceSound[ Random.Range(7, 9) ]);
		}
		
		this.isFindSameBlock = false;
		for(int i=0; i<sameBlocks.Count; i++)
		{
			int x = (int)((Vector2)sameBlocks[i]).x;
			int y = (int)((Vector2)sameBlocks[i]).y;
			
			tk2dAnimatedSprite e = blockEffects[x][y];
			tk2dAnimatedSprite b = blocks[x][y];
			
			if(sameBlocks.Count >= this.minSameBlockCount || isUseRandomBlockItem)
			{
				e.scale = new Vector3(2f, 2f, 1f);
				e.animationCompleteDelegate = BlockEffectComplete;
				
				e.gameObject.renderer.enabled = true;
				
				if(isFindBombItem)
				{
					b.blockMain.bombItem.gameObject.active = false;
					b.blockMain.isBombItem = false;
					e.Play("bombEffect");
					e.Stop();
					e.SetFrame(0);
					e.Play("bombEffect");
					
					SoundManager.instance.Play(this.blockComboSound[21]);
					ShakeBoard();
					PuchBoard();
				}
				else if(isFindColorItem)
				{
					b.blockMain.colorItem.gameObject.active = false;
					b.blockMain.isColorItem = false;
					
					SoundManager.instance.Play(this.blockComboSound[22]);
					
					e.Play("effect");
			
					e.Stop();
					e.SetFrame(0);
					e.Play("effect");
				}
				else
				{
					e.Play("effect");
					e.Stop();
					e.SetFrame(0);
					e.Play("effect");
				}
				
				this.isFindSameBlock = true;
				
				// Mission blocks are counted here, before the cell is set to −1 below.
				if(this.blocksNum[x][y] == this.missionBlockNum && this.missionBlockCount > 0)
				{
					missionBlockClearCount++;
				}
				
				blockPool.Add(b);
				this.blocksNum[x][y] = -1;
				this.blocks[x][y] = null;
				b.transform.position = new Vector3(b.transform.position.x - 2000f, b.transform.position.y, b.transform.position.z);
				
				
			}
			else
			{
				b.blockMain.SetDisable();
				
				UpdateFeverGauge(-feverGaugeMissBlockMinusRatio);
			}
		}
		
		// A real clear resets the hint wait and the combo-fail count; a miss adds to
		// totalMissCount (which lowers the coins in SendScore) and to the fever or combo miss
		// count.
		if(isFindSameBlock)
		{
			this.userTouchTime = Time.time;
			missCountForComboFail = 0;
			ResetHint();
			
			CheckCombo();
		}
		else
		{
			totalMissCount += 1;
			
			if(isFeverMode)
			{
				feverModeMissCount += 1;
				if(feverModeMissCount > feverModeMaxMissCount)
				{
					ResetFeverMode();
				}
			}
			else
			{
				missCountForComboFail += 1;
				if(missCountForComboFail >= missCountForComboFailMax)
				{
					comboCount = 0;
					missCountForComboFail = 0;
				}
			}
		}
		
		if(sameBlocks.Count > 1 || isUseRandomBlockItem)
		{
			if(missionBlockCount > 0)
			{
				missionBlockCount -= missionBlockClearCount;
				if(missionBlockCount <= 0)
				{
					SoundManager.instance.Play(this.blockComboSound[23]);
					CreateRandomBlockItem(true);
				}
				else
				{
					UpdateMissionBlock();
				}
			}
			
			if(sameBlocks.Count > 2 && !isFeverMode)
			{
				// Outside fever each cleared cell adds 0.02 to the fever gauge, so 5 cells add
				// 0.1.
				UpdateFeverGauge(sameBlocks.Count * (float)feverGaugeBlockRatio);
			}
			
			if(isFindBombItem)
			{
				isFindBombItem = false;
				UpdateScore(bombItemScore * sameBlocks.Count);
			}
			else if(isFireBallMode)
			{
				UpdateScore(fireBallModeScore * sameBlocks.Count);
			}
			else if(isFeverMode)
			{
				UpdateScore(feverModeScore * sameBlocks.Count);
			}
			else
			{
				// At 0% bonus, up to 10 cells score (135 + (n − 3) × 45) × n: 5 cells give 1125
				// and 10 give 4500; more than 10 give 45 × n × 10, so 12 cells give 5400. The
				// cut-off is changeScoreValue, which the bonus raises too. Fever pays 425 per
				// cell, a fireball 630 and a bomb 1000.
				if(sameBlocks.Count <= changeScoreValue && sameBlocks.Count >= this.minSameBlockCount)
				{
					UpdateScore(( baseScore + (sameBlocks.Count - 3) * addNormalScore) * sameBlocks.Count);
				}
				else if(sameBlocks.Count >= this.minSameBlockCount)
				{
					UpdateScore(addNormalScore*sameBlocks.Count*changeScoreValue);
				}

				// Outside fever, a clear of 8 or more cells places a random block item unless the
				// clear itself came from one.
				if(sameBlocks.Count >= minCreateRandomBlockItemCount)
				{
					if(!isUseRandomBlockItem)
					{
						CreateRandomBlockItem(false);
					}
				}
			}
		}
		
		isUseRandomBlockItem = false;
	}
	
	/// <summary>
	/// Re-checks placed bomb and color items after the board changes. Item outlines and bomb icons
	/// are hidden first, then each item's group is flood-filled again: under three cells the item
	/// is removed and set for the 0.3 s quick regen, otherwise its icon and outline return. It
	/// reuses sameBlocks, checkedBlocks and selectedBlockNum, so afterward they describe the last
	/// item group checked.
	/// </summary>
	void CheckBombColorItemReposition()
	{
		if(!isOnBombItem && !isOnColorItem)
		{
			return;
		}
		
		for(int i=0; i<rowCount; i++)
		{
			for(int j=0; j<rowCount; j++)
			{
				tk2dAnimatedSprite e = blockEffects[i][j];
				if(e.clipId == 2)
				{
					e.gameObject.renderer.enabled = false;
					
					tk2dAnimatedSprite target = GetBlockBySameBlocks(new Vector2(i, j));
					if(target != null)
					{
						target.blockMain.bombItem.gameObject.active = false;
					}
				}
			}
		}
		
		for(int i=0; i < rowCount; i++)
		{
			for(int j=0; j < rowCount; j++)
			{
				if(blocks[i][j] != null)
				{
					tk2dAnimatedSprite b = blocks[i][j];
					if(b.blockMain.isBombItem || b.blockMain.isColorItem)
					{
						sameBlocks = new ArrayList();
						checkedBlocks = new ArrayList();
						
						sameBlocks.Add(new Vector2(i, j));
						selectedBlockNum = this.blocksNum[i][j];
						
						int x, y;
						for(int k=0; k<sameBlocks.Count; k++)
						{
							tk2dAnimatedSprite block = GetBlockBySameBlocks((Vector2)sameBlocks[k]);
							if(!checkedBlocks.Contains(block))
							{
								x = (int)((Vector2)sameBlocks[k]).x;
								y = (int)((Vector2)sameBlocks[k]).y;
								if(y-1 > -1 && blocksNum[x][y-1] == selectedBlockNum && !sameBlocks.Contains(new Vector2(x, y-1)))
								{
									sameBlocks.Add(new Vector2(x, y-1));
								}
								if(x-1 > -1 && blocksNum[x-1][y] == selectedBlockNum && !sameBlocks.Contains(new Vector2(x-1, y)))
								{
									sameBlocks.Add(new Vector2(x-1, y));
								}
								if(y+1 < rowCount && blocksNum[x][y+1] == selectedBlockNum && !sameBlocks.Contains(new Vector2(x, y+1)))
								{
									sameBlocks.Add(new Vector2(x, y+1));
								}
								if(x+1 < rowCount && blocksNum[x+1][y] == selectedBlockNum && !sameBlocks.Contains(new Vector2(x+1, y)))
								{
									sameBlocks.Add(new Vector2(x+1, y));
								}
								checkedBlocks.Add(block);
							}
						}
						
						for(int k=0; k<sameBlocks.Count; k++)
						{
							x = (int)((Vector2)sameBlocks[k]).x;
							y = (int)((Vector2)sameBlocks[k]).y;
							b = GetBlockBySameBlocks(new Vector2(x, y));
							tk2dAnimatedSprite e = blockEffects[x][y];
							if(sameBlocks.Count < 3)
							{
								e.gameObject.renderer.enabled = false;
								
								if(b.blockMain.isBombItem)
								{
									b.blockMain.isBombItem = false;
									b.blockMain.bombItem.gameObject.active = false;
									bombItemMissTime = bombItemFullRegenDelay - bombItemRegenDelay;
									bombItemUseTime = Time.time;
									isSetBombItem = false;
								}
								else if(b.blockMain.isColorItem)
								{
									b.blockMain.isColorItem = false;
									b.blockMain.colorItem.gameObject.active = false;
									colorItemMissTime = colorItemFullRegenDelay - colorItemRegenDelay;
									colorItemUseTime = Time.time;
									isSetColorItem = false;
								}
							}
							else
							{
								if(b.blockMain.isBombItem)
								{
									b.blockMain.bombItem.gameObject.active = true;
								}
								if(b.blockMain.isColorItem)
								{
									b.blockMain.colorItem.gameObject.active = true;
								}
							
								e.gameObject.renderer.enabled = true;
								e.scale = new Vector3(1f, 1f, 1f);
								e.Play("bombItem");
								e.Stop();
								e.SetFrame(0);
								e.Play("bombItem");
							}
						}
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Runs after each real clear. A clear more than comboDelayTime (3.2 s) after comboTime resets
	/// comboCount first; the combo then rises by one up to 11, and reaching 8 outside fever starts
	/// fever. The sound index is the combo before the rise, so blockComboSound 0 to 11 are used.
	/// </summary>
	void CheckCombo()
	{
		// The decay timer restarts only when more than 0.5 s has passed since the previous clear,
		// so clears chained faster than that leave the 1 s decay running.
		if(Time.time - this.feverGaugeMinusTime > this.feverGaugeDelayComboTimer)
		{
			this.feverGaugeLastComboTimer = Time.time;
		}
		
		this.feverGaugeDelayComboTimer = Time.time;
			
		if(Time.time - this.comboDelayTime > comboTime)
		{
			comboCount = 0;
		}
		
		if(isFeverMode)
		{
			feverModeComboCount += 1;
			if(isFireBallMode)
			{
				SoundManager.instance.Play(this.blockComboSound[16]);
			}
			else
			{
				ShakeBoard();
				SoundManager.instance.Play(this.blockComboSound[14]);
			}
		}
		else
		{
			if(isFireBallMode)
			{
				SoundManager.instance.Play(this.blockComboSound[16]);
			}
			
			SoundManager.instance.Play(this.blockComboSound[comboCount]);
		}
			
		int maxComboCount = 11;
		if(comboCount < maxComboCount && !this.isStartLastBonus)
		{
			comboCount += 1;
		}
			
		if(!isFireBallMode)
		{
			comboTime = Time.time;
		}
		
		int feverModeCount = 8;
		if(comboCount == feverModeCount && !isFeverMode)
		{
			SetFeverMode();
		}
		
		if(isFeverMode)
		{
			UpdateFeverGauge(sameBlocks.Count * (float)feverGaugeFeverBlockRatio);
		}
		else if(comboCount < 9)
		{
			// Outside fever, each combo adds (combo − 1) × 0.02 × 0.01 to the gauge: combo 5 adds
			// 0.0008.
			UpdateFeverGauge((comboCount-1) * (float)feverGaugeComboBonus*0.01f);
		}
	}
	
	/// <summary>
	/// Fever gauge tuning as fractions of a full gauge: +0.02 per cleared cell, 0.02 combo bonus
	/// scaled by 0.01, a 0.5 s chaining window, −0.04 per idle second, −0.15 per missed block and
	/// +0.008 per cell cleared in fever.
	/// </summary>
	private Sfloat feverGaugeBlockRatio = 0.02f;
	private Sfloat feverGaugeComboBonus = 0.02f;
	private Sfloat feverGaugeMinusTime = 0.5f;
	private Sfloat feverGaugeMinusTimeRatio = 0.04f;
	private Sfloat feverGaugeMissBlockMinusRatio = 0.15f;
	private Sfloat feverGaugeFeverBlockRatio = 0.008f;
	
	/// <summary>
	/// Drains the fever gauge by 0.04 once per second without a fresh clear; in fever mode it also
	/// ends fever after 10 s or when the player stops touching.
	/// </summary>
	void CheckFeverModeTimer()
	{
		if(Time.time - 1 > this.feverGaugeLastComboTimer)
		{
			this.feverGaugeLastComboTimer = Time.time;
			UpdateFeverGauge(-this.feverGaugeMinusTimeRatio);
		}
		
		if(!isFeverMode)
		{
			return;
		}
		
		if(Time.time - this.feverModeTime > this.feverModeStartTime)
		{
			ResetFeverMode();
		}
		
		if((int)this.feverModeComboCount > this.feverModeComboPlusTimeMaxCount)
		{
			this.feverModeComboCount = this.feverModeComboPlusTimeMaxCount;
		}
		
		// Fever ends once Time.time passes feverModeTouchTime + 1.5 − 0.1 × feverModeComboCount:
		// right after SetFeverMode that is 2.5 + 1.5 = 4 s, and with four fever combos it is 1.1 s
		// after the last touch.
		if(Time.time - this.feverModeDontTouchResetTime + (int)this.feverModeComboCount * this.feverModeComboPlusTime > this.feverModeTouchTime)
		{
			ResetFeverMode();
		}
	}
	
	/// <summary>
	/// Only in play: gives a 2.5 s head start on the idle timeout, loops the fever sound and shows
	/// the side fire.
	/// </summary>
	void SetFeverMode()
	{
		if(!this.isOnGame)
		{
			return;
		}
		
		this.feverModeTouchTime = Time.time + this.feverModeMinTime;
		this.feverModeStartTime = Time.time;
		isFeverMode = true;
		
		SoundManager.instance.Play(this.blockComboSound[17], true);
		sideFire.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Ends fever and clears the combo counts; it also switches the hint item off and hides the
	/// finger until CheckUseItem next runs.
	/// </summary>
	void ResetFeverMode()
	{
		SoundManager.instance.Stop(this.blockComboSound[17]);
		
		this.isFeverMode = false;
		sideFire.SetActiveRecursively(false);
		
		this.comboCount = 0;
		this.feverModeComboCount = 0;
		this.feverModeMissCount = 0;
		
		this.isOnHintItem = false;
		
		this.hintFinger.gameObject.SetActiveRecursively(false);
	}
	
	private Sint minSameBlockCount = 3;
	
	/// <summary>
	/// Hides an overlay once its clear effect finishes playing.
	/// </summary>
	void BlockEffectComplete(tk2dAnimatedSprite sprite, int clipId)
	{
		sprite.gameObject.renderer.enabled = false;

	}
	
	/// <summary>
	/// Runs after a clear and before CreateNewBlock; after both passes every empty cell is at the
	/// top of its column, where CreateNewBlock fills it.
	/// </summary>
	void MoveBlock()
	{
		float delay = 0.08f;
		for(int i=0; i<rowCount; i++)
		{
			int blankCount = 0;
			for(int j=rowCount-1; j>-1; j--)
			{
				// The first pass only starts each block's fall to its new height, reading
				// positions before the arrays are shifted. blankCount counts the empty cells
				// below a block in its column; row 0 is the top.
				if(this.blocksNum[j][i] == -1)
				{
					blankCount += 1;
					continue;
				}
				else if(blankCount > 0)
				{
					tk2dAnimatedSprite temp = blocks[j][i];
					// A block in row 2 with two empty cells below it falls to row 4, y = 736 − 90
					// × 4 = 376.
					float y = startPositionY - blockSize * (j + blankCount);
					
					temp.blockMain.StartMove(y, delay);
				}
			}
		}
		
		// Walking each column bottom-up, each block shifts down in the arrays by the empty cells
		// counted so far and is renamed to its new row; the top blankTempCount cells are then
		// emptied.
		for(int i=0; i<rowCount; i++)
		{
			int blankTempCount = 0;
			for(int j=rowCount -1; j>-1; j--)
			{
				if(this.blocksNum[j][i] == -1)
				{
					blankTempCount += 1;
				}
				else
				{
					tk2dAnimatedSprite temp = blocks[j][i];
					temp.name = "block_" + (j+blankTempCount) + "_" + i;
					this.blocksNum[j + blankTempCount][i] = this.blocksNum[j][i];
					this.blocks[j + blankTempCount][i] = blocks[j][i];
				}
			}
			
			for(int j=0; j<blankTempCount; j++)
			{
				this.blocksNum[j][i] = -1;
				this.blocks[j][i] = null;
			}
		}
	}
	
	/// <summary>
	/// Fills every empty cell from blockPool and drops each new block from blockDropY above its
	/// slot. Every cell set to −1 in RemoveSameBlock put its sprite in the pool, so the pool holds
	/// one sprite per empty cell.
	/// </summary>
	void CreateNewBlock()
	{
		float delay = 0.04f;
		float duration = 0.12f;
		
		bool isCreate = false;
		bool isFeverModeNextCreate = false;
		
		int createBlockNum = GetBlockColor();
		
		// In fever, with fewer than 25 cells just cleared and no fireball, a 12% roll can make
		// this whole refill one color; it applies only when feverModeSameBlockCreateCount is 1,
		// the first fever refill since the count was last reset.
		if(this.isFeverMode && !this.isFireBallMode && sameBlocks.Count < 25)
		{
			this.feverModeSameBlockCreateCount += 1;
			
			if(Random.Range(0, 100) < 12)
			{
				if(this.feverModeSameBlockCreateCount == 1)
				{
					isFeverModeNextCreate = true;
				}
				
				if(this.feverModeSameBlockCreateCount > 1)
				{
					this.feverModeSameBlockCreateCount = 0;
				}
			}
		}
		
		for(int i=0; i<rowCount; i++)
		{
			int newBlockDepthOffset = 0;
			
			int newBlockCount = 0;
			for(int j=rowCount-1; j>-1; j--)
			{
				if(this.blocksNum[j][i] == -1)
				{
					int tempX = startPositionX + i * blockSize;
					int tempY = startPositionY - j * blockSize;
					tk2dAnimatedSprite newBlock = (tk2dAnimatedSprite)this.blockPool[this.blockPool.Count-1];
					this.blockPool.RemoveAt(this.blockPool.Count-1);
					
					newBlock.transform.position = new Vector3(tempX, tempY + blockDropY, 300 - newBlockDepthOffset);
					
					int blockNum = GetBlockColor();
					if(isFeverModeNextCreate)
					{
						blockNum = createBlockNum;
					}
					
					newBlock.Play("block");
					newBlock.SetFrame(blockNum);
					newBlock.blockMain.blockNum = blockNum;
					
					newBlock.name = "block_" + j + "_" + i;
					
					this.blocks[j][i] = newBlock;
					this.blocksNum[j][i] = blockNum;
					
					// The wait passed to StartMove grows by 0.04 for each new cell in the column:
					// 0.12, 0.16, 0.20 s and so on.
					newBlock.blockMain.StartMove(tempY, (duration + (delay * newBlockCount)));
					
					isCreate = true;
					newBlockCount += 1;
					newBlockDepthOffset += 1;
				}
			}
		}
		
		// During the last bonus the board is not topped up with a group and the hint finger is not
		// moved.
		if(isCreate && !isLastBonus)
		{
			CheckNoSameBlock();
		}
		
		CheckBombColorItemReposition();
		
		if(isCreate && !isLastBonus)
		{
			CheckHintFingerReposition();
		}
	}
	
	/// <summary>
	/// Places the color item on a random cell of a random group with no bomb in it, and outlines
	/// that group. The placed flags are set only when an overlay sprite exists, and the first-time
	/// delay is cleared so later items wait the full regen time.
	/// </summary>
	void CreateColorItem()
	{
		if(!isCanSetColorItem || this.isSetColorItem || !this.isOnColorItem || (!this.isOnGame && !this.isLastBonus))
		{
			return;
		}
		
		ArrayList oneSameBlocks = this.GetOneSameBlockArray(2);
		
		if(oneSameBlocks == null)
		{
			return;
		}
		
		int random = UnityEngine.Random.Range(0, oneSameBlocks.Count);
		
		int x = (int)((Vector2)oneSameBlocks[random]).x;
		int y = (int)((Vector2)oneSameBlocks[random]).y;
		
		tk2dAnimatedSprite b = blocks[x][y];
		b.blockMain.colorItem.gameObject.active = true;
		b.blockMain.isColorItem = true;
		
		for(int i=0; i<oneSameBlocks.Count; i++)
		{
			if(oneSameBlocks[i] == null)
			{
				continue;
			}
			
			x = (int)((Vector2)oneSameBlocks[i]).x;
			y = (int)((Vector2)oneSameBlocks[i]).y;
			
			if(this.blockEffects[x][y] != null)
			{
				tk2dAnimatedSprite t = this.blockEffects[x][y];
				t.gameObject.renderer.enabled = true;
				t.scale = new Vector3(1f, 1f, 1f);
			
				t.Play("bombItem");
				t.Stop();
				t.SetFrame(0);
				t.Play("bombItem");
				
				this.isSetColorItem = true;
				this.isCanSetColorItem = false;
				this.isFirstTimeColorItemDelay = false;
			}
		}
	}
	
	
	
	/// <summary>
	/// Re-applies frames from blocksNum for colored cells; a disabled block keeps its frame, but
	/// its blockNum still follows the grid.
	/// </summary>
	void RefreshBlock()
	{
		for(int i=0; i < rowCount; i++)
		{
			for(int j=rowCount-1; j>-1; j--)
			{
				tk2dAnimatedSprite block = blocks[i][j];
				int blockNum = blocksNum[i][j];
				
				if(blockNum < 10)
				{
					if(!block.blockMain.isDisable)
					{
						block.SetFrame(blocksNum[i][j]);
					}
					block.blockMain.blockNum = blocksNum[i][j];
				}
			}
		}
	}

	/// <summary>
	/// Same as CreateColorItem for the bomb item, choosing a group with no color item, and never
	/// during the last bonus.
	/// </summary>
	void CreateBombItem()
	{
		if(!isCanSetBombItem || this.isSetBombItem || !this.isOnBombItem || !this.isOnGame || isLastBonus)
		{
			return;
		}
		
		ArrayList oneSameBlocks = this.GetOneSameBlockArray(1);
		
		if(oneSameBlocks == null)
		{
			return;
		}
		
		int random = UnityEngine.Random.Range(0, oneSameBlocks.Count);
		
		int x = (int)((Vector2)oneSameBlocks[random]).x;
		int y = (int)((Vector2)oneSameBlocks[random]).y;
		
		tk2dAnimatedSprite b = blocks[x][y];
		b.blockMain.bombItem.gameObject.active = true;
		b.blockMain.isBombItem = true;
		
		for(int i=0; i<oneSameBlocks.Count; i++)
		{
			if(oneSameBlocks[i] == null)
			{
				continue;
			}
			
			x = (int)((Vector2)oneSameBlocks[i]).x;
			y = (int)((Vector2)oneSameBlocks[i]).y;

			if(this.blockEffects[x][y] != null)
			{
				tk2dAnimatedSprite t = this.blockEffects[x][y];
				t.gameObject.renderer.enabled = true;
				t.scale = new Vector3(1f, 1f, 1f);
			
				t.Play("bombItem");
				t.Stop();
				t.SetFrame(0);
				t.Play("bombItem");
				
				this.isSetBombItem = true;
				this.isCanSetBombItem = false;
				this.isFirstTimeBombItemDelay = false;
			}
		}
	}
 	
	/// <summary>
	/// Looks up the sprite at Vector2(row, column); an empty cell gives null.
	/// </summary>
	tk2dAnimatedSprite GetBlockBySameBlocks(Vector2 cell)
	{
		return blocks[(int)cell.x][(int)cell.y];
	}
	
	
	void ShowSameBlock()
	{
		for(int i=0; i<sameBlocks.Count; i++)
		{
			tk2dAnimatedSprite b = blocks[(int)((Vector2)sameBlocks[i]).x][(int)((Vector2)sameBlocks[i]).y];
			b.scale = new Vector3(0.5f, 0.5f, 1f);
		}
	}
	
	/// <summary>
	/// Destroys every block sprite still on the board; empty cells are skipped, and sprites sitting
	/// in the pool are not touched.
	/// </summary>
	void ResetBlock()
	{
		for(int i=0; i<rowCount; i++)
		{
			for(int j=0; j<rowCount; j++)
			{
				if(blocks[i][j] != null)
				{
					Object.Destroy(blocks[i][j].gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Adds to the gauge and clamps it at 0; reaching 1 empties it and places a fever item. Calls
	/// during the last bonus are ignored.
	/// </summary>
	void UpdateFeverGauge(float amount)
	{
		if(isLastBonus)
		{
			return;
		}
		
		feverGaugeValue += amount;
		if(this.feverGaugeValue < 0)
		{
			this.feverGaugeValue = 0;
		}
		
		feverGauge.sliderValue = this.feverGaugeValue;
		
		if(feverGaugeValue >= 1.0f)
		{
			this.feverGaugeValue = 0f;
			feverGauge.sliderValue = 0f;
			
			CreateFeverItem();
		}
	}
	
	/// <summary>
	/// The format adds group separators, and a score of 0 formats as an empty string.
	/// </summary>
	void UpdateScore(int plusScore)
	{
		score += plusScore;
		scoreSet.text = string.Format("{0:###,###,###}", (int)score);
	}
	
	/// <summary>
	/// Picks random cells until one holds a plain color that CheckHasSameBlock does not flag, and
	/// makes it the fever item (value 10), drawn 100 nearer in z. Each flagged pick raises
	/// hasSameBlockCallCount, and above 40 it gives up without placing; empty and special cells
	/// just retry.
	/// </summary>
	void CreateFeverItem()
	{
		int x = Random.Range(0, rowCount);
		int y = Random.Range(0, rowCount);
		
		bool hasSameBlock = CheckHasSameBlock(x, y);
		if(hasSameBlock)
		{
			hasSameBlockCallCount++;
		}
		
		if(hasSameBlockCallCount > 40)
		{
			hasSameBlockCallCount = 0;
			return;
		}
		
		if(blocksNum[x][y] == -1 || blocksNum[x][y] >= 10 || (hasSameBlock && hasSameBlockCallCount < 40))
		{
			CreateFeverItem();
		}
		else
		{
			hasSameBlockCallCount = 0;
			
			tk2dAnimatedSprite block = blocks[x][y];
			
			if(IsCatMode())
			{
				block.Play("feverCat");
			}
			else
			{
				block.Play("feverBird");
			}
			
			block.transform.position = new Vector3(block.transform.position.x, block.transform.position.y, block.transform.position.z - 100f);
			
			blocksNum[x][y] = 10;
		}
		
		if(IsCatMode() && !this.isCatModeFirstSound)
		{
			SoundManager.instance.Play(this.voiceSound[Random.Range(10,13)]);
		}
	}

	/// <summary>
	/// Same search as CreateFeverItem with a 20-hit limit, also skipping bomb and color cells, and
	/// sets value 11. A bonus item sets missionBlockCount to −2, which stops mission counting until
	/// UpdateBonusStep restores it, and passes the current bonus step to the block.
	/// </summary>
	void CreateRandomBlockItem(bool isBonus)
	{
		if(hasSameBlockCallCount > 20)
		{
			hasSameBlockCallCount = 0;
			return;
		}
		
		int x = Random.Range(0, rowCount);
		int y = Random.Range(0, rowCount);
		
		tk2dAnimatedSprite block = blocks[x][y];
		
		bool hasSameBlock = CheckHasSameBlock(x, y);
		if(hasSameBlock)
		{
			hasSameBlockCallCount++;
		}
		
		if(blocksNum[x][y] == -1 || blocksNum[x][y] >= 10 || hasSameBlock || block.blockMain.isBombItem || block.blockMain.isColorItem)
		{
			CreateRandomBlockItem(isBonus);
		}
		else
		{
			hasSameBlockCallCount = 0;
			
			block.Play("random");
			
			blocksNum[x][y] = 11;
			
			if(isBonus)
			{
				this.missionBlockCountText.text = "x0";
				this.missionBlockCount = -2;
				block.GetComponent<BlockMain>().SetBonus(this.bonusStepCount);
			}
		}
	}
	
	/// <summary>
	/// Tweens the target's local y to pos.y over 0.5 s after a 0.5 s delay.
	/// </summary>
	void SetMove(GameObject target, Vector2 pos)
	{
		Hashtable hash = new Hashtable();
		hash.Add("y", pos.y);
		hash.Add("delay", 0.5f);
		hash.Add("time", 0.5f);
		hash.Add("islocal", true);
		hash.Add("easeType", "easeInElastic");
		iTween.MoveTo(target, hash);
	}
	
	void BlockLog()
	{
	}
	
	void DefaultBlockPositionLog()
	{
	}
	
	/// <summary>
	/// Punches the camera scale by (4 + n) / 4 in integer math, 3 for 8 cells; only one punch runs
	/// at a time, and ResetCameraPunch clears the flag when it ends.
	/// </summary>
	void PuchBoard()
	{
		if(!isOnCameraPunch)
		{
			isOnCameraPunch = true;
			this.mainCamera.gameObject.transform.position = originCameraPosition;
			
			Hashtable hash = new Hashtable();
			
			hash.Add("x", (4 + sameBlocks.Count) / 4);
			hash.Add("y", (4 + sameBlocks.Count) / 4);
			hash.Add("oncomplete", "ResetCameraPunch");
			hash.Add("onCompleteTarget", gameObject);
			hash.Add("islocal",true);
			
			hash.Add("time", 0.1f);
			iTween.PunchScale(mainCamera.gameObject, hash);
		}
	}
	
	void ResetCameraPunch()
	{
		isOnCameraPunch = false;
	}
	
	/// <summary>
	/// Punches the camera sideways by 8 + 2n, 18 for 5 cells; one shake at a time, cleared by
	/// ResetCameraShake.
	/// </summary>
	void ShakeBoard()
	{
		if(!isOnCameraShake)
		{
			isOnCameraShake = true;
			
			this.mainCamera.gameObject.transform.position = originCameraPosition;
			
			Hashtable hash = new Hashtable();
			
			hash.Add("x", 8 + sameBlocks.Count * 2);
			hash.Add("y", 0);
			hash.Add("oncomplete", "ResetCameraShake");
			hash.Add("onCompleteTarget", gameObject);
			hash.Add("islocal",true);
			
			hash.Add("time", 0.3f);
			iTween.PunchPosition(mainCamera.gameObject, hash);
		}
	}
	
	void ResetCameraShake()
	{
		isOnCameraShake = false;
	}
	
	void PlayCollideSound(){
		SoundManager.instance.Play(this.blockComboSound[12]);
	}
	
	/// <summary>
	/// Plays the Ready cue for the current mode and scales the Ready sprite up; the second tween
	/// shrinks it to zero after 0.9 s and then calls PlayGoSound.
	/// </summary>
	void ShowReady()
	{
		if(IsCatMode())
		{
			SoundManager.instance.Play(this.voiceSound[10]);
		}
		else
		{
			SoundManager.instance.Play(this.blockComboSound[18]);
		}
		ShowGo();
		this.ready.gameObject.active = true;
		this.go.gameObject.active = false;
		
		Hashtable hash = new Hashtable();
		hash = new Hashtable();
		
		hash.Add("scale", new Vector3(1.2f,1.2f,1f));
		hash.Add("time", 0.6f);
		hash.Add("easeType", "spring");
		iTween.ScaleTo(ready.gameObject, hash);
		
		hash = new Hashtable();
		hash.Add("delay", 0.9f);
		hash.Add("time", 0.1f);
		hash.Add("scale", new Vector3(0f,0f,1f));
		hash.Add("oncomplete", "PlayGoSound");
		hash.Add("onCompleteTarget", gameObject);
		hash.Add("easeType", "spring");
		iTween.ScaleTo(ready.gameObject, hash);
	}
	
	void ShowGo()
	{
		this.go.gameObject.active = true;
		
		Hashtable hash = new Hashtable();
		
		hash = new Hashtable();
		
		hash.Add("time", 0.3f);
		hash.Add("scale", new Vector3(1.2f,1.2f,1.2f));
		hash.Add("easeType", "spring");
		iTween.ScaleTo(go.gameObject, hash);
		
		hash = new Hashtable();
		hash.Add("delay", 0.3f);
		hash.Add("time", 0.2f);
		hash.Add("oncomplete", "ResetReadyGo");
		hash.Add("onCompleteTarget", gameObject);
		hash.Add("scale", new Vector3(0.5f, 0.5f, 1f));
		
		iTween.PunchScale(this.go.gameObject, hash);
	}
	
	/// <summary>
	/// Swaps Ready for Go and starts the cat or normal background music.
	/// </summary>
	void PlayGoSound()
	{
		this.ready.gameObject.active = false;
		ShowGo();
		
		if(IsCatMode())
		{
			SoundManager.instance.PlayBGM(this.catBgmAudioClip);
		}
		else
		{
			SoundManager.instance.Play(this.blockComboSound[19]);
			SoundManager.instance.PlayBGM(this.bgmAudioClip);
		}
	}
	
	/// <summary>
	/// Stops the three banner tweens, shrinks and hides Ready and Go at x 320, and parks Time Over
	/// at y 1200.
	/// </summary>
	public void ResetReadyGo()
	{
		iTween.Stop(ready.gameObject);
		iTween.Stop(go.gameObject);
		iTween.Stop(timeOver.gameObject);
		
		ready.gameObject.transform.localScale = new Vector3(0.2f, 0.2f, 1f);
		go.gameObject.transform.localScale = new Vector3(0f, 0f, 1f);
		
		ready.gameObject.transform.position = new Vector3(320f, ready.gameObject.transform.position.y, ready.gameObject.transform.position.z);
		
		go.gameObject.transform.position = new Vector3(320f, go.gameObject.transform.position.y, go.gameObject.transform.position.z);
		timeOver.gameObject.transform.position = new Vector3(timeOver.gameObject.transform.position.x, 1200f, timeOver.gameObject.transform.position.z);
		ready.gameObject.active = false;
		go.gameObject.active = false;
	}
	
	/// <summary>
	/// Stops the music and drops the Time Over banner with a short squash-and-stretch; the last
	/// tween calls StartLastBonus.
	/// </summary>
	void ShowTimeOver()
	{
		if(IsCatMode())
		{
			SoundManager.instance.Stop(this.catBgmAudioClip);
			GameData.isPlayCatMode = true;
		}
		else
		{
			SoundManager.instance.Stop(this.bgmAudioClip);
			GameData.isPlayCatMode = false;
		}
		
		timeOver.gameObject.active = true;
		
		Hashtable hash = new Hashtable();
		
		hash = new Hashtable();
		
		hash.Add("y", 460); 
		hash.Add("time", 0.3f);
		hash.Add("easeType", "linear");
		iTween.MoveTo(timeOver.gameObject, hash);
		
		hash = new Hashtable();
		
		hash.Add("delay", 0.3f);
		hash.Add("y", 480); 
		hash.Add("time", 0.2f);
		hash.Add("easeType", "linear");
		iTween.MoveTo(timeOver.gameObject, hash);
		
		hash = new Hashtable();
		
		hash.Add("scale", new Vector3(1f, 0.9f, 1f));
		hash.Add("time", 0.3f);
		hash.Add("easeType", "linear");
		iTween.ScaleTo(timeOver.gameObject, hash);
		
		hash = new Hashtable();
		hash.Add("delay", 0.7f);
		
		hash.Add("scale", new Vector3(1.1f, 1.5f, 1f));
		hash.Add("time", 0.1f);
		hash.Add("easeType", "linear");
		iTween.ScaleTo(timeOver.gameObject, hash);
		
		hash = new Hashtable();
		hash.Add("delay", 1.2f);
		
		hash.Add("scale", new Vector3(1f, 1f, 1f));
		hash.Add("time", 0.1f);
		hash.Add("easeType", "spring");
		iTween.ScaleTo(timeOver.gameObject, hash);
		
		hash = new Hashtable();
		
		hash.Add("y", 480);
		hash.Add("delay", 1f);
		hash.Add("oncomplete", "StartLastBonus");
		hash.Add("onCompleteTarget", gameObject);
		iTween.MoveTo(timeOver.gameObject, hash);
	}
	
	/// <summary>
	/// If any item is left on the board, SetLastBonus runs 1.2 s later and fires them one by one;
	/// otherwise the score is sent and the result board shown straight away.
	/// </summary>
	void StartLastBonus()
	{
		ResetReadyGo();
		
		if(CheckLastBonus())
		{
			Invoke("SetLastBonus", 1.2f);
		}
		else
		{
			SendScore();
			ShowGameOverBoard();
		}
	}
	
	void SetLastBonus()
	{
		isStartLastBonus = true;
		FindLastBonus();
	}
	
	/// <summary>
	/// Fires the first item found scanning from the bottom row and the right column. A random item
	/// with a bonus first adds (bonus + 1) × 1000, for example 3000 for bonus 2. CheckLastBonusMove
	/// calls this again once the board has settled; when nothing is left, the score is sent and the
	/// result board shown 1.5 s later.
	/// </summary>
	void FindLastBonus()
	{
		if(!this.isStartLastBonus)
		{
			return;
		}
		this.isLastBonus = true;
		
		for(int i=rowCount-1; i>-1; i--)
		{
			for(int j=rowCount-1; j>-1; j--)
			{
				tk2dAnimatedSprite b = blocks[i][j];
				
				if(b.blockMain.isBombItem)
				{
					FindSameBlock(b);
					return;
				}
				else if(b.blockMain.isColorItem)
				{
					FindSameBlock(b);
					return;
				}
				else if(this.blocksNum[i][j] == 10)
				{
					// Writes a different value into the cell and reads it back; if the read equals
					// the old value, isBlockNumLock is set and the current score kept for
					// SendScore. The value is restored before the touch is simulated.
					int oldNum = this.blocksNum[i][j];
					this.blocksNum[i][j] = 100;
					int readBackNum = this.blocksNum[i][j];
					
					if(oldNum == readBackNum)
					{
						isBlockNumLock = true;
						blockNumLockScore = score;
					}
					
					this.blocksNum[i][j] = 10;
					FindSameBlock(b);
					return;
				}
				else if(this.blocksNum[i][j] == 11 && b.blockMain.GetActiveBonus() == -1)
				{
					int oldNum = this.blocksNum[i][j];
					this.blocksNum[i][j] = 110;
					int readBackNum = this.blocksNum[i][j];
					
					if(oldNum == readBackNum)
					{
						isBlockNumLock = true;
						blockNumLockScore = score;
					}
					
					this.blocksNum[i][j] = 11;
					FindSameBlock(b);
					return;
				}
				else if(this.blocksNum[i][j] == 11 && b.blockMain.GetActiveBonus() >= 0)
				{
					UpdateScore((b.blockMain.GetActiveBonus() + 1) * 1000);
					
					int oldNum = this.blocksNum[i][j];
					this.blocksNum[i][j] = 110;
					int readBackNum = this.blocksNum[i][j];
					
					if(oldNum == readBackNum)
					{
						isBlockNumLock = true;
						blockNumLockScore = score;
					}
					
					this.blocksNum[i][j] = 11;
					
					FindSameBlock(b);
					return;
				}
			}
		}
		
		SendScore();
		
		isStartLastBonus = false;
		
		Invoke("ShowGameOverBoard", 1.5f);
	}
	
	/// <summary>
	/// finishMoney is 10 minus totalMissCount / 4 in integer division, at least 4, and 0 when the
	/// score is 0: 14 misses give 7 and 30 misses give 4.
	/// </summary>
	void SendScore()
	{
		if(isBlockNumLock)
		{
			score = blockNumLockScore;
		}
		
		GameData.isSendFinish = true;
		GameData.score = score;
		GameData.finishMoney = 10 - (int)totalMissCount / 4;
		
		if(GameData.finishMoney < 4)
		{
			GameData.finishMoney = 4;
		}
		
		if(score == 0)
		{
			GameData.finishMoney = 0;
		}
		
		LobbyMain.instance.errorPopUp.Waiting(12f, true);
		
		// On a phone outside test mode the score goes to the server with a key/value string of the
		// touch and timing counters; each percentage is floor(part / total × 100), and 0 when the
		// total is 0.
		if(GameData.IsPhone() && !GameData.isTest)
		{
			int countPerTach = 0;
			int prevTouchPer = 0; 
			int autoTouch = 0; 
			
			if(GameData.isCheckBadUser)
			{
				countPerTach = GameData.buttonTotalTouchCount > 0 ? (int)Mathf.Floor((float)GameData.sameTouchCount / (float)GameData.buttonTotalTouchCount * 100) : 0;
				prevTouchPer = totalTouchCount > 0 ? (int)Mathf.Floor((float)prevSameTouchCount / (float)totalTouchCount * 100) : 0;
				autoTouch = totalTouchCount > 0 ? (int)Mathf.Floor((float)autoTouchCount / (float)totalTouchCount * 100) : 0;
			}
			int _isOverTouch = isOverTouch ? 1 : 0;
			int _isTimeLock = isTimeLock ? 1 : 0;
			
			GameData.badUser = "BPD|OT:" + _isOverTouch + ",TL:" + _isTimeLock + 
				",BT:" + GameData.buttonTotalTouchCount + ",BR:" + countPerTach + 
				",TT:" + totalTouchCount + ",PR:" + prevTouchPer + ",SR:" + autoTouch + 
				",DT:" + (int)sDeltaTime;
			
			if(GameData.isWithFriendGame)
			{
				GameData.isWithFriendGamePlayed = true;
				LormevexServer.instance.sendCoopFinish(score, GameData.finishMoney, GameData.badUser);
			}
			else
			{
				GameData.isWithFriendGamePlayed = false;
				LormevexServer.instance.sendFinish(score, GameData.finishMoney, GameData.badUser);
			}
		}
	}
	
	/// <summary>
	/// Shows the waiting popup for 12 s only while the game state is GAME.
	/// </summary>
	void ShowLoading()
	{
		if(GameData.gameState == GAME_STATE.GAME)
		{
			LobbyMain.instance.errorPopUp.Waiting(12f, true);
		}
	}
	
	/// <summary>
	/// True when any cell holds a bomb, color, fever or random item; it also sets isLastBonus and
	/// plays the last-bonus voice once.
	/// </summary>
	bool CheckLastBonus()
	{
		for(int i=rowCount-1; i>-1; i--)
		{
			for(int j=rowCount-1; j>-1; j--)
			{
				tk2dAnimatedSprite b = blocks[i][j];
				
				if(b.blockMain.isBombItem)
				{
					this.isLastBonus = true;
					PlayLastBonusSound();
					return true;
				}
				else if(b.blockMain.isColorItem)
				{
					this.isLastBonus = true;
					PlayLastBonusSound();
					return true;
				}
				else if(this.blocksNum[i][j] == 10)
				{
					this.isLastBonus = true;
					PlayLastBonusSound();
					return true;
				}
				else if(this.blocksNum[i][j] == 11)
				{
					this.isLastBonus = true;
					PlayLastBonusSound();
					return true;
				}
			}
		}
		
		return false;
	}
	
	void PlayLastBonusSound()
	{
		if(!this.isPlayLastBonusSound)
		{
			SoundManager.instance.Play(this.voiceSound[13]);
			this.isPlayLastBonusSound = true;
		}
	}
	
	/// <summary>
	/// False while any cell is empty, as between a fireball and its refill, or while any block is
	/// still moving.
	/// </summary>
	bool CheckBlockMoveComplete()
	{
		bool isComplete = true;
		
		for(int i=0; i<rowCount; i++)
		{
			for(int j=0; j<rowCount; j++)
			{
				if(blocks[i][j] == null)
				{
					return false;
				}
				
				BlockMain block = blocks[i][j].blockMain;
				if(block.isStart)
				{
					isComplete = false;
				}
			}
		}
		
		return isComplete;
	}
	
	/// <summary>
	/// Polled from Update outside play; every fifth frame, once the board has settled, the next
	/// leftover item fires.
	/// </summary>
	void CheckLastBonusMove()
	{
		if(!this.isStartLastBonus)
		{
			return;
		}
		
		if(Time.frameCount % 5 == 0)
		{
			if(CheckBlockMoveComplete())
			{
				FindLastBonus();
			}
		}
	}
	
	/// <summary>
	/// Guests return through LobbyMain.ResetGuestGame. On a phone outside test mode this method
	/// does not call ShowGameOverFinish.
	/// </summary>
	void ShowGameOverBoard()
	{
		if(GameData.isGuestGame)
		{
			LobbyMain.instance.ResetGuestGame();
			return;
		}
		
		this.isStartLastBonus = false;
		
		timeOver.gameObject.active = false;
		this.ResetReadyGo();
		feverGauge.sliderValue = 0f;
		
		if(!GameData.IsPhone() || GameData.isTest)
		{
			ShowGameOverFinish();
		}
	}

	/// <summary>
	/// Restores the normal background and shows the result board; in a friend game that is not this
	/// player's own, it hands off to LobbyMain.SetWithFriendResult instead.
	/// </summary>
	public void ShowGameOverFinish()
	{
		catBg.SetActiveRecursively(false);
		bg.SetActiveRecursively(true);
		
		LobbyMain.instance.errorPopUp.Hide();
		
		if(GameData.isWithFriendGame)
		{
			if(GameData.isMyCoOpGame)
			{
				resultMain.ShowGameOverBoard();
			}
			else
			{
				LobbyMain.instance.SetWithFriendResult();
			}
		}
		else
		{
			resultMain.ShowGameOverBoard();
		}
	}

	void UpdateMissionBlock()
	{
		this.missionBlockCountText.text = "x" + this.missionBlockCount.ToString();
	}
	
	void CheckReceiveFinish()
	{
	}
	
	private Sint totalTouchCount = 0;
	private Sint autoTouchCount = 0;
	private Sint prevSameTouchCount = 0;
	
	
	public void UseHeart()
	{
	}

	public static void GuiLog(string str)
	{
	}
	
	public static void GuiLogN(string str)
	{
	}
	
	/// <summary>
	/// Clears the ten once-per-second countdown sound flags.
	/// </summary>
	private void ResetTimecountBool()
	{
		for(int i=0; i<10; i++)
		{
			isTimecount[i] = false;
		}
	}
	
	public void RetryGame()
	{
		this.ClearGameState();
	}
	
	private bool[] isTimecount = new bool[10];
	
	/// <summary>
	/// Hides item outlines, ends fever and clears hints.
	/// </summary>
	public void ClearGameState()
	{
		ResetBombSelect();
		ResetFeverMode();
		ResetHint();
	}
	
	/// <summary>
	/// Returns a color from 0 to 4. With the four-color item it rolls 0 to 3 and shifts 1, 2, 3 up
	/// to 2, 3, 4, so color 1 never appears; CheckNoSameBlock also uses this value as a start
	/// column.
	/// </summary>
	int GetBlockColor()
	{
		if(this.isOn4ColorItem)
		{
			int result = Random.Range(0, 4);
			
			if(result == 0)
			{
				return 0;
			}
			
			return result + 1;
		}
		
		return Random.Range(0, 5);
	}
}
