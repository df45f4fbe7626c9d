using UnityEngine;

/// <summary>
/// The game's 2D camera. forceResolution, when set, is the screen size the scene is laid out for in
/// place of the device's own.
/// </summary>
public class c_tk2dGameCamera : MonoBehaviour {
	public Vector2 forceResolution;
}
