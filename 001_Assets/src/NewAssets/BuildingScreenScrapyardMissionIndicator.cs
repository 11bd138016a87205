/*
 * Drives one mission entry in the scrapyard list. It resolves the available or ongoing scout
 * mission for its slot, hands it to the attached mission GUI, and animates its position toward a
 * layout placeholder supplied by the list sorter. Positioning rests on the _ResetPosition flag:
 * while it is set, the next target from SetPositionTarget is reached instantly instead of tweened.
 * Rebuilds run when the screen becomes visible and on mission start or clear events, and are
 * deferred while the update block watcher is blocked. Clicking the select button reports this
 * indicator as selected through OnSetSelectedUI.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Our.UI
{
	[RequireComponent(typeof(ScrapyardScoutMissionDataGui))]
	public class BuildingScreenScrapyardMissionIndicator : SlotScreenComponentBase, ISelectableUI
	{
		public enum MissionType
		{
			Available,
			Ongoing,
		}


		const string TAG = "BuildingScreenScrapyardMissionIndicator: ";


		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Button), true)]
		string _SelectMissionButtonComponentID = "select_mission_button";
		
		[SerializeField]
		bool _ResetPositionOnDataChange = true;

		Button _SelectMissionButton;
		AutoTransformToRectTransitionBase _TransformTransition;
		BuildingScreenScrapyardMissionListSorter _MissionListSorter;
		bool _ResetPosition = true;
		UpdateBlock.Watcher _UpdateBlockWatcher;


		void UpdateComponentsWithID()
		{
			_SelectMissionButton = NewComponentsWithID.GetRegisteredComponent<Button>(_SelectMissionButtonComponentID);
		}
		

		public OnSetSelectedUIDelegate OnSetSelectedUI { get; set; }
		
		ScrapyardBuildingDataHandler ScrapyardBuildingDataHandler { get { return GameData.Get().ScrapyardDataHandler; } }
		/// <summary>
		/// Created on first access by getting or adding a spring transition component, so the
		/// position methods work without one set up in advance.
		/// </summary>
		AutoTransformToRectTransitionBase TransformTransition
		{
			get
			{
				if(_TransformTransition == null)
					_TransformTransition = gameObject.GetOrAddComponent<SpringAutoTransformToRectTransition>();
				return _TransformTransition;
			}
		}
		public MissionType IndicatedMissionType { get; private set; }
		public ScrapyardScoutMissionDataGui MissionDataUI { get; private set; }


		/// <summary>
		/// Returns null for an ongoing slot with no running mission; an available slot is looked up
		/// directly, so an empty one returns whatever the data handler gives.
		/// </summary>
		public ScrapyardBuildingDataHandler.ScoutMissionData GetMissionData()
		{
			ScrapyardBuildingDataHandler.ScoutMissionData data = null;
			switch(IndicatedMissionType)
			{
				case MissionType.Available:
				{
					data = ScrapyardBuildingDataHandler.GetAvailableScoutMissionData(SlotIndex);
				}
				break;
				
				case MissionType.Ongoing:
				{
					if(ScrapyardBuildingDataHandler.IsOngoingScoutMissionOnSlot(SlotIndex))
						data = ScrapyardBuildingDataHandler.GetOngoingScoutMissionData(SlotIndex);
				}
				break;
			}

			return data;
		}

		public void Initialize(int slotIndex, MissionType missionType)
		{
			// A pending reset is kept; otherwise one is requested only when the slot or mission
			// type changes, so reinitialising for the same slot keeps the tween smooth.
			if(_ResetPosition == false)
				_ResetPosition = slotIndex != SlotIndex || IndicatedMissionType != missionType;

			IndicatedMissionType = missionType;
			
			Initialize(slotIndex);
		}

		public void SetPositionTarget(RectTransform target, BuildingScreenScrapyardMissionListSorter missionListSorter)
		{
			_MissionListSorter = missionListSorter;
			TransformTransition.TweenDestination = target;
			if(_ResetPosition)
			{
				// Jumps straight to the new target and clears the flag, so only the first
				// placement after a reset skips the animation.
				TransformTransition.FastForward();
				_ResetPosition = false;
			}
		}

		public void SetStartPosition(Vector3 position)
		{
			// Copies the current target's layout onto this transform, then overrides its position
			// so the tween starts from the given point instead of the target.
			RectTransform transformTweenDestination = transform.GetRectTransform();
			transformTweenDestination.MirrorTransform(TransformTransition.TweenDestination);

			transformTweenDestination.position = position;
			
			TransformTransition.UseCurrentTransform();
			
			_ResetPosition = false;
		}

		public void SetSelected(bool selected)
		{
			MissionDataUI.SetSelected(selected);
		}


		protected void Awake()
		{
			UpdateComponentsWithID();

			base.Awake();

			MissionDataUI = GetComponent<ScrapyardScoutMissionDataGui>();
			
			_SelectMissionButton.onClick.AddListener(OnSelectMissionButtonClicked);
			
			_ResetPosition = true;

			_UpdateBlockWatcher = new UpdateBlock.Watcher(transform);
		}

		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();
			
			RebuildGUI();
			
			ScrapyardBuildingDataHandler._OnScoutMissionStarted += OnScoutMissionStarted;
			ScrapyardBuildingDataHandler._OnScoutMissionCleared += OnScoutMissionCleared;
		}

		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();
			
			ScrapyardBuildingDataHandler._OnScoutMissionStarted -= OnScoutMissionStarted;
			ScrapyardBuildingDataHandler._OnScoutMissionCleared -= OnScoutMissionCleared;
		}


		void RebuildGUI()
		{
			if(_UpdateBlockWatcher.IsBlocked)
				_UpdateBlockWatcher.AddActionOnUnblock(RebuildGUI);
			else
			{
				ScrapyardBuildingDataHandler.ScoutMissionData missionData = GetMissionData();

				// Reacts only when the shown data object changes. Without a sorter yet, the next
				// SetPositionTarget snaps into place. With a sorter, the indicator takes the first
				// placeholder's shape and moves to the sorter's start point below the list, so it
				// slides up into place.
				if(_ResetPositionOnDataChange && MissionDataUI.ScoutMissionData != missionData)
				{
					if(_MissionListSorter == null)
						_ResetPosition = true;
					else
					{
						transform.GetRectTransform().MirrorTransform(_MissionListSorter.GetFirstIndicator());
						transform.localPosition = _MissionListSorter.GetStartPosition();
						TransformTransition.UseCurrentTransform();
					}
				}

				// Available missions pass -1; ongoing ones pass their own slot index.
				int ongoingMissionSlotIndex = IndicatedMissionType == MissionType.Ongoing ? SlotIndex : -1;
				
				MissionDataUI.SetData(missionData, ongoingMissionSlotIndex);
			}
		}
		
		void OnScoutMissionStarted(int ongoingMissionSlotIndex)
		{
			RebuildGUI();
		}

		void OnScoutMissionCleared(int ongoingMissionSlotIndex)
		{
			RebuildGUI();
		}

		void OnSelectMissionButtonClicked()
		{
			if(OnSetSelectedUI != null)
				OnSetSelectedUI(this, true);
		}
	}
}
