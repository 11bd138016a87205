/*
 * Keeps a building's level and its upgrade timer, saving the level under BuildingLevelSaveKey and
 * the timer under BuildingTimerSaveKey, and charges for upgrades through GamePurchaseManager. Each
 * purchase method passes one of the Execute methods as its callback, and that callback checks the
 * building's state again before it starts or finishes the timer. The level only goes up in
 * UpdateUpgradeTimer, which runs when the timer reaches zero. Raising the level notifies
 * subclasses, experience listeners and _OnBuildingLevelChanged, in that order. Initialize loads
 * the timer before it reads the level, and DeInitialize unhooks the timer and replaces it with a
 * new one.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System;
using UnityEngine;
using Our.TableEditor;
using Our.UI;

namespace Our
{
	using Action = System.Action;
	/// <summary>
	/// With opt-in serialization, Newtonsoft writes only members marked JsonProperty, which here
	/// are the fields of the nested data classes.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class BuildingDataHandlerBase : GameDataHandlerBase, IExperienceSource
	{
		/// <summary>
		/// Gets the building, the level it now has and the level it had before.
		/// </summary>
		public delegate void OnBuildingLevelChangedDelegate(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel);
		/// <summary>
		/// Gets the seconds left right after a timer start; for an instant upgrade the timer was
		/// started at zero.
		/// </summary>
		public delegate void OnBuildingUpgradingDelegate(float remainingSeconds);

		private const string TAG = "BuildingDataHandlerBase: ";

		public abstract string BuildingName { get; }
		public abstract string BuildingLevelSaveKey { get; }
		protected abstract string BuildingTimerSaveKey { get; }

		/// <summary>
		/// Invoked only when the level really changes, after UpdateLevelBasedValues, the experience
		/// notification and OnBuildingLevelChanged have run.
		/// </summary>
		public OnBuildingLevelChangedDelegate _OnBuildingLevelChanged;
		public OnBuildingUpgradingDelegate _OnBuildingUpgrading;
		/// <summary>
		/// Raised only by ExecuteInstantUpgradeBuilingLevel, after the zero-length timer is started
		/// and saved.
		/// </summary>
		public Action OnInstantUpgradeByHC;

		/// <summary>
		/// Level 0 means the building is not built yet; level data starts at 1.
		/// </summary>
		public const int BUILDING_NOT_BUILT_LEVEL = 0;
		public const int _MinBuildingLevel = 1;

		[SerializeField]
		private LocalisedString _BuildingInfoDescription = new LocalisedString();
		public string BuildingInfoDescription { get { return _BuildingInfoDescription; } }

		/// <summary>
		/// Stays 0 until InitializeBuildingLevel reads the saved value.
		/// </summary>
		private int _BuildingLevel = BUILDING_NOT_BUILT_LEVEL;
		private GameDataTimer _UpgradingTimer = new GameDataTimer();

		protected BuildingDataHandlerBase() : base() { }

		public BuildingLevelDataBase GetBuildingFirstLevelDataBase()
		{
			return GetBuildingLevelDataBase(_MinBuildingLevel);
		}

		public abstract BuildingLevelDataBase GetBuildingLevelDataBase(int level);

		OnExperienceSourceChangedDelegate IExperienceSource.OnExperienceSourceChanged { get; set; }

		/// <summary>
		/// Adds up _ProvidedExperience for levels 1 to BuildingLevel. For example, at level 3 with
		/// 10, 20 and 30 the result is 60; at level 0 the loop does not run and the result is 0.
		/// </summary>
		int IExperienceSource.CalcCurrentExperience()
		{
			int exp = 0;
			for (int level = _MinBuildingLevel; level <= BuildingLevel; ++level)
				exp += GetBuildingLevelDataBase(level)._ProvidedExperience;

			return exp;
		}

		/// <summary>
		/// Clears the reach-zero handler before dropping the old timer so it can no longer call
		/// OnUpgradeTimerReachZero; Initialize loads the new one.
		/// </summary>
		public override void DeInitialize()
		{
			base.DeInitialize();

			_UpgradingTimer._OnReachZero = null;
			_UpgradingTimer = new GameDataTimer();
		}

		public override void Initialize()
		{
			// The timer is loaded and hooked before the saved level is set through the setter.
			base.Initialize();

			InitializeBuildingUpgrading();
			InitializeBuildingLevel();
		}

		#region Building Level
		public int BuildingLevel
		{
			get
			{
				return _BuildingLevel;
			}
			// Private setter: nothing happens when the value is unchanged. Otherwise the order is
			// the new value first, then the derived values, experience, the subclass hook and
			// finally the public delegate.
			private set
			{
				if (value != _BuildingLevel)
				{
					int oldBuildingLevel = _BuildingLevel;

					_BuildingLevel = value;

					UpdateLevelBasedValues();
					this.ExperienceSourceChanged();
					OnBuildingLevelChanged();

					if (_OnBuildingLevelChanged != null)
						_OnBuildingLevelChanged(this, _BuildingLevel, oldBuildingLevel);
				}
			}
		}

		public abstract int MaxBuildingLevel { get; set; }

		public bool IsBuildingBuilt { get { return BuildingLevel != BUILDING_NOT_BUILT_LEVEL; } }
		/// <summary>
		/// Uses &gt;= so any level above the maximum also counts as maximized.
		/// </summary>
		public bool IsBuildingLevelMaximized { get { return BuildingLevel >= MaxBuildingLevel; } }

		private void InitializeBuildingLevel()
		{
			// Goes through the setter, so notifications fire when the saved level differs from the
			// current one; a missing key gives 0 (not built).
			BuildingLevel = GameSaveController
				.Get()
				.GetInt(BuildingLevelSaveKey, BUILDING_NOT_BUILT_LEVEL);

			// Called again because the setter skips UpdateLevelBasedValues when the saved level
			// equals the current one, for example an unbuilt building at 0.
			UpdateLevelBasedValues();
		}

		protected virtual void UpdateLevelBasedValues() { }

		#endregion

		#region Upgrading timer

		#region Building Level Upgrading

		public bool IsUpgrading { get { return _UpgradingTimer.IsRunning; } }
		public float RemainingSecondsToUpgrade { get { return _UpgradingTimer.CalcRemainingSeconds(); } }

		/// <summary>
		/// Next level's build time in seconds, or 0 at max level; this way no level data past the
		/// maximum is looked up.
		/// </summary>
		public int TimeToUpgradeToNextLevel { get { return IsBuildingLevelMaximized ? 0 : GetBuildingLevelDataBase(BuildingLevel + 1)._BuildTime; } }

		/// <summary>
		/// Counts every handler whose timer is running; CanStartBuildingUpgrade compares this count
		/// with the player's limit.
		/// </summary>
		public static int CalcRunningUpgradingsCount()
		{
			int runningUpgradingsCount = 0;

			var gameData = GameData.Get();
			for (int buildingIndex = 0; buildingIndex < gameData.GetBuildingDataHandlersCount(); ++buildingIndex)
			{
				var buildingDataHandler = gameData.GetBuildingDataHandler(buildingIndex);
				if (buildingDataHandler.IsUpgrading)
					++runningUpgradingsCount;
			}

			return runningUpgradingsCount;
		}

		/// <summary>
		/// Returns the first upgrading handler in index order, because the loop condition stops as
		/// soon as one is found; returns null if none is upgrading.
		/// </summary>
		public static BuildingDataHandlerBase FindUpgradingBuilding()
		{
			BuildingDataHandlerBase upgradingBuilding = null;

			var gameData = GameData.Get();
			for (int buildingIndex = 0; upgradingBuilding == null && buildingIndex < gameData.GetBuildingDataHandlersCount(); ++buildingIndex)
			{
				var buildingDataHandler = gameData.GetBuildingDataHandler(buildingIndex);
				if (buildingDataHandler.IsUpgrading)
					upgradingBuilding = buildingDataHandler;
			}

			return upgradingBuilding;
		}

		/// <summary>
		/// Unlike FindUpgradingBuilding this scans every handler and keeps the last match; returns
		/// null when nothing matches.
		/// </summary>
		public static BuildingDataHandlerBase FindBuildingDataHandler(Predicate<BuildingDataHandlerBase> match)
		{
			BuildingDataHandlerBase BuildingDataHandlerBase = null;

			var gameData = GameData.Get();
			for(int i = 0; i < gameData.GetBuildingDataHandlersCount(); ++i)
			{
				var tmpBuildingDataHandlerBase = gameData.GetBuildingDataHandler(i);
				if (match(tmpBuildingDataHandlerBase))
					BuildingDataHandlerBase = tmpBuildingDataHandlerBase;
			}

			return BuildingDataHandlerBase;
		}

		/// <summary>
		/// True during the tutorial, when the limit is below 1 (no cap), or when fewer upgrades run
		/// than the limit. For example, with a limit of 2 and 2 running it returns false.
		/// </summary>
		public static bool CanStartBuildingUpgrade()
		{
			int maxUpgradingsCount = GameData.Get().PlayerDataHandler._MaxSimultaneousBuildingUpgradesCount;
			int runningUpgradingsCount = CalcRunningUpgradingsCount();

			return TutorialFlowController.TutorialRunning
				|| maxUpgradingsCount < 1
				|| runningUpgradingsCount < maxUpgradingsCount
				;
		}

		/// <summary>
		/// Both outputs are 0 and the result is false when the building can't be upgraded;
		/// otherwise they hold the next level's coin and resource costs.
		/// </summary>
		public bool GetNextLevelCost(out int coins, out int resources)
		{
			coins = 0;
			resources = 0;

			if (!CanUpgradeBuildingLevel())
				return false;

			var buildingLevelData = GetBuildingLevelDataBase(BuildingLevel + 1)._StandardUpgradeCostConfig;

			coins = buildingLevelData._SoftCurrencyCost._Coins;
			resources = buildingLevelData._SoftCurrencyCost._Resources;
			return true;
		}

		public bool CanUpgradeBuildingLevelWithCurrSoftCurrency()
		{
			bool canUpgradeWithSC = false;

			if (CanUpgradeBuildingLevel())
			{
				var levelData = GetBuildingLevelDataBase(BuildingLevel + 1);
				canUpgradeWithSC = GameData.Get().PlayerDataHandler.CanSpendSoftCurrency(levelData._StandardUpgradeCostConfig._SoftCurrencyCost);
			}

			return canUpgradeWithSC;
		}

		/// <summary>
		/// The max-level check comes before the level-data lookup, so short-circuiting avoids
		/// asking for level BuildingLevel + 1 past the maximum.
		/// </summary>
		public bool CanUpgradeBuildingLevel()
		{
			return !IsUpgrading
				&& !IsBuildingLevelMaximized
				&& GetBuildingLevelDataBase(BuildingLevel + 1)._RequiredCommanderLevel <= GameData.Get().PlayerDataHandler.Level
				;
		}

		/// <summary>
		/// When the limit of running upgrades is reached, hard currency pays for finishing the
		/// building that is upgrading now plus the converted missing soft currency. Otherwise the
		/// next level is bought with soft currency. If the limit is reached but no upgrading
		/// building is found, nothing happens.
		/// </summary>
		public void UpgradeBuilingLevel()
		{
			if (CanUpgradeBuildingLevel())
			{
				var upgradeLevelData = GetBuildingLevelDataBase(BuildingLevel + 1);

				if (!CanStartBuildingUpgrade())
				{
					var upgradingBuilding = FindUpgradingBuilding();
					if (upgradingBuilding != null)
					{
						var upgradeAndFinishAnotherBuildingPurchaseConfig = MilitaryBaseUpgradeBuildingScreen.Get().UpgradeAndInstantUpgradeAnotherBuildingPurchaseConfiguration;

						int upgradingBuildingHCCost = upgradingBuilding.CalcInstantFinishUpgradeHCCost();

						SoftCurrency nextLevelSCcost = upgradeLevelData._StandardUpgradeCostConfig._SoftCurrencyCost;
						SoftCurrency missingSCCost = GameData.Get().PlayerDataHandler.CalcMissingSoftCurrency(upgradeLevelData._StandardUpgradeCostConfig._SoftCurrencyCost);
						int missingSCHardCurrencyCost = GameData.Get().PlayerDataHandler.CalcSoftCurrencyToHardCurrency(missingSCCost);

						// The total is the hard-currency value of the missing soft currency plus
						// the cost of instantly finishing the other building.
						HardCurrencyPurchaseCostConfiguration purchaseCostConfig = new HardCurrencyPurchaseCostConfiguration(missingSCHardCurrencyCost + upgradingBuildingHCCost);

						GamePurchaseManager
							.Get()
							.PurchaseForHardCurrency(upgradeAndFinishAnotherBuildingPurchaseConfig, purchaseCostConfig, () => OnUpgradeBuildingAndInstantUpgradeOtherBuildingClicked(upgradingBuilding, nextLevelSCcost - missingSCCost));
					}
				}
				else
				{
					var purchaseConfig = new GamePurchaseManager.PurchaseForSoftCurrencyConfiguration();
					purchaseConfig._BadIcon = MilitaryBaseUpgradeBuildingScreen.Get().InstantUpgradePurchaseConfiguration._BadIcon;

					GamePurchaseManager
						.Get()
						.PurchaseForSoftCurrency(purchaseConfig, upgradeLevelData._StandardUpgradeCostConfig, ExecuteUpgradeBuilingLevel);
				}
				
			}
		}

		/// <summary>
		/// Soft currency is spent only after the other building has finished and this upgrade has
		/// started; on failure nothing is spent here.
		/// </summary>
		bool OnUpgradeBuildingAndInstantUpgradeOtherBuildingClicked(BuildingDataHandlerBase buildingToFinish, SoftCurrency upgradedBuildingNextLevelSCCost)
		{
			if (ExecuteUpgradeAndFinishAnotherBuilding(buildingToFinish))
			{
				GameData.Get().PlayerDataHandler.SpendSoftCurrency(upgradedBuildingNextLevelSCCost);

				return true;
			}

			return false;
		}

		#region HC Upgrades

		/// <summary>
		/// Hard-currency value of the next level's build time plus the value of its soft-currency
		/// cost, each rounded on its own; 0 at max level.
		/// </summary>
		public int CalcInstantUpgradeHCCost()
		{
			int instantUpgradeHCCost = 0;

			if (!IsBuildingLevelMaximized)
			{
				var playerData = GameData.Get().PlayerDataHandler;
				var levelData = GetBuildingLevelDataBase(BuildingLevel + 1);

				instantUpgradeHCCost += Mathf.RoundToInt(playerData.CalcTimeToHardCurrency(levelData._BuildTime));
				instantUpgradeHCCost += Mathf.RoundToInt(playerData.CalcSoftCurrencyToHardCurrency(levelData._StandardUpgradeCostConfig._SoftCurrencyCost));
			}

			return instantUpgradeHCCost;
		}

		public void InstantUpgradeBuilingLevel()
		{
			if (CanUpgradeBuildingLevel())
			{
				if (!CanStartBuildingUpgrade())
				{
					// Uses FindBuildingDataHandler, so when several buildings qualify the last one
					// found is finished.
					var buildingToFinish = FindBuildingDataHandler(b => b.IsUpgrading && b.CanInstantFinishUpgrade());
					if (buildingToFinish != null)
					{
						var instantUpgradeAndFinishAnotherBuildingPurchaseConfig = MilitaryBaseUpgradeBuildingScreen.Get().InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration;

						int instantUpgradeHCCost = CalcInstantUpgradeHCCost();
						int instantFinishAnotherUpgradeHCCost = buildingToFinish.CalcInstantFinishUpgradeHCCost();

						// The price is this building's full instant-upgrade cost plus the cost of
						// finishing the other building.
						var finalHCCost = new HardCurrencyPurchaseCostConfiguration(instantUpgradeHCCost + instantFinishAnotherUpgradeHCCost);

						GamePurchaseManager
							.Get()
							.PurchaseForHardCurrency(instantUpgradeAndFinishAnotherBuildingPurchaseConfig, finalHCCost, () => ExecuteInstantUpgradeAndFinishAnotherBuilding(buildingToFinish));
					}
				}
				else
				{
					var instantBuildPurchaseConfig = MilitaryBaseUpgradeBuildingScreen.Get().InstantUpgradePurchaseConfiguration;

					GamePurchaseManager
						.Get()
						.PurchaseForHardCurrency(instantBuildPurchaseConfig, new HardCurrencyPurchaseCostConfiguration(CalcInstantUpgradeHCCost()), ExecuteInstantUpgradeBuilingLevel);
				}
			}
		}

		#endregion HC Upgrades
		
		#endregion Level Upgrading

		#region Instant Finish Upgrade

		/// <summary>
		/// 0 unless an upgrade is running with time left; otherwise the remaining seconds converted
		/// to hard currency and rounded.
		/// </summary>
		public int CalcInstantFinishUpgradeHCCost()
		{
			int instantFinishHCCost = 0;

			if (CanInstantFinishUpgrade())
				instantFinishHCCost = Mathf.RoundToInt(GameData.Get().PlayerDataHandler.CalcTimeToHardCurrency(RemainingSecondsToUpgrade));

			return instantFinishHCCost;
		}

		public bool CanInstantFinishUpgrade()
		{
			// Remaining time must be above 0, so a running timer that has already run out can't be
			// bought out.
			return IsUpgrading && RemainingSecondsToUpgrade > 0f;
		}

		public void InstantFinishUpgrade()
		{
			if (CanInstantFinishUpgrade())
			{
				var purchaseConfig= MilitaryBaseUpgradeBuildingScreen.Get().InstantFinishUpgradePurchaseConfiguration;

				int instantFinishHCCost = CalcInstantFinishUpgradeHCCost();
				var purchaseCostConfig = new HardCurrencyPurchaseCostConfiguration(instantFinishHCCost);

				GamePurchaseManager
					.Get()
					.PurchaseForHardCurrency(purchaseConfig, purchaseCostConfig, ExecuteInstantFinishUpgrade);
			}
		}
		#endregion Instant Upgrade

		#endregion

		#region Virtual methods
		protected virtual void OnBeforeBuildingUpgrade() { }
		protected virtual void OnBuildingLevelChanged() { }
		#endregion Virtual methods

		#region Implementation
		/// <summary>
		/// Loads the saved timer state and then subscribes, so the level can rise when the timer
		/// runs out.
		/// </summary>
		private void InitializeBuildingUpgrading()
		{
			_UpgradingTimer.Load(GameSaveController.Get(), BuildingTimerSaveKey);
			_UpgradingTimer._OnReachZero += OnUpgradeTimerReachZero;
		}

		#region Execution of Purchase methods

		/// <summary>
		/// Checks again at callback time because the state may change while the purchase is
		/// pending; the result says whether the timer was started.
		/// </summary>
		bool ExecuteUpgradeBuilingLevel()
		{
			bool canUpgrade = CanUpgradeBuildingLevel();
			if (canUpgrade)
			{
				var upgradeLevelData = GetBuildingLevelDataBase(BuildingLevel + 1);

				_UpgradingTimer.StartTimer(upgradeLevelData._BuildTime);
				// Saved right away so that a restored timer resumes the running upgrade.
				_UpgradingTimer.Save(GameSaveController.Get(), BuildingTimerSaveKey);

				if (_OnBuildingUpgrading != null)
					_OnBuildingUpgrading(RemainingSecondsToUpgrade);
			}

			return canUpgrade;
		}

		/// <summary>
		/// Starts a zero-length timer; the level is not changed here and only rises when
		/// UpdateUpgradeTimer runs.
		/// </summary>
		bool ExecuteInstantUpgradeBuilingLevel()
		{
			bool canUpgrade = CanUpgradeBuildingLevel();
			if (canUpgrade)
			{
				_UpgradingTimer.StartTimer(0);

				_UpgradingTimer.Save(GameSaveController.Get(), BuildingTimerSaveKey);

				if (_OnBuildingUpgrading != null)
					_OnBuildingUpgrading(RemainingSecondsToUpgrade);

				if (OnInstantUpgradeByHC != null)
					OnInstantUpgradeByHC();
			}

			return canUpgrade;
		}

		/// <summary>
		/// Fast-forwards and saves the timer; the level rise is left to the timer's reach-zero
		/// path.
		/// </summary>
		bool ExecuteInstantFinishUpgrade()
		{
			bool canFinishTimer = CanInstantFinishUpgrade();
			if (canFinishTimer)
			{
				_UpgradingTimer.FastForwardTimerToNow();

				_UpgradingTimer.Save(GameSaveController.Get(), BuildingTimerSaveKey);
			}

			return canFinishTimer;
		}

		/// <summary>
		/// Finishes the other building first and starts this upgrade only if that worked. If this
		/// upgrade then fails, the other building stays finished and the result is false.
		/// </summary>
		bool ExecuteUpgradeAndFinishAnotherBuilding(BuildingDataHandlerBase buildingToFinish)
		{
			bool success = false;
			if (buildingToFinish.CanInstantFinishUpgrade())
			{
				if (CanUpgradeBuildingLevel())
				{
					if (buildingToFinish.ExecuteInstantFinishUpgrade())
						success = ExecuteUpgradeBuilingLevel();
				}
			}
			return success;
		}

		/// <summary>
		/// Same order as ExecuteUpgradeAndFinishAnotherBuilding, but this building's upgrade starts
		/// as a zero-length timer.
		/// </summary>
		bool ExecuteInstantUpgradeAndFinishAnotherBuilding(BuildingDataHandlerBase buildingToFinish)
		{
			bool success = false;
			if (buildingToFinish.CanInstantFinishUpgrade())
			{
				if (CanUpgradeBuildingLevel())
				{
					if (buildingToFinish.ExecuteInstantFinishUpgrade())
						success = ExecuteInstantUpgradeBuilingLevel();
				}
			}
			return success;
		}
		#endregion Execution of Purchase methods

		#region Click Methods

		private void OnUpgradeTimerReachZero(GameDataTimer timer)
		{
			UpdateUpgradeTimer();
		}
		#endregion Click Methods

		/// <summary>
		/// Does nothing, and leaves the timer as it is, unless the timer can finish and
		/// CanFinishUpgrade allows it. The hook runs before the timer stops, the level goes up
		/// through the setter, and then both values are saved.
		/// </summary>
		private void UpdateUpgradeTimer()
		{
			if (_UpgradingTimer.CanFinishTimedOperation && CanFinishUpgrade())
			{
				OnBeforeBuildingUpgrade();

				_UpgradingTimer.StopTimer();
				++BuildingLevel;

				_UpgradingTimer.Save(GameSaveController.Get(), BuildingTimerSaveKey);
				GameSaveController.Get().SetInt(BuildingLevelSaveKey, BuildingLevel);

				AnimateExperiencesForCurrentLevel();
			}
		}

		/// <summary>
		/// Needs no active fade and an existing MilitaryBaseController in MilitaryBase mode.
		/// </summary>
		private bool CanFinishUpgrade()
		{
			var milBaseController = MilitaryBaseController.Get();

			bool tutorialFadeIsActive = FadeScreen.IsFading;
			bool isInMilitaryBaseMode = milBaseController != null && milBaseController.BaseMode == MilitaryBaseController.MilitaryBaseMode.MilitaryBase;

			return !tutorialFadeIsActive && isInMilitaryBaseMode;
		}

		private void AnimateExperiencesForCurrentLevel()
		{
			var gainedCurrencyAnimScreen = GainedCurrencyAnimScreen.Get();

			if (gainedCurrencyAnimScreen != null)
				gainedCurrencyAnimScreen.AnimateExperienceFromNewBuildingLevel(this);
		}
		#endregion Implementation

		/// <summary>
		/// One row of per-level data, looked up by GetBuildingLevelDataBase with levels starting at
		/// 1.
		/// </summary>
		[Serializable]
		[TableEditorRowLevelData]
		public class BuildingLevelDataBase
		{
			[TooltipAttribute("Required commander level to upgrade a building."), JsonProperty, SerializeField]
			public int _RequiredCommanderLevel;

			[SerializeField, JsonProperty, Time(TimeAttribute.ValueType.Seconds), Tooltip("How long it takes to build this level of building. [s]")]
			public int _BuildTime;

			[SerializeField, JsonProperty, IncrementedNumberColumn]
			public int _ProvidedExperience;

			[SerializeField, JsonProperty, ExpandColumn]
			public SoftCurrencyPurchaseCostConfiguration _StandardUpgradeCostConfig = new SoftCurrencyPurchaseCostConfiguration();

		}

		/// <summary>
		/// Uses the obsolete single-price format whenever _PremiumSlotCountObsolete is not -1, and
		/// the per-slot cost list otherwise.
		/// </summary>
		[Serializable]
		public class PremiumSlotData
		{
			//Old format
			public const int _InvalidSlotCount = -1;
			[TooltipAttribute("How many premium (additional) slots can user purchase."), JsonProperty, SerializeField, UnityEngine.Serialization.FormerlySerializedAs("_PremiumSlotCount")]
			protected int _PremiumSlotCountObsolete;

			[Tooltip("Cost for purchasing single premium (additional) slot."), JsonProperty, SerializeField, UnityEngine.Serialization.FormerlySerializedAs("_UnlockPremiumSlotCostHCConfig")]
			protected HardCurrencyPurchaseCostConfiguration _UnlockPremiumSlotCostHCConfigObsolete = new HardCurrencyPurchaseCostConfiguration();

			//New format
			[SerializeField, JsonProperty]
			public List<int> _PremiumSlotCostsHC = new List<int>();

			public int PremiumSlotCount { get { return IsUsingObsoleteData ? _PremiumSlotCountObsolete : _PremiumSlotCostsHC.Count; } }
			bool IsUsingObsoleteData { get { return _PremiumSlotCountObsolete != _InvalidSlotCount; } }

			/// <summary>
			/// In the obsolete format every slot has the same price. In the new format the index
			/// must be within the list, or the List indexer throws.
			/// </summary>
			public int GetPremiumSlotCostHC(int slotIndex)
			{
				return IsUsingObsoleteData ? _UnlockPremiumSlotCostHCConfigObsolete._HardCurrencyCost : _PremiumSlotCostsHC[slotIndex];
			}
		}

		[Serializable]
		public class HardCurrencyPurchaseCostConfiguration
		{
			[SerializeField, JsonProperty, Tooltip("Hard Currency cost for a purchase.")]
			public int _HardCurrencyCost;

			public HardCurrencyPurchaseCostConfiguration() { }
			public HardCurrencyPurchaseCostConfiguration(int hcCost)
			{
				_HardCurrencyCost = hcCost;
			}
		}

		[Serializable]
		public class SoftCurrencyPurchaseCostConfiguration
		{
			[SerializeField, JsonProperty, ExpandColumn, Tooltip("Soft Currency cost for a purchase.")]
			public SoftCurrency _SoftCurrencyCost = new SoftCurrency();

			public SoftCurrencyPurchaseCostConfiguration() { }
			public SoftCurrencyPurchaseCostConfiguration(SoftCurrency scCost)
			{
				_SoftCurrencyCost = scCost;
			}
		}

		#region Gui properties
		/// <summary>
		/// Subclasses override this; the base class shows no properties.
		/// </summary>
		public virtual IEnumerable<BuildingGUIProperty> GetGUIProperties(int level)
		{
			return Enumerable.Empty<BuildingGUIProperty>();
		}

		/// <summary>
		/// Yields one experience property whose current and max values are both that level's
		/// _ProvidedExperience, with 0 as the previous value.
		/// </summary>
		public virtual IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties(int level)
		{
			BuildingUpgradeGUIProperty upgradeProperty = new BuildingUpgradeGUIProperty();

			var levelData = GetBuildingLevelDataBase(level);
			int experienceGain = levelData._ProvidedExperience;

			upgradeProperty._Configuration = BuildingUpgradeUnlockIndicatorsConfiguration.Get()._ExperienceGainConfig;
			upgradeProperty._PreviousLevelBaseValue = 0f;
			upgradeProperty._CurrentLevelBaseValue = experienceGain;
			upgradeProperty._MaxLevelBaseValue = experienceGain;

			yield return upgradeProperty;
		}
		#endregion Gui properties
	}
}
