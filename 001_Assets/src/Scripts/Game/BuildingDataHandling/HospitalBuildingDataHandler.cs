/*
 * Runs the hospital building: it keeps one HealedSoldierData per bed index, starts paid heals for
 * injured soldiers, finishes them when their timers allow, and sells or grants speed-ups.
 * UpdateLevelBasedValues builds HospitalProperties from the level table and the SlotsDataHandler
 * slot count. It then resizes the bed list, fills new beds from the save and finishes any heals
 * that are due. Each bed change is written through SaveBedData under per-bed keys.
 * UpdateHealedSoldiers clears finished beds and calls HealSoldier, and it is reached from timer
 * callbacks, injured-count events and level updates. One speed-up mode, instant heal or time
 * reduction, is fixed per save. Paid actions go through GamePurchaseManager or AdsPlayer with
 * callbacks that check state again before acting.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using System.Text;

using Our;
using Our.UI;
using Newtonsoft.Json;
using Our.TableEditor;

namespace Our
{
	/// <summary>
	/// JSON serialization is opt-in, so only members marked JsonProperty are written; the
	/// SerializeField-only purchase and GUI configs are left out of JSON.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class HospitalBuildingDataHandler : BuildingDataHandlerBase, IGameDataWithSlots
	{
		#region Classes
		/// <summary>
		/// One row per building level, stored from level 1 upward, so row 0 of _BuildingLevelData
		/// holds level 1.
		/// </summary>
		[System.Serializable]
		public class BuildingLevelData : BuildingLevelDataBase
		{
			[SerializeField][IncrementedNumberColumn]
			[JsonProperty]public int _HealCapacity;

		/// <summary>
		/// Used as a multiplier on the summed instant-heal-all price in
		/// CalculateInstantHealAllCostHC, so a value of 0.8 turns 50 into 40.
		/// </summary>
		[JsonProperty][SerializeField][IncrementedNumberColumn]
			public float _InstantHealAllDiscount;

            /// <summary>
            /// Copied into HospitalProperties only while the building is built, and shown as a GUI
            /// property for each level.
            /// </summary>
            [SerializeField]
            [JsonProperty]
            [IncrementedNumberColumn]
            public float _TroopHPBonus;
		}

		/// <summary>
		/// Only one mode is active per save. None is replaced by InitializeHealingSpeedUpMode, so
		/// at runtime one of the other two values decides whether the instant-heal or the
		/// reduce-time methods are allowed.
		/// </summary>
		public enum HealingSpeedUpMode
		{
			None,
			InstantHeal,
			ReduceHealTime
		}

		[System.Serializable]
		public class InstantHealConfiguration
		{
			/// <summary>
			/// Read by CanInstantHealSoldier and FindBedIndexWithSoldierForInstantHeal when one
			/// soldier type is instantly healed from outside the hospital screen.
			/// </summary>
			[JsonProperty][SerializeField][Tooltip("Affects soldier selection when user executes instant heal of a soldier (from soldier building screen): if checked, soldier which is already healed will be preffered.")]
			public bool _PreferSoldiersInHospital = false;

			[SerializeField][JsonProperty][Tooltip("Affects soldier selection when user executes instant heal of a soldier (from soldier building screen): if checked, soldiers with longest remaining time to heal will be preffered.")]
			public bool _PreferSoldiersWithLongestRemainingTime = true;
		}

		[System.Serializable]
		public class ReduceHealTimeConfiguration
		{
			/// <summary>
			/// Price and multipliers for the reduce-time mode; a multiplier of 0.5 turns 600
			/// remaining seconds on every occupied bed into 300.
			/// </summary>
			[JsonProperty][SerializeField]
			public BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration _ReduceHealAllTimeCost = new BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration(10);

			[SerializeField][JsonProperty][Tooltip("Multiplier to be applied on remaining healing time when 'reduce heal all' is purchased.")]
			public float _PurchasedHealingTimeMultiplier = 0.5f;

			[SerializeField][Tooltip("Multiplier to be applied on remaining healing time when user watch ads.")]
			[JsonProperty]public float _HealingTimeMultiplierForWatchingAds = 0.667f;
		}

		/// <summary>
		/// Snapshot rebuilt by UpdateLevelBasedValues; a new instance replaces the old one each
		/// time instead of being edited in place.
		/// </summary>
		public class HospitalProperties
		{
			public int _CurrentHealCapacity;
			public float _InstantHealAllHardCurrencyCostDiscount;
            public float _TroopHPBonus;
		}

		/// <summary>
		/// State of one bed. An empty type ID means nobody lies there. _ReferenceDuration keeps the
		/// unrounded heal time while the timer runs on its ceiling, and time reductions scale both
		/// together.
		/// </summary>
		public class HealedSoldierData
		{
			public string _SoldierGameDataTypeID = string.Empty;
			public GameDataTimer _HealTimer = new GameDataTimer();
			public SoftCurrency _Cost = SoftCurrency._Zero;
			public float _ReferenceDuration = 0.0f;
		}

		/// <summary>
		/// GUI row configs consumed by GetGUIProperties and GetUpgradeGUIProperties.
		/// </summary>
		[System.Serializable]
		private struct GUIPropertiesConfig
		{
			[SerializeField]
			public BuildingGUIProperty.Config _TroopHPBonus;
			[SerializeField]
			public BuildingUpgradeGUIProperty.Config _UpgradeHealingSlotsGUIConfig;
			[SerializeField]
			public BuildingUpgradeGUIProperty.Config _UpgradeTroopHPBonus;
		}
		#endregion

		#region Constants
		/// <summary>
		/// Raised with the bed index and soldier type. The finished event fires both when a heal
		/// completes in UpdateHealedSoldiers and when CancelHealingSoldier empties a bed.
		/// </summary>
		public delegate void OnSoldierHealEventDelegate(int bedIndex, string soldierGameDataTypeID);

		private const string TAG = "HospitalBuildingDataHandler: ";

		private const string _BuildingLevelSaveKey = "Hospital/BuildingLevel";
		private const string _UpgradeTimerSaveKey = "Hospital/UpgradeTimer";
		private const string _PremiumSlotsSaveKey = "Hospital/PremiumSlots";
		/// <summary>
		/// {0} is the bed index; the cost key adds the SoftCurrencyType as {1}, so each currency of
		/// each bed is saved as its own int.
		/// </summary>
		private const string _HealedSoldierTypeBaseSaveKey = "Hospital/Heal/{0}/Type";
		private const string _HealedSoldierTimerBaseSaveKey = "Hospital/Heal/{0}/Timer";
		private const string _HealedSoldierReferenceDurationBaseSaveKey = "Hospital/Heal/{0}/ReferenceDuration";
		private const string _HealedSoldierCostSaveKeyBase = "Hospital/Heal/{0}/Cost/{1}";
		private const string _HealingSpeedUpModeSaveKey = "Hospital/HealingSpeedUpMode";
		private const string _HealingBoostTimerSaveKey = "Hospital/HealingBoost";
		#endregion

		#region Serialized Fields
		[JsonProperty][SerializeField][Tooltip("If 'None' is selected, mode will be randomly selected with new save. If other value is selected, it will be always used.")]
		protected HealingSpeedUpMode _DefaultHealingSpeedUpMode = HealingSpeedUpMode.None;
		[JsonProperty][SerializeField]
		protected InstantHealConfiguration _InstantHealConfiguration = new InstantHealConfiguration();
		[JsonProperty][SerializeField]
		protected ReduceHealTimeConfiguration _ReduceHealTimeConfiguration = new ReduceHealTimeConfiguration();

		[SerializeField][JsonProperty]
		protected UnitCreationBoostData _HealingBoostConfiguration = new UnitCreationBoostData();

		[JsonProperty][SerializeField]
		protected List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();
		[JsonProperty]	[SerializeField]
		protected PremiumSlotData _HealingPremiumSlotData = new PremiumSlotData();

		/// <summary>
		/// Fraction of a bed's stored cost returned by RefundForCancellingHealingSoldier when a
		/// heal is cancelled.
		/// </summary>
		[SerializeField][JsonProperty]
		protected float _HealingCanceledRelativeRefund = 0.5f;

		[SerializeField]
		[Tooltip("Configuration of purchase for hard currency for premium soldier healing slots.")]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _PurchasePremiumHealingSlotConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		[SerializeField]
		[Tooltip("Configuration of purchase for hard currency for premium soldier healing slots. This is alternative purchase configuration for case when user tries to start healing soldier while there is no available healing slot.")]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _PurchasePremiumHealingSlotConfigurationNotAvailableSlots = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		//Events
		public OnSoldierHealEventDelegate _OnSoldierStartHealing = null;
		/// <summary>
		/// Subscribers should not assume the soldier is already healed when this fires from
		/// CancelHealingSoldier; no HealSoldier call happens there.
		/// </summary>
		public OnSoldierHealEventDelegate _OnSoldierFinishedHealing = null;

		//GUI
		[SerializeField]
		private GamePurchaseManager.PurchaseForSoftCurrencyConfiguration _HealSoldierPurchaseConfig = new GamePurchaseManager.PurchaseForSoftCurrencyConfiguration();

		[SerializeField]
		private LocalisedString _NoAvailableHealingSlot = new LocalisedString("HOSPITAL_NO_AVAILABLE_HEALING_SLOT");
		#endregion

		#region Non-Serialized Fields
		private HospitalProperties _CurrentHospitalProperties;

		/// <summary>
		/// Indexed by bed. It is sized to CurrentHealCapacity while the hospital is built and
		/// emptied when it is not, so any bed index passed to the accessors below must be below
		/// CurrentHealCapacity.
		/// </summary>
		private List<HealedSoldierData> _HealedSoldiers = new List<HealedSoldierData>();
		/// <summary>
		/// Loaded or picked in InitializeHealingSpeedUpMode and read by CanInstantHealMode and
		/// CanReduceHealingTimeMode.
		/// </summary>
		private HealingSpeedUpMode _HealingSpeedUpMode;

		[SerializeField]
		[Tooltip("Configuration of purchase for hard currency for instantly healing a soldier.")]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantHealForHardCurrencyConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();
		/// <summary>
		/// Invoked by the hard-currency instant heal paths just before the bed timers are
		/// fast-forwarded.
		/// </summary>
		public System.Action OnInstantHealByHC;

		[SerializeField]
		[Tooltip("Configuration of purchase for hard currency for instantly healing all soldiers.")]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantHealAllForHardCurrencyConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		[SerializeField]
		[Tooltip("Configuration of purchase for hard currency for reducing healing time of all soldiers for HC.")]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _ReduceHealingTimeForHardCurrencyConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		//GUI
		[SerializeField]
		private GamePurchaseManager.GeneralMessageConfiguration _SpeedUpHealingByAdsConfirmConfig = new GamePurchaseManager.GeneralMessageConfiguration();

		[SerializeField]
		private LocalisedString _NoHealedSoldiersWarning = new LocalisedString("HOSPITAL_NO_HEALED_SOLDIERS_WARNING");

		/// <summary>
		/// Its multiplier shortens heals started while it is active, and its activation event
		/// shortens heals already running.
		/// </summary>
		[SerializeField]
		private UnitCreationBoostDataHandler _HealingBoost = new UnitCreationBoostDataHandler();

		[SerializeField]
		private GUIPropertiesConfig _GUIPropertiesConfig;

		#endregion

		#region Properties
		public override string GameDataTypeID
		{
			get { return "HospitalBuilding"; }
		}

		/// <summary>
		/// The level count is the number of table rows; the setter resizes the table through
		/// SetSize.
		/// </summary>
		public override int MaxBuildingLevel
		{
			get { return _BuildingLevelData.Count; }
			set { _BuildingLevelData.SetSize(value); }
		}

		public override string BuildingName
		{
			get { return Localisation.Get().GetString("HOSPITAL_BUILDING_NAME"); }
		}

		public override string BuildingLevelSaveKey
		{
			get { return _BuildingLevelSaveKey; }
		}
		protected override string BuildingTimerSaveKey
		{
			get { return _UpgradeTimerSaveKey; }
		}

		/// <summary>
		/// Reading this before the building is built logs an error but still returns the stored
		/// value. That value holds zero capacity once UpdateLevelBasedValues has run, and is null
		/// before then.
		/// </summary>
		public HospitalProperties CurrentHospitalProperties
		{
			get
			{
				if (IsBuildingBuilt == false)
				{
					Debug.LogError(TAG + "Accessing hospital building data while the building is not even built!");
				}
				return _CurrentHospitalProperties;
			}
			set
			{
				_CurrentHospitalProperties = value;
			}
		}

		/// <summary>
		/// This comes from the slot handler's current slot count, not directly from the level
		/// table's _HealCapacity.
		/// </summary>
		public int CurrentHealCapacity
		{
			get { return CurrentHospitalProperties._CurrentHealCapacity; }
		}

		public float CurrentInstantHealHardCurrencyCostDiscount
		{
			get { return CurrentHospitalProperties._InstantHealAllHardCurrencyCostDiscount; }
		}
        #endregion

        public override BuildingLevelDataBase GetBuildingLevelDataBase(int level)
        {
            return GetBuildingLevelData(level);
        }

        /// <summary>
        /// Levels are 1-based: level 1 reads index 0, and level 0 or a level above MaxBuildingLevel
        /// makes the list indexer throw.
        /// </summary>
        public BuildingLevelData GetBuildingLevelData(int level)
        {
            return _BuildingLevelData[level - 1];
        }

        public int GetHealCapacityForLevel(int level)
		{
			return GetBuildingLevelData(level)._HealCapacity;
		}

		/// <summary>
		/// Created in Initialize; UpdateLevelBasedValues and the GUI methods read it, so they need
		/// Initialize to have run.
		/// </summary>
		public SlotsDataHandler HealingSlotsDataHandler
		{
			get; private set;
		}

		/// <summary>
		/// This unsubscribes from soldier injury events, then destroys each bed's timer and empties
		/// the bed list.
		/// </summary>
		public override void DeInitialize()
		{
			base.DeInitialize();

			InitializeHealedSoldiers(false);
			ClearHealedSoldiersData();
		}

		private void ClearHealedSoldiersData()
		{
			foreach (var healedSoldier in _HealedSoldiers)
			{
				GameDataTimer.SafeDestroyTimer(healedSoldier._HealTimer);
			}
			_HealedSoldiers.Clear();
		}

		/// <summary>
		/// The slot handler gets UpdateLevelBasedValues as its callback, and that method reads
		/// HealingSlotsDataHandler, so the handler is created first. The bed events, speed-up mode
		/// and boost are also set up before base.Initialize.
		/// </summary>
		public override void Initialize()
        {
            HealingSlotsDataHandler = new SlotsDataHandler();

			HealingSlotsDataHandler.Initialize(this, _HealingPremiumSlotData, _PremiumSlotsSaveKey, UpdateLevelBasedValues);

			InitializeHealedSoldiers(true);
			InitializeHealingSpeedUpMode();
			InitializeHealingBoost();
            
            base.Initialize();
        }

        /// <summary>
        /// This rebuilds the properties from the current level, refits the bed list to the new
        /// capacity and tells every soldier handler that the hospital values changed.
        /// </summary>
        protected override void UpdateLevelBasedValues()
        {
            base.UpdateLevelBasedValues();

			var newHospitalProperties = new HospitalProperties();
			// An unbuilt hospital gets zero capacity and no HP bonus, but still takes the heal-all
			// discount from level 1.
			if (IsBuildingBuilt == false)
			{
				var buildingLevelData = GetBuildingLevelData(1); //can happen during a new save
				newHospitalProperties._CurrentHealCapacity = 0;
				newHospitalProperties._InstantHealAllHardCurrencyCostDiscount = buildingLevelData._InstantHealAllDiscount;
                newHospitalProperties._TroopHPBonus = 0;
			}
			else
			{
				var buildingLevelData = GetBuildingLevelData(BuildingLevel);
				newHospitalProperties._CurrentHealCapacity = HealingSlotsDataHandler.GetCurrentSlotCount();
				newHospitalProperties._InstantHealAllHardCurrencyCostDiscount = buildingLevelData._InstantHealAllDiscount;
                newHospitalProperties._TroopHPBonus = buildingLevelData._TroopHPBonus;
			}

			CurrentHospitalProperties = newHospitalProperties;

			// This must run after the new properties are stored, because it sizes the bed list
			// from CurrentHealCapacity.
			UpdateLevelBaseValuesForHealedSoldiers();

			// Each soldier handler is notified, whether or not that soldier type has been created.
			var gameData = GameData.Get();
			for(int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i)
			{
                gameData.GetSoldierDataHandler(i).OnHospitalPropertiesUpdated();
			}
        }

		/// <summary>
		/// Calls Debug_InjureSoldiers(1) on every soldier type that has been created.
		/// </summary>
		public static void Debug_InjureAllSoldiers()
		{
			var gameData = GameData.Get();
			for(int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i)
			{
				var soldierDataHandler = gameData.GetSoldierDataHandler(i);
				if (soldierDataHandler.IsSoldierCreated == true)
				{
					soldierDataHandler.Debug_InjureSoldiers(1);
				}
			}
		}

		public int MaxLevel { get { return MaxBuildingLevel; } }
		public int CurrentLevel { get { return BuildingLevel; } }
		public GamePurchaseManager.PurchaseForHardCurrencyConfiguration PurchasePremiumSlotConfiguration { get { return _PurchasePremiumHealingSlotConfiguration; } } 

		/// <summary>
		/// This reads the table's _HealCapacity for the level, while CurrentHealCapacity uses the
		/// slot handler's current count.
		/// </summary>
		public int GetNumberOfSlotsForLevel(int level)
		{
			return GetBuildingLevelData(level)._HealCapacity;
		}

		/// <summary>
		/// The base heal time comes from the soldier's properties; any boost multiplier is applied
		/// later in ExecuteStartHealSoldier.
		/// </summary>
		public int CalcCurrentSoldierHealTime(SoldierDataHandlerBase soldierDataHandler)
		{
			return soldierDataHandler.CurrentSoldierProperties._HealTime;
		}

		public SoftCurrencyPurchaseCostConfiguration GetHealSoldierCostConfig(SoldierDataHandlerBase soldierDataHandler)
		{
			return soldierDataHandler.CurrentSoldierProperties._HealCost;
		}

		/// <summary>
		/// A bed counts as occupied only when it has a soldier type and a running timer, so a bed
		/// with a type whose timer has stopped counts as free.
		/// </summary>
		public bool IsBedOccupied(int bedIndex)
		{
			var healedSoldier = _HealedSoldiers[bedIndex];
			return StringExtensions.IsEmptyOrNull(healedSoldier._SoldierGameDataTypeID) == false && healedSoldier._HealTimer.IsRunning == true;
		}

		public bool IsAvailableBedForSoldier()
        {
            return GetFirstFreeBedIndex().IsValidIndex();
        }

		public string GetSoldierGameDataTypeIDOnBed(int bedIndex)
		{
			return _HealedSoldiers[bedIndex]._SoldierGameDataTypeID;
		}

		public SoldierDataHandlerBase GetSoldierDataHandlerOnBed(int bedIndex)
		{
			return GameData.Get().GetDataHandler<SoldierDataHandlerBase>(GetSoldierGameDataTypeIDOnBed(bedIndex));
		}

		/// <summary>
		/// Beds heal in parallel, so the time to heal all is the longest remaining time: beds with
		/// 120 and 300 seconds give 300. Null entries are skipped, and an empty list gives 0.
		/// </summary>
		public float CalcRemainingSecondsToHealAllSoldiers()
		{
			float maxRemainingSeconds = 0.0f;
			foreach (var healedSoldier in _HealedSoldiers)
			{
				if (healedSoldier == null)
				{
					continue;
				}
				float remainingSeconds = healedSoldier._HealTimer.CalcRemainingSeconds();
				if (remainingSeconds > maxRemainingSeconds)
				{
					maxRemainingSeconds = remainingSeconds;
				}
			}
			return maxRemainingSeconds;
		}

		public float GetRemainingSecondsToHeal(int bedIndex)
		{
			return _HealedSoldiers[bedIndex]._HealTimer.CalcRemainingSeconds();
		}

		public float GetReferenceHealingDuration(int bedIndex)
		{
			return _HealedSoldiers[bedIndex]._ReferenceDuration;
		}

		/// <summary>
		/// The scan stops at the first unoccupied bed below CurrentHealCapacity. If every bed is
		/// taken, it returns -1.
		/// </summary>
		public int GetFirstFreeBedIndex()
		{
			int firstFreeBedIndex = -1;
			for(int i = 0; firstFreeBedIndex.IsValidIndex() == false && i < CurrentHealCapacity; ++i)
			{
				if (IsBedOccupied(i) == false)
				{
					firstFreeBedIndex = i;
				}
			}
			return firstFreeBedIndex;
		}

		/// <summary>
		/// Counts unoccupied beds below CurrentHealCapacity; StartHealingAllSoldiers uses this as
		/// an upper bound on how many heals to start.
		/// </summary>
		public int GetNumerOfFreeBeds()
		{
			int numOfFreeBeds = 0;

			for (int i = 0; i < CurrentHealCapacity; ++i)
			{
				if (IsBedOccupied(i) == false)
				{
					++numOfFreeBeds;
				}
			}

			return numOfFreeBeds;
		}

		public int CalcHealedSoldiersCount()
		{
			int numOfHealedSoldiers = 0;

			for (int i = 0; i < CurrentHealCapacity; ++i)
			{
				if (IsBedOccupied(i) == true)
				{
					++numOfHealedSoldiers;
				}
			}

			return numOfHealedSoldiers;
		}

		public bool IsHealingSoldiers()
		{
			return CalcHealedSoldiersCount() > 0;
		}

		/// <summary>
		/// The type is compared only for occupied beds, so an empty bed still holding a stale type
		/// is not counted.
		/// </summary>
		public int CalcHealedSoldiersOfSoldierGameDataTypeIDCount(string soldierGameDataTypeID)
		{
			int count = 0;

			for (int i = 0; i < CurrentHealCapacity; ++i)
			{
                bool isBedOccupied = IsBedOccupied(i);
				bool isHealedSoldierForSoldierGameDataType = isBedOccupied ? GetSoldierGameDataTypeIDOnBed(i) == soldierGameDataTypeID : false;
				if (isBedOccupied == true && isHealedSoldierForSoldierGameDataType == true)
				{
					++count;
				}
			}

			return count;
		}

		/// <summary>
		/// Sums injured but not yet healing soldiers over every created soldier type.
		/// </summary>
		public int CalcInjuredNotHealedSoldiersCount()
		{
			int numberOfInjured = 0;

			var gameData = GameData.Get();
			for (int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i)
			{
				var soldierDataHandler = gameData.GetSoldierDataHandler(i);
				if (soldierDataHandler.IsSoldierCreated == true)
				{
					numberOfInjured += soldierDataHandler.CalcInjuredNotHealedSoldiersCount();
				}
			}

			return numberOfInjured;
		}

		/// <summary>
		/// Uses the first free bed, so with no free bed the -1 index makes this false.
		/// </summary>
		public bool CanStartHealingSoldier(SoldierDataHandlerBase soldierDataHandler)
		{
			return CanStartHealingSoldier(soldierDataHandler, GetFirstFreeBedIndex());
		}

		/// <summary>
		/// This needs a valid, unoccupied bed and at least one injured soldier of this type not
		/// already on a bed.
		/// </summary>
		public bool CanStartHealingSoldier(SoldierDataHandlerBase soldierDataHandler, int bedIndex)
		{
			return bedIndex.IsValidIndex() && IsBedOccupied(bedIndex) == false && soldierDataHandler.CalcInjuredNotHealedSoldiersCount() > 0;
		}

		public void StartHealingSoldier(string soldierGameDataTypeID)
		{
			StartHealingSoldier(GameData.Get().GetDataHandler<SoldierDataHandlerBase>(soldierGameDataTypeID));
		}

		/// <summary>
		/// With an injured soldier and a free bed, it opens a soft-currency purchase. With no free
		/// bed it offers a premium slot through the no-slot purchase config when possible;
		/// otherwise it shows the no-slot warning. With no injured soldiers it does nothing.
		/// </summary>
		public void StartHealingSoldier(SoldierDataHandlerBase soldierDataHandler)
		{
			if (soldierDataHandler.CalcInjuredNotHealedSoldiersCount() > 0)
			{
                if (CanStartHealingSoldier(soldierDataHandler) == true)
                {
					var costConfig = GetHealSoldierCostConfig(soldierDataHandler);
					// The callback calls the overload that picks the first free bed again when it
					// runs, so a bed taken in the meantime is not reused.
					GamePurchaseManager.Get().PurchaseForSoftCurrency(_HealSoldierPurchaseConfig,
					                                                  costConfig,
					                                                  () => { return ExecuteStartHealSoldier(soldierDataHandler, costConfig._SoftCurrencyCost); });
                }
                else if (HealingSlotsDataHandler.CanPurchasePremiumSlot() == true)
                {
                    HealingSlotsDataHandler.PurchasePremiumSlot(_PurchasePremiumHealingSlotConfigurationNotAvailableSlots);
                }
				else
				{
					SimpleMessagePopup.Get().ShowWarning(_NoAvailableHealingSlot);
				}
			}
		}

		/// <summary>
		/// Starts as many heals as min(injured, free beds) without a purchase dialog, paying each
		/// one directly. With 5 injured, 2 free beds and enough coins, 2 heals start and 2 payments
		/// are made. If nothing can start at all, it falls back to the single-soldier flow and its
		/// warnings.
		/// </summary>
		public void StartHealingAllSoldiers(SoldierDataHandlerBase soldierDataHandler)
		{
			int numberOfSoldiers = soldierDataHandler.CalcInjuredNotHealedSoldiersCount();
			int numberOfFreeBeds = GetNumerOfFreeBeds();
			if(numberOfSoldiers > 0 && numberOfFreeBeds > 0)
			{
				var costConfig = GetHealSoldierCostConfig(soldierDataHandler);
				var currHealingCost = costConfig._SoftCurrencyCost;
				for(; numberOfSoldiers > 0 && numberOfFreeBeds > 0; --numberOfSoldiers, --numberOfFreeBeds)
				{
					if (GameData.Get().PlayerDataHandler.CanSpendSoftCurrency(currHealingCost) == true)
					{
						// Payment happens only after the bed has been filled. The first failure or
						// unaffordable heal hands over to StartHealingSoldier, which shows the
						// purchase dialog, offers a premium slot or shows the warning.
						if(ExecuteStartHealSoldier(soldierDataHandler, GetFirstFreeBedIndex(), currHealingCost) == true)
						{
							GameData.Get().PlayerDataHandler.SpendSoftCurrency(currHealingCost);
						}
						else
						{
							StartHealingSoldier(soldierDataHandler);
							break;
						}
					}
					else
					{
						StartHealingSoldier(soldierDataHandler);
						break;
					}
				}
			}
			else
			{
				StartHealingSoldier(soldierDataHandler);
			}
		}

		/// <summary>
		/// Same as the single-soldier flow but for a chosen bed. It does nothing when that bed
		/// cannot take the soldier, with no premium-slot offer or warning.
		/// </summary>
		public void StartHealingSoldier(SoldierDataHandlerBase soldierDataHandler, int bedIndex)
		{
			if(CanStartHealingSoldier(soldierDataHandler, bedIndex) == true)
			{
				var costConfig = GetHealSoldierCostConfig(soldierDataHandler);
				GamePurchaseManager.Get().PurchaseForSoftCurrency(_HealSoldierPurchaseConfig,
																  costConfig,
																  () => { return ExecuteStartHealSoldier(soldierDataHandler, bedIndex, costConfig._SoftCurrencyCost); });
			}
		}

		/// <summary>
		/// Only a bed that is occupied and still has time left can be cancelled.
		/// </summary>
		public bool CanCancelHealingSoldier(int bedIndex)
		{
			return IsBedOccupied(bedIndex) == true && _HealedSoldiers[bedIndex]._HealTimer.CalcRemainingSeconds() > 0.0f;
		}

		/// <summary>
		/// Each currency of the stored cost is scaled by _HealingCanceledRelativeRefund and
		/// rounded; 30 coins at 0.5 give 15 back. An empty bed refunds zero.
		/// </summary>
		public SoftCurrency RefundForCancellingHealingSoldier(int bedIndex)
		{
			SoftCurrency refund = SoftCurrency._Zero;
			if (IsBedOccupied(bedIndex) == true)
			{
				refund = _HealedSoldiers[bedIndex]._Cost;
				refund._Coins = Mathf.RoundToInt(refund._Coins * _HealingCanceledRelativeRefund);
				refund._Resources = Mathf.RoundToInt(refund._Resources * _HealingCanceledRelativeRefund);
			}
			return refund;
		}

		/// <summary>
		/// The refund and the soldier type are read before the bed is cleared, because ClearBedData
		/// wipes both _Cost and the type ID.
		/// </summary>
		public void CancelHealingSoldier(int bedIndex)
		{
			if(CanCancelHealingSoldier(bedIndex) == true)
			{
				var refund = RefundForCancellingHealingSoldier(bedIndex);

				var soldierTypeID = _HealedSoldiers[bedIndex]._SoldierGameDataTypeID;

				ClearAndSaveBedData(bedIndex);

				GameData.Get().PlayerDataHandler.AddSoftCurrency(refund);

				if(_OnSoldierFinishedHealing != null)
				{
					_OnSoldierFinishedHealing(bedIndex, soldierTypeID);
				}

			}
		}

		/// <summary>
		/// Passing true subscribes OnSoldierInjured to every soldier handler's injured-count event,
		/// and false removes it; Initialize and DeInitialize must be paired to avoid double
		/// subscriptions.
		/// </summary>
		private void InitializeHealedSoldiers(bool initialize)
		{
			var gameData = GameData.Get();
			for (int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i)
			{
				var soldierDataHandler = gameData.GetSoldierDataHandler(i);
				if (initialize == true)
				{
					soldierDataHandler._OnInjuredSoldiersCountChanged += OnSoldierInjured;
				}
				else
				{
					soldierDataHandler._OnInjuredSoldiersCountChanged -= OnSoldierInjured;
				}
			}
		}

		/// <summary>
		/// While built, this sizes the list to the capacity and sets up beds still missing. It then
		/// finishes due heals, since a capacity change can leave beds ready. When not built, the
		/// list is emptied.
		/// </summary>
		private void UpdateLevelBaseValuesForHealedSoldiers()
		{
			if (IsBuildingBuilt == true)
			{
				_HealedSoldiers.SetSize(CurrentHealCapacity);
				for (int i = 0; i < CurrentHealCapacity; ++i)
				{
					var healedSoldier = _HealedSoldiers[i];
					// A null entry is a bed not set up yet. It is created, filled from the save
					// and hooked to its timer, while existing entries keep their live timers.
					if(healedSoldier == null)
					{
						healedSoldier = new HealedSoldierData();
						_HealedSoldiers[i] = healedSoldier;

						LoadBedData(i);

						healedSoldier._HealTimer._OnReachZero += OnSoldierHealTimerFinished;
					}
				}

				//If hospital capacity is immediately reduced, healed soldiers could be changed
				UpdateHealedSoldiers();
			}
			else
			{
				_HealedSoldiers.Clear();
			}
		}

		/// <summary>
		/// This checks the bed again and returns false without changes if it can no longer be used.
		/// The caller decides about payment from the return value.
		/// </summary>
		private bool ExecuteStartHealSoldier(SoldierDataHandlerBase soldierDataHandler, int bedIndex, SoftCurrency cost)
		{
			bool canHeal = CanStartHealingSoldier(soldierDataHandler, bedIndex);

			if(canHeal == true)
			{
				float soldierHealTime = CalcCurrentSoldierHealTime(soldierDataHandler);

				// An active boost shortens the heal at start; heals already running are shortened
				// by ExecuteHealingBoost when the boost activates.
				if (HealingBoost.IsBoostActive())
				{
					soldierHealTime *= HealingBoost.GetBoostTimeMultiplier();
				}

				_HealedSoldiers[bedIndex]._SoldierGameDataTypeID = soldierDataHandler.GameDataTypeID;
				// The timer runs on whole seconds rounded up: 90 seconds at a 0.75 boost give
				// 67.5, so the timer runs 68 while the reference duration keeps 67.5.
				_HealedSoldiers[bedIndex]._HealTimer.StartTimer(Mathf.CeilToInt(soldierHealTime));
				_HealedSoldiers[bedIndex]._ReferenceDuration = soldierHealTime;
				_HealedSoldiers[bedIndex]._Cost = cost;

				SaveBedData(bedIndex);

				if(_OnSoldierStartHealing != null)
				{
					_OnSoldierStartHealing(bedIndex, soldierDataHandler.GameDataTypeID);
				}

				TCSoundManager.Get().GuiAudioSource.PlayClip("hospital_soldier_clicked");
			}

			return canHeal;
		}
		private bool ExecuteStartHealSoldier(SoldierDataHandlerBase soldierDataHandler, SoftCurrency cost)
		{
			return ExecuteStartHealSoldier(soldierDataHandler, GetFirstFreeBedIndex(), cost);
		}
		/// <summary>
		/// Finishes every bed with a soldier whose timer reports CanFinishTimedOperation. It
		/// indexes _HealedSoldiers up to CurrentHealCapacity, so the list must already have that
		/// size.
		/// </summary>
		private void UpdateHealedSoldiers()
		{
			for(int i = 0; i < CurrentHealCapacity; ++i)
			{
				var healedSoldier = _HealedSoldiers[i];
				if(StringExtensions.IsEmptyOrNull(healedSoldier._SoldierGameDataTypeID) == false && healedSoldier._HealTimer.CanFinishTimedOperation == true)
				{
					var soldierTypeID = healedSoldier._SoldierGameDataTypeID;

					// The bed is cleared and saved before HealSoldier runs. If HealSoldier raises
					// the injured-count event, the reentrant UpdateHealedSoldiers call then finds
					// the bed empty and does not heal the same soldier twice.
					ClearAndSaveBedData(i);

					GameData.Get().GetDataHandler<SoldierDataHandlerBase>(soldierTypeID).HealSoldier();

					if (_OnSoldierFinishedHealing != null)
					{
						_OnSoldierFinishedHealing(i, soldierTypeID);
					}
				}
			}
		}
		/// <summary>
		/// This resets the bed in memory only; callers that need the change kept use
		/// ClearAndSaveBedData.
		/// </summary>
		private void ClearBedData(int bedIndex)
		{
			var healedSoldier = _HealedSoldiers[bedIndex];
			healedSoldier._SoldierGameDataTypeID = string.Empty;
			healedSoldier._HealTimer.StopTimer();
			healedSoldier._ReferenceDuration = 0.0f;
			healedSoldier._Cost = SoftCurrency._Zero;
		}
		private void ClearAndSaveBedData(int bedIndex)
		{
			ClearBedData(bedIndex);
			SaveBedData(bedIndex);
		}
		/// <summary>
		/// Writes the type, timer, reference duration and one int per SoftCurrencyType for this
		/// bed, mirroring LoadBedData key for key.
		/// </summary>
		private void SaveBedData(int bedIndex)
		{
			var healedSoldier = _HealedSoldiers[bedIndex];
			GameSaveController.Get().SetString(GetHealedSoldierTypeSaveKey(bedIndex), healedSoldier._SoldierGameDataTypeID);
			healedSoldier._HealTimer.Save(GameSaveController.Get(), GetHealedSoldierTimerSaveKey(bedIndex));
			GameSaveController.Get().SetFloat(GetHealedSoldierReferenceDurationSaveKey(bedIndex), healedSoldier._ReferenceDuration);
			for (int i = 0; i < SoftCurrency.Count; ++i)
			{
				SoftCurrencyType currType = (SoftCurrencyType)i;
				GameSaveController.Get().SetInt(GetHealedSoldierCostSaveKey(bedIndex, currType), healedSoldier._Cost[currType]);
			}
		}
		/// <summary>
		/// Missing keys load as an empty type, zero duration and zero cost, which leaves the bed
		/// free.
		/// </summary>
		private void LoadBedData(int bedIndex)
		{
			var healedSoldier = _HealedSoldiers[bedIndex];
			healedSoldier._SoldierGameDataTypeID = GameSaveController.Get().GetString(GetHealedSoldierTypeSaveKey(bedIndex), string.Empty);
			healedSoldier._HealTimer.Load(GameSaveController.Get(), GetHealedSoldierTimerSaveKey(bedIndex));
			healedSoldier._ReferenceDuration = GameSaveController.Get().GetFloat(GetHealedSoldierReferenceDurationSaveKey(bedIndex), 0.0f);
			for(int i = 0; i < SoftCurrency.Count; ++i)
			{
				SoftCurrencyType currType = (SoftCurrencyType)i;
				healedSoldier._Cost[currType] = GameSaveController.Get().GetInt(GetHealedSoldierCostSaveKey(bedIndex, currType), 0);
			}
		}

		/// <summary>
		/// Any bed's timer reaching zero rescans all beds rather than only that bed.
		/// </summary>
		private void OnSoldierHealTimerFinished(GameDataTimer timer)
		{
			UpdateHealedSoldiers();
		}
		/// <summary>
		/// Beds exist only while built, so the rescan is skipped otherwise.
		/// </summary>
		private void OnSoldierInjured(int newInjuredSoldiersCount)
		{
			if(IsBuildingBuilt)
			{
				UpdateHealedSoldiers();
			}
		}

		private static string GetHealedSoldierTypeSaveKey(int bedIndex)
		{
			return _HealedSoldierTypeBaseSaveKey.Format_(bedIndex);
		}
		private static string GetHealedSoldierTimerSaveKey(int bedIndex)
		{
			return _HealedSoldierTimerBaseSaveKey.Format_(bedIndex);
		}
		private static string GetHealedSoldierReferenceDurationSaveKey(int bedIndex)
		{
			return _HealedSoldierReferenceDurationBaseSaveKey.Format_(bedIndex);
		}

	    private static string GetHealedSoldierCostSaveKey(int bedIndex, SoftCurrencyType type)
		{
			return _HealedSoldierCostSaveKeyBase.Format_(bedIndex, type);
		}

		#region HEALING_SPEED_UP_MODES
		/// <summary>
		/// The saved mode wins unless _DefaultHealingSpeedUpMode forces a mode. When neither gives
		/// one, a mode is picked at random, and the result is saved only when it differs from what
		/// was loaded.
		/// </summary>
		public void InitializeHealingSpeedUpMode()
		{
			_HealingSpeedUpMode = (HealingSpeedUpMode)(GameSaveController.Get().GetInt(_HealingSpeedUpModeSaveKey, (int)HealingSpeedUpMode.None));

			var originalMode = _HealingSpeedUpMode;

			if(_DefaultHealingSpeedUpMode != HospitalBuildingDataHandler.HealingSpeedUpMode.None)
			{
				_HealingSpeedUpMode = _DefaultHealingSpeedUpMode;
			}
			else if (_HealingSpeedUpMode == HospitalBuildingDataHandler.HealingSpeedUpMode.None)
			{
				System.Array values = System.Enum.GetValues(typeof(HealingSpeedUpMode));
				// Random.Range with ints excludes the upper bound, so with three enum values it
				// picks index 1 or 2 and never None.
				_HealingSpeedUpMode = (HealingSpeedUpMode)values.GetValue(Random.Range(1, values.Length));
			}

			if (originalMode != _HealingSpeedUpMode)
			{
				GameSaveController.Get().SetInt(_HealingSpeedUpModeSaveKey, (int)_HealingSpeedUpMode);
			}
		}

		public bool CanInstantHealMode()
		{
			return _HealingSpeedUpMode == HospitalBuildingDataHandler.HealingSpeedUpMode.InstantHeal;
		}

		public bool CanReduceHealingTimeMode()
		{
			return _HealingSpeedUpMode == HospitalBuildingDataHandler.HealingSpeedUpMode.ReduceHealTime;
		}

		/// <summary>
		/// Among beds of this type that can be instant-healed, the first match is taken. Later beds
		/// replace it only when isLongerRemainingTime equals the preference flag. Returns -1 when
		/// no bed matches.
		/// </summary>
		public int FindBedIndexWithSoldierForInstantHeal(string soldierGameDataTypeID)
		{
			int bedIndex = -1;
			float maxRemainingSeconds = 0.0f;
			for (int i = 0; i < _HealedSoldiers.Count; ++i)
			{
				bool canInstantHealSoldierOnBed = CanInstantHealSoldierOnBed(i);
				bool isSameTypeAsSoldierGameDataTypeID = GetSoldierGameDataTypeIDOnBed(i) == soldierGameDataTypeID;
				if(canInstantHealSoldierOnBed == true && isSameTypeAsSoldierGameDataTypeID == true)
				{
					float remainingSeconds = GetRemainingSecondsToHeal(i);
					if(bedIndex.IsValidIndex() == false)
					{
						bedIndex = i;
						maxRemainingSeconds = remainingSeconds;
					}
					else
					{
						bool isLongerRemainingTime = remainingSeconds > maxRemainingSeconds;
						// With the flag true, a bed replaces the pick only if its time is strictly
						// longer, so ties keep the earlier bed. With it false, any bed that is not
						// longer replaces it, so the shortest wins and ties go to the later bed.
						if(isLongerRemainingTime == _InstantHealConfiguration._PreferSoldiersWithLongestRemainingTime)
						{
							bedIndex = i;
							maxRemainingSeconds = remainingSeconds;
						}
					}
				}
			}
			return bedIndex;
		}

        /// <summary>
        /// The hard-currency price comes from the bed's remaining seconds, converted by the player
        /// data handler; an empty bed costs 0.
        /// </summary>
        public int GetInstantHealSoldierCost(int bedIndex)
        {
            int cost = 0;
            if (IsBedOccupied(bedIndex))
            {
                cost = GameData.Get().PlayerDataHandler.CalcCreationTimeToHardCurrency(GetRemainingSecondsToHeal(bedIndex));
            }
            return cost;
        }

        public bool CanInstantHealSoldierOnBed(int bedIndex)
        {
            return CanInstantHealMode() && IsBedOccupied(bedIndex) && GetRemainingSecondsToHeal(bedIndex) > 0.0f;
        }

		/// <summary>
		/// Example: 3 injured with 1 of them on a bed and _PreferSoldiersInHospital false gives 1
		/// available, no bed is searched, and the result is true with bed -1. That means heal one
		/// outside the hospital. With 1 injured on a bed, the bed is searched and used.
		/// </summary>
		public bool CanInstantHealSoldier(SoldierDataHandlerBase soldierDataHandler, out int soldierBedIndex)
		{
			bool canInstantHeal = false;
			soldierBedIndex = -1;
			if(CanInstantHealMode() == true && IsBuildingBuilt == true)
			{
				int numberOfInjured = soldierDataHandler.InjuredSoldiers;
				if (numberOfInjured > 0)
				{
					int numberOfAvailableToHeal = Mathf.Min(numberOfInjured, CalcHealedSoldiersOfSoldierGameDataTypeIDCount(soldierDataHandler.GameDataTypeID));
					bool healedSoldierAvailable = (numberOfAvailableToHeal > 0) && ((numberOfInjured == numberOfAvailableToHeal) || (_InstantHealConfiguration._PreferSoldiersInHospital == true));
					if (healedSoldierAvailable == true)
					{
						soldierBedIndex = FindBedIndexWithSoldierForInstantHeal(soldierDataHandler.GameDataTypeID);
						if(soldierBedIndex.IsValidIndex() && CanInstantHealSoldierOnBed(soldierBedIndex) == true)
						{
							canInstantHeal = true;
						}
					}
					if (canInstantHeal == false)
					{
						//We don't have any soldier currently healed - only the 1 which is not in the hospital yet
						soldierBedIndex = -1;
						// This case is reached when no suitable bed was found. It is true only if
						// some injured soldiers of this type are not lying on a bed.
						canInstantHeal = numberOfInjured > numberOfAvailableToHeal;
					}
				}
			}

			return canInstantHeal;
		}

		/// <summary>
		/// The bed index result is discarded; only the yes or no answer is passed on.
		/// </summary>
		public bool CanInstantHealSoldier(SoldierDataHandlerBase soldierDataHandler)
		{
#pragma warning disable 0219
			int soldierBedIndex = 0;
#pragma warning restore 0219
			return CanInstantHealMode() && CanInstantHealSoldier(soldierDataHandler, out soldierBedIndex);
		}

		/// <summary>
		/// The price is fixed when the purchase opens; the callback checks the bed again before
		/// acting.
		/// </summary>
		public void InstantHealSoldier(int bedIndex)
		{
			if (CanInstantHealSoldierOnBed(bedIndex) == true)
			{
				GamePurchaseManager.Get().PurchaseForHardCurrency(_InstantHealForHardCurrencyConfiguration, new HardCurrencyPurchaseCostConfiguration(GetInstantHealSoldierCost(bedIndex)),
                    () => { return ExecuteInstantHealSoldier(bedIndex); });
			}
		}

		//Local method to not retrieve anything in the class (solider may be injured but already healed - dependancy)
		private bool ExecuteInstantHealSoldier(int bedIndex)
		{
			// The bed may have finished or been cleared while the purchase dialog was open.
			bool canInstantHeal = CanInstantHealSoldierOnBed(bedIndex);
			if (canInstantHeal)
			{
				if(OnInstantHealByHC != null) { OnInstantHealByHC(); }
				// The heal is not finished here: the bed is freed and HealSoldier called by
				// UpdateHealedSoldiers once the timer can finish.
				_HealedSoldiers[bedIndex]._HealTimer.FastForwardTimerToNow();
				SaveBedData(bedIndex);
			}
			else
			{
				MessageBoxScreen.ShowMessage("Selected bed is empty - no soldier to be healed on it!", MessageBoxScreen.MessageIconType.Warning);
			}
			return canInstantHeal;
		}

		//Local method to retrieve info about soldier so we can pass it to client
		private bool ExecuteInstantHealSoldier(SoldierDataHandlerBase soldierDataHandler)
		{
#pragma warning disable 0219
			int bedIndex = -1;
#pragma warning restore 0219
			bool canInstantHeal = CanInstantHealSoldier(soldierDataHandler, out bedIndex);
			if (canInstantHeal)
			{
				if (bedIndex.IsValidIndex())
				{
					ExecuteInstantHealSoldier(bedIndex);
					if(OnInstantHealByHC != null) { OnInstantHealByHC(); }
				}
				else
				{
					soldierDataHandler.HealSoldier();
				}
			}
			else
			{
				MessageBoxScreen.ShowMessage("No soldier remains injured!", MessageBoxScreen.MessageIconType.Warning);
			}
			return canInstantHeal;
		}
		#endregion HEALING_SPEED_UP_MODES

		#region INSTANT_HEAL_ALL
		/// <summary>
		/// This sums the per-bed instant prices and applies the level's discount multiplier. Any
		/// non-zero total stays at least 1.
		/// </summary>
		public int CalculateInstantHealAllCostHC()
		{
			int totalCost = 0;
			for(int i = 0; i < CurrentHealCapacity; ++i)
			{
				if (IsBedOccupied(i) == true && CanInstantHealSoldierOnBed(i) == true)
				{
					totalCost += GetInstantHealSoldierCost(i);
				}
			}

			if(totalCost > 0)
			{
				// Beds costing 30 and 20 with a multiplier of 0.8 give 40; a total of 1 with a
				// multiplier of 0.3 rounds to 0 and is raised to 1.
				totalCost = Mathf.Max(1, Mathf.RoundToInt(CurrentInstantHealHardCurrencyCostDiscount * totalCost));
			}

			return totalCost;
		}
		
		public bool CanInstantHealAll()
		{
			return CanInstantHealMode() && CalculateInstantHealAllCostHC() > 0;
		}

		public void InstantHealAllForHC()
		{
			if(CanInstantHealAll() == true)
			{
				GamePurchaseManager.Get().PurchaseForHardCurrency(_InstantHealAllForHardCurrencyConfiguration, new HardCurrencyPurchaseCostConfiguration(CalculateInstantHealAllCostHC()), ExecuteInstantHealAllForHC);
			}
			else if(IsHealingSoldiers() == false)
			{
				SimpleMessagePopup.Get().ShowWarning(_NoHealedSoldiersWarning);
			}
		}

		/// <summary>
		/// Watching an ad heals all without charging; the warning appears only when no bed is
		/// healing.
		/// </summary>
		public void InstantHealAllByWatchingAds()
		{
			if(CanInstantHealAll() == true)
			{
				AdsPlayer.Get().OpenAd(ExecuteInstantHealAllByWatchingAds, _SpeedUpHealingByAdsConfirmConfig._Icon);
			}
			else if(IsHealingSoldiers() == false)
			{
				SimpleMessagePopup.Get().ShowWarning(_NoHealedSoldiersWarning);
			}
		}

		/// <summary>
		/// Returns whether it acted, for the purchase manager; the check is repeated since beds may
		/// have finished during the purchase.
		/// </summary>
		private bool ExecuteInstantHealAllForHC()
		{
			bool canInstantHealAll = CanInstantHealAll();
			if (canInstantHealAll == true)
			{
				if(OnInstantHealByHC != null) { OnInstantHealByHC(); }
				ExecuteInstantHealAll();
			}
			return canInstantHealAll;
		}

		private void ExecuteInstantHealAllByWatchingAds()
		{
			if (CanInstantHealAll() == true)
			{
				ExecuteInstantHealAll();
			}
		}

		/// <summary>
		/// Fast-forwards each bed that can still be instant-healed and saves it; completion then
		/// follows the timer-driven UpdateHealedSoldiers path.
		/// </summary>
		private void ExecuteInstantHealAll()
		{
			for (int i = 0; i < CurrentHealCapacity; ++i)
			{
				if (IsBedOccupied(i) == true && CanInstantHealSoldierOnBed(i))
				{
					_HealedSoldiers[i]._HealTimer.FastForwardTimerToNow();
					SaveBedData(i);
				}
			}
		}
		#endregion INSTANT_HEAL_ALL

		#region REDUCE_HEALING_TIME
		public int GetReduceHealingTimeHCCost()
		{
			return _ReduceHealTimeConfiguration._ReduceHealAllTimeCost._HardCurrencyCost;
		}

		public bool CanReduceHealingTime()
		{
			return CanReduceHealingTimeMode() && IsHealingSoldiers();
		}

		/// <summary>
		/// Shows a confirm message first, then opens the ad; without an available ad it warns
		/// instead. The empty-hospital warning takes priority over the mode check.
		/// </summary>
		public void ReduceHealingTimeByWatchingAds()
		{
			if(IsHealingSoldiers() == false)
			{
				SimpleMessagePopup.Get().ShowWarning(_NoHealedSoldiersWarning);
			}
			else if(CanReduceHealingTime() == true)
			{
				if(AdsPlayer.Get().IsAdAvailable() == true)
				{
					GamePurchaseManager.Get().ShowGeneralMessage(_SpeedUpHealingByAdsConfirmConfig, OpenAdsToReduceHealingTime);
				}
				else
				{
					AdsPlayer.Get().ShowWarningAboutNoAvailableAds(_SpeedUpHealingByAdsConfirmConfig._Icon);
				}
			}
		}

		private void OpenAdsToReduceHealingTime()
		{
            AdsPlayer.Get().OpenAd(ExecuteReduceHealingTimeByWatchingAds, _SpeedUpHealingByAdsConfirmConfig._Icon);
		}

		/// <summary>
		/// Charges the fixed cost from _ReduceHealAllTimeCost, not a price based on remaining time.
		/// </summary>
		public void ReduceHealingTimeForHC()
		{
			if(IsHealingSoldiers() == false)
			{
				SimpleMessagePopup.Get().ShowWarning(_NoHealedSoldiersWarning);
			}
			else if(CanReduceHealingTime() == true)
			{
			    GamePurchaseManager.Get().PurchaseForHardCurrency(_ReduceHealingTimeForHardCurrencyConfiguration,  _ReduceHealTimeConfiguration._ReduceHealAllTimeCost, ExecuteReduceHealingTimeForHC);
			}
		}

		private void ExecuteReduceHealingTimeByWatchingAds()
		{
			if(CanReduceHealingTime() == true)
			{
				ExecuteReduceHealingTime(_ReduceHealTimeConfiguration._HealingTimeMultiplierForWatchingAds);
			}
		}

		private bool ExecuteReduceHealingTimeForHC()
		{
			bool canReduceHealingTime = CanReduceHealingTime();
			if(canReduceHealingTime == true)
			{
				ExecuteReduceHealingTime(_ReduceHealTimeConfiguration._PurchasedHealingTimeMultiplier);
			}
			return canReduceHealingTime;
		}

		/// <summary>
		/// Scales the remaining time and the reference duration of every occupied bed by the same
		/// factor, so progress displays stay consistent: remaining 600 and reference 1000 at 0.5
		/// become 300 and 500.
		/// </summary>
		private void ExecuteReduceHealingTime(float remainingTimeMultiplier)
		{
			for (int i = 0; i < CurrentHealCapacity; ++i)
			{
				if (IsBedOccupied(i) == true)
				{
					_HealedSoldiers[i]._HealTimer.FastForwardRemainingTime(remainingTimeMultiplier);
					_HealedSoldiers[i]._ReferenceDuration *= remainingTimeMultiplier;
					SaveBedData(i);
				}
			}
		}
		#endregion REDUCE_HEALING_TIME

		#region Boosts
		public UnitCreationBoostDataHandler HealingBoost
		{
			get { return _HealingBoost; }
		}

		/// <summary>
		/// Removing before adding keeps ExecuteHealingBoost subscribed only once if Initialize runs
		/// again.
		/// </summary>
		private void InitializeHealingBoost()
		{
			HealingBoost.Initialize(_HealingBoostConfiguration, _HealingBoostTimerSaveKey);
			HealingBoost._OnBoostActivated -= ExecuteHealingBoost;
			HealingBoost._OnBoostActivated += ExecuteHealingBoost;
		}

		/// <summary>
		/// When the boost activates, heals already running are shortened by the boost multiplier.
		/// </summary>
		private void ExecuteHealingBoost()
		{
			ExecuteReduceHealingTime(HealingBoost.GetBoostTimeMultiplier());
		}
		#endregion Boosts

        #region GUI

        /// <summary>
        /// Appends the troop HP bonus row for the level after the base rows.
        /// </summary>
        public override IEnumerable<BuildingGUIProperty> GetGUIProperties(int level)
        {
            foreach (var p in base.GetGUIProperties(level))
            {
                yield return p;
            }

            var levelData = GetBuildingLevelData(level);
            yield return new BuildingGUIProperty(levelData._TroopHPBonus, _GUIPropertiesConfig._TroopHPBonus);
        }

        /// <summary>
        /// One instance is reused for both yields, so each yielded value must be read before the
        /// enumeration moves on. For level 1 the previous slot count is 0, and a default
        /// BuildingLevelData gives a previous HP bonus of zero.
        /// </summary>
        public override IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties(int level)
        {
            var upgradeProperty = new BuildingUpgradeGUIProperty();

            var prevLevelData = level == 1 ? new BuildingLevelData() : GetBuildingLevelData(level - 1);
            var currLevelData = GetBuildingLevelData(level);
            var maxLevelData = GetBuildingLevelData(MaxBuildingLevel);

            upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeHealingSlotsGUIConfig;
            upgradeProperty._PreviousLevelBaseValue = level == 1 ? 0 : HealingSlotsDataHandler.GetSlotsCountForLevel(level - 1);
            upgradeProperty._CurrentLevelBaseValue = HealingSlotsDataHandler.GetSlotsCountForLevel(level);
            upgradeProperty._MaxLevelBaseValue = HealingSlotsDataHandler.GetSlotsCountForLevel(MaxBuildingLevel);
            yield return upgradeProperty;

            upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeTroopHPBonus;
            upgradeProperty._PreviousLevelBaseValue = prevLevelData._TroopHPBonus;
            upgradeProperty._CurrentLevelBaseValue = currLevelData._TroopHPBonus;
            upgradeProperty._MaxLevelBaseValue = maxLevelData._TroopHPBonus;
            yield return upgradeProperty;

            foreach (var p in base.GetUpgradeGUIProperties(level))
            {
                yield return p;
            }
        }

		#endregion GUI
    }
}
