/*
 * Splash screen that animates the logo's alpha with two iTween value tweens and then loads the
 * Game scene. The first tween runs from 1 to 0 over half a second. The second waits 2 seconds,
 * runs from 0 to 1 over half a second, and its completion calls StartGame about 2.5 seconds after
 * Start. ChangeAlpha and StartGame are reached by name through the tween hashtables, so renaming
 * them breaks the sequence.
 */
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour {
	public tk2dSprite logo;
	public GameObject loadingBird;
	public c_tk2dGameCamera ctk2dCamera;
	// Use this for initialization
	void Start () {
		logo.gameObject.SetActiveRecursively(true);
		loadingBird.SetActiveRecursively(false);
		Hashtable param1 = new Hashtable();
		param1.Add("from", 1);
		param1.Add("to", 0);
		param1.Add("time", 0.5f);
		param1.Add("onupdate", "ChangeAlpha");
		param1.Add("easeType", "linear");
		iTween.ValueTo(this.gameObject, param1);
		Hashtable param2 = new Hashtable();
		param2.Add("delay", 2);
		param2.Add("from", 0);
		param2.Add("to", 1);
		param2.Add("time", 0.5f);
		param2.Add("onupdate", "ChangeAlpha");
		param2.Add("oncomplete", "StartGame");
		param2.Add("easeType", "linear");
		iTween.ValueTo(this.gameObject, param2);
		// iPhone screens 1136 pixels tall get the camera forced to a 640 by 1136 resolution.
		if (Application.platform == RuntimePlatform.IPhonePlayer && Screen.height == 1136)
		{
			ctk2dCamera.forceResolution = new Vector2(640, 1136);
		}
	}
	
	void ChangeAlpha(float val){
		logo.color = new Color(1f, 1f, 1f, val);
	}
	
	void StartGame(){	
		// The loading indicator is shown once the asynchronous load has started.
		Application.LoadLevelAsync("Game");
		loadingBird.SetActiveRecursively(true);
	}
}
