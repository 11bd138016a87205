using UnityEngine;

namespace Our
{
	/// <summary>
	/// Game data (soldier, cover) that has a skill tree: skill pairs unlocked by level, activated for soft currency,
	/// and an elite status bought for hard currency.
	/// </summary>
	public interface IGameDataWithSkillTree
	{
		SkillTree SkillTree { get; }

		int CurrentLevel { get; }

		GamePurchaseManager.PurchaseForHardCurrencyConfiguration EliteStatusPurchaseConfig { get; }

		BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration EliteStatusPurchaseCostConfig { get; }

		Sprite SkillPurchaseBadIcon { get; }

		void OnRegisterSkillLists();

		void OnSkillActivated(SkillDataHandlerBase activtedSkillData);

		void OnUnlockedEliteStatus();
	}
}
