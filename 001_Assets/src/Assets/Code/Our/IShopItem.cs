/*
 * Describes a purchasable shop entry: its code, bonus, name, category, cost and cost type, sort
 * priority and an optional purchase question. It also has a hide check and ExecutePurchase, which
 * reports success as a bool.
 */
using UnityEngine;

namespace Our{
	public enum ShopItemCategory
	{
		Resources,
		Packages
	}

	/// <summary>
	/// Explicit values keep RealMoney at 0 and HardCurrency at 1 if members are reordered.
	/// </summary>
	public enum ShopItemCostType
	{
		RealMoney = 0,
		HardCurrency = 1
	}

	public interface IShopItem
	{
        string SkuGameCode { get; }
        int BonusPercentage { get; }

        string ItemName { get; }
		ShopItemCategory ItemCategory { get; }
		bool IsItemNew { get; }
		float ItemCost { get; }
		ShopItemCostType ItemCostType { get; }
		string OverridePurchaseQuestion { get; }
        int SortPriority { get; }

        bool ShouldHide();
        bool ExecutePurchase();
    }
}
