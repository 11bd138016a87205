namespace Our
{
	/// <summary>
	/// A building with work slots (hospital beds, cover production lines, scout missions) whose count grows by level
	/// and by premium slots bought for hard currency.
	/// </summary>
	public interface IGameDataWithSlots
	{
		int CurrentLevel { get; }

		int MaxLevel { get; }

		string BuildingName { get; }

		GamePurchaseManager.PurchaseForHardCurrencyConfiguration PurchasePremiumSlotConfiguration { get; }

		int GetNumberOfSlotsForLevel(int level);
	}
}
