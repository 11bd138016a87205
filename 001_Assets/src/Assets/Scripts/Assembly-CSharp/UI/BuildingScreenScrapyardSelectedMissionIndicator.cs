/*
 * Drives the scrapyard's start/collect button and the mission detail view from whichever mission
 * indicator is selected. Indicators report selection changes through the OnSetSelectedUI delegate
 * set up in RegisterIndicator, which leads into SetMissionIndicatorSelected. UpdateSelectedMission
 * then pushes the selected state to every registered list, feeds the mission data into the
 * ScrapyardScoutMissionDataGui on the same object, and relabels the button. While the screen is
 * visible, data handler events for missions started, missions finished and scout count changes
 * refresh the button. Collecting rewards holds the UpdateBlock during the animation, releases it
 * after a configurable delay, and then selects an ongoing mission if nothing is selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	using Action = System.Action;
	[RequireComponent(typeof(ScrapyardScoutMissionDataGui))]
	public class BuildingScreenScrapyardSelectedMissionIndicator : ScreenComponentBase
	{
		private const string TAG = "BuildingScreenScrapyardSelectedMissionIndicator: ";

		[RequiredComponentIDAttribute(typeof(Button), true), SerializeField]
		private string _StartSelectedMissionButtonComponentID = "start_selected_mission_button";

		private Button _StartSelectedMissionButton;

		[RequiredComponentIDAttribute(typeof(Text), true), SerializeField]
		private string _StartSelectedMissionButtonLabelComponentID = "start_selected_mission_button_label";

		private Text _StartSelectedMissionButtonLabel;

		// The mission list sorter
		[RequiredComponentIDAttribute(typeof(BuildingScreenScrapyardMissionListSorter), true), SerializeField]
		private string _MissionListSorterComponentID = "mission_list_sorter";

		/// <summary>
		/// Used to find indicators by type and slot, both to animate a newly started mission and to
		/// pick a mission after rewards are collected.
		/// </summary>
		private BuildingScreenScrapyardMissionListSorter _MissionListSorter;

		/// <summary>
		/// Delay handed to the action scheduler before UnblockAfterRewardCollect runs, leaving time
		/// for the layout to settle after a collected mission's indicator goes away.
		/// </summary>
		[SerializeField]
		private float _DelayForLayoutRebuildOnRewardsCollect = 1.0f;

		[SerializeField]
		private StartButtonStrings _StartButtonStrings = new StartButtonStrings();

		[Serializable]
		private class StartButtonStrings
		{
			[SerializeField]
			public LocalisedString _Unselected = new LocalisedString("SCRAPYARD_START_MISSION_UNSELECTED");

			[SerializeField]
			public LocalisedString _CollectRewards = new LocalisedString("SCRAPYARD_COLLECT_MISSION_REWARDS");

			[SerializeField]
			public LocalisedString _MissionIsInProgress = new LocalisedString("SCRAPYARD_MISSION_IN_PROGRESS");

			[SerializeField]
			public LocalisedString _StartMission = new LocalisedString("SCRAPYARD_START_MISSION");

			[SerializeField]
			public LocalisedString _NotEnoughScouts = new LocalisedString("SCRAPYARD_START_MISSION_NOT_ENOUGH_SCOUTS");

			[SerializeField]
			public LocalisedString _NoAvailableMissionSlots = new LocalisedString("SCRAPYARD_NO_AVAILABLE_MISSION_SLOTS");

			/// <summary>
			/// Unlike the entries above, these two get no key in code, so their text comes only
			/// from serialized data.
			/// </summary>
			[SerializeField]
			public LocalisedString _CollectingRewards = new LocalisedString();

			[SerializeField]
			public LocalisedString _RevelaingRewards = new LocalisedString();
		}


		/// <summary>
		/// Filled through RegisterMissionList, which skips duplicates, and walked by
		/// UpdateSelectedStateOfMissions on every selection update.
		/// </summary>
		private List<BuildingScreenScrapyardMissionList> _MissionLists = new List<BuildingScreenScrapyardMissionList>();

		private BuildingScreenScrapyardMissionIndicator _SelectedMissionIndicator;

		private ScrapyardScoutMissionDataGui _SelectedScoutMissionGui;

		/// <summary>
		/// -1 means no available mission is selected. It is reset on every UpdateSelectedMission
		/// call and set from the indicator's SlotIndex only when that indicator is of type
		/// Available.
		/// </summary>
		private int _SelectedAvailableMissionIndex = -1;


		/// <summary>
		/// While this block is held, the button shows the collecting label and queues itself to
		/// refresh on unblock.
		/// </summary>
		private UpdateBlock _UpdateBlock;


		/// <summary>
		/// Awake calls this first, so the button exists before its click listener is added.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			_StartSelectedMissionButton = NewComponentsWithID.GetRegisteredComponent<Button>(_StartSelectedMissionButtonComponentID);
			_StartSelectedMissionButtonLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_StartSelectedMissionButtonLabelComponentID);

			_MissionListSorter = NewComponentsWithID.GetRegisteredComponent<BuildingScreenScrapyardMissionListSorter>(_MissionListSorterComponentID);
		}


		private ScrapyardBuildingDataHandler ScrapyardBuildingDataHandler
		{
			get { return GameData.Get().ScrapyardDataHandler; }
		}


		public void RegisterIndicator(BuildingScreenScrapyardMissionIndicator missionIndicator)
		{
			// Removing the handler before combining it keeps registration idempotent: registering
			// the same indicator twice still gives one call per selection change.
			missionIndicator.OnSetSelectedUI = (OnSetSelectedUIDelegate)Delegate.Remove(missionIndicator.OnSetSelectedUI, new OnSetSelectedUIDelegate(SetMissionIndicatorSelected));
			missionIndicator.OnSetSelectedUI = (OnSetSelectedUIDelegate)Delegate.Combine(missionIndicator.OnSetSelectedUI, new OnSetSelectedUIDelegate(SetMissionIndicatorSelected));
		}


		public void RegisterMissionList(BuildingScreenScrapyardMissionList missionList)
		{
			_MissionLists.AddWithoutDuplicate(missionList);
		}


		public void SelectAndCollectRewardsIfPossible(BuildingScreenScrapyardMissionIndicator missionIndicator)
		{
			// Select() is expected to lead back to SetMissionIndicatorSelected and update the
			// field. If the second comparison still fails, the error is logged and the field is
			// forced, so the reward check below uses this indicator.
			if (_SelectedMissionIndicator != missionIndicator)
			{
				missionIndicator.Select();
			}

			if (_SelectedMissionIndicator != missionIndicator)
			{
				Debug.LogError(TAG + "Selection of mission indicator failed!");
				_SelectedMissionIndicator = missionIndicator;
			}

			if (CanCollectRewards())
			{
				CollectRewards();
			}
		}


		protected void Awake()
		{
			UpdateComponentsWithID();

			base.Awake();

			_SelectedScoutMissionGui = GetComponent<ScrapyardScoutMissionDataGui>();
			_UpdateBlock = GetComponent<UpdateBlock>();

			_StartSelectedMissionButton.onClick.AddListener(OnStartSelectedMissionButtonClicked);
		}


		protected void Start()
		{
			base.Start();

			// Subscribed once in Start, unlike the data handler events, so it stays in place
			// across visibility changes.
			_SelectedScoutMissionGui.OnFinishedRevealingRandomIndicators += OnFinishedRevealingRandomIndicators;
		}


		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();

			UpdateSelectedMission();

			// Added after the first refresh and removed in OnScreenBecameInvisible. Both sides
			// must stay paired, or handlers would stack on each visit.
			ScrapyardBuildingDataHandler._OnScoutMissionStarted += OnScoutMissionStarted;
			ScrapyardBuildingDataHandler._OnScoutMissionFinished += OnScoutMissionFinished;
			ScrapyardBuildingDataHandler._OnScoutCountsChanged += OnScoutCountsChanged;

			// A null indicator with select set to true assigns null to the selection, so the
			// screen always opens with no mission selected and the unselected label.
			SetMissionIndicatorSelected(null, true);
		}


		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();

			ScrapyardBuildingDataHandler._OnScoutMissionStarted -= OnScoutMissionStarted;
			ScrapyardBuildingDataHandler._OnScoutMissionFinished -= OnScoutMissionFinished;
			ScrapyardBuildingDataHandler._OnScoutCountsChanged -= OnScoutCountsChanged;
		}


		protected override void OnScreenClosing()
		{
			base.OnScreenClosing();

			// Clearing the field before refreshing makes every indicator show as unselected and
			// resets the detail view to no data.
			_SelectedMissionIndicator = null;
			UpdateSelectedMission();
		}


		/// <summary>
		/// Rebuilds the whole selection view from _SelectedMissionIndicator. For example, a
		/// selected Ongoing indicator in slot 2 leaves _SelectedAvailableMissionIndex at -1 and
		/// passes slot 2 as the ongoing index to SetData. An Available indicator in slot 1 does the
		/// reverse, and the ongoing index stays -1.
		/// </summary>
		protected void UpdateSelectedMission()
		{
			UpdateSelectedStateOfMissions();

			ScrapyardBuildingDataHandler.ScoutMissionData missionData = null;
			// Reset on every call, so an index left over from an earlier selection cannot reach
			// the button logic.
			_SelectedAvailableMissionIndex = -1;
			int selectedOngoingMissionIndex = -1;

			if (_SelectedMissionIndicator != null)
			{
				missionData = _SelectedMissionIndicator.GetMissionData();

				switch (_SelectedMissionIndicator.IndicatedMissionType)
				{
					case BuildingScreenScrapyardMissionIndicator.MissionType.Available:
						_SelectedAvailableMissionIndex = _SelectedMissionIndicator.SlotIndex;
						break;

					case BuildingScreenScrapyardMissionIndicator.MissionType.Ongoing:
						selectedOngoingMissionIndex = _SelectedMissionIndicator.SlotIndex;
						break;
				}
			}

			_SelectedScoutMissionGui.SetSelected(missionData != null);
			_SelectedScoutMissionGui.SetData(missionData, selectedOngoingMissionIndex);
			UpdateStartMissionButton();
		}


		/// <summary>
		/// The checks run in priority order: blocked, nothing selected, ongoing, then available. In
		/// the blocked case the method registers itself to run again on unblock, so the label is
		/// corrected once collection ends.
		/// </summary>
		protected void UpdateStartMissionButton()
		{
			if (_UpdateBlock.IsBlocked)
			{
				_UpdateBlock.AddActionOnUnblock(UpdateStartMissionButton);
				_StartSelectedMissionButton.interactable = false;
				_StartSelectedMissionButtonLabel.text = _StartButtonStrings._CollectingRewards;
			}
			else if (_SelectedMissionIndicator == null || _SelectedMissionIndicator.GetMissionData() == null)
			{
				_StartSelectedMissionButton.interactable = false;
				_StartSelectedMissionButtonLabel.text = _StartButtonStrings._Unselected;
			}
			else if (_SelectedMissionIndicator.IndicatedMissionType == BuildingScreenScrapyardMissionIndicator.MissionType.Ongoing)
			{
				// Interactable is first set from CanCollectRewards, then forced off while random
				// reward indicators are still being revealed.
				_StartSelectedMissionButton.interactable = CanCollectRewards();

				if (_SelectedScoutMissionGui.IsRevealingRandomRewardIndicators)
				{
					_StartSelectedMissionButton.interactable = false;
					_StartSelectedMissionButtonLabel.text = _StartButtonStrings._RevelaingRewards;
				}
				else if (ScrapyardBuildingDataHandler.CanCollectRewardsFromMission(_SelectedMissionIndicator.SlotIndex))
				{
					_StartSelectedMissionButtonLabel.text = _StartButtonStrings._CollectRewards;
				}
				else
				{
					_StartSelectedMissionButtonLabel.text = _StartButtonStrings._MissionIsInProgress;
				}
			}
			else if (_SelectedMissionIndicator.IndicatedMissionType == BuildingScreenScrapyardMissionIndicator.MissionType.Available)
			{
				ScrapyardBuildingDataHandler.ScoutMissionData missionData = ScrapyardBuildingDataHandler.GetAvailableScoutMissionData(_SelectedAvailableMissionIndex);
				bool isMissionSlotAvailable = ScrapyardBuildingDataHandler.CanStartScoutMission();
				// Example: a mission needing 3 scouts with 2 available shows the not-enough-scouts
				// label and disables the button, whatever the slot situation.
				bool areEnoughScoutsAvailable = missionData._RequiredScoutsCount <= ScrapyardBuildingDataHandler.AvailableScoutsCount;
				bool canPurchasePremiumSlot = ScrapyardBuildingDataHandler._OngoingMisionsSlotDataHandler.CanPurchasePremiumSlot();

				if (!areEnoughScoutsAvailable)
				{
					_StartSelectedMissionButtonLabel.text = _StartButtonStrings._NotEnoughScouts;
					_StartSelectedMissionButton.interactable = false;
				}
				else if (!isMissionSlotAvailable && !canPurchasePremiumSlot)
				{
					_StartSelectedMissionButtonLabel.text = _StartButtonStrings._NoAvailableMissionSlots;
					_StartSelectedMissionButton.interactable = false;
				}
				else
				{
					_StartSelectedMissionButtonLabel.text = _StartButtonStrings._StartMission;
					_StartSelectedMissionButton.interactable = true;
				}
			}
		}


		private void OnStartSelectedMissionButtonClicked()
		{
			if (_SelectedMissionIndicator.IndicatedMissionType == BuildingScreenScrapyardMissionIndicator.MissionType.Ongoing)
			{
				if (CanCollectRewards())
				{
					CollectRewards();
				}
			}
			else if (_SelectedMissionIndicator.IndicatedMissionType == BuildingScreenScrapyardMissionIndicator.MissionType.Available)
			{
				// This check uses the specific mission's index; when it fails, the click falls
				// through to the premium slot purchase.
				if (ScrapyardBuildingDataHandler.CanStartScoutMission(_SelectedAvailableMissionIndex))
				{
					// grab position of indicated mission
					BuildingScreenScrapyardMissionIndicator availableMissionIndicator = _MissionListSorter.GetMissionIndicator(BuildingScreenScrapyardMissionIndicator.MissionType.Available, _SelectedAvailableMissionIndex);
					// The position is read before the mission is started, so the new ongoing
					// indicator can travel from where the available one was.
					Vector3 indicatorPosition = availableMissionIndicator.transform.position;

					// start the mission
					int selectedOngosingMissionIndex = ScrapyardBuildingDataHandler.StartScoutMission(_SelectedAvailableMissionIndex);
					BuildingScreenScrapyardMissionIndicator ongoingMissionIndicator = _MissionListSorter.GetMissionIndicator(BuildingScreenScrapyardMissionIndicator.MissionType.Ongoing, selectedOngosingMissionIndex);

					// position the selected mission, so that the user can see an animation of it traveling
					ongoingMissionIndicator.SetStartPosition(indicatorPosition);

					// select the ongoing mission
					ongoingMissionIndicator.Select();
				}
				else
				{
					ScrapyardBuildingDataHandler._OngoingMisionsSlotDataHandler.PurchasePremiumSlot();
				}
			}
		}


		/// <summary>
		/// A non-indicator or null argument casts to null. Deselection clears the field only if it
		/// names the current selection, so a late deselect from an older indicator does not wipe a
		/// newer selection.
		/// </summary>
		private void SetMissionIndicatorSelected(ISelectableUI selectableUI, bool select)
		{
			BuildingScreenScrapyardMissionIndicator missionIndicator = selectableUI as BuildingScreenScrapyardMissionIndicator;

			if (select)
			{
				_SelectedMissionIndicator = missionIndicator;
			}
			else if (_SelectedMissionIndicator == missionIndicator)
			{
				_SelectedMissionIndicator = null;
			}

			UpdateSelectedMission();
		}


		private void OnScoutMissionStarted(int ongoingMissionSlotIndex)
		{
			UpdateSelectedMission();
		}


		/// <summary>
		/// Finished missions and scout count changes only relabel the button, whereas a started
		/// mission triggers a full selection refresh.
		/// </summary>
		private void OnScoutMissionFinished(int ongoingMissionSlotIndex)
		{
			UpdateStartMissionButton();
		}


		private void OnScoutCountsChanged(int availableScoutsCount, int allScoutsCount)
		{
			UpdateStartMissionButton();
		}


		private void OnFinishedRevealingRandomIndicators()
		{
			UpdateStartMissionButton();
		}


		private void UpdateSelectedStateOfMissions()
		{
			for (int l = 0; l < _MissionLists.Count; l++)
			{
				List<BuildingScreenScrapyardMissionIndicator> allIndicators = _MissionLists[l].GetAllIndicators();

				for (int i = 0; i < allIndicators.Count; i++)
				{
					BuildingScreenScrapyardMissionIndicator indicator = allIndicators[i];
					bool isSelected = false;

					if (_SelectedMissionIndicator != null)
					{
						// Selection is matched by mission type and slot index rather than by
						// object, so any indicator showing the same slot is marked selected.
						isSelected = _SelectedMissionIndicator.IndicatedMissionType == indicator.IndicatedMissionType && _SelectedMissionIndicator.SlotIndex == indicator.SlotIndex;
					}

					indicator.SetSelected(isSelected);
				}
			}
		}


		/// <summary>
		/// Requires a selected indicator. Returns true only for an ongoing mission whose rewards
		/// the data handler reports as collectable.
		/// </summary>
		private bool CanCollectRewards()
		{
			return _SelectedMissionIndicator.IndicatedMissionType == BuildingScreenScrapyardMissionIndicator.MissionType.Ongoing
					&& ScrapyardBuildingDataHandler.CanCollectRewardsFromMission(_SelectedMissionIndicator.SlotIndex);
		}


		private void CollectRewards()
		{
			// Only the CanCollectRewardsFromMissionNow case runs the blocked, animated path.
			// Otherwise the handler is asked to collect directly, with no block, animation or
			// deselection.
			if (ScrapyardBuildingDataHandler.CanCollectRewardsFromMissionNow(_SelectedMissionIndicator.SlotIndex))
			{
				// check if we are already blocked, because someone might hold the update block already
				// we don't want to unblock the parent update block if we did not block it ourselfes
				bool wasAlreadyBlocked = _UpdateBlock.IsBlocked;

				if (!wasAlreadyBlocked)
				{
					_UpdateBlock.Block();
				}

				// prepare animation for rewards being collected
				Action animationForCollectingRewards = _SelectedScoutMissionGui.PrepareActionToAnimateCollectingRewards();

				// collect rewards
				ScrapyardBuildingDataHandler.CollectRewardsFromMission(_SelectedMissionIndicator.SlotIndex);

				// actually start the reward collecting animations
				// this happens here, because CollectRewardsFromMission will destroy the GUI before this so many methods
				// can't be used after this point
				animationForCollectingRewards();

				// deselect the indicator, because it will travel to the last position and shouldn't be selectable
				// during the animation
				SetMissionIndicatorSelected(_SelectedMissionIndicator, false);

				// this schedules it, so that it will rebuild the layout of all parent elements after the rewards have been collected
				// this is required so that the HLG properly recalculate the positions and other elements are not rendered into the white
				// space that was formed where the mission indicator was destroyed if the number of missions gets reduced (e.g. with a premium
				// slot)
				if (wasAlreadyBlocked)
				{
					// Which scheduler call is used depends on whether this method took the block
					// itself or found it already held.
					ActionScheduler.Get().RescheduleAction(UnblockAfterRewardCollect, _DelayForLayoutRebuildOnRewardsCollect);
				}
				else
				{
					ActionScheduler.Get().ScheduleAction(UnblockAfterRewardCollect, _DelayForLayoutRebuildOnRewardsCollect);
				}
			}
			else
			{
				ScrapyardBuildingDataHandler.CollectRewardsFromMission(_SelectedMissionIndicator.SlotIndex);
			}
		}


		/// <summary>
		/// The block is released before reselecting, so the button refresh triggered by the new
		/// selection does not fall into the blocked branch.
		/// </summary>
		private void UnblockAfterRewardCollect()
		{
			_UpdateBlock.Unblock();

			SelectIndicatorAfterCollectingRewards();
		}


		/// <summary>
		/// Runs only when collection left nothing selected and the screen is still open or opening.
		/// In sorted order, it prefers the first ongoing mission with collectable rewards, then the
		/// first ongoing mission without them; if neither exists, nothing is selected.
		/// </summary>
		private void SelectIndicatorAfterCollectingRewards()
		{
			if (_SelectedMissionIndicator == null && ParentScreen.IsOpenedOrOpening)
			{
				List<BuildingScreenScrapyardMissionIndicator> sortedMissions = _MissionListSorter.GetSortedIndicators();
				BuildingScreenScrapyardMissionIndicator firstOngoingMissionWithCollectableRewards
						= sortedMissions.Find(i => i.IndicatedMissionType == BuildingScreenScrapyardMissionIndicator.MissionType.Ongoing
											&& ScrapyardBuildingDataHandler.CanCollectRewardsFromMission(i.SlotIndex));

				if (firstOngoingMissionWithCollectableRewards == null)
				{
					// The fallback reuses the same variable, so from here it may hold a mission
					// whose rewards are not yet collectable.
					firstOngoingMissionWithCollectableRewards
						= sortedMissions.Find(i => i.IndicatedMissionType == BuildingScreenScrapyardMissionIndicator.MissionType.Ongoing
											&& !ScrapyardBuildingDataHandler.CanCollectRewardsFromMission(i.SlotIndex));
				}

				if (firstOngoingMissionWithCollectableRewards != null)
				{
					firstOngoingMissionWithCollectableRewards.Select();
				}
			}
		}
	}
}
