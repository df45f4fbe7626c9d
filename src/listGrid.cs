using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A list of rows made from rowPrefab, one per item given to setData, each cellHeight below the one
/// before. Every row gets its index, then its item, then starts loading its picture, through the
/// setIndex, setData and setLoad that each row class has.
/// </summary>
public class listGrid : MonoBehaviour {
	public GameObject rowPrefab;
	public float cellHeight = 100f;
	
	private List<GameObject> rows = new List<GameObject>();
	
	public void setData(List<object> data) {
		allInit();
		for(int i = 0; i < data.Count; i++) {
			GameObject row = (GameObject)Instantiate(rowPrefab);
			row.transform.parent = transform;
			row.transform.localPosition = new Vector3(0, -i * cellHeight, 0);
			row.active = true;
			row.SendMessage("setIndex", i);
			row.SendMessage("setData", data[i]);
			row.SendMessage("setLoad");
			rows.Add(row);
		}
	}
	
	/// <summary>
	/// Removes every row.
	/// </summary>
	public void allInit() {
		foreach(GameObject row in rows)
			Destroy(row);
		rows.Clear();
	}
}
