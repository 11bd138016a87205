/*
 * Drives the headquarters mission-select screen. It keeps one static instance, collects the
 * mission set views that register with it, and remembers one selected mission indicator per act.
 * Selection changes arrive from the sibling selected-mission component and update both the start
 * button and that memory. Opening the screen restores the remembered mission or the first
 * unfinished one, and closing it clears the memory. Starting a mission goes through StartGame,
 * which may first ask the player to confirm when their level is below the mission's recommended
 * level. Mission unlock events are handled only while the screen is visible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Object = UnityEngine.Object;
using Our.UI;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// <para>Handles all gui elements and gui logic for the headquarters screen.</para>
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	[RequireComponent(typeof(BuildingScreenHeadquartersCurrentlySelectedMission))]
	public class BuildingScreenHeadquarters : BuildingScreenBase
	{
		#region Fieldx

		private const string TAG = "BuildingScreenHeadquarters: ";

		#region Ids

		[RequiredComponentID(typeof(Button))]
		[SerializeField]
		private string _StartMissionButtonComponentID = "start_mission_button";

		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		private string _StartMissionButtonLabelComponentID = "start_mission_button_label";

		/// <summary>
		/// May be left empty: the map name label is then not looked up, and
		/// OnCurrentMissionSetChanged leaves it untouched.
		/// </summary>
		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		protected string _CurrentMapNameLabelComponentID = "current_map_name_label";

		#endregion

		[SerializeField]
		private LocalisedString _RecommendedLevelWarningString = new LocalisedString("LOW_RECOMMENDED_LEVEL_CONFIRMATION");

		[SerializeField]
		private BuildingScreenHeadquartersMissionIndicator _MissionIndicatorPrefab;

		/// <summary>
		/// When set, a selected mission must also be opened, not just unlocked, for the start
		/// button to be interactable.
		/// </summary>
		[SerializeField]
		private bool _DisableStartMissionButtonWhenMissionNotOpened;

		private List<BuildingScreenHeadquartersMissionSet> _MissionSetUIList = new List<BuildingScreenHeadquartersMissionSet>();

		/// <summary>
		/// Maps an act index to the indicator last selected in that act; a stored null still counts
		/// as an entry. It is cleared on closing, so reopening falls back to the first unfinished
		/// mission.
		/// </summary>
		private Dictionary<int, BuildingScreenHeadquartersMissionIndicatorRoot> _LastSelectedMissionIndicators = new Dictionary<int, BuildingScreenHeadquartersMissionIndicatorRoot>();

		/// <summary>
		/// Key into _LastSelectedMissionIndicators; it is reset to 0 whenever the screen begins
		/// opening.
		/// </summary>
		private int _CurrentlySelectedAct = 0;

		private BuildingScreenHeadquartersCurrentlySelectedMission _CurrentlySelectedMissionIndicator;
		#endregion

		#region References

		/// <summary>
		/// Set by the first Awake and returned by Get; later instances never replace it.
		/// </summary>
		private static BuildingScreenHeadquarters _Instance;
		private Button _StartMissionButton;
		private Text _StartMissionButtonLabel;
		private Text _CurrentMapNameLabel;

		#endregion
		#region Constructors

		#endregion
		#region Procedures

		void UpdateComponentsWithID()
		{
			_StartMissionButton = NewComponentsWithID.GetRegisteredComponent<Button>(_StartMissionButtonComponentID);
			_StartMissionButtonLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_StartMissionButtonLabelComponentID);
			if(!_CurrentMapNameLabelComponentID.IsEmptyOrNull()) _CurrentMapNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CurrentMapNameLabelComponentID);
		}

		#endregion
		#region Properties

		public BuildingScreenHeadquartersMissionIndicator MissionIndicatorPrefab { get { return _MissionIndicatorPrefab; } }
		public override BuildingDataHandlerBase BuildingDataBase { get { return GameData.Get().HeadquartersBuildingDataHandler; } }
		public override MilitaryBaseBuilding MilitaryBaseBuilding { get { return MilitaryBaseBuildingHeadquarters.Get(); } }
		public BuildingScreenHeadquartersCurrentlySelectedMission CurrentlySelectedMissionIndicator { get { return _CurrentlySelectedMissionIndicator; } }
		#endregion

		#region Methods

		public static BuildingScreenHeadquarters Get()
		{
			return _Instance;
		}

		public BuildingScreenHeadquartersMissionIndicatorRoot FindMissionIndicator(string missionID)
		{
			BuildingScreenHeadquartersMissionIndicatorRoot missionIndicator = null;
			// Searches the registered sets linearly in registration order and stops at the first
			// set that knows the ID; returns null when no set does.
			for(int i = 0; missionIndicator == null && i < _MissionSetUIList.Count; i++)
			{
				missionIndicator = _MissionSetUIList[i].FindMissionIndicatorByMissionID(missionID);
			}
			return missionIndicator;
		}

		public BuildingScreenHeadquartersMissionIndicatorRoot FindMissionIndicator(MissionConfiguration mission)
		{
			return mission != null ? FindMissionIndicator(mission.MissionID) : null;
		}

		/// <summary>
		/// Used as the start button's click handler; it starts whatever mission the
		/// selected-mission component currently holds.
		/// </summary>
		public void StartGame()
		{
			MissionConfiguration missionConfig = CurrentlySelectedMissionIndicator.GetCurrentMissionData();
			StartGame(missionConfig);
		}

		public void StartGame(MissionConfiguration missionConfig)
		{
			bool startMission = true;
			// The warning needs all three conditions. Example: recommended 5, player 3, warning
			// allowed, so the box is shown and the mission starts only from the callback passed to
			// it. With recommended 0 (unset) or player level 5, the mission starts immediately.
			if(missionConfig.RecommendedPlayerLevel >= 1	//The recommened player is set in the mission config
				&& missionConfig.RecommendedPlayerLevel > GameData.Get().PlayerDataHandler.Level // but the player level is lesser than the recommeneded level
				&& GameData.Get().MissionDatabaseHandler.CanShowRecommendedLevelWarning()) //and the player could be warned in this session - this value defined in ScriptableObject
			{
				//ask the player if he really wants to continue with the mission
				startMission = false;
				// The database handler is notified before the box appears.
				GameData.Get().MissionDatabaseHandler.OnShowRecommendedLevelWarning();
				MessageBoxScreen.Ask((string)_RecommendedLevelWarningString, MessageBoxScreen.MessageIconType.Warning, () => { MissionController.Get().StartMission(missionConfig); });
			}

			if(startMission)
			{
				MissionController.Get().StartMission(missionConfig);
			}
		}

		public void RegisterMissionSetUI(BuildingScreenHeadquartersMissionSet missionSetUI)
		{
			_MissionSetUIList.AddWithoutDuplicate(missionSetUI);
			// Removing the handler before adding it keeps a set that registers twice from invoking
			// OnCurrentMissionSetChanged twice.
			missionSetUI._OnFocusedMissionSet -= new BuildingScreenHeadquartersMissionSet.OnFocusedMissionSetDelegate(OnCurrentMissionSetChanged);
			missionSetUI._OnFocusedMissionSet += new BuildingScreenHeadquartersMissionSet.OnFocusedMissionSetDelegate(OnCurrentMissionSetChanged);
		}
		protected override void OpenScreenInternal()
		{
			base.OpenScreenInternal();
		}


		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();
			// Each opening starts from act 0, so AfterGameModeChanged reads the memory for that
			// act.
			_CurrentlySelectedAct = 0;
			AfterGameModeChanged();
		}

		protected override void OnBeginClosing()
		{
			base.OnBeginClosing();
			//clear this in order to start with the current mission after reopening the screen
			_LastSelectedMissionIndicators.Clear();
		}

		protected override void OnBecameVisible()
		{
			base.OnBecameVisible();
			// Subscribed only while visible; OnBecameInvisible removes the same handler, so the
			// two calls must stay paired.
			GameData.Get().MissionDatabaseHandler._OnMissionUnlockedOpened += OnMissionUnlockedOpened;
		}

		protected override void OnBecameInvisible()
		{
			base.OnBecameInvisible();
			GameData.Get().MissionDatabaseHandler._OnMissionUnlockedOpened -= OnMissionUnlockedOpened;
		}

		protected override void Awake()
		{
			// A second instance logs an error and returns before any lookup or base.Awake, so it
			// stays unconfigured and Get keeps returning the first.
			if (_Instance == null)
				_Instance = this;
			else
			{
				Debug.LogError("BuildingScreenHeadquarters: Instance already exists!");
				return;
			}

			// Component references are resolved before base.Awake runs the shared screen setup.
			UpdateComponentsWithID();
			base.Awake();
			_CurrentlySelectedMissionIndicator = GetComponent<BuildingScreenHeadquartersCurrentlySelectedMission>();
			// Every selection change in the sibling component is routed to
			// OnSelectedMissionIndicatorChanged, which updates the start button.
			_CurrentlySelectedMissionIndicator._OnSelectedMissionIndicatorChanged += OnSelectedMissionIndicatorChanged;
		}

		protected override void Start()
		{
			base.Start();
			_StartMissionButton.onClick.AddListener(StartGame);
		}

		protected override void RebuildGUI()
		{
			base.RebuildGUI();
		}

		public void SelectMissionIndicator(string missionId)
		{
			BuildingScreenHeadquartersMissionIndicatorRoot mission = FindMissionIndicator(missionId);
			// Stored even when no indicator matches the ID; a null entry makes
			// AfterGameModeChanged fall back to the first unfinished mission in act 0.
			_LastSelectedMissionIndicators[_CurrentlySelectedAct] = mission;
			if(mission != null)
			{
				mission.Select();

				//the mission scroller should move to this mission. we need to fast forward this because of the SetActive of
				mission.MissionSetUI.PagingScrollRect.FastForwardMoveAnimation();
			}
		}

		/// <summary>
		/// Picks the remembered indicator for the current act. In act 0 with nothing remembered, it
		/// falls back to the first mission not yet completed, but only if that indicator is active
		/// in the hierarchy. With no candidate, the selection is cleared, which also triggers the
		/// selection-changed path.
		/// </summary>
		protected void AfterGameModeChanged()
		{
			BuildingScreenHeadquartersMissionIndicatorRoot mission = null;
			if(_LastSelectedMissionIndicators.ContainsKey(_CurrentlySelectedAct))
			{
				mission = _LastSelectedMissionIndicators[_CurrentlySelectedAct];
			}

			//in the first act, we select this
			if(mission == null && _CurrentlySelectedAct == 0)
			{
				mission = FindMissionIndicator(GameData.Get().MissionDatabaseHandler.FindFirstNotCompletedMission());

				//check if this mission is visible, else ignore this
				if(mission != null && !mission.gameObject.activeInHierarchy)
				{
					mission = null;
				}
			}

			if(mission != null)
			{
				mission.Select();
				// Fast-forwarding makes the paging scroll jump straight to the chosen mission
				// instead of animating there.
				mission.MissionSetUI.PagingScrollRect.FastForwardMoveAnimation();
			}
			else
			{
				_CurrentlySelectedMissionIndicator.Unselect();
			}
		}

		private void GoToSoldierScreen(SoldierDataHandlerBase soldierData)
		{
			// The soldier screen is opened before this one closes.
			SoldierBuildingScreenBase.GetSoldierBuildingScreen(soldierData).OpenScreen();
			CloseScreen();
		}

		void OnSelectedMissionIndicatorChanged(BuildingScreenHeadquartersMissionIndicatorRoot currentMissionIndicator)
		{
			// Remembers the new selection for the current act, including null.
			_LastSelectedMissionIndicators[_CurrentlySelectedAct] = currentMissionIndicator;

			MissionConfiguration mission = currentMissionIndicator != null ? currentMissionIndicator.MissionData : null;

			bool locked = mission == null || mission.IsLocked;
			// Example: an unlocked but unopened mission with
			// _DisableStartMissionButtonWhenMissionNotOpened on gives a disabled button whose
			// label still reads the unlocked text. With no selection the mission counts as locked.
			_StartMissionButton.interactable = !locked
				&& (!_DisableStartMissionButtonWhenMissionNotOpened || mission.IsOpened());
			_StartMissionButtonLabel.text = Localisation.Get().GetString(locked ? "HQ_START_MISSION_LOCKED" : "HQ_START_MISSION_UNLOCKED");
		}

		void OnCurrentMissionSetChanged(BuildingScreenHeadquartersMissionSet missionSetIndicator)
		{
			//update map name label
			if(_CurrentMapNameLabel != null)
			{
				// Shows the focused set's name, or clears the label when the set or its data is
				// null.
				if(missionSetIndicator != null && missionSetIndicator.MissionSetData != null)
				{
					_CurrentMapNameLabel.text = missionSetIndicator.MissionSetData._SetName;
				}
				else
				{
					_CurrentMapNameLabel.text = string.Empty;
				}
			}
		}

		void OnMissionUnlockedOpened(MissionConfiguration mission)
		{
			// A mission changing its lock or open state can affect the current selection, so the
			// button is recomputed for whatever is selected now, whichever mission changed.
			OnSelectedMissionIndicatorChanged(CurrentlySelectedMissionIndicator.GetCurrentMissionIndicatorRoot());
		}

		#endregion
	}
}
