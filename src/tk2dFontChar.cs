using UnityEngine;

[System.Serializable]
public class tk2dFontChar
{
	/// <summary>
	/// Quad corners in p0 and p1, with matching texture coordinates in uv0 and uv1.
	/// </summary>
	public Vector3 p0, p1;
	public Vector3 uv0, uv1;
	public bool flipped;
	
	// Only used in distance field fonts
	public Vector2[] gradientUv;
	
	// Advance amount - advancing in the horizontal direction only
	public float advance;
}
