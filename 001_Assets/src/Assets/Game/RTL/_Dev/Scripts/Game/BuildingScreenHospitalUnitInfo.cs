/*
 * Creates and keeps one BuildingScreenHospitalUnitInfoIndicator per soldier type under a parent
 * transform. UpdateIndicatorInstances builds a new list of soldier handlers and sorts it by the
 * commander level required for each soldier building's first level. At runtime it sorts again by
 * unlocked status. It reuses existing indicators by position and creates missing ones from the
 * prefab, then sets the parent, order and data of each. It runs from Start, when the screen
 * becomes visible, when a soldier building is first built, and from the editor context menu. It
 * also finds an indicator by soldier data, or the first one with injured soldiers who are not
 * healed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Our.UI
{
	[RequireComponent(typeof(UnitCreationStartByDragIndicatorParent))]
	public class BuildingScreenHospitalUnitInfo : ScreenComponentBase
	{
		private const string TAG = "BuildingScreenHospitalUnitInfo: ";
		
		
		private Transform _UnitInfoIndicatorParent = null;
		
		[SerializeField]
		private BuildingScreenHospitalUnitInfoIndicator _UnitInfoIndicatorPrefab = null;
		
		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField]
		private string _UnitInfoIndicatorParentComponentID = "unit_info_indicator_parent";
		
		/// <summary>
		/// Serialized but hidden, so indicators created from the context menu in edit mode are
		/// saved with the object and reused at runtime.
		/// </summary>
		[SerializeField, HideInInspector]
		private List<BuildingScreenHospitalUnitInfoIndicator> _UnitInfoIndicators =
			new List<BuildingScreenHospitalUnitInfoIndicator>();
		
		
		//--------------------------------------------------------------
		//	Private methods
		//--------------------------------------------------------------
		protected void UpdateComponentsWithID()
		{
			_UnitInfoIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_UnitInfoIndicatorParentComponentID);
		}


		//--------------------------------------------------------------
		//	Public methods
		//--------------------------------------------------------------
		public UnitCreationStartByDragIndicatorParent UnitCreationStartByDragIndicatorParent { get; private set; }

		[ContextMenu("Update Indicator Instances")]
		public void UpdateIndicatorInstances()
		{
			// In edit mode Awake has not run, so the parent transform and the drag indicator
			// parent are resolved here.
			if (!Application.isPlaying)
			{
				UpdateComponentsWithID();

				UnitCreationStartByDragIndicatorParent = GetComponent<UnitCreationStartByDragIndicatorParent>();
			}

			while (_UnitInfoIndicators.Remove(null));

			// All null entries were removed from the indicator list just above, so positions in
			// that list line up with the sorted soldiers below.
			List<SoldierDataHandlerBase> soldierDataHandlers = SoldierDataHandlerHelper.CreateSoldierDataHandlerList();
			soldierDataHandlers.Sort(CompareSoldierDataHandlers);
			// Outside play mode the list keeps only the commander-level order.
			if (Application.isPlaying)
			{
				SoldierDataHandlerHelper.SortByUnlockedStatus(soldierDataHandlers);
			}

			for (int i = 0; i < soldierDataHandlers.Count; i++)
			{
				SoldierDataHandlerBase soldierData =  soldierDataHandlers[i];

				// With 5 soldiers and 3 existing indicators, i = 3 and i = 4 create new ones;
				// indicators beyond the soldier count are left untouched.
				if (_UnitInfoIndicators.Count <= i)
				{
					GameObject obj = OurPrefabUtils.Instatiate(_UnitInfoIndicatorPrefab.gameObject) as GameObject;
					BuildingScreenHospitalUnitInfoIndicator indicator = obj.GetOrAddComponent<BuildingScreenHospitalUnitInfoIndicator>();
					_UnitInfoIndicators.Insert(i, indicator);
				}

				BuildingScreenHospitalUnitInfoIndicator info = _UnitInfoIndicators[i];
				info.transform.SetParent(_UnitInfoIndicatorParent, false);
				// Puts the sibling order in the hierarchy in the same order as the sorted list.
				info.transform.SetSiblingIndex(i);
                
				info.Initialize(soldierData, UnitCreationStartByDragIndicatorParent);
			}
		}

		private static int CompareSoldierDataHandlers(SoldierDataHandlerBase lhs, SoldierDataHandlerBase rhs)
		{
			// Sorts ascending by required commander level: comparing levels 3 and 7 returns -4, so
			// the level-3 soldier comes first.
			return lhs.BuildingDataHandler.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel - rhs.BuildingDataHandler.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel;
		}

		public BuildingScreenHospitalUnitInfoIndicator FindUnitIndicator(SoldierDataHandlerBase soldierData)
		{
			return _UnitInfoIndicators.Find((i)=>i.SoldierData == soldierData);
		}

		public BuildingScreenHospitalUnitInfoIndicator FindFirstInjuredNotHealedSoldierIndicator()
		{
			BuildingScreenHospitalUnitInfoIndicator result = null;

			// Stops at the first match, so this returns the earliest indicator in list order, or
			// null if none has injured soldiers who are not healed.
			for (int i = 0; result == null && i < _UnitInfoIndicators.Count; i++)
			{
				if (_UnitInfoIndicators[i].SoldierData.CalcInjuredNotHealedSoldiersCount() > 0)
					result = _UnitInfoIndicators[i];
			}

			return result;
		}


		//--------------------------------------------------------------
		//	MonoBehaviours
		//--------------------------------------------------------------
		protected void Awake()
		{
			base.Awake();
			UpdateComponentsWithID();
			
			UnitCreationStartByDragIndicatorParent = GetComponent<UnitCreationStartByDragIndicatorParent>();
		}
		
		protected void Start()
		{
			base.Start();

			UpdateIndicatorInstances();
		}


		//--------------------------------------------------------------
		//	ScreenComponent
		//--------------------------------------------------------------
		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();

			GameData gameData = GameData.Get();
			// Subscribes to the building of every soldier handler in GameData;
			// OnScreenBecameInvisible removes the same set.
			for (int i = 0; i < gameData.GetSoldierDataHandlersCount(); i++)
			{
                SoldierDataHandlerBase soldierData = gameData.GetSoldierDataHandler(i);
                soldierData.BuildingDataHandler._OnBuildingLevelChanged += OnSoldierBuildingLevelChanged;
			}

			RebuildGUI();
		}
		
		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();

			GameData gameData = GameData.Get();
			for (int i = 0; i < gameData.GetSoldierDataHandlersCount(); i++)
			{
                SoldierDataHandlerBase soldierData = gameData.GetSoldierDataHandler(i);
                soldierData.BuildingDataHandler._OnBuildingLevelChanged -= OnSoldierBuildingLevelChanged;
			}
		}

		protected void RebuildGUI()
		{
			UpdateIndicatorInstances();
		}


		//--------------------------------------------------------------
		//	Event handler
		//--------------------------------------------------------------
		private void OnSoldierBuildingLevelChanged(
			BuildingDataHandlerBase building,
			int newBuildingLevel,
			int oldBuildingLevel)
		{
			// Rebuilds only when a building leaves level 0: going from 0 to 1 rebuilds, but going
			// from 1 to 2 does not.
			if (oldBuildingLevel < 1)
				RebuildGUI();
		}
	}
}
