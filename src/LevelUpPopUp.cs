/*
 * Plays the level-up popup animation with iTween. SetLevelUp first calls Reset, which shrinks
 * every part to zero scale and drops the title to y 480, then tweens them back to full size and
 * the title to the y recorded in Awake. The cloud's completion calls ShowLevel, which fills in the
 * level and gold, and a timed tween then calls ShowBird for the bonus ratio and bird. Confirm
 * stops the tweens and passes control to the lobby's rank-up check.
 */
using UnityEngine;
using System.Collections;

public class LevelUpPopUp : MonoBehaviour {

	public LobbyMain lobbyMain;
	
	public GameObject blackLight;
	public GameObject cloudBg;
	public GameObject levelBg;
	public GameObject titleText;
	public GameObject bear;
	public GameObject resultBonus;
	public UILabel goldCount;
	public UILabel bonusRatio;
	
	public tk2dAnimatedSprite bird;	
	public NumberUI levelNumber;
	
	public GameObject confirmBtn;

	float titleTextOriginY;
	float birdOriginPosx;
	Vector3 bearOriginPos;

	/// <summary>
	/// Records the starting positions that SetLevelUp and Reset return to, so it must run before
	/// either.
	/// </summary>
	private void Awake () {
		titleTextOriginY = titleText.transform.position.y;
		birdOriginPosx = bird.transform.position.x;
		bearOriginPos = bear.transform.position;

		UIEventListener listener = UIEventListener.Get(confirmBtn);
		listener.onClick = Confirm;
	}

	private void Confirm(GameObject go){
		levelNumber.gameObject.SetActiveRecursively(true);
		
		lobbyMain.CheckRankUp();
			
		SoundManager.instance.Play(lobbyMain.uiSound[0]);
		SoundManager.instance.Play(lobbyMain.uiSound[1]);

		iTween.Stop(cloudBg.gameObject);
		iTween.Stop(titleText.gameObject);
		iTween.Stop(levelBg.gameObject);
		iTween.Stop(bear.gameObject);
		
		iTween.Stop(titleText);
		iTween.Stop(this.gameObject);
	}
	
	private void Start () {
	}

	public void SetLevelUp(){
		Reset();

		Vector3 tmpVector = new Vector3(1,1,1);
		Hashtable args = new Hashtable();
		args.Add("time", 0.5f);
		args.Add("scale", tmpVector);
		args.Add("easeType", "spring");
		args.Add("oncomplete", "ShowLevel");
		args.Add("onCompleteTarget", this.gameObject);
		
		iTween.ScaleTo(cloudBg.gameObject, args);
		
		args = new Hashtable();
		args.Add("time", 0.5f);
		args.Add("scale", Vector3.one);
		args.Add("easeType", "spring");
		
		iTween.ScaleTo(titleText.gameObject, args);
		
		args = new Hashtable();
		args.Add("time", 0.5f);
		args.Add("scale", tmpVector);
		args.Add("easeType", "spring");
		
		iTween.ScaleTo(levelBg.gameObject, args);
		
		// The bear starts 0.2 seconds after the other parts and grows in 0.3 seconds.
		args = new Hashtable();
		args.Add("delay", 0.2f);
		args.Add("time", 0.3f);
		args.Add("scale", tmpVector);
		args.Add("easeType", "spring");
		
		iTween.ScaleTo(bear.gameObject, args);
		
		args = new Hashtable();
		args.Add("delay", 0.1f);
		args.Add("y", titleTextOriginY);
		args.Add("time", 0.3f);
		args.Add("easeType", "spring");
		
		iTween.MoveTo(titleText, args);	

		// A zero-distance, zero-time move after 0.5 seconds acts only as a timer that fires
		// ShowBird.
		args = new Hashtable();
		args.Add("delay", 0.5f);
		args.Add("x", 0);
		args.Add("time", 0);
		args.Add("oncomplete","ShowBird");
		args.Add("onCompleteTarget", this.gameObject);
		
		iTween.MoveBy(this.gameObject, args);	
	}

	private void ShowLevel(){	
		levelNumber.gameObject.active = true;
		levelNumber.Initialize();
		levelNumber.value = lormevex.GAME_DATA.localUser.level;
		goldCount.text = lormevex.PlayResult.LVUPGOLD.ToString();
	}

	private void ShowBird(){
	
		resultBonus.SetActiveRecursively(true);
		bonusRatio.text = lormevex.PlayResult.NEXTLVBONUS.ToString() + "%";
		bird.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Hides the level and bonus parts, so a second level-up replays from the same zero-scale
	/// start.
	/// </summary>
	private void Reset(){
		resultBonus.SetActiveRecursively(false);
		levelNumber.gameObject.active = false;
		bonusRatio.text = string.Empty;
		bird.gameObject.SetActiveRecursively(false);
		cloudBg.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
		levelBg.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
		bear.transform.position = bearOriginPos;
		bear.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
		titleText.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
		titleText.transform.position = new Vector3(titleText.transform.position.x, 480.0f, titleText.transform.position.z);
	}
}
