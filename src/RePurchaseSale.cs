/*
 * Shows one sale badge: 1 or 2 picks its own, 3 and up the third, and below 1 none.
 */
using UnityEngine;

public class RePurchaseSale : MonoBehaviour {

	public GameObject[] sale;
	
	public void SetSale(int num) 
	{
		gameObject.SetActiveRecursively(false);
		if (num > 0) 
		{
			if(num > 2) num = 3;
			sale[num - 1].SetActiveRecursively(true);
		}
	}

}
