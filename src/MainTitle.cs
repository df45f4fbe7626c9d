/*
 * Drives the loading title screen: a loading message, an optional tip with background, and the
 * bird's loading animation.
 */
using UnityEngine;

public class MainTitle : MonoBehaviour {

	public UILabel loadingText;
	public UILabel tipText;

	public GameObject tipBg;

	public tk2dAnimatedSprite bird;
	
	public void SetTip(string msg) {
		// An empty message hides both the tip and its background.
		if(msg == string.Empty){
			tipBg.gameObject.active = false;
			tipText.gameObject.active = false;
		}else{
			tipBg.gameObject.active = true;
			tipText.gameObject.active = true;
			tipText.text = msg;
		}
	}	

	public void PlayBird() {
		SetTip(string.Empty);
		bird.Play("loading");
	}

	public void StopBird() {
		bird.Stop();
		bird.SetFrame(0);
	}

	public void UpdateMsg(string msg) {
		loadingText.gameObject.active = true;
		loadingText.text = msg;
	}

	public void HideMsg() {
		loadingText.gameObject.active = false;
	}
}
