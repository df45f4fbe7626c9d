/*
 * Animates one confetti piece: it picks a random spin, scale, still frame and upward boost once,
 * then each frame moves up by the fading boost plus a step, spins, and destroys itself below y
 * -10.
 */
using UnityEngine;

public class ConfettiMain : MonoBehaviour {
	
	int rndMoveX;
	int rndMoveY;
	
	int rndX;
	int rndY;
	int rndZ;
	
	float upMovePower;
	
	
	// Use this for initialization
	void Start () {
		// Int Range excludes its max, so the boost is 20 to 49.
		upMovePower = Random.Range(20,50);
		
		rndMoveX = Random.Range(-1, 1);
		rndMoveY = Random.Range(-3, -6);
		
		rndX = Random.Range(-3, 3);
		rndY = Random.Range(-3, 3);
		rndZ = Random.Range(-3, 3);
		
		tk2dAnimatedSprite aSprite = gameObject.GetComponent<tk2dAnimatedSprite>();
		aSprite.Play("confetti");
		aSprite.Stop();
		// Play then Stop picks the clip but freezes it, so one of frames 0 to 6 shows still.
		aSprite.SetFrame(Random.Range(0, 7));
		
		
		// 5 to 9 divided by 10 gives a scale of 0.5 to 0.9.
		float sc = Random.Range(5, 10)/10f;
		transform.localScale = new Vector3(sc,sc,1);
	}
	
	// Update is called once per frame
	void Update () {
		
		// Boost falls 0.5 a frame and holds at 0; 30 lasts 60 frames.
		upMovePower -= 0.5f;
		if(upMovePower < 0) upMovePower = 0;
		
		float tempX = transform.position.x;
		float tempY = transform.position.y + rndMoveY;
		
		transform.position = new Vector3(tempX, tempY + upMovePower, transform.position.z);
		transform.Rotate(rndX, rndY, rndZ);
		
		if(transform.position.y < -10)
		{
			Destroy(gameObject);
		}
	}
}
