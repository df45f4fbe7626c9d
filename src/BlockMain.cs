/*
 * Keeps the display state of one tk2d sprite block: hidden item sprites, up to ten bonus markers,
 * a short disabled flash, and movement parameters. SetDisable and the Wait coroutine work as a
 * pair to swap the sprite frame and then restore it. SetBonus, HideBonus and GetActiveBonus share
 * activeNum.
 */
using UnityEngine;
using System.Collections;

public class BlockMain : MonoBehaviour {
	
	public Transform myTransform;
	public tk2dSprite bombItem;
	public tk2dSprite colorItem;
	
	public bool isStart;
	public bool isDisable;
	
	public int blockNum;
	
	public float duration;
	public float startPositionY;
	public float targetPositionY;
	
	public float startTime;
	public float delayTime;
	
	public Vector3 endPoint;
	public Vector3 startPoint;
	
	public bool isBombItem;
	public bool isColorItem;
	public bool isFeverItem;
	public bool isRandomItem;
	
	public tk2dSprite[] bonus;
	
	/// <summary>
	/// -1 means no bonus is set; HideBonus resets it to this value.
	/// </summary>
	private int activeNum = -1;
	
	// Use this for initialization
	void Awake ()
	{
		myTransform = transform;
		bombItem.gameObject.active = false;
		colorItem.gameObject.active = false;
		
		HideBonus();
	}
	
	void Start(){
		startPoint = transform.position;	
	}

	public void StartMove(float posY,float delay)
	{
		startTime = Time.time;
		duration = delay;
		startPoint = transform.position;
		endPoint = new Vector3(transform.position.x, posY, transform.position.z);
		isStart = true;
	}
	
	public void SetDisable() {
		
		// This guard stops a second call during the 0.3 s flash from starting another coroutine.
		if (isDisable) return;
		
		isDisable = true;
		transform.gameObject.GetComponent<tk2dAnimatedSprite>().SetFrame(5);
		StartCoroutine(Wait(0.3f));
	}
	
	/// <summary>
	/// After the delay, Wait shows the frame numbered by blockNum again and clears isDisable, so
	/// SetDisable can run again.
	/// </summary>
	IEnumerator Wait(float seconds) {
        yield return new WaitForSeconds(seconds);
		gameObject.GetComponent<tk2dAnimatedSprite>().SetFrame(blockNum);
		isDisable = false;
    }
	
	public void SetBonus(int num){
		// Indices above 9 are ignored. Bonuses set earlier stay visible, and activeNum keeps only
		// the last one.
		if(num > 9) return;
		bonus[num].gameObject.active = true;
		activeNum = num;
	}
	
	public void HideBonus(){
		for(int i = 0;i<10;i++) {
			bonus[i].gameObject.active = false;
		}
		activeNum = -1;
	}
	
	public int GetActiveBonus(){
		return activeNum;
	}
}
