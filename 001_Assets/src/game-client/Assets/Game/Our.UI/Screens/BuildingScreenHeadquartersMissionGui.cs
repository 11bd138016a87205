/*
 * Shows one mission's data, set through the GuiDataComponentBase data, on labels and two optional
 * animators. The badge animator shows selected, locked, opened and star state, and the
 * recommended-level animator gets the gap between player and recommended level. Components are
 * looked up by ID in Awake before base.Awake, and each animator controller is initialised only if
 * its animator was found. While the screen is visible, it listens for mission unlock and open
 * events and refreshes when an event concerns its own mission. The extended subclass adds
 * description, star-objective time and remaining-reward labels on top of the base rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Our.UI
{
	/// <summary>
	/// <para>Visualizes mission data in the <see cref="BuildingScreenHeadquarters.CurrentlySelectedMissionIndicator"/>.</para>
	/// </summary>
	public class BuildingScreenHeadquartersMissionGui : GuiDataComponentBase
	{
		#region Fields

		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		protected string _MissionNameLabelComponentID = "mission_name_label";
		private const string TAG = "BuildingScreenHeadquartersMissionGui: ";
		private Text _MissionNameLabel;
		[RequiredComponentID(typeof(Animator))]
		[FormerlySerializedAs("_AnimatorComponentID")]
		[SerializeField]
		protected string _BadgeAnimatorComponentID = "animator";
		private Animator _BadgeAnimator;
		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		protected string _RecommendedPlayerLevelTextComponentID = string.Empty;
		private Text _RecommendedPlayerLevelText;
		[RequiredComponentID(typeof(Animator))]
		[SerializeField]
		protected string _RecommendedPlayerLevelAnimatorComponentID = string.Empty;
		private Animator _RecommendedPlayerLevelAnimator;

		[FormerlySerializedAs("_AnimatorController")]
		[SerializeField]
		private BadgeAnimatorController _BadgeAnimatorController = new BadgeAnimatorController();

		[SerializeField]
		private RecommendedPlayerLevelAnimatorController _RecommendedPlayerLevelAnimatorController = new RecommendedPlayerLevelAnimatorController();

		[SerializeField]
		private LocalisedString _EmptyMissionName = new LocalisedString();

		#endregion

		#region Constructors

		#endregion

		#region Procedures

		/// <summary>
		/// Each lookup is skipped when its ID is empty, leaving the field null; the
		/// recommended-level IDs default to empty, so those parts stay off unless configured.
		/// </summary>
		void UpdateComponentsWithID()
		{
			if(!_MissionNameLabelComponentID.IsEmptyOrNull())
				_MissionNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MissionNameLabelComponentID);
			if(!_BadgeAnimatorComponentID.IsEmptyOrNull())
				_BadgeAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_BadgeAnimatorComponentID);
			if(!_RecommendedPlayerLevelTextComponentID.IsEmptyOrNull())
				_RecommendedPlayerLevelText = NewComponentsWithID.GetRegisteredComponent<Text>(_RecommendedPlayerLevelTextComponentID);
			if(!_RecommendedPlayerLevelAnimatorComponentID.IsEmptyOrNull())
				_RecommendedPlayerLevelAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_RecommendedPlayerLevelAnimatorComponentID);
		}


		#endregion

		#region Properties

		/// <summary>
		/// Null when no data is set or when the data is not a MissionConfiguration.
		/// </summary>
		public MissionConfiguration MissionConfiguration { get { return Data as MissionConfiguration; } }
		#endregion

		#region Methods

		/// <summary>
		/// Only the badge's selected flag changes here; without a badge animator the call does
		/// nothing.
		/// </summary>
		public void SetSelected(bool selected)
		{
			if(_BadgeAnimator != null)
			{
				_BadgeAnimatorController._Selected.SetValue(selected);
			}
		}

		#endregion

		#region Classes

		[System.Serializable]
		private class BadgeAnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty _Selected = new GUIAnimatorBoolProperty("selected");
			public GUIAnimatorBoolProperty _Locked = new GUIAnimatorBoolProperty("locked");

			public GUIAnimatorBoolProperty _Opened = new GUIAnimatorBoolProperty(string.Empty);
			public GUIAnimatorIntProperty _StarCount = new GUIAnimatorIntProperty("star_count");

			/// <summary>
			/// Lists the badge properties with the base controller; RebuildGUI and SetSelected set
			/// exactly these four.
			/// </summary>
			protected override void RegisterProperties()
			{
				AddProperty(_Selected);
				AddProperty(_Locked);
				AddProperty(_Opened);
				AddProperty(_StarCount);
			}
		}

		[System.Serializable]
		private class RecommendedPlayerLevelAnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty _IsLevelSet = new GUIAnimatorBoolProperty("is_level_set");
			/// <summary>
			/// <para>the offset from the Player level to the recommended player level for this mission</para>
			/// </summary>
			/// <remarks>
			/// <para>can be negative, indicates that the recommended level is higher than the current player has</para>
			/// </remarks>
			public GUIAnimatorIntProperty _LevelDifference = new GUIAnimatorIntProperty("level_difference");
			
			protected override void RegisterProperties()
			{
				AddProperty(_IsLevelSet);
				AddProperty(_LevelDifference);
			}
		}
		#endregion

		protected void Awake()
		{
			UpdateComponentsWithID();
			base.Awake();
			// Controllers are bound only to animators that were found, matching the null checks in
			// SetSelected and RebuildGUI.
			if(_BadgeAnimator != null)
			{
				_BadgeAnimatorController.Initialize(_BadgeAnimator);
			}
			if(_RecommendedPlayerLevelAnimator != null)
			{
				_RecommendedPlayerLevelAnimatorController.Initialize(_RecommendedPlayerLevelAnimator);
			}
		}
		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();
			// Subscribed while the screen is visible and removed in OnScreenBecameInvisible; the
			// two must stay paired.
			GameData.Get().MissionDatabaseHandler._OnMissionUnlockedOpened += OnMissionUnlockedOpened;
		}

		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();
			GameData.Get().MissionDatabaseHandler._OnMissionUnlockedOpened -= OnMissionUnlockedOpened;
		}
		protected override void RebuildGUI()
		{
			if(MissionConfiguration != null)
			{
				// The name label is looked up only when its ID is set, which is why the ID is
				// tested here.
				if(!_MissionNameLabelComponentID.IsEmptyOrNull()) _MissionNameLabel.text = MissionConfiguration.MissionName;

				//the following statements need a running game because of the ui initialization in the _MissionGui OnDataSet
				if(Application.isPlaying)
				{
					// Read once and used by both the level text and the level-difference animator.
					int recommendedPlayerLevel = MissionConfiguration.RecommendedPlayerLevel;
					if(_RecommendedPlayerLevelText != null)
					{
						_RecommendedPlayerLevelText.text = recommendedPlayerLevel.ToString();
					}

					if(_BadgeAnimator != null)
					{
						// Selection is not part of the mission data, so the selected flag keeps
						// its last value while lock, open and star state are refreshed from the
						// mission.
						_BadgeAnimatorController._Selected.UseLastValue();
						_BadgeAnimatorController._Locked.SetValue(MissionConfiguration.IsLocked);
						_BadgeAnimatorController._Opened.SetValue(MissionConfiguration.IsOpened());
						_BadgeAnimatorController._StarCount.SetValue(MissionConfiguration.GetPlayerStarResult());
					}

					if(_RecommendedPlayerLevelAnimator != null)
					{
						int playerLevel = GameData.Get().PlayerDataHandler.Level;
						// Player level minus recommended level: player 3 with recommended 5 gives
						// -2, and player 7 gives 2.
						int levelDifference = playerLevel - recommendedPlayerLevel;
						// Levels below 1 mean no recommendation, the same threshold the
						// headquarters screen uses before warning.
						_RecommendedPlayerLevelAnimatorController._IsLevelSet.SetValue(recommendedPlayerLevel >= 1);
						_RecommendedPlayerLevelAnimatorController._LevelDifference.SetValue(levelDifference);
					}
				}
			}
			else
			{
				// With no mission, the name falls back to the configured empty-mission text, while
				// the other labels and animators keep their previous state.
				if(!_MissionNameLabelComponentID.IsEmptyOrNull()) _MissionNameLabel.text = _EmptyMissionName;
			}
		}

		void OnMissionUnlockedOpened(MissionConfiguration mission)
		{
			// Events for other missions are ignored; the comparison is by reference.
			if(mission == MissionConfiguration)
			{
				DataChanged();
			}
		}
	}

	/// <summary>
	/// <para>advanced mission gui with some more stuff</para>
	/// </summary>
	/// <seealso cref="BuildingScreenHeadquartersMissionGui"/>
	public class BuildingScreenHeadquartersMissionGuiExtended : BuildingScreenHeadquartersMissionGui
	{
		#region Fields

		private const string TAG = "BuildingScreenHeadquartersMissionGuiExtended: ";

		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		private string _SelectedMissionDescriptionLabelComponentID = "selected_mission_description_label";
		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		private string _SecondStarObjectiveLabelComponentID = "2nd_star_objective_label";
		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		private string _ThirdStarObjectiveLabelComponentID = "3rd_star_objective_label";
		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		private string _SelectedMissionSoftCurrencyLabelComponentID = "selected_mission_soft_currency_label";
		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		private string _SelectedMissionResourcesLabelComponentID = "selected_mission_resources_label";
		private Text _SelectedMissionDescriptionLabel;
		private Text _SecondStarObjectiveLabel;
		private Text _ThirdStarObjectiveLabel;
		private Text _SelectedMissionSoftCurrencyLabel;
		private Text _SelectedMissionResourcesLabel;
		[SerializeField]
		private LocalisedString _EmptyMissionDescription = new LocalisedString();
		[SerializeField]
		private LocalisedString _EmptyMissionStarTime = new LocalisedString();
		[SerializeField]
		private LocalisedString _SecondStarObjective = new LocalisedString("2nd_star_objective");
		[SerializeField]
		private LocalisedString _ThirdStarObjective = new LocalisedString("3rd_star_objective");
		#endregion

		#region Constructors

		#endregion

		#region Procedures

		/// <summary>
		/// Unlike the base lookups, all five IDs are looked up without an empty check, and
		/// RebuildGUI writes to every one of these labels.
		/// </summary>
		void UpdateComponentsWithID()
		{
			_SelectedMissionDescriptionLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SelectedMissionDescriptionLabelComponentID);
			_SecondStarObjectiveLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SecondStarObjectiveLabelComponentID);
			_ThirdStarObjectiveLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ThirdStarObjectiveLabelComponentID);
			_SelectedMissionSoftCurrencyLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SelectedMissionSoftCurrencyLabelComponentID);
			_SelectedMissionResourcesLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SelectedMissionResourcesLabelComponentID);
		}


		#endregion



		#region Methods

		#endregion

		/// <summary>
		/// This Awake hides the base one. It resolves the extended labels first, then base.Awake
		/// runs the base lookups, the base setup and the animator initialisation.
		/// </summary>
		protected void Awake()
		{
			UpdateComponentsWithID();
			base.Awake();
		}
		/// <summary>
		/// Runs the base rebuild first, then fills description, star objectives and rewards; with
		/// no mission, placeholders and a default RewardData are shown instead.
		/// </summary>
		protected override void RebuildGUI()
		{
			base.RebuildGUI();
			bool validMissionConfiguration = MissionConfiguration != null;

			string missionDescription;
			string firstStarObjective;
			string secondStarObjective;
			MissionConfiguration.RewardData rewards;
			if(!validMissionConfiguration)
			{
				missionDescription = _EmptyMissionDescription;
				firstStarObjective = _EmptyMissionStarTime;
				secondStarObjective = _EmptyMissionStarTime;
				rewards = new MissionConfiguration.RewardData();
			}
			else
			{
				missionDescription = MissionConfiguration.MissionDescription;
				// The first-objective time feeds the second-star label and the second-objective
				// time feeds the third-star label, each inserted into its localised format string.
				firstStarObjective = TimeUtils.FormatStaticTime(MissionConfiguration.TimeForFirstObjective);
				secondStarObjective = TimeUtils.FormatStaticTime(MissionConfiguration.TimeForSecondObjective);
				// Rewards are computed from the player's current star result; with one star
				// earned, the labels show what CalculateRemainingRewardForStars returns for 1.
				rewards = MissionConfiguration.CalculateRemainingRewardForStars(MissionConfiguration.GetPlayerStarResult());
			}

			//mission description
			_SelectedMissionDescriptionLabel.text = missionDescription;

			//max time
			_SecondStarObjectiveLabel.text = _SecondStarObjective.Format(firstStarObjective);
			_ThirdStarObjectiveLabel.text = _ThirdStarObjective.Format(secondStarObjective);

			//rewards
			_SelectedMissionSoftCurrencyLabel.text = rewards._Coins.ToString();
			_SelectedMissionResourcesLabel.text = rewards._Resources.ToString();
		}
	}
}
