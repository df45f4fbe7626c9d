using UnityEngine;

namespace lormevex{
	/// <summary>
	/// One entry of a shop price list. icon is "HOT", "SALE" or empty; dc is the sale text shown
	/// beside it; use above zero marks an item bought again automatically.
	/// </summary>
	public class ItemPrice
	{
		public string name = string.Empty;
		public int amount;
		public int money;
		public int gold;
		public string icon = string.Empty;
		public string dc = string.Empty;
		public int use;
	}
}
