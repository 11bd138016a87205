/*
 * Keeps the hospital screen's bed indicators in step with the hospital's healing capacity. When
 * the screen becomes visible, it subscribes to building level changes and premium-slot changes and
 * rebuilds; each of those changes triggers another rebuild, and hiding the screen unsubscribes. A
 * rebuild adds or removes indicators at the end of the list to match CurrentHealCapacity, resets
 * their sibling order if the count changed, and then configures the promoted level-up slots after
 * them. The base class reaches the indicators through the count and index overrides.
 */
#region Using Directives
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
#endregion

namespace Our.UI
{
	/// <summary>
	/// Part of the BuildingScreenHospital for displaying the healed slots and their state.
	/// NOTE: the healed and released units can be indicated at any slot,
	/// so the slots are not a queue.
	/// </summary>
	public class BuildingScreenHospitalHealedSoldiers : UnitCreationSlotParent
	{
		private const string TAG = "BuildingScreenHospitalHealedSoldiers: ";

		[Tooltip("Prefab for indicator of soldier which is currently healed.")]
		[SerializeField]
		private BuildingScreenHospitalHealedSoldierIndicator _HealedSoldierIndicatorPrefab;

		[Tooltip("Slots for future healed soldiers unlocked by leveling up.")]
		[SerializeField]
		private PromotedLevelUpSlotIndicatorList _HealedSoldiersPromotedSlots = new PromotedLevelUpSlotIndicatorList();


		/// <summary>
		/// A list index equals that indicator's bed index, because new indicators are numbered by
		/// the current count and removals happen only at the end.
		/// </summary>
		private List<BuildingScreenHospitalHealedSoldierIndicator> _HealedSoldiersIndicators = new List<BuildingScreenHospitalHealedSoldierIndicator>();

		/// <summary>
		/// Looked up from the GameData singleton on every access rather than cached.
		/// </summary>
		protected HospitalBuildingDataHandler HospitalBuildingData
		{
			get
			{
				return GameData.Get().HospitalDataHandler;
			}
		}

		public BuildingDataHandlerBase BuildingDataBase
		{
			get
			{
				return HospitalBuildingData;
			}
		}

		public MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get
			{
				return MilitaryBaseBuildingHospital.Get();
			}
		}

		#region Queue Parent Override

		override protected int GetUnitIndicatorsCount()
		{
			return _HealedSoldiersIndicators.Count;
		}

		/// <summary>
		/// Lets the base class read the indicators by position.
		/// </summary>
		override protected IUnitCreationSlot GetUnitIndicator(int index)
		{
			return _HealedSoldiersIndicators[index];
		}

		override protected void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();
			// Subscribed only while the screen is visible; the rebuild on showing picks up any
			// changes made while it was hidden.
			HospitalBuildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;
			HospitalBuildingData.HealingSlotsDataHandler._OnUnlockedPremiumSlotsChanged += OnUnlockedPremiumSlotsChanged;
			RebuildGUI();
		}

		override protected void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();
			HospitalBuildingData._OnBuildingLevelChanged -= OnBuildingLevelChanged;
			HospitalBuildingData.HealingSlotsDataHandler._OnUnlockedPremiumSlotsChanged -= OnUnlockedPremiumSlotsChanged;
		}

		#endregion

		#region GUI

		protected void RebuildGUI()
		{
			UpdateHealedSoldiersIndicators();
			UpdatePromotedHealedSoldierSlots();
		}

		private void UpdateHealedSoldiersIndicators()
		{
			bool hasBeenUpdatedInSiblings = false;
			// Example: with capacity 5 and 3 indicators, two are created with bed indices 3 and 4.
			while (_HealedSoldiersIndicators.Count < HospitalBuildingData.CurrentHealCapacity)
			{
				hasBeenUpdatedInSiblings = true;
				CreateAndAddHealedSoldierIndicator();
			}
			while (_HealedSoldiersIndicators.Count > HospitalBuildingData.CurrentHealCapacity)
			{
				hasBeenUpdatedInSiblings = true;
				// Unity defers Destroy to the end of the frame, so RemoveAt is what drops the
				// indicator from the count at once.
				Destroy(_HealedSoldiersIndicators.Last().gameObject);
				_HealedSoldiersIndicators.RemoveAt(_HealedSoldiersIndicators.Count - 1);
			}

			if(hasBeenUpdatedInSiblings)
			{
				for (int i = 0; i < _HealedSoldiersIndicators.Count; i++)
				{
					// Moves the indicators to the first child positions in bed order, ahead of the
					// promoted slots.
					_HealedSoldiersIndicators[i].transform.SetSiblingIndex(i);
				}
			}
		}

		private void UpdatePromotedHealedSoldierSlots()
		{
			// Receives the indicator count, so the promoted slots are placed after the real beds.
			_HealedSoldiersPromotedSlots.Configure(HospitalBuildingData.HealingSlotsDataHandler, UnitSlotParent, _HealedSoldiersIndicators.Count);
		}

		private void CreateAndAddHealedSoldierIndicator()
		{
			var go = Instantiate(_HealedSoldierIndicatorPrefab.gameObject) as GameObject;
			var healedSoldierIndicator = go.GetOrAddComponent<BuildingScreenHospitalHealedSoldierIndicator>();
			// Passing false keeps the prefab's local layout under the slot parent.
			go.transform.SetParent(UnitSlotParent, false);
			// Initialize runs before Add, so the current count becomes the new bed index; for
			// example, with 2 existing indicators the new one gets bed 2.
			healedSoldierIndicator.Initialize(_HealedSoldiersIndicators.Count);
			_HealedSoldiersIndicators.Add(healedSoldierIndicator);
		}

		#endregion


		#region Callbacks
		/////// CALLBACKS ///////
		private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			RebuildGUI();
		}

        private void OnUnlockedPremiumSlotsChanged()
        {
            RebuildGUI();
        }

		#endregion
	}
}
