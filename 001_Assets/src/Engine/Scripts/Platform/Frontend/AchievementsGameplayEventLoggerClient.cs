/*
 * Turns gameplay events received as a `GameplayEventLoggerClient` into achievement unlock
 * attempts, passing a running count to `AchievementManager.TryToUnlockAchievement`. Most events
 * test two achievements against the same count. Some counts arrive as all-time totals on the
 * event. Others, such as scrapyard missions finished and emplacements or power generators
 * destroyed, are kept in `GameSaveController` under keys prefixed with `_SaveStringRoot`. `Start`
 * subscribes to achievement unlocks, which then pay out the achievement's hard-currency reward.
 */
using UnityEngine;
using System.Linq;
using Our;

namespace Our
{
	public class AchievementsGameplayEventLoggerClient : GameplayEventLoggerClient
	{
		private const string TAG = "AchievementsGameplayEventLoggerClient: ";
		private const string _SaveStringRoot = "AchievementsGameplayEventLoggerClient/";

		/// <summary>
		/// `AchievementManager` must already exist when this `Start` runs, or the subscription
		/// throws.
		/// </summary>
		private void Start()
		{
			AchievementManager.Get()._OnAchievementUnlocked += OnAchievementUnlocked;
		}

		/// <summary>
		/// For example, "ScrapMissionsFinished" becomes
		/// "AchievementsGameplayEventLoggerClient/ScrapMissionsFinished".
		/// </summary>
		protected string GetSaveStringFor(string eventString)
		{
			return _SaveStringRoot + eventString;
		}

		#region GameplayEventLoggerClient Implementation
		
		/// <summary>
		/// Read, increment and write: with no saved value the default 0 makes the first finished
		/// mission store 1.
		/// </summary>
		public override void SendScrapyardMissionFinished(int missionType)
		{
			// Local save
			string key = GetSaveStringFor("ScrapMissionsFinished");
			int scrapMissionsFinished = GameSaveController.Get().GetInt(key, 0) + 1;
			GameSaveController.Get().SetInt(key, scrapMissionsFinished);

			AchievementManager.Get().TryToUnlockAchievement(AchievementType.Explorer, scrapMissionsFinished);
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.MarcoPolo, scrapMissionsFinished);
		}

		/// <summary>
		/// Destroying a generator raises both the generator counter and the general emplacement
		/// counter, since the second block runs for every emplacement name.
		/// </summary>
		private void OnEmplacementDestroyed(string emplacementName)
		{
			// need to handle emplacement type detection for the power generator destruction
			if (emplacementName == GameData.Get().BasicGeneratorDataHandler.GameDataTypeID)
			{
				string powerGeneratorsDestroyedKey = GetSaveStringFor("PowerGeneratorsDestroyed");
				int powerGeneratorDestructionCount = GameSaveController.Get().GetInt(powerGeneratorsDestroyedKey, 0) + 1;
				GameSaveController.Get().SetInt(powerGeneratorsDestroyedKey, powerGeneratorDestructionCount);

				AchievementManager.Get().TryToUnlockAchievement(AchievementType.PowerOutage, powerGeneratorDestructionCount);
				AchievementManager.Get().TryToUnlockAchievement(AchievementType.EMP, powerGeneratorDestructionCount);
			}

			string emplacementsDestroyedKey = GetSaveStringFor("EmplacementsDestroyed");
			int emplacementDestructionCount = GameSaveController.Get().GetInt(emplacementsDestroyedKey, 0) + 1;
			GameSaveController.Get().SetInt(emplacementsDestroyedKey, emplacementDestructionCount);
			
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.DemolitionDerby, emplacementDestructionCount);
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.TotalAnnihilation, emplacementDestructionCount);
		}

		/// <summary>
		/// All four destruction causes share one handler and count the same.
		/// </summary>
		public override void SendEmplacementDestroyedByPrimary(string emplacementName, string missionName)
		{
			OnEmplacementDestroyed(emplacementName);
		}

		public override void SendEmplacementDestroyedByPowerOutage(string emplacementName, string missionName)
		{
			OnEmplacementDestroyed(emplacementName);
		}

		public override void SendEmplacementDestroyedBySpecialAbility(string emplacementName, string missionName)
		{
			OnEmplacementDestroyed(emplacementName);
		}

		public override void SendEmplacementDestroyedByCommanderAbility(string emplacementName, string missionName)
		{
			OnEmplacementDestroyed(emplacementName);
		}

		public override void SendCoverConstructed(int allTimeCoversConstructed, string coverName)
		{
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.JuniorMechanic, allTimeCoversConstructed);
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.MasterEngineer, allTimeCoversConstructed);
		}

		public override void SendSoldierHealed(int allTimeHealedSoldiers, string soldierName)
		{
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.FieldMedic, allTimeHealedSoldiers);
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.RescueOperation, allTimeHealedSoldiers);
		}

		public override void SendSoldierInstantHealed(int allTimeInstantHealedSoldiers)
		{
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.NoTimeToWaste, allTimeInstantHealedSoldiers);
		}

		/// <summary>
		/// The type checks run in order, so a building matching an earlier branch never reaches the
		/// later ones.
		/// </summary>
		public override void SendBuildingUpgraded(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			if (building is HeadquartersBuildingDataHandler)
			{
				AchievementManager.Get().TryToUnlockAchievement(AchievementType.OperationConqueror, newBuildingLevel);
			}
			else if (building is VaultBuildingDataHandler)
			{
				AchievementManager.Get().TryToUnlockAchievement(AchievementType.TreasureKeeper, newBuildingLevel);
			}
			else if (building is ISoldierBuildingDataHandler)
			{
				// this is used to determine the overall application level - lowest 
				int minBarrackBoNLevel = int.MaxValue;
				(from keyValuePair in GameData.Get().AllDataHandlers
				 let barrackBon = keyValuePair.Value as BuildingDataHandlerBase
				 where barrackBon != null
				 where barrackBon is ISoldierBuildingDataHandler
					select barrackBon).ForEach(
					bound => minBarrackBoNLevel = Mathf.Min(bound.BuildingLevel, minBarrackBoNLevel));

				// Uses the lowest level among all `ISoldierBuildingDataHandler` buildings in
				// `GameData`; levels 3, 5 and 2 give 2. With none listed, the value stays
				// `int.MaxValue`.
				AchievementManager.Get().TryToUnlockAchievement(AchievementType.MasterOfArms, minBarrackBoNLevel);
			}
		}

		public override void SendSingleplayerStarsAcquired(int numStarsAllTime)
		{
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.Domination, numStarsAllTime);
		}

		public override void SendGoldAcquired(int numGoldAcquired, int numGoldAllTime)
		{
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.PennyPicker, numGoldAllTime);
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.LootHoarder, numGoldAllTime);
		}

		public override void SendScrapAcquired(int numScrapAcquired, int numScrapAllTime)
		{
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.ScrapCollector, numScrapAllTime);
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.JunkyardDiver, numScrapAllTime);
		}

		public override void SendVaultLooted(int allTimeLootedCount)
		{
			AchievementManager.Get().TryToUnlockAchievement(AchievementType.Warmonger, allTimeLootedCount);
		}
		
		#endregion

		/// <summary>
		/// Credits the achievement's hard-currency reward on unlock; an unknown ID grants nothing.
		/// </summary>
		private void OnAchievementUnlocked(string achievementID)
		{
			AchievementMap.AchievementData achievementData = AchievementManager.Get().GetAchievementData(achievementID);

			if (achievementData != null)
			{
				GameData.Get().PlayerDataHandler.AddHardCurrency(achievementData._HardCurrencyReward);
			}
		}
	}
}
