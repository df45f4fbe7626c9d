/*
 * Shows the average frame rate over each updateInterval in a red box at the top left.
 */
using UnityEngine;
public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5f;
	
	private  float accum   = 0;
	private  int   frames  = 0;
	private  float timeleft; 			
	private  string fpsStr = string.Empty;
	
	void  Start()
	{
	    Debug.Assert(guiText);
	    timeleft = updateInterval;
	}
	
	void  Update()
	{
	    timeleft -= Time.deltaTime;
	    // Adds one instant rate, scaled by timeScale; 30 frames at 60 fps in 0.5 s average to
	    // 60.00.
	    accum += Time.timeScale/Time.deltaTime;
	    ++frames;
		
	    if( timeleft <= 0.0 )
	    {
	        float fps = accum/frames;
			fpsStr = System.String.Format("{0:F2} FPS",fps);
	     
	        timeleft = updateInterval;
	        accum = 0.0f;
	        frames = 0;
	    }
	}
	
	void OnGUI() 
	{
		GUI.color = Color.red;
        GUI.skin.box.fontSize = 20;
       	GUI.Box(new Rect(20, 0, 100, 30), fpsStr);
	}
}
