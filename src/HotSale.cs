/*
 * Shows the hot or sale badge object picked by index.
 */
using UnityEngine;

public class HotSale : MonoBehaviour {
	public GameObject[] hot;
	public GameObject[] sale;
	
	public void SetHot(int num)
	{
		hot[num].gameObject.active = true;
	}
	
	public void SetSale(int num)
	{
		sale[num].gameObject.active = true;
	}
}
