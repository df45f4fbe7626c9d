/*
 * Counts frames over windows of at least one second and shows the rate to one decimal, both in the
 * attached GUIText and in a red box.
 */
using UnityEngine;

public class FPS : MonoBehaviour {
	
	private float _fps, _frame, _last;
	private GUIText _text;
	
	void Start () {
		_last = Time.time;
		_text = GetComponent<GUIText>();
	}
	
	void Update () 
	{
		float now = Time.time;
		if(now - _last >= 1)
		{
			// Adding 1 counts the current frame, so 59 earlier frames over 1.0 second gives 60.0.
			_fps = (_frame + 1) / (now - _last);
			_last = now;
			_frame = 0;
		}
		else
			_frame++;
		_text.text = string.Format("{0:f1}", _fps);
	}
	
	void OnGUI()
	{
		GUI.color = Color.red;
		GUI.skin.box.fontSize = 17;
		GUI.Box(new Rect(100, 10, 50, 25), string.Format("{0:f1}", _fps));
	}
}
