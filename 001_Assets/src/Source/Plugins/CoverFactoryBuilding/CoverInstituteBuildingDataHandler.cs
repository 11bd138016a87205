/*
 * Runs a building that produces covers in timed slots. The player pays soft currency to start a
 * cover in a free slot, a per-slot timer counts down, and when it finishes the cover handler's
 * created count rises by one. Each slot's timer, reference time, cover ID and paid cost live in a
 * list of structs. That list is written to per-slot save keys after each change and read back when
 * slots are created. Initialize must build the slot handler before level-based values are
 * computed, since slot capacity comes from it. Hard currency, ads and a factory boost can shorten
 * or finish running timers, and cancelling refunds part of the stored cost.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;
using Our.UI;
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;

namespace Our
{
	using Action = System.Action;
	/// <summary>
	/// Because of OptIn, only members marked JsonProperty take part in JSON. Fields with only
	/// SerializeField, such as the reduce-time configuration and the purchase configurations, are
	/// set through Unity serialization alone.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class CoverInstituteBuildingDataHandler : BuildingDataHandlerBase, IGameDataWithSlots
	{	
		/// <summary>
		/// Prefix for error log messages from this class.
		/// </summary>
		const string TAG = "CoverInstituteBuildingDataHandler: ";

		#region Properties

		/// <summary>
		/// Fixed save keys for the building level, the upgrade timer and the premium slots; the
		/// premium slots key is handed to the slots handler in Initialize.
		/// </summary>
		const string _BuildingLevelSaveKey = "Cover/BuildingLevel";
		const string _UpgradeTimerSaveKey = "Cover/UpgradeTimer";
		const string _PremiumSlotsSaveKey = "Cover/PremiumSlots";

		/// <summary>
		/// Per-slot key templates: {0} is the slot index and, for cost, {1} is the soft currency
		/// type. So slot 2 gets its own timer, reference time and cover ID keys, plus one cost key
		/// per currency type.
		/// </summary>
		const string _CreatedCoverTimerSaveKeyBase = "Cover/Creating/{0}/Timer";
		const string _CreatedCoverReferenceTimeSaveKeyBase = "Cover/Creating/{0}/RefTime";
		const string _CreatedCoverIDSaveKeyBase = "Cover/Creating/{0}/CoverID";
		const string _CreatedCoverCostSaveKeyBase = "Cover/Creating/{0}/Cost/{1}";

		/// <summary>
		/// Save key under which the factory boost keeps its state, passed to
		/// FactoryBoost.Initialize.
		/// </summary>
		const string _HealingBoostTimerSaveKey = "Cover/FactoryBoost";

		#endregion

		#region Serialized Fields

		/// <summary>
		/// One entry per building level, indexed by level minus one; its Count is the maximum
		/// level.
		/// </summary>
		[JsonProperty][SerializeField]
		protected List<BuildingLevelData> _BuildingLevelData;
		[SerializeField]
		protected ReduceCoverCreationTimeConfiguration _ReduceCoverCreationTimeConfiguration;

		/// <summary>
		/// Premium slot settings handed to CoverCreationSlotsDataHandler in Initialize.
		/// </summary>
		[JsonProperty][SerializeField]
		protected PremiumSlotData _CoverCreatingPremiumSlotData;
		/// <summary>
		/// Boost settings passed to FactoryBoost.Initialize.
		/// </summary>
		[JsonProperty][SerializeField]
		protected UnitCreationBoostData _FactoryBoostConfiguration;

		/// <summary>
		/// Fraction of the stored creation cost returned on cancel, 0.5 by default from the
		/// constructor; each currency amount is multiplied by it and rounded.
		/// </summary>
		[SerializeField][JsonProperty]
		protected float _CoverCanceledRelativeRefund;

		#endregion

		#region Serialization

		/// <summary>
		/// Per-level settings; level N uses the element at index N-1.
		/// </summary>
		[Serializable]
		public class BuildingLevelData : BuildingLevelDataBase
		{
			[Tooltip("How many slots for creating covers is available."), SerializeField, TableEditor.IncrementedNumberColumn, FormerlySerializedAs("_CoverCreationCapacity")]
			public int _CreatingCoverSlotsCapacity = 2;
			/// <summary>
			/// Multiplier applied to the summed instant-finish cost in
			/// CalculateInstantCreateAllCoversCostHC, so 0.8 means the player pays 80 percent.
			/// </summary>
			[JsonProperty][SerializeField]
			public float _InstantCreateAllDiscount = 0.8f;
			/// <summary>
			/// Copied into the current properties for the built level and shown as a GUI property.
			/// </summary>
			[JsonProperty][SerializeField, TableEditor.IncrementedNumberColumn]
			public float _CoverHPBonus = 0;
		}

		/// <summary>
		/// Snapshot of the values for the current level, rebuilt by
		/// Properties_UpdateLevelBasedValues and read through CurrentBuildingData.
		/// </summary>
		public CoverInstituteProperties _CurrentBuildingData;

		public class CoverInstituteProperties
		{
			public int _CreatingCoverSlotsCapacity;
			public float _InstantCreateAllDiscount;
			public float _CoverHPBonus;
		}

		/// <summary>
		/// Costs and multipliers for shortening all running timers; each multiplier scales both
		/// remaining time and reference time in ExecuteReduceCreationTime.
		/// </summary>
		[Serializable]
		public class ReduceCoverCreationTimeConfiguration
		{
			[SerializeField][JsonProperty]
			public HardCurrencyPurchaseCostConfiguration _ReduceCoverCreationTimeCost = new HardCurrencyPurchaseCostConfiguration(10);
			[SerializeField][JsonProperty]
			[Tooltip("Multiplier to be applied on remaining creation time when 'reduce cover creation all' is purchased.")]
			public float _PurchasedCoverCreationTimeMultiplier = 0.5f;
			[SerializeField]
			[Tooltip("Multiplier to be applied on remaining creation time when user watch ads.")]
			[JsonProperty]
			public float _CoverCreationTimeMultiplierForWatchingAds = 0.667f;
		}

		#endregion

		#region Configuration

		/// <summary>
		/// Purchase configurations for premium slots; CreateCover uses the NotAvailableSlots one
		/// when no slot is free and a premium slot can still be bought.
		/// </summary>
		[SerializeField, Tooltip("Configuration of purchase for hard currency for premium soldier healing slots.")]
		GamePurchaseManager.PurchaseForHardCurrencyConfiguration _PurchasePremiumCoverCreationSlotConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		[SerializeField, Tooltip("Configuration of purchase for hard currency for premium soldier healing slots. This is alternative purchase configuration for case when user tries to start healing soldier while there is no available healing slot.")]
		GamePurchaseManager.PurchaseForHardCurrencyConfiguration _PurchasePremiumCoverCreationSlotConfigurationNotAvailableSlots = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		#endregion
		
		#region Delegates

		/// <summary>
		/// Raised from ExecuteCreateCover after a slot is started and saved.
		/// </summary>
		public delegate void OnStartedCreatingCoverDelegate(int slotIndex, CoverDataHandlerBase coverDataHandler);
        public OnStartedCreatingCoverDelegate _OnStartedCreatingCover;

		/// <summary>
		/// Raised both when a timer completes and when a creation is cancelled, after the slot has
		/// been cleared and saved; the handler argument is read before clearing.
		/// </summary>
		public delegate void OnFinishedCreatingCoverDelegate(int slotIndex, CoverDataHandlerBase coverDataHandler);
		public OnFinishedCreatingCoverDelegate _OnFinishedCreatingCover;

		public CoverDataHandlerBase.OnCreatedCoversCountChangedDelegate _OnCreatedCoversCountChanged;

		#endregion 

		#region Constructors

		/// <summary>
		/// Gives every serialized container a non-null default, so the object is usable before
		/// deserialization fills it.
		/// </summary>
		public CoverInstituteBuildingDataHandler()
		{
			_BuildingLevelData = new List<BuildingLevelData>();
			_ReduceCoverCreationTimeConfiguration = new ReduceCoverCreationTimeConfiguration();
			_CoverCreatingPremiumSlotData = new PremiumSlotData();

			_FactoryBoostConfiguration = new UnitCreationBoostData();

			_CoverCanceledRelativeRefund = 0.5f;
		}

		#endregion
		#region ISavedData implementation

		/// <summary>
		/// Identifier for this handler's data type.
		/// </summary>
		public override string GameDataTypeID { get { return "CoverInstitute"; } }
		
		#endregion

		#region IIncrementallyUpgradable implementation
		
		/// <summary>
		/// The maximum level is the number of per-level entries; setting it resizes that list.
		/// </summary>
		public override int MaxBuildingLevel { get { return _BuildingLevelData.Count; } set { _BuildingLevelData.SetSize(value); } }

		#endregion

		#region IGameDataHandlerWithLevel implementation

		public override string BuildingName { get { return Localisation.Get().GetString("COVER_BUILDING_NAME"); } }
		
		#endregion

		#region SavedGameDataHandlerWithLevel

		public override string BuildingLevelSaveKey { get { return _BuildingLevelSaveKey; } }

        protected override string BuildingTimerSaveKey { get { return _UpgradeTimerSaveKey; } }

		/// <summary>
		/// Created in Initialize; supplies the slot count per level and handles premium slot
		/// purchases.
		/// </summary>
		public SlotsDataHandler CoverCreationSlotsDataHandler { get; private set; }

		/// <summary>
		/// After the base tear-down, every slot timer is destroyed and the slot list emptied, so a
		/// later Initialize reloads slots from the save.
		/// </summary>
		public override void DeInitialize()
		{
			base.DeInitialize();

			ClearCreatingCoverData();
		}

		/// <summary>
		/// Order matters. The slots handler must exist before any level-based refresh, because
		/// Properties_UpdateLevelBasedValues reads its slot count. The slot list is built last,
		/// from CurrentBuildingData's capacity.
		/// </summary>
		public override void Initialize()
		{
			CoverCreationSlotsDataHandler = new SlotsDataHandler();
			CoverCreationSlotsDataHandler.Initialize(this, _CoverCreatingPremiumSlotData, _PremiumSlotsSaveKey, UpdateLevelBasedValues);

			InitializeFactoryBoost();

			base.Initialize();

			CreatingCovers_Initialize();
		}

		public override BuildingLevelDataBase GetBuildingLevelDataBase(int level)
		{
			return GetBuildingLevelData(level);
		}

		/// <summary>
		/// Levels are 1-based: level 1 reads index 0, while level 0 or a level above the list count
		/// throws from the List indexer.
		/// </summary>
		public BuildingLevelData GetBuildingLevelData(int level)
		{
			return _BuildingLevelData[level - 1];
		}

		/// <summary>
		/// Sums finished covers across every handler in CoverDataHandlerHelper's list; covers still
		/// running in slot timers are not counted.
		/// </summary>
		public int CalculateCreatedCoversTotalCount()
		{
			int createdCoversCount = 0;

			for (int i = 0; i < CoverDataHandlerHelper.CoverDataHandlerList.Length; i++)
			{
				createdCoversCount += CoverDataHandlerHelper.CoverDataHandlerList[i].GetCreatedCoversCount();
			}

			return createdCoversCount;
		}

		/// <summary>
		/// Reads the per-level table directly rather than the slots handler; gives the same value
		/// as GetNumberOfSlotsForLevel.
		/// </summary>
		public int GetCoverCapacityForLevel(int level) { return GetBuildingLevelData(level)._CreatingCoverSlotsCapacity; }

		/// <summary>
		/// Properties go first because CreatingCovers_UpdateLevelBasedValues reads the new capacity
		/// from them. Cover handlers are notified afterwards, so they see updated values such as
		/// the HP bonus.
		/// </summary>
		protected override void UpdateLevelBasedValues()
		{
			base.UpdateLevelBasedValues();

			Properties_UpdateLevelBasedValues();
			CreatingCovers_UpdateLevelBasedValues();
            for (int i = 0; i < CoverDataHandlerHelper.CoverDataHandlerList.Length; i++)
            {
                CoverDataHandlerHelper.CoverDataHandlerList[i].OnCoverFactoryPropertiesUpdated();
            }
           
		}

		#endregion

		#region Current Building Data

		public CoverInstituteProperties CurrentBuildingData
		{
			get
			{
				// Logs an error but still returns the field. The field holds zeros when the level
				// is below 1 and is null before the first refresh.
				if (!IsBuildingBuilt) Debug.LogError(TAG + "Accessing cover institute building data while building wasn't even built!");

				return _CurrentBuildingData;
			}

			private set
			{
				_CurrentBuildingData = value;
			}
		}

		/// <summary>
		/// Builds a fresh object each time rather than mutating it, so a caller holding an old
		/// reference keeps the old values. A level below 1 gives zero slots, discount and bonus.
		/// </summary>
		private void Properties_UpdateLevelBasedValues()
		{
			_CurrentBuildingData = new CoverInstituteProperties();

			if (BuildingLevel < 1)
			{
				_CurrentBuildingData._CreatingCoverSlotsCapacity = 0;
				_CurrentBuildingData._InstantCreateAllDiscount = 0f;
				_CurrentBuildingData._CoverHPBonus = 0f;
			}
			else
			{
				BuildingLevelData buildingLevelData = GetBuildingLevelData(BuildingLevel);

				// Slot capacity comes from the slots handler, not from the level entry's capacity
				// field; discount and HP bonus come from the level entry.
				_CurrentBuildingData._CreatingCoverSlotsCapacity = CoverCreationSlotsDataHandler.GetCurrentSlotCount();
				_CurrentBuildingData._InstantCreateAllDiscount = buildingLevelData._InstantCreateAllDiscount;
				_CurrentBuildingData._CoverHPBonus = buildingLevelData._CoverHPBonus;
			}
		}

		#endregion

		#region Cover Creation Purchasing

		/// <summary>
		/// Aliases under the slot-interface names: MaxLevel and CurrentLevel mirror
		/// MaxBuildingLevel and BuildingLevel.
		/// </summary>
		public int MaxLevel { get { return MaxBuildingLevel; } }

		public int CurrentLevel { get { return BuildingLevel; } }

		public GamePurchaseManager.PurchaseForHardCurrencyConfiguration PurchasePremiumSlotConfiguration { get { return _PurchasePremiumCoverCreationSlotConfiguration; } }

		public int GetNumberOfSlotsForLevel(int level)
		{
			return GetBuildingLevelData(level)._CreatingCoverSlotsCapacity;
		}

		#endregion
		#region Covers Creation

		[SerializeField]
		GamePurchaseManager.PurchaseForSoftCurrencyConfiguration _CreateCoverPurchaseConfig = new GamePurchaseManager.PurchaseForSoftCurrencyConfiguration();

		[SerializeField]
		LocalisedString _NoAvailableCoverCreatingSlot = new LocalisedString("COVER_INST_NO_AVAILABLE_COVER_CREATING_SLOT");

		/// <summary>
		/// Player's slot count for the current level, as taken from the slots handler during the
		/// last refresh.
		/// </summary>
		public int GetCurrentPlayerCreatingCoverSlotsCount() { return CurrentBuildingData._CreatingCoverSlotsCapacity; }

		/// <summary>
		/// Counts running slots among the first capacity slots; list entries beyond capacity are
		/// not checked.
		/// </summary>
		public int CalculateCurrentlyCreatedCoversCount()
		{
			int creatingCoverCount = 0;
			for (int i = 0, count = CurrentBuildingData._CreatingCoverSlotsCapacity; i < count; i++)
			{
				if (IsCreatingCover(i)) creatingCoverCount++;
			}

			return creatingCoverCount;
		}

		/// <summary>
		/// A slot is free when its timer is not running; for example, capacity 3 with slot 1
		/// running gives 2.
		/// </summary>
		public int GetNumberOfFreeSlots()
		{
			int countOfFreeSlots = 0;

			for (int i = 0; i < CurrentBuildingData._CreatingCoverSlotsCapacity; i++)
			{
				if (!IsCreatingCover(i)) countOfFreeSlots++;
			}

			return countOfFreeSlots;
		}

		/// <summary>
		/// Returns the longest remaining time among running timers across the whole list, or 0 when
		/// none run; this is when all current creations will be done.
		/// </summary>
		public float CalculateCurrentlyCreatedCoversTimeRemaining()
		{
			float maximalTimeRemaining = 0f;

			foreach (CreatingCoverData creatingCoverData in _CreatingCoverDataList)
			{
				if (creatingCoverData._Timer.IsRunning)
				{
					float currentTimeRemaining = creatingCoverData._Timer.CalcRemainingSeconds();
					if (currentTimeRemaining > maximalTimeRemaining) maximalTimeRemaining = currentTimeRemaining;
				}
			}

			return maximalTimeRemaining;
		}

		/// <summary>
		/// Base time from the cover's properties, before any factory boost is applied in
		/// ExecuteCreateCover.
		/// </summary>
		public int GetCurrentCreationTime(CoverDataHandlerBase coverDataHandler)
		{
			return coverDataHandler.CurrentPlayerCoverProperties.TimeToCreateCover;
		}

		/// <summary>
		/// Matches on the cover ID stored at start, which ExecuteCreateCover takes from the
		/// handler's GameDataTypeID.
		/// </summary>
		public int CalculateCurrentlyCreatedCoversCount(string coverGameDataID)
		{
			int creatingCoverCount = 0;
			for (int i = 0, count = CurrentBuildingData._CreatingCoverSlotsCapacity; i < count; i++)
			{
				if (IsCreatingCover(i) && GetCreatingCoverID(i) == coverGameDataID) creatingCoverCount++;
			}

			return creatingCoverCount;
		}

		/// <summary>
		/// A slot counts as busy exactly while its timer runs; the index must lie within the list,
		/// or the indexer throws.
		/// </summary>
		public bool IsCreatingCover(int slotIndex)
		{
			return _CreatingCoverDataList[slotIndex]._Timer.IsRunning;
		}

		public bool IsCreatingCovers()
		{
			return CalculateCurrentlyCreatedCoversCount() > 0;
		}

		/// <summary>
		/// These getters return null, an empty string or 0 for an idle slot, so stale values in a
		/// stopped slot are never exposed.
		/// </summary>
		public IRemainingTime GetCreatingCoverTimer(int slotIndex)
		{
			return !IsCreatingCover(slotIndex) ? null : _CreatingCoverDataList[slotIndex]._Timer;
		}

		public string GetCreatingCoverID(int slotIndex)
		{
			return !IsCreatingCover(slotIndex) ? string.Empty : _CreatingCoverDataList[slotIndex]._CoverID;
		}

		/// <summary>
		/// Must be called before the slot is cleared, since clearing empties the cover ID it looks
		/// up by.
		/// </summary>
		public CoverDataHandlerBase GetCreatingCoverDataHandler(int slotIndex)
		{
			return GameData.Get().GetDataHandler<CoverDataHandlerBase>(GetCreatingCoverID(slotIndex));
		}

		public float GetReferenceCreateCoverTime(int slotIndex)
		{
			return !IsCreatingCover(slotIndex) ? 0f : _CreatingCoverDataList[slotIndex]._ReferenceTime;
		}

		/// <summary>
		/// Capacity is full when finished plus in-progress covers reach it. For example, capacity 5
		/// with 3 created and 2 in slots gives 5 &gt;= 5, so no new creation may start.
		/// </summary>
		public bool IsCoverCapacityFilled(CoverDataHandlerBase coverDataHandler)
		{
			int currentlyCreatedCovers = CalculateCurrentlyCreatedCoversCount(coverDataHandler.GameDataTypeID);
			int createdCoversCount = coverDataHandler.GetCreatedCoversCount();
			int coversCapacity = coverDataHandler.GetCurrentPlayerCreatedCoversCapacity();

			return createdCoversCount + currentlyCreatedCovers >= coversCapacity;
		}

		/// <summary>
		/// True only if every handler whose cover is created has filled its capacity. Handlers with
		/// IsCoverCreated false are ignored, and an empty handler list yields true.
		/// </summary>
		public bool IsCoverCapacityFilled()
		{
			bool allCreatedUnitCapacityFilled = true;

			for (int i = 0; i < CoverDataHandlerHelper.CoverDataHandlerList.Length; i ++)
			{
				CoverDataHandlerBase coverDataHandler = CoverDataHandlerHelper.CoverDataHandlerList[i];

				if (coverDataHandler.IsCoverCreated && !IsCoverCapacityFilled(coverDataHandler))
				{
					allCreatedUnitCapacityFilled = false;
				}
			}

			return allCreatedUnitCapacityFilled;
		}

		/// <summary>
		/// Uses the first free slot; when none is free, the -1 fails IsValidIndex and the answer is
		/// false.
		/// </summary>
		public bool CanStartCreatingCover(CoverDataHandlerBase coverDataHandler)
		{
			return CanStartCreatingCover(coverDataHandler, FindFreeSlotForCreatingCover());
		}

		public bool CanStartCreatingCover(CoverDataHandlerBase coverDataHandler, int slotIndex)
		{
			return slotIndex.IsValidIndex()
				&& !IsCreatingCover(slotIndex)
				&& !IsCoverCapacityFilled(coverDataHandler);
		}

		/// <summary>
		/// Starts as many covers as both free capacity and free slots allow, paying soft currency
		/// directly for each success. Example: free capacity 3, free slots 2 and money for one
		/// cover gives one started cover; the second pass falls back to CreateCover and stops. The
		/// fallback also runs when capacity or free slots are zero, so the player gets that path's
		/// premium slot offer or warning.
		/// </summary>
		public void CreateAllCovers(CoverDataHandlerBase coverDataHandler)
		{
			int freeCoverCapacitySlotsOfCurrentUnitType = coverDataHandler.CalcFreeNotCreatedCoverCapacity();
			int numOfFreeBarracksSlots = GetNumberOfFreeSlots();

			if (freeCoverCapacitySlotsOfCurrentUnitType > 0 && numOfFreeBarracksSlots > 0)
			{
				SoftCurrency createUnitCost = coverDataHandler.CurrentPlayerCoverProperties._CreateCoverCost._SoftCurrencyCost;

				for(; freeCoverCapacitySlotsOfCurrentUnitType > 0 && numOfFreeBarracksSlots > 0; freeCoverCapacitySlotsOfCurrentUnitType--, numOfFreeBarracksSlots--)
				{
					// Affordability is checked before starting, but the money is spent only after
					// ExecuteCreateCover succeeds, so a failed start costs nothing.
					if (GameData.Get().PlayerDataHandler.CanSpendSoftCurrency(createUnitCost))
					{						
						if(ExecuteCreateCover(coverDataHandler))
						{
							GameData.Get().PlayerDataHandler.SpendSoftCurrency(createUnitCost);
						}
						else
						{							
							// On failure, CreateCover gives the purchase-manager path and its
							// messages one try, then the loop stops.
							CreateCover(coverDataHandler);

							break;
						}
					}
					else
					{
						CreateCover(coverDataHandler);
						break;
					}
				}
			}
			else
			{
				CreateCover(coverDataHandler);
			}
		}		

		/// <summary>
		/// Does nothing when the handler has no free capacity. Otherwise it takes the first option
		/// that applies: a paid start in a free slot, an offer of a premium slot, or a no-slot
		/// warning.
		/// </summary>
		public void CreateCover(CoverDataHandlerBase coverDataHandler)
		{          
			if (coverDataHandler.CalcFreeNotCreatedCoverCapacity() > 0)
			{
				if (CanStartCreatingCover(coverDataHandler))
				{
					// ExecuteCreateCover re-checks CanStartCreatingCover when the purchase invokes
					// it, and its result is returned to the purchase manager.
					GamePurchaseManager.Get().PurchaseForSoftCurrency(_CreateCoverPurchaseConfig, coverDataHandler.CurrentPlayerCoverProperties._CreateCoverCost, delegate() { return ExecuteCreateCover(coverDataHandler); } );
				}
				else if (CoverCreationSlotsDataHandler.CanPurchasePremiumSlot())
				{
					CoverCreationSlotsDataHandler.PurchasePremiumSlot(_PurchasePremiumCoverCreationSlotConfigurationNotAvailableSlots);
				}
				else
				{
                    SimpleMessagePopup.Get().ShowWarning((string)_NoAvailableCoverCreatingSlot);
				}
			}
		}

		/// <summary>
		/// Targets a given slot and, unlike the other overload, does nothing when that slot cannot
		/// start.
		/// </summary>
		public void CreateCover(CoverDataHandlerBase coverDataHandler, int slotIndex)
		{
			if (CanStartCreatingCover(coverDataHandler, slotIndex))			
			{
                GamePurchaseManager.Get().PurchaseForSoftCurrency(_CreateCoverPurchaseConfig, coverDataHandler.CurrentPlayerCoverProperties._CreateCoverCost, delegate() { return ExecuteCreateCover(coverDataHandler, slotIndex); });
			}
		}

		/// <summary>
		/// Requires remaining time above zero, so a running timer with no seconds left cannot be
		/// cancelled.
		/// </summary>
		public bool CanCancelCoverCreating(int slotIndex)
		{
			return IsCreatingCover(slotIndex) && _CreatingCoverDataList[slotIndex]._Timer.CalcRemainingSeconds() > 0f;
		}

		/// <summary>
		/// The refund is the cost stored when the slot started, scaled per currency; for example,
		/// 100 coins and 30 resources at 0.5 give 50 and 15. An idle slot refunds zero.
		/// </summary>
		public SoftCurrency RefundForCancellingCoverCreating(int slotIndex)
		{
			SoftCurrency refund = SoftCurrency._Zero;
			
			if (IsCreatingCover(slotIndex))
			{
				refund = _CreatingCoverDataList[slotIndex]._Cost;
				refund._Coins = Mathf.RoundToInt(refund._Coins * _CoverCanceledRelativeRefund);
				refund._Resources = Mathf.RoundToInt(refund._Resources * _CoverCanceledRelativeRefund);
			}
			
			return refund;
		}

		/// <summary>
		/// Refund and handler are read before clearing, because clearing zeroes the stored cost and
		/// empties the cover ID they depend on.
		/// </summary>
		public void CancelCreatingCover(int slotIndex)
		{
			if (CanCancelCoverCreating(slotIndex))
			{
				SoftCurrency refund = RefundForCancellingCoverCreating(slotIndex);
				CoverDataHandlerBase coverDataHandler = GetCreatingCoverDataHandler(slotIndex);

				ClearAndSaveCreatingCoverData(slotIndex);

				GameData.Get().PlayerDataHandler.AddSoftCurrency(refund);
				
				if (_OnFinishedCreatingCover != null) _OnFinishedCreatingCover(slotIndex, coverDataHandler);
			}
		}

		/// <summary>
		/// Overload used by CreateCover's purchase callback; it picks the first free slot at the
		/// moment the callback runs.
		/// </summary>
		private bool ExecuteCreateCover(CoverDataHandlerBase coverDataHandler)
		{
			return ExecuteCreateCover(coverDataHandler, FindFreeSlotForCreatingCover());
		}

		/// <summary>
		/// Starts a slot only if CanStartCreatingCover still holds, and returns that result so the
		/// caller knows whether to charge.
		/// </summary>
		private bool ExecuteCreateCover(CoverDataHandlerBase coverDataHandler, int slotIndex)
		{
			bool succeeded = CanStartCreatingCover(coverDataHandler, slotIndex);

			if (succeeded)
			{
				CreatingCoverData creatingCoverData = _CreatingCoverDataList[slotIndex];

				float creationTime = GetCurrentCreationTime(coverDataHandler);

				// An active boost scales the time. For example, 100 seconds with multiplier 0.667
				// gives 66.7; the timer starts at the ceiling, 67, and 66.7 is kept as the
				// reference time.
				if (FactoryBoost.IsBoostActive())
				{
					creationTime *= FactoryBoost.GetBoostTimeMultiplier();
				}

				creatingCoverData._Timer.StartTimer(Mathf.CeilToInt(creationTime));
				creatingCoverData._ReferenceTime = creationTime;
				creatingCoverData._CoverID = coverDataHandler.GameDataTypeID;
				// Stores the price paid, so a later cancel refunds a share of that amount rather
				// than of the cover's current price.
				creatingCoverData._Cost = coverDataHandler.CurrentPlayerCoverProperties._CreateCoverCost._SoftCurrencyCost;
				// The struct is a copy, so SaveCreatingCoverData writes it back into the list
				// before saving.
				SaveCreatingCoverData(slotIndex, creatingCoverData);
				
				if (_OnStartedCreatingCover != null) _OnStartedCreatingCover(slotIndex, coverDataHandler);
                TCSoundManager.Get().GuiAudioSource.PlayClip("cover_create_clicked");
            }

			return succeeded;
		}

		/// <summary>
		/// Returns the lowest idle slot below capacity, or -1 when all are busy; the loop stops
		/// once one is found. For example, slot 0 running with slots 1 and 2 idle gives 1.
		/// </summary>
		public int FindFreeSlotForCreatingCover()
		{
			int freeSlotIndex = -1;

			for (int i = 0, count = GetCurrentPlayerCreatingCoverSlotsCount(); !freeSlotIndex.IsValidIndex() && i < count; i++)
			{
				if (!IsCreatingCover(i)) freeSlotIndex = i;
			}

			return freeSlotIndex;
		}

		/// <summary>
		/// Destroys each slot timer and empties the list; called from DeInitialize.
		/// </summary>
		private void ClearCreatingCoverData()
		{
			foreach (CreatingCoverData creatingCoverData in _CreatingCoverDataList)
			{
				GameDataTimer.SafeDestroyTimer(creatingCoverData._Timer);
			}

			_CreatingCoverDataList.Clear();
		}

		/// <summary>
		/// Runtime state of one slot. Being a struct, every change must be written back into the
		/// list, as SaveCreatingCoverData and ClearCreatingCoverData(int) do.
		/// </summary>
		struct CreatingCoverData
		{
			public GameDataTimer _Timer;
			public float _ReferenceTime;
			public string _CoverID;
			public SoftCurrency _Cost;
		}

		List<CreatingCoverData> _CreatingCoverDataList = new List<CreatingCoverData>();

		void CreatingCovers_Initialize()
		{
			CreatingCovers_UpdateLevelBasedValues();
		}

		/// <summary>
		/// Only grows the list up to the current capacity and never shrinks it; an unbuilt building
		/// gets zero slots. Each new slot reads its timer, reference time, ID and cost from the
		/// save, with empty and zero defaults.
		/// </summary>
		void CreatingCovers_UpdateLevelBasedValues()
		{
			int newOrExistingSlotsNum = !IsBuildingBuilt ? 0 : CurrentBuildingData._CreatingCoverSlotsCapacity;

	    	while (_CreatingCoverDataList.Count < newOrExistingSlotsNum)
			{
				// The index is a fresh local on each pass, so each timer callback captures its own
				// slot number rather than the final count.
				int slotIndex = _CreatingCoverDataList.Count;

				CreatingCoverData creatingCoverData = new CreatingCoverData();

				creatingCoverData._Timer = new GameDataTimer();
				creatingCoverData._Timer.Load(GameSaveController.Get(), GetCreatedCoverTimerSaveKey(slotIndex));
				creatingCoverData._Timer._OnReachZero += (GameDataTimer timer) => { OnCoverCreatingTimerFinished(slotIndex); };
				creatingCoverData._ReferenceTime = GameSaveController.Get().GetFloat(GetCreatedCoverReferenceTimeSaveKey(slotIndex));
				creatingCoverData._CoverID = GameSaveController.Get().GetString(GetCreatedCoverIDSaveKey(slotIndex), "");

				for (int typeIndex = 0; typeIndex < SoftCurrency.Count; typeIndex++)
				{
					SoftCurrencyType type = (SoftCurrencyType) typeIndex;
					creatingCoverData._Cost[type] = GameSaveController.Get().GetInt(GetCreatedCoverCostSaveKey(slotIndex, type), 0);
				}

				// Inserting at the current Count appends, keeping list index equal to slot index.
				_CreatingCoverDataList.Insert(slotIndex, creatingCoverData);
	    	}
		}

		/// <summary>
		/// Runs when a slot timer reaches zero, and acts only if CanFinishTimedOperation allows it.
		/// The handler is read before clearing, the cover count rises by one, and the cleared slot
		/// is saved before listeners are told.
		/// </summary>
		void OnCoverCreatingTimerFinished(int slotIndex)
		{
			if (_CreatingCoverDataList[slotIndex]._Timer.CanFinishTimedOperation)
			{
				CoverDataHandlerBase coverDataHandler = GetCreatingCoverDataHandler(slotIndex);

				ClearCreatingCoverData(slotIndex);
				coverDataHandler.ChangeCreatedCoversCount(1);

				SaveCreatingCoverData(slotIndex);

				if (_OnFinishedCreatingCover != null) _OnFinishedCreatingCover(slotIndex, coverDataHandler);
			}
		}

		/// <summary>
		/// Stops the timer and resets the fields, then writes the copy back into the list; nothing
		/// is saved here.
		/// </summary>
		void ClearCreatingCoverData(int slotIndex)
		{
			CreatingCoverData creatingCoverData = _CreatingCoverDataList[slotIndex];

			creatingCoverData._Timer.StopTimer();
			creatingCoverData._ReferenceTime = 0;
			creatingCoverData._CoverID = string.Empty;
			creatingCoverData._Cost = SoftCurrency._Zero;

			_CreatingCoverDataList[slotIndex] = creatingCoverData;
		}

		/// <summary>
		/// Writes the struct into the list, then saves the timer, reference time, ID and one
		/// integer per soft currency type under the slot's keys.
		/// </summary>
		void SaveCreatingCoverData(int slotIndex, CreatingCoverData creatingCoverData)
		{
			_CreatingCoverDataList[slotIndex] = creatingCoverData;
			creatingCoverData._Timer.Save(GameSaveController.Get(), GetCreatedCoverTimerSaveKey(slotIndex));
			GameSaveController.Get().SetFloat(GetCreatedCoverReferenceTimeSaveKey(slotIndex), creatingCoverData._ReferenceTime);
			GameSaveController.Get().SetString(GetCreatedCoverIDSaveKey(slotIndex), creatingCoverData._CoverID);

			for (int typeIndex = 0; typeIndex < SoftCurrency.Count; typeIndex++)
			{
				SoftCurrencyType type = (SoftCurrencyType) typeIndex;
				GameSaveController.Get().SetInt(GetCreatedCoverCostSaveKey(slotIndex, type), creatingCoverData._Cost[type]);
			}
		}

		void SaveCreatingCoverData(int slotIndex)
		{
			SaveCreatingCoverData(slotIndex, _CreatingCoverDataList[slotIndex]);
		}

		/// <summary>
		/// Used by cancel, so a cancelled slot is stored as idle.
		/// </summary>
		void ClearAndSaveCreatingCoverData(int slotIndex)
		{
			ClearCreatingCoverData(slotIndex);
			SaveCreatingCoverData(slotIndex);
		}

		/// <summary>
		/// These key builders fill the templates with the slot index and, for cost, the currency
		/// type.
		/// </summary>
		static string GetCreatedCoverTimerSaveKey(int slotIndex)
		{
			return _CreatedCoverTimerSaveKeyBase.Format_(slotIndex);
		}

		static string GetCreatedCoverReferenceTimeSaveKey(int slotIndex)
		{
			return _CreatedCoverReferenceTimeSaveKeyBase.Format_(slotIndex);
		}

		static string GetCreatedCoverIDSaveKey(int slotIndex)
		{
			return _CreatedCoverIDSaveKeyBase.Format_(slotIndex);
		}

		static string GetCreatedCoverCostSaveKey(int slotIndex, SoftCurrencyType type)
		{
			return _CreatedCoverCostSaveKeyBase.Format_(slotIndex, type);
		}

		#endregion
		#region Instant Building Mode

		/// <summary>
		/// Display configurations for the GUI property methods: the HP bonus row of the
		/// current-level list, and the slot count and HP bonus rows of the upgrade list.
		/// </summary>
		[Serializable]
		struct GUIPropertiesConfig
		{
			[SerializeField]
			public BuildingGUIProperty.Config _CoverHPBonus;
			[SerializeField]
			public BuildingUpgradeGUIProperty.Config _UpgradeConstructingSlots;
			[SerializeField]
			public BuildingUpgradeGUIProperty.Config _UpgradeCoverHPBonus;
		}

		#endregion

		#region Instant (Hard) Create

		/// <summary>
		/// Invoked after an instant finish paid with hard currency, for one slot or for all; the
		/// ad-based path does not invoke it.
		/// </summary>
		public Action OnInstantConstructionForHC;

		[SerializeField, Tooltip("Confiuration purchase which allows instantly finish cover creation for hard currency.")]
		GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantFinishCoverCreationPurchaseConfig = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		[SerializeField, Tooltip("Configuration of purchase for hard currency for instantly creating all covers.")]
		GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantCreateAllCoversHCPurchaseConfig = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		/// <summary>
		/// Both mode checks defer to the hospital handler's matching flags, so those flags govern
		/// cover creation as well.
		/// </summary>
		public bool CanInstantCreateCoverMode()
		{
			return GameData.Get().HospitalDataHandler.CanInstantHealMode();
		}
		
		public bool CanReduceCoverCreationTimeMode()
		{
			return GameData.Get().HospitalDataHandler.CanReduceHealingTimeMode();
		}

		/// <summary>
		/// Needs a running timer with time left; a timer at zero has nothing to buy.
		/// </summary>
		public bool CanInstantlyFinishCoverCreation(int slotIndex)
		{
			return IsCreatingCover(slotIndex) && GetCreatingCoverTimer(slotIndex).GetRemainingTimeSecons() > 0;
		}

		/// <summary>
		/// The price converts the slot's remaining seconds to hard currency through
		/// PlayerDataHandler; idle slots cost 0.
		/// </summary>
		public int GetInstantFinishCoverCreationCost(int slotIndex)
		{
			int finishingCost = 0;

			if(IsCreatingCover(slotIndex))
			{
				finishingCost = GameData.Get().PlayerDataHandler.CalcCreationTimeToHardCurrency(GetCreatingCoverTimer(slotIndex).GetRemainingTimeSecons());
			}
		
			return finishingCost;
		}

		/// <summary>
		/// The price is fixed when the request is made; the callback re-checks that the slot is
		/// still running with time left before fast-forwarding.
		/// </summary>
		public void InstantlyFinishCoverCreation(int slotIndex)
		{
			if (CanInstantlyFinishCoverCreation(slotIndex))
			{
				GamePurchaseManager.Get().PurchaseForHardCurrency(_InstantFinishCoverCreationPurchaseConfig, new HardCurrencyPurchaseCostConfiguration(GetInstantFinishCoverCreationCost(slotIndex)), () => { return ExecuteInstantlyFinishCoverCreation(slotIndex); });
			}
		}

		private bool ExecuteInstantlyFinishCoverCreation(int slotIndex)
		{
			bool succeeded = CanInstantlyFinishCoverCreation(slotIndex);

			if (succeeded)
			{
				_CreatingCoverDataList[slotIndex]._Timer.FastForwardTimerToNow();
				SaveCreatingCoverData(slotIndex);

				if(OnInstantConstructionForHC != null)
				{
					OnInstantConstructionForHC();
				}
			}
			else
			{
				MessageBoxScreen.ShowMessage("There is not currently created cover in slot you selected!", MessageBoxScreen.MessageIconType.Warning);
			}

			return succeeded;
		}

		/// <summary>
		/// Sums instant-finish prices of all slots with time left, then applies the level's
		/// discount multiplier with a floor of 1. For example, 10 + 15 = 25 at 0.8 gives 20; a
		/// total of 1 at 0.4 rounds to 0 and is lifted to 1. With nothing to finish, the cost stays
		/// 0.
		/// </summary>
		public int CalculateInstantCreateAllCoversCostHC()
		{
			int cost = 0;
			
			for (int i = 0; i < GetCurrentPlayerCreatingCoverSlotsCount(); i++)
			{
				if (IsCreatingCover(i) && CanInstantlyFinishCoverCreation(i))
				{	
					cost += GetInstantFinishCoverCreationCost(i);
				}
			}
			
			if (cost > 0)
			{
				cost = Mathf.Max(1, Mathf.RoundToInt(cost * CurrentBuildingData._InstantCreateAllDiscount));
			}

			return cost;
		}

		/// <summary>
		/// Requires the instant mode and a positive total price, so it is false when no slot has
		/// time left.
		/// </summary>
		public bool CanInstantCreateAllCovers()
		{
			return CanInstantCreateCoverMode() && CalculateInstantCreateAllCoversCostHC() > 0;
		}

		/// <summary>
		/// Warns and stops when no slot is running; otherwise it charges the total computed at
		/// click time, and the callback re-checks before finishing.
		/// </summary>
		public void InstantCreateAllCoversForHC()
		{
			if (!IsCreatingCovers())
			{
				SimpleMessagePopup.Get().ShowWarning((string)_NoCreatedCoversWarning);
				return;
			}

			if (CanInstantCreateAllCovers())
			{
				GamePurchaseManager.Get().PurchaseForHardCurrency(_InstantCreateAllCoversHCPurchaseConfig, new HardCurrencyPurchaseCostConfiguration(CalculateInstantCreateAllCoversCostHC()), ExecuteInstantCreateAllCoversForHC);
			}
		}

		/// <summary>
		/// Opens the ad directly, without the confirmation dialog used by
		/// ReduceCoverCreationTimeByWatchingAds; after the ad it finishes all eligible slots with
		/// no currency charged.
		/// </summary>
		public void InstantCreateAllCoversForByWatchingAds()
		{
			if (!IsCreatingCovers())
			{
				SimpleMessagePopup.Get().ShowWarning((string)_NoCreatedCoversWarning);
				return;
			}
			
			if (CanInstantCreateAllCovers())
			{	
				AdsPlayer.Get().OpenAd(ExecuteInstantCreateAllCoversForByWatchingAds, _SpeedUpCoverCreationByAdsConfirmConfig._Icon);
			}
		}

		/// <summary>
		/// Re-checks inside the purchase callback and returns that result to the purchase manager.
		/// </summary>
		private bool ExecuteInstantCreateAllCoversForHC()
		{
			bool succeeded = CanInstantCreateAllCovers();
			
			if (succeeded)
			{
				ExecuteInstantCreateAllCovers();

				if(OnInstantConstructionForHC != null)
				{
					OnInstantConstructionForHC();
				}
			}

			return succeeded;
		}
		
		private void ExecuteInstantCreateAllCoversForByWatchingAds()
		{
			if (CanInstantCreateAllCovers())
			{
				ExecuteInstantCreateAllCovers();
			}
		}

		/// <summary>
		/// Fast-forwards and saves every slot with time left; pricing is handled by the callers.
		/// </summary>
		void ExecuteInstantCreateAllCovers()
		{
			for (int i = 0; i < GetCurrentPlayerCreatingCoverSlotsCount(); i++)
			{
				if (IsCreatingCover(i) && CanInstantlyFinishCoverCreation(i))
				{	
					_CreatingCoverDataList[i]._Timer.FastForwardTimerToNow();
					SaveCreatingCoverData(i);
				}
			}
		}

		#endregion

		#region Reduce Creation Time

		#region reduce soldier all creation time purchase config

		[SerializeField, Tooltip("Configuration of purchase for hard currency for reducing cover creation of all covers for HC.")]
		GamePurchaseManager.PurchaseForHardCurrencyConfiguration _ReduceCoverCreationTimeForHardCurrencyConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		[SerializeField]
		GamePurchaseManager.GeneralMessageConfiguration _SpeedUpCoverCreationByAdsConfirmConfig = new GamePurchaseManager.GeneralMessageConfiguration();

		[SerializeField]
		LocalisedString _NoCreatedCoversWarning = new LocalisedString("COVER_INST_NO_CREATED_COVERS_WARNING");

		/// <summary>
		/// A flat price from the configuration, regardless of how many slots run or how much time
		/// remains.
		/// </summary>
		public int GetReduceCoverCreationTimeHCCost()
		{
			return _ReduceCoverCreationTimeConfiguration._ReduceCoverCreationTimeCost._HardCurrencyCost;
		}

		// Creation Time reducing while using HC
		public bool CanReduceCoverCreationTime()
		{
			// Shared by the ad and hard currency paths; needs the hospital's reduce mode and at
			// least one running slot.
			return CanReduceCoverCreationTimeMode() && IsCreatingCovers();
		}

		/// <summary>
		/// If no ad is available, a warning is shown instead. Otherwise a confirmation comes before
		/// the ad, and the reduction with the ad multiplier runs after it.
		/// </summary>
		public void ReduceCoverCreationTimeByWatchingAds()
		{
			if (!IsCreatingCovers())
			{
				SimpleMessagePopup.Get().ShowWarning((string)_NoCreatedCoversWarning);
				return;
			}

			if (CanReduceCoverCreationTime())
			{
				if(AdsPlayer.Get().IsAdAvailable())
				{
					GamePurchaseManager.Get().ShowGeneralMessage(_SpeedUpCoverCreationByAdsConfirmConfig, OpenAdsToReduceCreationTime);
				}
				else
				{
					AdsPlayer.Get().ShowWarningAboutNoAvailableAds(_SpeedUpCoverCreationByAdsConfirmConfig._Icon);
				}
			}
		}

		private void OpenAdsToReduceCreationTime()
		{
			AdsPlayer.Get().OpenAd(ExecuteReduceCreationTimeByWatchingAds, _SpeedUpCoverCreationByAdsConfirmConfig._Icon);
		}

		/// <summary>
		/// Pays the configured flat price; the callback then applies the purchased multiplier.
		/// </summary>
		public void ReduceCoverCreationTimeForHC()
		{
			if (!IsCreatingCovers())
			{
				SimpleMessagePopup.Get().ShowWarning((string)_NoCreatedCoversWarning);
				return;
			}

			if (CanReduceCoverCreationTime())
			{
				GamePurchaseManager.Get().PurchaseForHardCurrency(_ReduceCoverCreationTimeForHardCurrencyConfiguration, _ReduceCoverCreationTimeConfiguration._ReduceCoverCreationTimeCost, ExecuteReduceCretionTimeForHC);
			}
		}

		private void ExecuteReduceCreationTimeByWatchingAds()
		{
			if (CanReduceCoverCreationTime())
			{
				ExecuteReduceCreationTime(_ReduceCoverCreationTimeConfiguration._CoverCreationTimeMultiplierForWatchingAds);
			}
		}
		
		private bool ExecuteReduceCretionTimeForHC()
		{
			bool succeeded = CanReduceCoverCreationTime();
			
			if (succeeded)
			{
				ExecuteReduceCreationTime(_ReduceCoverCreationTimeConfiguration._PurchasedCoverCreationTimeMultiplier);
			}
			
			return succeeded;
		}


		/// <summary>
		/// Scales each running slot: the multiplier goes to FastForwardRemainingTime and also
		/// scales the reference time, so 0.5 turns a reference of 90 into 45. Shared by ads, hard
		/// currency and the factory boost.
		/// </summary>
		private void ExecuteReduceCreationTime(float remainingTimeMultiplier)
		{
			for (int i = 0; i < GetCurrentPlayerCreatingCoverSlotsCount(); i++)
			{
				if (IsCreatingCover(i))
				{
					CreatingCoverData creatingCoverData = _CreatingCoverDataList[i];

					creatingCoverData._Timer.FastForwardRemainingTime(remainingTimeMultiplier);
					creatingCoverData._ReferenceTime = creatingCoverData._ReferenceTime * remainingTimeMultiplier;
					_CreatingCoverDataList[i] = creatingCoverData;

					SaveCreatingCoverData(i);
				}
			}
		}
		#endregion

		#endregion

		#region Factory boost

		public UnitCreationBoostDataHandler FactoryBoost { get { return _FactoryBoost; } }
		[SerializeField]
		UnitCreationBoostDataHandler _FactoryBoost = new UnitCreationBoostDataHandler();

		/// <summary>
		/// Unsubscribing before subscribing keeps a single registration when Initialize runs again.
		/// </summary>
		private void InitializeFactoryBoost()
		{
			FactoryBoost.Initialize(_FactoryBoostConfiguration, _HealingBoostTimerSaveKey);

			FactoryBoost._OnBoostActivated -= ExecuteFactoryBoost;
			FactoryBoost._OnBoostActivated += ExecuteFactoryBoost;
		}

		/// <summary>
		/// When the boost activates, timers already running get the boost multiplier here;
		/// creations started later get it in ExecuteCreateCover instead.
		/// </summary>
		private void ExecuteFactoryBoost()
		{
			ExecuteReduceCreationTime(FactoryBoost.GetBoostTimeMultiplier());
		}

		#endregion

		#region GUI Properties & Upgrade Properties

		/// <summary>
		/// Yields the base properties first, then the HP bonus of the requested level.
		/// </summary>
		public override IEnumerable<BuildingGUIProperty> GetGUIProperties(int level)
		{
			foreach (BuildingGUIProperty p in base.GetGUIProperties(level))
			{
				yield return p;
			}

			BuildingLevelData levelData = GetBuildingLevelData(level);

			yield return new BuildingGUIProperty(levelData._CoverHPBonus, _GUIPropertiesConfig._CoverHPBonus);
		}

		[SerializeField]
		private GUIPropertiesConfig _GUIPropertiesConfig = new GUIPropertiesConfig();

		/// <summary>
		/// Yields the slot count row, then the HP bonus row, then the base rows. Slot counts come
		/// from the slots handler and HP bonus from the level table. For level 1 the previous
		/// values are 0, from a literal zero and a default level entry.
		/// </summary>
		public override IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties(int level)
		{
			BuildingUpgradeGUIProperty upgradeProperty = new BuildingUpgradeGUIProperty();

			BuildingLevelData prevLevelData = level == 1 ? new BuildingLevelData() : GetBuildingLevelData(level - 1);
			BuildingLevelData currLevelData = GetBuildingLevelData(level);
			// Reading the entry at MaxBuildingLevel requires at least one level entry, or the
			// indexer throws.
			BuildingLevelData maxLevelData = GetBuildingLevelData(MaxBuildingLevel);

			upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeConstructingSlots;
			upgradeProperty._PreviousLevelBaseValue = level == 1 ? 0 : CoverCreationSlotsDataHandler.GetSlotsCountForLevel(level - 1);
			upgradeProperty._CurrentLevelBaseValue = CoverCreationSlotsDataHandler.GetSlotsCountForLevel(level);
			upgradeProperty._MaxLevelBaseValue = CoverCreationSlotsDataHandler.GetSlotsCountForLevel(MaxBuildingLevel);
			yield return upgradeProperty;

			upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeCoverHPBonus;
			upgradeProperty._PreviousLevelBaseValue = prevLevelData._CoverHPBonus;
			upgradeProperty._CurrentLevelBaseValue = currLevelData._CoverHPBonus;
			upgradeProperty._MaxLevelBaseValue = maxLevelData._CoverHPBonus;
			yield return upgradeProperty;

			foreach (BuildingUpgradeGUIProperty p in base.GetUpgradeGUIProperties(level))
			{
				yield return p;
			}
		}

		#endregion
	}
}
