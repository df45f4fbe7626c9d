/*
 * Shows gold, cookies, level and the exp gauge in the lobby title bar and animates the two
 * counters. UpdateMydInfo sets everything from GAME_DATA at once. UpdateCookie and UpdateGold move
 * the target values and work out a per-frame step. Update reads each label back, steps toward its
 * target and stops when close. The shop buttons do nothing while GameData.isSendStart is set.
 */
using UnityEngine;


public class MainTitleBar : MonoBehaviour {
	
	public LobbyMain lobbyMain;
	
	public UILabel goldText;
	public UILabel cookieText;
	public UISlider levelGauge;
	public UILabel levelRatio;
	public NumberSet levelNumber;
	
	public GameObject goldShopBtn;
	public GameObject cookieShopBtn;

	public int newCookie;
	public int oldCookie;
	public int newGold;
	public int oldGold;

	private int curCookie;
	private int curGold;

	private int cookieIncreaseStep;
	private int goldIncreaseStep;
	
	private void Awake () {
		UIEventListener listener = UIEventListener.Get(goldShopBtn);
		listener.onClick = OpenGoldShop;
		
		listener = UIEventListener.Get(cookieShopBtn);
		listener.onClick = OpenCookieShop;
	}
	
	private void OpenGoldShop(GameObject go){
		if(GameData.isSendStart){
			return;
		}
		lobbyMain.SetGoldShop();
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
	}
	
	private void OpenCookieShop(GameObject go){
		if(GameData.isSendStart){
			return;
		}
		lobbyMain.SetCookieShop();
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);
	}
	
	public void UpdateMydInfo(){	
		goldText.text = lormevex.GAME_DATA.gold.ToString();
		cookieText.text = lormevex.GAME_DATA.money.ToString();
		levelNumber.ChangeNumber(lormevex.GAME_DATA.localUser.level);
		
		oldCookie = lormevex.GAME_DATA.money;
		curCookie = lormevex.GAME_DATA.money;
		newCookie = lormevex.GAME_DATA.money;

		oldGold = lormevex.GAME_DATA.gold;
		curGold = lormevex.GAME_DATA.gold;
		newGold = lormevex.GAME_DATA.gold;
		
		// Fraction of the way through the current level, for example exp 150 between 100 and 200
		// gives 0.5, shown as 50%. A level whose endExp equals its startExp counts as full.
		float gaugeValue = lormevex.GAME_DATA.endExp == lormevex.GAME_DATA.startExp ? 1f : (float)(lormevex.GAME_DATA.exp - lormevex.GAME_DATA.startExp) / (float)(lormevex.GAME_DATA.endExp - lormevex.GAME_DATA.startExp);
		
		// Exp exactly at endExp reads 100%; otherwise the ratio is floored, so 0.999 shows 99%.
		if (lormevex.GAME_DATA.exp == lormevex.GAME_DATA.endExp) {
			levelRatio.text = "100%";
		}
		else {
			levelRatio.text = Mathf.Floor(gaugeValue * 100.0f).ToString() + "%";
		}
		levelGauge.sliderValue = gaugeValue;
		
	}

	private void Update() {
		// The label text is the running value, so it must hold a plain integer. For example, with
		// 100 shown and a step of -5 toward 50, it shows 95, 90 and so on, and it jumps to 50 once
		// the gap is 10 or less.
		curCookie = int.Parse(cookieText.text);
		if (curCookie != newCookie) {
			if(Mathf.Abs(newCookie-curCookie) <= Mathf.Abs(cookieIncreaseStep *2)){
				curCookie = newCookie;
				oldCookie = lormevex.GAME_DATA.money;
				GameData.oldCookie = lormevex.GAME_DATA.money;
			}else{
				curCookie +=cookieIncreaseStep;
			}
			cookieText.text = curCookie.ToString();
		}
		
		curGold = int.Parse(goldText.text);
		if (curGold != newGold) {
			if(Mathf.Abs(newGold-curGold) <= Mathf.Abs(goldIncreaseStep *2)){
				oldGold = lormevex.GAME_DATA.gold;
				curGold = lormevex.GAME_DATA.gold;
				newGold = lormevex.GAME_DATA.gold;
				
				GameData.oldGold = lormevex.GAME_DATA.gold;
			}else{
				curGold +=goldIncreaseStep;
			}
			goldText.text = curGold.ToString();
		}
		
	}

	/// <summary>
	/// The step is a tenth of the gap, truncated toward zero but at least 1 either way; a gap of 7
	/// gives 0, which becomes 1.
	/// </summary>
	public void UpdateCookie(int amount){
		newCookie += amount;
		oldCookie = curCookie;
		cookieIncreaseStep =  (newCookie-oldCookie)/10;
		if(cookieIncreaseStep == 0 && newCookie != oldCookie){
			cookieIncreaseStep = newCookie > oldCookie ? 1 : -1;
		}
	}

	public void UpdateGold(int amount){
		newGold += amount;
		
		// The step is measured from oldGold; when the counter arrives, the gold values are set to
		// GAME_DATA.gold.
		goldIncreaseStep = (newGold-oldGold)/10; 

		int sign = 1;
		if(newGold - oldGold < 0){
			sign = -1;
		}
		// Any change under 100, up or down, moves 5 per frame.
		if(goldIncreaseStep * sign < 10){
			goldIncreaseStep = 5 * sign;
		}
		SoundManager.instance.Play(lobbyMain.uiSound[3]);
	}
}
