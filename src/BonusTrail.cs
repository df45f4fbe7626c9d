/*
 * Each frame, places the object at a fixed end point, keeping its own depth.
 */
using UnityEngine;

public class BonusTrail : MonoBehaviour {

	public Vector3 endPoint;
	public Vector3 startPoint;
	
	void Awake()
	{
		endPoint = new Vector3(260, 810, gameObject.transform.position.z);
	}
	
	// Update is called once per frame
	void Update () {
		// Lerp clamps 2.5 to 1, so this always yields endPoint.
		gameObject.transform.position = Vector3.Lerp(startPoint, endPoint,2.5f);
	}
}
