/*
 * A serializable data holder that pairs the ints c0 and c1 with a float amount.
 */
using UnityEngine;

[System.Serializable]
public class tk2dFontKerning
{
	public int c0;
	public int c1;
	public float amount;
}
