/*
 * Serializable order records, each pairing an orderId with a notificationId.
 */
using UnityEngine;

//---Goole구매정보
[System.Serializable]
public class GoogleOrder
{ 
	public string orderId;
	public string notificationId;
}
[System.Serializable]
public class GoogleOrderList
{ 
	public GoogleOrder[] orders;
}
