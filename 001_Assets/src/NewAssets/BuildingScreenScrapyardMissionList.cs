/*
 * Builds one panel of scrapyard mission indicators on top of the generic slot panel, holding
 * either available or ongoing missions as set in the inspector. The slot count per building level
 * comes from the scrapyard data handler. Each created slot gets its index and this list's mission
 * type and is registered with the selected-mission indicator on the same GameObject. After each
 * rebuild, deferred while updates are blocked, it raises _OnRebuildMissionList, which the sorter
 * subscribes to so it can reorder indicators.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our.UI
{
	[RequireComponent(typeof(BuildingScreenScrapyardSelectedMissionIndicator))]
	public class BuildingScreenScrapyardMissionList : SlotPanelScreenComponentBase
	{
		public delegate void OnRebuildMissionListDelegate();


		const string TAG = "BuildingScreenScrapyardMissionList: ";


		[SerializeField]
		BuildingScreenScrapyardMissionIndicator _AvailableMissionIndicatorPrefab;

		[SerializeField]
		BuildingScreenScrapyardMissionIndicator.MissionType _MissionType;

		BuildingScreenScrapyardSelectedMissionIndicator _SelectedMissionIndicator;
		UpdateBlock.Watcher _UpdateBlockWatcher;

		public OnRebuildMissionListDelegate _OnRebuildMissionList;


		protected override SlotScreenComponentBase SlotIndicatorPrefab
		{
			get { return _AvailableMissionIndicatorPrefab; }
		}

		/// <summary>
		/// Only the ongoing list is backed by the ongoing-missions slot handler; the available list
		/// returns null here.
		/// </summary>
		protected override SlotsDataHandler SlotsDataHandler
		{
			get
			{
				SlotsDataHandler slotDataHandler = null;
				if(_MissionType == BuildingScreenScrapyardMissionIndicator.MissionType.Ongoing)
					slotDataHandler = GameData.Get().ScrapyardDataHandler._OngoingMisionsSlotDataHandler;

				return slotDataHandler;
			}
		}
		public BuildingScreenScrapyardMissionIndicator.MissionType MissionType { get { return _MissionType; } }


		public List<BuildingScreenScrapyardMissionIndicator> GetAllIndicators()
		{
			List<BuildingScreenScrapyardMissionIndicator> indicators = new List<BuildingScreenScrapyardMissionIndicator>();
			
			// Gathers the mission indicator component of each created slot in slot order; the
			// sorter filters and reorders this list.
			for(int i=0; i<GetCreatedSlotIndicatorsCount(); i++)
				indicators.Add(GetCreatedSlotIndicator(i).GetComponent<BuildingScreenScrapyardMissionIndicator>());

			return indicators;
		}


		protected override int GetSlotCountForLevel(int level)
		{
			int slotCount;
			switch(_MissionType)
			{
				case BuildingScreenScrapyardMissionIndicator.MissionType.Available:
				{
					slotCount = GameData.Get().ScrapyardDataHandler.CalculateAvailableMissionsCountForLevel(level);
				}
				break;

				case BuildingScreenScrapyardMissionIndicator.MissionType.Ongoing:
				{
					slotCount = GameData.Get().ScrapyardDataHandler.GetBuildingLevelData(level)._OngoingMisionSlotsCount;
				}
				break;

				// Any other mission type gets no slots.
				default:
				{
					slotCount = 0;
				}
				break;
			}
			
			return slotCount;
		}

		protected override void InitializeNewSlot(SlotScreenComponentBase newSlot, int slotIndex)
		{
			BuildingScreenScrapyardMissionIndicator missionIndicator = newSlot as BuildingScreenScrapyardMissionIndicator;
			// Initialize stores the slot and type that GetMissionData later switches on to choose
			// its lookup.
			missionIndicator.Initialize(slotIndex, _MissionType);
			_SelectedMissionIndicator.RegisterIndicator(missionIndicator);
		}

		protected void Awake()
		{
			base.Awake();
			
			_SelectedMissionIndicator = GetComponent<BuildingScreenScrapyardSelectedMissionIndicator>();
			_SelectedMissionIndicator.RegisterMissionList(this);

			_UpdateBlockWatcher = new UpdateBlock.Watcher(transform);
		}

		protected override void RebuildGUI()
		{
			if(_UpdateBlockWatcher.IsBlocked)
				_UpdateBlockWatcher.AddActionOnUnblock(RebuildGUI);
			else
			{
				base.RebuildGUI();

				if(_OnRebuildMissionList != null)
					_OnRebuildMissionList();
			}
		}
	}
}
