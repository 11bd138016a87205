using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Quanolix.Utility;
using UnityEngine.Assertions;

namespace Our.UI
{
	/// <summary>
	/// Class, which defines a base for <see cref="BaseUnityUIScreen"/> GUI responsible for selecting item, each
	/// <see cref="ItemSelectionScreenBaseSelectedItemIndicator.IndicatedObject"/> for which none or empty
	/// <ItemSelectionScreenBaseSelectedItemIndicator.SelectedBeforeBattleAnimatorController._WouldBeSelected>
	/// is reported
	/// by <see cref="ItemSelectionScreenBaseAvailableItemIndicator.SelectedItemIndicator"/> for
	/// <ItemSelectionScreenBaseAvailableItemIndicator.AvailableBeforeBattleAnimatorController._IsSelected>property.
	/// Items <see cref="ItemSelectionScreenBaseSelectedItemIndicator.IndicatedObject"/> for which is reported
	/// by the indicator <ItemSelectionScreenBaseSelectedItemIndicator.SelectedBeforeBattleAnimatorController._IsSelected>property
	/// form the units for battle list provided by <see cref="GetSelectedItems"/>.
	/// </summary>
	/// <remarks>
	/// Class should be placed on prefab root GameObject.
	/// </remarks>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public abstract class ItemSelectionScreenBase : BaseUnityUIScreen
	{
		#region Constants

		/// <summary>
		/// Tag used to identify class' logs.
		/// </summary>
		private const string TAG = "ItemSelectionScreenBase: ";

		#endregion

		#region Component ID constants

		/// <summary>
		/// Each of these IDs is resolved through NewComponentsWithID in UpdateComponentsWithID. The
		/// prefab must register a component under the same ID.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Button), canBeNull: true)]
		protected string _NextButtonComponentID = "next_button";
        
		[SerializeField]
		[RequiredComponentID(typeof(Button), canBeNull: true)]
		protected string _CloseButtonComponentID = "close_button";
        
		[RequiredComponentID(typeof(Transform), canBeNull: true)]
		[SerializeField]
		protected string _AvailableItemsContainerComponentID = "available_items_container";
        
		[RequiredComponentID(typeof(Transform), canBeNull: true)]
		[SerializeField]
		protected string _AnimatedAvailableItemsContainerComponentID = "animated_available_items_container";

		[SerializeField]
		[RequiredComponentID(typeof(Transform), canBeNull: true)]
		protected string _SelectedItemsSlotsContainerComponentID = "selected_items_slots_container";

		[SerializeField]
		[RequiredComponentID(typeof(Transform), canBeNull: true)]
		protected string _SelectedItemsIndicatorsContainerComponentID = "selected_items_indicators_container";

		[SerializeField]
		[RequiredComponentID(typeof(ScrollRect), canBeNull: true)]
		protected string _SelectedItemIndicatorsScrollRectComponentID = "selected_items_scroll_rect";

		#endregion

		#region Fields

		[SerializeField]
		private ItemSelectionScreenBaseAvailableItemIndicator _AvailableItemIndicatorPrefab;

		[SerializeField]
		private ItemSelectionScreenBaseSelectedItemIndicator _SelectedItemIndicatorPrefab;

		[SerializeField]
		private SelectedIndicatorSlot _SelectedItemSlotPrefab;

		/// <summary>
		/// Placeholder instances pad the available items container up to _ItemSlotCount.
		/// </summary>
		[SerializeField]
		private GameObject _EmptyItemSlotPrefab;

		[SerializeField]
		private PromotedLevelUpSlotIndicatorList _SelectedItemsPromotedSlots;

		/// <summary>
		/// Cached <see cref="NewComponentsWithID"/> component.
		/// </summary>
		private NewRequiredComponentsWithID _NewComponentsWithID;

		/// <summary>
		/// The <see cref="Button"/> triggered when "next" button is clicked.
		/// </summary>
		private Button _NextButton;

		/// <summary>
		/// The <see cref="Button"/> triggered when "close" button is clicked.
		/// </summary>
		private Button _CloseButton;

		/// <summary>
		/// <see cref="Transform"/> container for <see cref="_AvailableItemIndicatorPrefab"/>.
		/// </summary>
		private Transform _AvailableItemsContainer;

		/// <summary>
		/// <see cref="RectTransform"/> container for available unit icons which can be animated while they event itself is animated.
		/// </summary>
		private Transform _AnimatedAvailableItemsContainer;

		/// <summary>
		/// <see cref="Transform"/> container for <see cref="_SelectedItemSlotPrefab"/>.
		/// </summary>
		private Transform _SelectedItemsSlotsContainer;

		/// <summary>
		/// <see cref="Transform"/> container for <see cref="_SelectedItemIndicatorPrefab"/>.
		/// </summary>
		private Transform _SelectedItemsIndicatorsContainer;

		/// <summary>
		/// <see cref="ScrollRect"/> container for <see cref="_SelectedItemIndicatorPrefab"/>.
		/// </summary>
		private ScrollRect _SelectedItemIndicatorsScrollRect;

		/// <summary>
		/// The minimum count of slots shown in the available items container.
		/// </summary>
		[SerializeField]
		private int _ItemSlotCount = 21;

		/// <summary>
		/// Instances of currently showing <see cref="_AvailableItemIndicatorPrefab"/>, that indicate available items.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		private List<ItemSelectionScreenBaseAvailableItemIndicator> _AvailableItemIndicators = new List<ItemSelectionScreenBaseAvailableItemIndicator>();

		/// <summary>
		/// Instances of currently showing <see cref="_SelectedItemIndicatorPrefab"/>.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		private List<ItemSelectionScreenBaseSelectedItemIndicator> _SelectedItemIndicators = new List<ItemSelectionScreenBaseSelectedItemIndicator>();

		/// <summary>
		/// Cached <see cref="SelectedIndicatorSlot"/> instance which represent each unit slot showed in
		/// <see cref="_SelectedItemSlotPrefab"/>.
		/// </summary>
		private List<SelectedIndicatorSlot> _SelectedItemSlots = new List<SelectedIndicatorSlot>();

		/// <summary>
		/// Cached existing <see cref="GameObject"/>s of prefab <see cref="_EmptyItemSlotPrefab"/>.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private List<GameObject> _EmptyItemSlots = new List<GameObject>();

		/// <summary>
		/// The <see cref="LocalisedString"/> which should be showed if player tries to select more items
		/// then available slots in <see cref="_SelectedItemSlots"/>.
		/// </summary>
		[SerializeField]
		private LocalisedString _CannotSelectMoreItemsString = new LocalisedString();

		#endregion

		#region Properties

		/// <summary>
		/// Items may be any object. The same object is passed to both indicators and returned by
		/// GetSelectedItems, so subclasses cast it back to their own type.
		/// </summary>
		protected abstract IEnumerable<object> GetSelectableItems();

		protected abstract void OnNextButtonClicked();

		protected abstract void OnCloseButtonClicked();

		protected abstract int GetCurrentItemSourceLevel();

		protected abstract int GetMaxItemSourceLevel();

		/// <summary>
		/// Number of selection slots allowed at the given level. It is also handed to the promoted
		/// slots list as a delegate.
		/// </summary>
		protected abstract int GetItemCountForLevel(int level);

		protected abstract string GetBuildingName();

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				// Fetched lazily. GetOrAddComponent makes it usable before Awake has run, for
				// example from the editor context menu.
				if (_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
                
				return _NewComponentsWithID;
			}
		}

		/// <summary>
		/// Setup all necessary components which heave <see cref="RequiredComponentIDAttribute"/> applied to their fields.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			_NextButton = NewComponentsWithID.GetRegisteredComponent<Button>(_NextButtonComponentID);
			_CloseButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CloseButtonComponentID);
			_AvailableItemsContainer = NewComponentsWithID.GetRegisteredComponent<Transform>(_AvailableItemsContainerComponentID);
			_AnimatedAvailableItemsContainer = NewComponentsWithID.GetRegisteredComponent<Transform>(_AnimatedAvailableItemsContainerComponentID);
			_SelectedItemsSlotsContainer = NewComponentsWithID.GetRegisteredComponent<Transform>(_SelectedItemsSlotsContainerComponentID);
			_SelectedItemsIndicatorsContainer = NewComponentsWithID.GetRegisteredComponent<Transform>(_SelectedItemsIndicatorsContainerComponentID);
			_SelectedItemIndicatorsScrollRect = NewComponentsWithID.GetRegisteredComponent<ScrollRect>(_SelectedItemIndicatorsScrollRectComponentID);
		}

		/// <summary>
		/// Update the instances of <see cref="_AvailableItemIndicatorPrefab"/> which indicate items obtained via <see cref="GetSelectableItems"/>.
		/// </summary>
		[ContextMenu("Update Available Item Indicators")]
		public void UpdateAvailableItemIndicators()
		{
			// In edit mode Awake has not run, so the component references are resolved here first.
			if (!Application.isPlaying)
			{
				UpdateComponentsWithID();
			}

			// Remove(null) returns true while a null entry remains, so these loops strip every
			// null entry. This keeps list positions aligned with item order.
			while (_AvailableItemIndicators.Remove(null)) { }
			while (_SelectedItemIndicators.Remove(null)) { }
			int spawnableUnitIndex = 0;
			foreach (object selectableItem in GetSelectableItems())
			{
				// Indicators are reused by position. Index n of both lists always stands for the
				// n-th selectable item.
				int newIndicatorIndex = spawnableUnitIndex++;
                
				GameObject availableItemIndicatorGameObject;
				// A new indicator is created only when the list is shorter than the item count.
				// Existing ones are re-initialised, possibly with a different item.
				if (_AvailableItemIndicators.Count <= newIndicatorIndex)
				{
					availableItemIndicatorGameObject = OurPrefabUtils.Instatiate(_AvailableItemIndicatorPrefab.gameObject) as GameObject;
					_AvailableItemIndicators.Insert(newIndicatorIndex, availableItemIndicatorGameObject.GetComponent<ItemSelectionScreenBaseAvailableItemIndicator>());
				}
                
				GameObject selectedItemIndicatorGameObject;
				if (_SelectedItemIndicators.Count <= newIndicatorIndex)
				{
					selectedItemIndicatorGameObject = OurPrefabUtils.Instatiate(_SelectedItemIndicatorPrefab.gameObject) as GameObject;
					_SelectedItemIndicators.Insert(newIndicatorIndex, selectedItemIndicatorGameObject.GetComponent<ItemSelectionScreenBaseSelectedItemIndicator>());
				}
                
				ItemSelectionScreenBaseAvailableItemIndicator availableItemIndicator = _AvailableItemIndicators[newIndicatorIndex];
				ItemSelectionScreenBaseSelectedItemIndicator selectedItemIndicator = _SelectedItemIndicators[newIndicatorIndex];
				availableItemIndicator.transform.SetParent(_AvailableItemsContainer, false);
				// Sibling order follows item order. Empty placeholders are appended after the
				// indicators.
				availableItemIndicator.transform.SetSiblingIndex(newIndicatorIndex);
				selectedItemIndicator.transform.SetParent(_SelectedItemsIndicatorsContainer, false);

				// Unsubscribing before subscribing keeps repeated rebuilds on reused indicators
				// from stacking duplicate handlers.
				availableItemIndicator._OnSelectItemButtonClicked -= OnSelectItemButtonClicked;
				availableItemIndicator._OnSelectItemButtonClicked += OnSelectItemButtonClicked;

				selectedItemIndicator._OnSelectionStateChanged -= OnSelectedItemIndicatorSelectionStateChanged;
				selectedItemIndicator._OnSelectionStateChanged += OnSelectedItemIndicatorSelectionStateChanged;

				selectedItemIndicator._OnUnselectButtonClicked -= OnUnselectItemIndicatorButtonClicked;
				selectedItemIndicator._OnUnselectButtonClicked += OnUnselectItemIndicatorButtonClicked;

				// The selected indicator is initialised first because the available indicator
				// receives it as its pair.
				selectedItemIndicator.Initialize(selectableItem);
				availableItemIndicator.Initialize(selectableItem, selectedItemIndicator, _AnimatedAvailableItemsContainer);
			}
            
			// Surplus indicators are trimmed from the end when there are fewer items than before.
			// Destroy is deferred in play mode. In edit mode DestroyImmediate is used instead.
			while (_AvailableItemIndicators.Count > spawnableUnitIndex)
			{
				if (Application.isPlaying)
				{
					Destroy(_AvailableItemIndicators.Last().gameObject);
				}
				else
				{
					DestroyImmediate(_AvailableItemIndicators.Last().gameObject);
				}
				_AvailableItemIndicators.RemoveLast();
			}

			while (_SelectedItemIndicators.Count > spawnableUnitIndex)
			{
				if (Application.isPlaying)
				{
					Destroy(_SelectedItemIndicators.Last().gameObject);
				}
				else
				{
					DestroyImmediate(_SelectedItemIndicators.Last().gameObject);
				}
				_SelectedItemIndicators.RemoveLast();
			}
            
			_EmptyItemSlots.RemoveAll(item => item == null);
			// Example: with _ItemSlotCount 21 and 5 items this gives 16 placeholders. With 25
			// items it gives 0.
			int slotItemPlaceholderCount = Mathf.Max(0, _ItemSlotCount - _AvailableItemIndicators.Count);
			while (_EmptyItemSlots.Count < slotItemPlaceholderCount)
			{
				GameObject emptyItemGameObject = OurPrefabUtils.Instatiate(_EmptyItemSlotPrefab.gameObject) as GameObject;
				_EmptyItemSlots.Add(emptyItemGameObject);
			}

			// Only the first slotItemPlaceholderCount cached placeholders are placed, each moved
			// to the end after the indicators.
			for (int index = 0; index < slotItemPlaceholderCount; index++)
			{
				var emptySlot = _EmptyItemSlots[index].transform;
				emptySlot.SetParent(_AvailableItemsContainer, false);
				emptySlot.SetAsLastSibling();
			}
            
			while (_EmptyItemSlots.Count > slotItemPlaceholderCount)
			{
				if (Application.isPlaying)
				{
					Destroy(_EmptyItemSlots.Last().gameObject);
				}
				else
				{
					DestroyImmediate(_EmptyItemSlots.Last().gameObject);
				}
				_EmptyItemSlots.RemoveLast();
			}
		}

		/// <summary>
		/// Calculates the count of instantiated item indicators which are selected.
		/// </summary>
		/// <returns>The count of selected items.</returns>
		public int CalcSelectedItemsCount()
		{
			// Compared against the slot count in OnSelectItemButtonClicked to enforce the
			// selection limit.
			int indicatorsCount = 0;
			for (int indicatorIndex = 0; indicatorIndex < _SelectedItemIndicators.Count; indicatorIndex++)
			{
				if (_SelectedItemIndicators[indicatorIndex].IsSelected)
				{
					indicatorsCount++;
				}
			}
			return indicatorsCount;
		}

		/// <summary>
		/// Gets the item <see cref="ItemSelectionScreenBaseSelectedItemIndicator.IndicatedObject"/> reported by selected
		/// <see cref="ItemSelectionScreenBaseSelectedItemIndicator.IsSelected"/> indicators.
		/// </summary>
		/// <returns>The selected items enumerable.</returns>
		protected virtual IEnumerable<object> GetSelectedItems()
		{
			// Results follow the order of _SelectedItemIndicators, which is the selectable item
			// order, not click order. The enumeration is lazy and re-reads the indicators each
			// time.
			for (int indicatorIndex = 0; indicatorIndex < _SelectedItemIndicators.Count; indicatorIndex++)
			{
				var selectedItemIndicator = _SelectedItemIndicators[indicatorIndex];
				if (selectedItemIndicator.IsSelected)
				{
					yield return selectedItemIndicator.IndicatedObject;
				}
			}
		}

		/// <inheritdoc />
		protected override void Awake()
		{
			// References must be resolved before the listeners below are added.
			UpdateComponentsWithID();
			base.Awake();
            
			_NextButton.onClick.AddListener(OnNextButtonClicked);
			_CloseButton.onClick.AddListener(OnCloseButtonClicked);
			_SelectedItemIndicatorsScrollRect.onValueChanged.AddListener(OnSelectedItemIndicatorsScrollRectsMoved);            
		}

		/// <inheritdoc />
		protected override void OnBecameVisible()
		{
			base.OnBecameVisible();

			// The screen is rebuilt from current game data each time it becomes visible.
			RebuildGUI();
		}

		/// <summary>
		/// Rebuild GUI representation of given state.
		/// </summary>
		protected virtual void RebuildGUI()
		{
			UpdateIndicators();
		}

		/// <summary>
		/// Update all item indicators
		/// </summary>
		private void UpdateIndicators()
		{
			// Slots are built before the promoted slots read _SelectedItemSlots.Count.
			UpdateAvailableItemIndicators();
			UpdateSelectedItemSlotIndicators();
			UpdateSelectedAbilitiesPromotedSlots();
		}

		/// <summary>
		/// Updates the selected item indicators instances count with the instances count of the source of
		/// item slots indicators as determined by the <see cref="GetItemCountForLevel"/>
		/// and sets the parent as <see cref="_SelectedItemsSlotsContainer"/>.
		/// </summary>
		private void UpdateSelectedItemSlotIndicators()
		{
			while (_SelectedItemSlots.Remove(null)) { }

			// The slot count follows the current building level. If that level's data reports 3,
			// exactly 3 slots remain, and extra ones are removed from the end.
			int maxItemCount = GetItemCountForLevel(GetCurrentItemSourceLevel());
			for (int itemCountIndex = 0; itemCountIndex < maxItemCount; itemCountIndex++)
			{
				GameObject lockedItemUpgradeIndicatorsGameObject;
				if (_SelectedItemSlots.Count <= itemCountIndex)
				{
					lockedItemUpgradeIndicatorsGameObject = OurPrefabUtils.Instatiate(_SelectedItemSlotPrefab.gameObject) as GameObject;
					_SelectedItemSlots.Insert(itemCountIndex, lockedItemUpgradeIndicatorsGameObject.GetComponent<SelectedIndicatorSlot>());
				}

				SelectedIndicatorSlot selectedIndicatorSlot = _SelectedItemSlots[itemCountIndex];
				selectedIndicatorSlot.transform.SetParent(_SelectedItemsSlotsContainer, false);
				selectedIndicatorSlot.transform.SetSiblingIndex(itemCountIndex);
			}

			while (_SelectedItemSlots.Count > maxItemCount)
			{
				DestroyImmediate(_SelectedItemSlots.Last());
				_SelectedItemSlots.RemoveLast();
			}
		}
		
		private void UpdateSelectedAbilitiesPromotedSlots()
		{
			int currentLevel = GetCurrentItemSourceLevel();
			int maxItems = GetMaxItemSourceLevel();
			// This is the number of slots just built, not the number of selected items.
			int activeItems = _SelectedItemSlots.Count;

			_SelectedItemsPromotedSlots.Configure(currentLevel, maxItems, GetItemCountForLevel, 
				_SelectedItemsSlotsContainer, activeItems, GetBuildingName());
		}

		/// <summary>
		/// Sorts all gattle units selected for battle indicators so they are in the same
		/// order they reside in <see cref="_AvailableItemIndicators"/> and place them in correct slot defined
		/// in <see cref="_SelectedItemSlotPrefab"/>.
		/// </summary>
		private void SortCurrentlySelectedItemIndicators()
		{
			int activeItemIndex = 0;
			for (int unitForBattleIndex = 0; unitForBattleIndex < _SelectedItemIndicators.Count; unitForBattleIndex ++)
			{
				ItemSelectionScreenBaseSelectedItemIndicator selectedItemIndicator = _SelectedItemIndicators[unitForBattleIndex];
				// Selected indicators fill slots in list order. For example, selected indicators
				// at positions 1 and 4 go to slots 0 and 1. Any selected beyond the slot count get
				// no slot.
				if (selectedItemIndicator.IsSelected && activeItemIndex < _SelectedItemSlots.Count)
				{
					selectedItemIndicator.SetSlot(_SelectedItemSlots[activeItemIndex++]);
				}
			}
		}

		/// <summary>
		/// Called when selected item selection button is clicked on <see cref="_AvailableItemIndicatorPrefab"/>.
		/// </summary>
		/// <param name="selectedAvailableItemIndicator">Instance of selected <see cref="_AvailableItemIndicatorPrefab"/>.</param>
		private void OnSelectItemButtonClicked(ItemSelectionScreenBaseAvailableItemIndicator selectedAvailableItemIndicator)
		{            
			// Once the selected count reaches the slot count, the warning is shown for any click,
			// even on an item that is already selected. With 0 slots nothing can be selected.
			if (CalcSelectedItemsCount() >= _SelectedItemSlots.Count)
			{
				MessageBoxScreen.ShowMessage(_CannotSelectMoreItemsString, MessageBoxScreen.MessageIconType.Warning);
			}
			else if (!selectedAvailableItemIndicator.SelectedItemIndicator.IsSelected)
			{
				selectedAvailableItemIndicator.SelectableIndicatorTransitionHandler.SelectIndicatedItem();
			}
		}

		/// <summary>
		/// Called when the selection state of an instance of <see cref="_SelectedItemIndicatorPrefab"/> changes value.
		/// </summary>
		/// <param name="selectedItemIndicator"><see cref="ItemSelectionScreenBaseSelectedItemIndicator"/> instance for which the value has been changed.</param>
		private void OnSelectedItemIndicatorSelectionStateChanged(ItemSelectionScreenBaseSelectedItemIndicator selectedItemIndicator)
		{
			SortCurrentlySelectedItemIndicators();
		}

		/// <summary>
		/// Called when unselect button is clicked on <see cref="_SelectedItemIndicatorPrefab"/>.
		/// </summary>
		/// <param name="selectedItemIndicator">Instance of selected <see cref="_SelectedItemIndicatorPrefab"/>.</param>
		private void OnUnselectItemIndicatorButtonClicked(ItemSelectionScreenBaseSelectedItemIndicator selectedItemIndicator)
		{
			// The available indicator is matched by reference to its paired selected indicator.
			ItemSelectionScreenBaseAvailableItemIndicator availableItemIndicator = _AvailableItemIndicators.Find(i => i.SelectedItemIndicator == selectedItemIndicator);
			if (selectedItemIndicator.IsSelected)
			{
				availableItemIndicator.SelectableIndicatorTransitionHandler.UnselectIndicatedItem();
			}
		}

		/// <summary>
		/// Called when <see cref="_SelectedItemIndicatorsScrollRect"/> is moved via drag or inertia.
		/// </summary>
		/// <param name="scrollPosition">Scroll position.</param>
		private void OnSelectedItemIndicatorsScrollRectsMoved(Vector2 scrollPosition)
		{
			// Animated icons are repositioned on every scroll change so they keep following the
			// moving content.
			for (int gattleUnitRootIndex = 0; gattleUnitRootIndex < _AvailableItemIndicators.Count; gattleUnitRootIndex++)
			{
				_AvailableItemIndicators[gattleUnitRootIndex].SelectableIndicatorTransitionHandler.UpdateAnimatedIconPosition();
			}
		}
		#endregion
	}
}
