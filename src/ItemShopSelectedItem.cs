/*
 * Shows one item icon by index, or hides the first six icons with their children.
 */
using UnityEngine;

public class ItemShopSelectedItem : MonoBehaviour {

	// Use this for initialization
	void Awake () {
			
	}
	public GameObject[] itemIcon;
	
	public void SetItem(int num)
	{
		itemIcon[num].SetActiveRecursively(true);
	}
	
	public void Remove()
	{
		// Needs itemIcon to hold at least six entries.
		for(int i=0;i<6;i++)
		{
			itemIcon[i].SetActiveRecursively(false);
		}
	}
}
