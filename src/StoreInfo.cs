/*
 * Describes one store's app id and its list of item name and id pairs. The lists are serializable
 * so they can be edited in the Unity inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StoreInfo
{

    [HideInInspector]
    public string name;
    public string appID = "empty";
    public Store targetStore = Store.Tstore;

    public StoreInfo(Store s)
    {
        // The name comes from the enum and is hidden from the inspector.
        name = s.ToString();
        targetStore = s;
    }
    
    /// <summary>
    /// Searched in order by getItemID and getItemName. The first entry whose name or id matches
    /// wins.
    /// </summary>
    public List<IPAItemInfo> _itemID = new List<IPAItemInfo>();
}
[System.Serializable]
public class IPAItemInfo
{
    public string name = "new Item";
    public string id = "none";
}
