using UnityEngine;
using System.Collections.Generic;

namespace lormevex{
	/// <summary>
	/// The price lists sent by the server, one per shop.
	/// </summary>
	public class Shop
	{
		public static List<ItemPrice> itemPriceList = new List<ItemPrice>();
		public static List<ItemPrice> lifePriceList = new List<ItemPrice>();
		public static List<ItemPrice> goldPriceList = new List<ItemPrice>();
		public static List<ItemPrice> moneyPriceList = new List<ItemPrice>();
	}
}
