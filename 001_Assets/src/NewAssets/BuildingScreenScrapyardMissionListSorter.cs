/*
 * Orders the indicators of all registered mission lists into one visual sequence. It keeps a pool
 * of placeholder objects under a layout parent and activates one per shown indicator at the
 * matching sibling index. Each indicator is then told to tween toward its placeholder. The order
 * is rebuilt whenever a mission list rebuilds and, while the screen is visible, whenever a scout
 * mission starts, finishes or is cleared; rebuilds wait while updates are blocked. Indicators also
 * ask it for the first placeholder and a start point below the list when their data changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
	public class BuildingScreenScrapyardMissionListSorter : ScreenComponentBase
	{
		const string TAG = "BuildingScreenScrapyardMissionListSorter: ";
		
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Transform), true)]
		string _IndicatorsParentComponentID = "sorted_indicators_parent";

		[RequiredComponentIDAttribute(typeof(BuildingScreenScrapyardMissionList), true)]
		[SerializeField]
		string _MissionListComponentID = "mission_list";
		
		[SerializeField]
		GameObject _IndicatorPrefab;

		Transform _IndicatorsParent;
		List<BuildingScreenScrapyardMissionList> _MissionLists;
		List<GameObject> _Indicators = new List<GameObject>();
		UpdateBlock.Watcher _UpdateBlockWatcher;


		void UpdateComponentsWithID()
		{
			_IndicatorsParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_IndicatorsParentComponentID);
			_MissionLists = NewComponentsWithID.GetRegisteredComponents<BuildingScreenScrapyardMissionList>(_MissionListComponentID);
		}
		
		public void OnMissionListChanged()
		{
			RebuildOrder();
		}

		public RectTransform GetFirstIndicator()
		{
			// Requires that RebuildOrder has created at least one placeholder.
			return _Indicators[0].transform.GetRectTransform();
		}

		public Vector3 GetStartPosition()
		{
			// Forces a layout pass so placeholder positions are current before they are read.
			Canvas.ForceUpdateCanvases();
			GameObject lastVisibleIndicator = _Indicators.FindLast(go => go.activeSelf);
			if(lastVisibleIndicator == null)
				return Vector3.zero;
			RectTransform lastVisibleRectTransform = lastVisibleIndicator.transform.GetRectTransform();

			Vector3 startPos = lastVisibleRectTransform.localPosition;
			// Starts three placeholder heights below the last active one; for example, a
			// placeholder at y = -200 with height 50 gives y = -350. With none active, the origin
			// is returned.
			startPos.y -= lastVisibleRectTransform.rect.height * 3.0f;

			return startPos;
		}

		public BuildingScreenScrapyardMissionIndicator GetMissionIndicator(BuildingScreenScrapyardMissionIndicator.MissionType missionType, int slotIndex)
		{
			BuildingScreenScrapyardMissionIndicator indicator = null;

			BuildingScreenScrapyardMissionList missionList = _MissionLists.Find(ml => ml.MissionType == missionType);
			if(missionList != null)
			{
				// The slot indicator must match the requested type and slot; a mismatch logs an
				// error and yields null, as does a type with no list.
				indicator = missionList.GetCreatedSlotIndicator(slotIndex).GetComponent<BuildingScreenScrapyardMissionIndicator>();
				if(indicator.IndicatedMissionType != missionType)
				{
					Debug.LogError("ASSERT");
					indicator = null;
				}
				else if(indicator.SlotIndex != slotIndex)
				{
					Debug.LogError("ASSERT");
					indicator = null;
				}
			}

			return indicator;
		}
		
		public List<BuildingScreenScrapyardMissionIndicator> GetSortedIndicators()
		{
			List<BuildingScreenScrapyardMissionIndicator> sortedMissionIndicators = new List<BuildingScreenScrapyardMissionIndicator>();
			for(int i=0; i<_MissionLists.Count; i++)
				AddSortedMissionIndicators(sortedMissionIndicators, _MissionLists[i]);
			return sortedMissionIndicators;
		}


		protected void Awake()
		{
			UpdateComponentsWithID();

			base.Awake();

			// Sorts lists by descending mission type value, so the Ongoing list precedes the
			// Available list in the combined order.
			_MissionLists.Sort((a, b) => (int)(b.MissionType) - (int)(a.MissionType));
			_MissionLists.ForEach
			(
				missionList =>
				{
					// Removing before adding keeps a single subscription per list even if Awake
					// runs again.
					missionList._OnRebuildMissionList -= OnMissionListChanged;
					missionList._OnRebuildMissionList += OnMissionListChanged;
				}
			);

			_UpdateBlockWatcher = new UpdateBlock.Watcher(transform);
		}

		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();

			ScrapyardBuildingDataHandler dataHandler = GameData.Get().ScrapyardDataHandler;
			dataHandler._OnScoutMissionStarted += OnScoutMissionStarted;
			dataHandler._OnScoutMissionFinished += OnScoutMissionFinished;
			dataHandler._OnScoutMissionCleared += OnScoutMissionCleared;
		}

		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();

			ScrapyardBuildingDataHandler dataHandler = GameData.Get().ScrapyardDataHandler;
			dataHandler._OnScoutMissionStarted -= OnScoutMissionStarted;
			dataHandler._OnScoutMissionFinished -= OnScoutMissionFinished;
			dataHandler._OnScoutMissionCleared -= OnScoutMissionCleared;
		}
		
		[ContextMenu("Rebuild Order")]
		protected void RebuildOrder()
		{
			if(_UpdateBlockWatcher.IsBlocked)
				_UpdateBlockWatcher.AddActionOnUnblock(RebuildOrder);
			else
			{
				List<BuildingScreenScrapyardMissionIndicator> sortedMissionIndicators = GetSortedIndicators();
				for(int i=0; i<sortedMissionIndicators.Count; i++)
				{
					BuildingScreenScrapyardMissionIndicator missionIndicator = sortedMissionIndicators[i];

					// A placeholder is created only when there are more indicators than ever
					// before; existing ones are reused. Each new one gets a RectTransform and is
					// parented without keeping its world position, so it follows the parent's
					// layout.
					if(i >= _Indicators.Count)
					{
						GameObject newIndicator;
						if(_IndicatorPrefab == null)
							newIndicator = new GameObject();
						else
							newIndicator = OurPrefabUtils.Instatiate(_IndicatorPrefab.gameObject) as GameObject;

						newIndicator.GetOrAddComponent<RectTransform>();

						newIndicator.transform.SetParent(_IndicatorsParent, false);
						_Indicators.Insert(i, newIndicator);
					}

					RectTransform indicatorRT = _Indicators[i].transform.GetRectTransform();
					// The sibling index equals the sort position, so the layout parent places
					// placeholders in sorted order.
					indicatorRT.SetSiblingIndex(i);
					indicatorRT.gameObject.SetActive(true);

					missionIndicator.SetPositionTarget(indicatorRT, this);
				}

				// Leftover placeholders are hidden, not destroyed, so a later rebuild can reuse
				// them.
				for(int i=sortedMissionIndicators.Count; i<_Indicators.Count; i++)
					_Indicators[i].gameObject.SetActive(false);
			}
		}

		void AddSortedMissionIndicators(List<BuildingScreenScrapyardMissionIndicator> allIndicators, BuildingScreenScrapyardMissionList missionList)
		{
			List<BuildingScreenScrapyardMissionIndicator> missionIndicators = missionList.GetAllIndicators();
			// Indicators without data whose GUI hides on empty data are dropped, so they get no
			// placeholder.
			missionIndicators.RemoveAll(i => i.GetMissionData() == null && i.MissionDataUI.DisableGameObjectOnEmptyData);
			missionIndicators.Sort(CompareMissionIndicators);

			allIndicators.AddRange(missionIndicators);
		}

		void OnScoutMissionStarted(int ongoingMissionSlotIndex)
		{
			RebuildOrder();
		}

		void OnScoutMissionFinished(int ongoingMissionSlotIndex)
		{
			RebuildOrder();
		}

		void OnScoutMissionCleared(int ongoingMissionSlotIndex)
		{
			RebuildOrder();
		}


		static int CompareMissionIndicators(BuildingScreenScrapyardMissionIndicator lhs, BuildingScreenScrapyardMissionIndicator rhs)
		{
			int result = 0;
			if(lhs != rhs)
			{
				// A higher order value sorts first: ongoing with collectable rewards is 3, other
				// ongoing is 2, available is 1. Ties put indicators with data before empty ones,
				// then the lower slot index first. For example, available slots 4 and 1 both with
				// data give 4 - 1 = 3, so slot 1 comes first. Sign reduces the result to -1, 0 or
				// 1.
				result = GetMissionIndicatorOrderValue(rhs) - GetMissionIndicatorOrderValue(lhs);

				if(result == 0)
				{
					ScrapyardBuildingDataHandler.ScoutMissionData lhsMissionData = lhs.GetMissionData();
					ScrapyardBuildingDataHandler.ScoutMissionData rhsMissionData = rhs.GetMissionData();
					bool lhsDataNull = lhsMissionData == null;
					bool rhsDataNull = rhsMissionData == null;

					if(lhsDataNull == rhsDataNull)
						result = lhs.SlotIndex - rhs.SlotIndex;
					else if(lhsDataNull)
						result = 1;
					else if(rhsDataNull)
						result = -1;
				}
			}

			return MathUtils.Sign(result);
		}

		static int GetMissionIndicatorOrderValue(BuildingScreenScrapyardMissionIndicator indicator)
		{
			int value;
			switch(indicator.IndicatedMissionType)
			{
				case BuildingScreenScrapyardMissionIndicator.MissionType.Ongoing:
				{
					value = 2;
					if(GameData.Get().ScrapyardDataHandler.CanCollectRewardsFromMission(indicator.SlotIndex))
						value += 1;
				}
				break;

				case BuildingScreenScrapyardMissionIndicator.MissionType.Available:
					value = 1;
					break;

				default:
					value = 0;
					break;
			}
			
			return value;
		}
	}
}
