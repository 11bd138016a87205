using UnityEngine;
using System;
using System.Collections.Generic;

namespace Our.UI
{
	/// <summary>
	/// Base for slot panels. Subclasses supply the prefab, the optional data handler and the slot
	/// count per level.
	/// </summary>
	[RequireComponent(typeof(BuildingScreenBase))]
	public abstract class SlotPanelScreenComponentBase : ScreenComponentBase
	{
		private const string TAG = "SlotPanelScreenComponentBase: ";

		// Slots represent something specific, like unlocked roads in the road panel.
		// There are two groups: existing (unlocked) and promoted (future unlocked slots from level-ups, shown to player as hints)
		private Transform _SlotIndicatorParent;
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Transform), true)]
		protected string _SlotIndicatorParentComponentID = "slot_indicator_parent";

		private Transform _PromotedSlotIndicatorParent;
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Transform), true)]
		protected string _PromotedSlotIndicatorParentComponentID = string.Empty;

		// Building screen this panel belongs to:
		private BuildingScreenBase _BaseBuildingScreen;

		// Indicators of future slots unlocked by leveling up:
		[SerializeField]
		[Tooltip("Indicators of future slots unlocked by leveling up.")] 
		private PromotedLevelUpSlotIndicatorList _PromotedLevelUpSlots = new PromotedLevelUpSlotIndicatorList();

		// Slots that are created and managed by this component:
		private List<Transform> _CreatedSlotIndicators = new List<Transform>();

		//-----------------------------------------------------------------------------
		private void UpdateComponentsWithID()
		{
			// The slot parent is always looked up. The promoted parent may reuse it.
			_SlotIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_SlotIndicatorParentComponentID);

			if (_PromotedSlotIndicatorParentComponentID.IsEmptyOrNull())
			{
				// For this type of panels, all slots are promoted, so the parent doesn't need to be assigned explicitly:
				_PromotedSlotIndicatorParent = _SlotIndicatorParent;
			}
			else
			{
				_PromotedSlotIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_PromotedSlotIndicatorParentComponentID);
			}
		}

		//-----------------------------------------------------------------------------
		protected abstract SlotScreenComponentBase SlotIndicatorPrefab
		{
			get;
		}

		//-----------------------------------------------------------------------------
		protected abstract SlotsDataHandler SlotsDataHandler
		{
			get;
		}

		//-----------------------------------------------------------------------------
		protected BuildingDataHandlerBase BuildingDataHandlerBase
		{
			get { return _BaseBuildingScreen.BuildingDataBase; }
		}

		//-----------------------------------------------------------------------------
		protected abstract int GetSlotCountForLevel(int level);

		//-----------------------------------------------------------------------------
		public int GetCreatedSlotIndicatorsCount()
		{
			return _CreatedSlotIndicators.Count;
		}

		//-----------------------------------------------------------------------------
		public Transform GetCreatedSlotIndicator(int index)
		{
			return _CreatedSlotIndicators[index];
		}

		//-----------------------------------------------------------------------------
		protected virtual void InitializeNewSlot(SlotScreenComponentBase newSlot, int slotIndex)
		{
			// Almost always it's what we need:
			newSlot.Initialize(slotIndex);
		}

		//-----------------------------------------------------------------------------
		protected void Awake()
		{
			// _BaseBuildingScreen is set only here. BuildingDataHandlerBase dereferences it, so
			// nothing that uses it may run before Awake.
			UpdateComponentsWithID();
			base.Awake();

			this._BaseBuildingScreen = GetComponent<BuildingScreenBase>();
		}

		//-----------------------------------------------------------------------------
		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();

			// Handlers are attached only while visible. SlotsDataHandler must return the same
			// object in both visibility callbacks so the removal matches the addition.
			BuildingDataHandlerBase._OnBuildingLevelChanged += OnBuildingLevelChanged;

			var slotsDataHandler = this.SlotsDataHandler;
			if (slotsDataHandler != null)
			{
				slotsDataHandler._OnUnlockedPremiumSlotsChanged += OnUnlockedPremiumSlotsChanged;
			}

			// Update the components on screen open to maintain possible changes between reopenings:
			RebuildGUI();
		}

		//-----------------------------------------------------------------------------
		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();

			BuildingDataHandlerBase._OnBuildingLevelChanged -= OnBuildingLevelChanged;

			var slotsDataHandler = this.SlotsDataHandler;
			if (slotsDataHandler != null)
			{
				slotsDataHandler._OnUnlockedPremiumSlotsChanged -= OnUnlockedPremiumSlotsChanged;
			}
		}

		//-----------------------------------------------------------------------------
		protected int GetCurrentSlotCount()
		{
			// The data handler takes priority over the level-based count.
			SlotsDataHandler slotsDataHandler = this.SlotsDataHandler;
			if (slotsDataHandler != null)
			{
				// Use slots data handler if available:
				return slotsDataHandler.GetCurrentSlotCount();
			}
			else
			{
				// Otherwise check building level:
				int currentLevel = this.BuildingDataHandlerBase.BuildingLevel;
				return GetSlotCountForLevel(currentLevel);
			}
		}

		//-----------------------------------------------------------------------------
		protected virtual void RebuildGUI()
		{
			UpdateSlotIndicatorList();
			UpdatePromotedSlots();
		}

		//-----------------------------------------------------------------------------
		protected Transform CreateSlotIndicator(int slotIndex, Transform slotParent, int siblingIndex)
		{
			// Create new indicator:
			GameObject slotInstance = (GameObject)GameObject.Instantiate(((Component)(SlotIndicatorPrefab)).gameObject);
			SlotScreenComponentBase slotComponent = slotInstance.GetComponent<SlotScreenComponentBase>();
			InitializeNewSlot(slotComponent, slotIndex);

			// Set the parent and the sibling index:
			slotComponent.transform.SetParent(slotParent, false);
			slotComponent.transform.SetSiblingIndex(siblingIndex);

			return slotInstance.transform;
		}

		//-----------------------------------------------------------------------------
		protected void UpdateSlotIndicatorList()
		{
			// Existing indicators are kept in place. With 3 created: a target of 5 adds indices 3
			// and 4, and a target of 2 destroys the last one.
			int slotTargetCount = GetCurrentSlotCount();

			// Raise sibling indices and create missing slots (and don't remove anything):
			for (int i = 0; i < slotTargetCount; ++i)
			{
				if (i >= _CreatedSlotIndicators.Count)
				{
					// The list grows by one per iteration, so i equals Count here and Insert
					// appends.
					_CreatedSlotIndicators.Insert(i, CreateSlotIndicator(i, _SlotIndicatorParent, i));
					_CreatedSlotIndicators[i].SetParent(_SlotIndicatorParent, false);
				}
				
				// Set the correct sibling index:
				_CreatedSlotIndicators[i].SetSiblingIndex(i);
			}

			// Trim excess old entries (delete GameObject as well):
			while (slotTargetCount < _CreatedSlotIndicators.Count)
			{
				// Destroy takes effect at frame end, but the entry leaves the list at once.
				GameObject.Destroy(_CreatedSlotIndicators.Last().gameObject);
				_CreatedSlotIndicators.RemoveLast();
			}
		}

		//-----------------------------------------------------------------------------
		protected void UpdatePromotedSlots()
		{
			int slotsUnlockedCount = GetCurrentSlotCount();

			SlotsDataHandler slotsDataHandler = this.SlotsDataHandler;
			// Without a data handler, promoted slots come from building levels via
			// GetSlotCountForLevel.
			if (slotsDataHandler == null)
			{
				// No premium slots:
				int currentBuildingLevel = this.BuildingDataHandlerBase.BuildingLevel;
				int maxBuildingLevel = this.BuildingDataHandlerBase.MaxBuildingLevel;
				_PromotedLevelUpSlots.Configure(
					currentBuildingLevel,
					maxBuildingLevel,
					GetSlotCountForLevel,
					_PromotedSlotIndicatorParent,
					slotsUnlockedCount,
					this.BuildingDataHandlerBase.BuildingName);
			}
			else
			{
				// There are premium slots:
				_PromotedLevelUpSlots.Configure(slotsDataHandler, _PromotedSlotIndicatorParent, slotsUnlockedCount);
			}
		}
		
		//-----------------------------------------------------------------------------
		private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			// Immediately update slot list to take changes into account:
			RebuildGUI();
		}

		//-----------------------------------------------------------------------------
		private void OnUnlockedPremiumSlotsChanged()
		{
			// Immediately update slot list to take changes into account:
			RebuildGUI();
		}
	} // class SlotPanelScreenComponentBase
} // namespace Our.UI
