/*
 * Drives a drifting white star. Its alpha bounces between 0.2 and 0.99, it grows and shrinks with
 * the alpha, and it moves upward each frame. Once past y 600 it restarts at y 270 with
 * re-randomized scale, fade, climb and rotation.
 */
using UnityEngine;

public class UpdateWhiteStarColor : MonoBehaviour {
	
	public tk2dSprite star;
	float a;
    float t;
	float speed;
	float sideMoveWidth;
	float sideMoveSpeed;
	float originX;
	int sideMoveFactor;
	int dir = 1;
	// Use this for initialization
	void Start () {
		originX = transform.position.x;
		ResetFactor();
			
	}
	
	void ResetFactor(){
		
		float s = UnityEngine.Random.Range(10,30); 
		float ss = UnityEngine.Random.Range(1.0f,3.0f); 
		float sss = UnityEngine.Random.Range(0.8f,1f); 
		star.scale = new Vector3(sss,sss,1);
		// The starting alpha and the pulse direction are both random, so stars pulse out of step
		// with one another.
		a = UnityEngine.Random.Range(0.2f,1f);
		speed = UnityEngine.Random.Range(1.5f,1.8f);
		// The integer Range excludes its maximum, which gives factors from 10 to 29.
		sideMoveFactor = UnityEngine.Random.Range(10,30);
		transform.Rotate(0,0,UnityEngine.Random.Range(0,360));
	}
	// Update is called once per frame
	void Update () {
		
		// Alpha reverses direction at each bound, changing by deltaTime per frame.
		if(a>0.99f){
			a = 0.99f;
			dir = dir*-1;
		}else if(a<0.2f){
			a = 0.2f;
			dir = dir*-1;
		}
		
	    a+=Time.deltaTime*dir;
		
		// With sideMoveWidth left at 0, any sideways offset is reset to originX here. The
		// horizontal position thus equals originX plus alpha times sideMoveFactor.
		if(originX-transform.position.x > sideMoveWidth){
			transform.position = new Vector3(originX,transform.position.y,transform.position.z);
			sideMoveSpeed =sideMoveSpeed*-1;
		}
		
		else if(transform.position.x-originX > sideMoveWidth){
			transform.position = new Vector3(originX,transform.position.y,transform.position.z);
			sideMoveSpeed =sideMoveSpeed*-1;
		}
		
		transform.localScale = new Vector3(a+0.2f,a+0.2f,1);
		star.color = new Color (1,1,1,a);
		// The climb of 1.5 to 1.8 units is applied per frame, not per second.
		transform.position = new Vector3(transform.position.x+a*sideMoveFactor,transform.position.y+speed,transform.position.z);
		if(transform.position.y > 600){
			
			// On wrap, x is kept and the star's look is drawn again.
			transform.position= new Vector3(transform.position.x,270,transform.position.z);
			ResetFactor();
		}
	}
}
