/*
 * Scrolls the notice label leftward and returns it to its starting position once it has passed the
 * left edge; SetNotice changes the text and restarts the scroll.
 */
using UnityEngine;

public class GameNotice : MonoBehaviour 
{	
	public UILabel gameNotice;
	private Vector3 originPos;
	private float fontWith;
	private float speed = 2.0f;
	
	void Awake () 
	{	
		originPos = gameObject.transform.localPosition;
		fontWith = gameNotice.transform.localScale.x;
	}
	
	void Update () 
	{
		if( gameNotice.text != string.Empty ) 
		{
			// Moves 2 units per frame, so the scroll speed follows the frame rate.
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x - speed, 
																gameObject.transform.localPosition.y,
																gameObject.transform.localPosition.z);
			if( gameObject.transform.localPosition.x < -gameNotice.relativeSize.x*fontWith-(Screen.width/2)-100) 
			{
				gameObject.transform.localPosition = originPos;
			}
		}
	}
	
	public void SetNotice( string msg )
	{
		gameNotice.text = msg;
		gameObject.transform.localPosition = originPos;
	}
}
