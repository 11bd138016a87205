/*
 * Shows one scout mission in a UI entry: it fills the name, description, duration and scout-count
 * labels, sets bool flags on an indicator animator, and feeds a remaining-time widget and reward
 * indicators found on the same GameObject. Data arrives through SetData as a MissionData struct
 * that pairs the mission with an ongoing-mission slot index, and RebuildGUI turns the current data
 * into label text and animator state. While the screen is visible, the entry listens to the
 * scrapyard data handler's scout-count, mission-finished and mission-cleared events, and each
 * handler calls DataChanged. Awake must look up the ID-registered components before the animator
 * configuration is initialized with the indicator animator.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
[RequireComponent(typeof(NewRequiredComponentsWithID))]
public class ScrapyardScoutMissionDataGui : GuiDataComponentBase
{
	#region Fields
	private const string TAG = "ScrapyardScoutMissionDataGui: ";
	
	private Animator _IndicatorAnimator;
	private Text _MissionNameLabel;
	private Text _MissionDescriptionLabel;
	private Text _MissionDurationValueLabel;
	private Text _RequiredScountsValueLabel;
	
	[RequiredComponentID(typeof(Animator), true)]
	[SerializeField] protected string _IndicatorAnimatorComponentID = "mission_indicator_animator";
	[SerializeField][RequiredComponentID(typeof(Text), true)] protected string _MissionNameLabelComponentID = "mission_name_label";
	[SerializeField][RequiredComponentID(typeof(Text), true)] protected string _MissionDescriptionLabelComponentID = "mission_description_label";
	[RequiredComponentID(typeof(Text), true)]
	[SerializeField] protected string _MissionDurationValueLabelComponentID = "mission_duration_value_label";
	[SerializeField][RequiredComponentID(typeof(Text), true)] protected string _RequiredScountsValueLabelComponentID = "mission_required_scouts";
	
	[SerializeField] private AnimatorConfiguration _AnimatorConfiguration = new AnimatorConfiguration();
	[SerializeField] private bool _DisableGameObjectOnEmptyData;
	[SerializeField] private LocalisedString _ScoutCountValueString = new LocalisedString(string.Empty);
	[SerializeField] private LocalisedString _ScountCountWhenMissingValueString = new LocalisedString(string.Empty);
	
	private RemainingTimeGui _RemainingTimeGui;
	private ScrapyardScoutMissionRewardIndicators _RewardIndicators;
	private UpdateBlock.Watcher _UpdateBlockWatcher;
	#endregion
	
	#region Methods
	/// <summary>
	/// Looks up components by their serialized IDs. The name, description and duration lookups are
	/// skipped when their ID is empty, which leaves the field null, and RebuildGUI then leaves that
	/// label alone. The animator and scout-count label are always looked up.
	/// </summary>
	private void UpdateComponentsWithID()
	{
		_IndicatorAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_IndicatorAnimatorComponentID);
		
		if (!StringExtensions.IsEmptyOrNull(_MissionNameLabelComponentID))
		{
			_MissionNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MissionNameLabelComponentID);
		}
		
		if (!StringExtensions.IsEmptyOrNull(_MissionDescriptionLabelComponentID))
		{
			_MissionDescriptionLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MissionDescriptionLabelComponentID);
		}
		
		if (!StringExtensions.IsEmptyOrNull(_MissionDurationValueLabelComponentID))
		{
			_MissionDurationValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MissionDurationValueLabelComponentID);
		}
		
		_RequiredScountsValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_RequiredScountsValueLabelComponentID);
	}
	#endregion
	
	#region Properties
	public bool DisableGameObjectOnEmptyData
	{
		get { return _DisableGameObjectOnEmptyData; }
	}
	
	public ScrapyardBuildingDataHandler ScrapyardBuildingDataHandler
	{
		get { return GameData.Get().ScrapyardDataHandler; }
	}
	
	public MissionData CurrentMissionData
	{
		// Casts Data to a nullable MissionData and reads Value, so it throws when Data is null or
		// holds another type; check Data before reading it.
		get { return (Data as MissionData?).Value; }
	}
	
	public ScrapyardBuildingDataHandler.ScoutMissionData ScoutMissionData
	{
		// Returns null when no data is set, which RebuildGUI treats as the empty state.
		get { return (Data != null) ? CurrentMissionData._MissionData : null; }
	}
	
	public ScrapyardScoutMissionRewardIndicators.OnFinishedRevealingRandomIndicatorsDelegate OnFinishedRevealingRandomIndicators
	{
		get { return _RewardIndicators._OnFinishedRevealingRandomIndicators; }
		set { _RewardIndicators._OnFinishedRevealingRandomIndicators = value; }
	}
	
	public bool IsRevealingRandomRewardIndicators
	{
		get { return _RewardIndicators.IsRevealingRandomIndicator(); }
	}
	#endregion
	
	#region MissionData
	/// <summary>
	/// Pairs a mission definition with the ongoing-mission slot it occupies; the one-argument
	/// SetData stores -1 to mark no slot.
	/// </summary>
	public struct MissionData
	{
		public ScrapyardBuildingDataHandler.ScoutMissionData _MissionData;
		public int _OngoingMissionIndex;
		
		public MissionData(ScrapyardBuildingDataHandler.ScoutMissionData missionData, int ongoingMissionIndex)
		{
			_MissionData = missionData;
			_OngoingMissionIndex = ongoingMissionIndex;
		}
	}
	#endregion
	
	#region Interface
	public void SetData(ScrapyardBuildingDataHandler.ScoutMissionData missionData, int ongoingMissionIndex)
	{
		base.SetData(new MissionData(missionData, ongoingMissionIndex));
	}
	
	public void SetData(ScrapyardBuildingDataHandler.ScoutMissionData missionData)
	{
		SetData(missionData, -1);
	}
	
	public void SetSelected(bool selected)
	{
		// Only drives the animator flag; the label content does not depend on it.
		_AnimatorConfiguration._IsSelected.SetValue(selected);
	}
	
	public System.Action PrepareActionToAnimateCollectingRewards()
	{
		// Reads CurrentMissionData directly, so data must be set before this is called.
		return _RewardIndicators.PrepareActionToAnimateCollectingRewards(CurrentMissionData);
	}
	#endregion
	
	#region GuiDataComponentBase
	protected override void OnScreenBecameVisible()
	{
		base.OnScreenBecameVisible();
		
		// Subscriptions last only while the screen is visible; OnScreenBecameInvisible removes the
		// same three handlers.
		ScrapyardBuildingDataHandler._OnScoutCountsChanged += OnScoutCountsChanged;
		ScrapyardBuildingDataHandler._OnScoutMissionFinished += OnScoutMissionFinished;
		ScrapyardBuildingDataHandler._OnScoutMissionCleared += OnScoutMissionCleared;
	}
	
	protected override void OnScreenBecameInvisible()
	{
		base.OnScreenBecameInvisible();
		
		ScrapyardBuildingDataHandler._OnScoutCountsChanged -= OnScoutCountsChanged;
		ScrapyardBuildingDataHandler._OnScoutMissionFinished -= OnScoutMissionFinished;
		ScrapyardBuildingDataHandler._OnScoutMissionCleared -= OnScoutMissionCleared;
	}
	
	protected override void RebuildGUI()
	{
		// While the watcher reports a block, the rebuild is queued to rerun on unblock instead of
		// running now.
		if (_UpdateBlockWatcher.IsBlocked)
		{
			_UpdateBlockWatcher.AddActionOnUnblock(RebuildGUI);
			return;
		}
		
		// With no mission, the timer shows a static zero. With a valid slot that holds an ongoing
		// mission, it shows the live timer against that slot's mission duration. Otherwise it
		// shows the mission's nominal duration statically.
		if (_RemainingTimeGui != null)
		{
			if (ScoutMissionData == null)
			{
				_RemainingTimeGui._TimeFormatter = GenericTimeFormatter.Get().StaticTimeFormatter;
				_RemainingTimeGui.SetData(null, 0f);
			}
			else
			{
				MissionData missionData = CurrentMissionData;
				
				if (IntExtensions.IsValidIndex(missionData._OngoingMissionIndex) &&
					ScrapyardBuildingDataHandler.IsOngoingScoutMissionOnSlot(CurrentMissionData._OngoingMissionIndex))
				{
					IRemainingTime remainingTime = ScrapyardBuildingDataHandler.GetOngoingScoutMissionTimer(CurrentMissionData._OngoingMissionIndex);
					float timerDuration = ScrapyardBuildingDataHandler.GetOngoingScoutMissionData(CurrentMissionData._OngoingMissionIndex).MissionDurationSecs;
					
					_RemainingTimeGui._TimeFormatter = GenericTimeFormatter.Get().DynamicTimeFormatter;
					_RemainingTimeGui.SetData(remainingTime, timerDuration);
				}
				else if (ScoutMissionData != null)
				{
					_RemainingTimeGui._TimeFormatter = GenericTimeFormatter.Get().StaticTimeFormatter;
					_RemainingTimeGui.SetData(null, ScoutMissionData.MissionDurationSecs);
				}
			}
		}
		
		if (DisableGameObjectOnEmptyData)
		{
			// With this flag off, empty data leaves the labels holding whatever text the previous
			// rebuild wrote, because the block below is skipped.
			gameObject.SetActive(ScoutMissionData != null);
		}
		
		if (ScoutMissionData != null)
		{
			if (_MissionNameLabel != null)
			{
				_MissionNameLabel.text = Localisation.Get().GetString(ScoutMissionData._MissionNameLocKey);
			}
			
			if (_MissionDescriptionLabel != null)
			{
				_MissionDescriptionLabel.text = Localisation.Get().GetString(ScoutMissionData._MissionDescriptionLocKey);
			}
			
			if (_MissionDurationValueLabel != null)
			{
				_MissionDurationValueLabel.text = TimeUtils.FormatStaticTime(ScoutMissionData.MissionDurationSecs);
			}
			
			UpdateScoutCountLabel();
			
			// Only an entry with a valid slot asks the handler whether a mission is running there
			// and whether its rewards are collectable; other entries clear both flags.
			if (IntExtensions.IsValidIndex(CurrentMissionData._OngoingMissionIndex))
			{
				int missionSlotIndex = CurrentMissionData._OngoingMissionIndex;
				_AnimatorConfiguration._IsOngoing.SetValue(ScrapyardBuildingDataHandler.IsOngoingScoutMissionOnSlot(missionSlotIndex));
				_AnimatorConfiguration._IsOngoingFinished.SetValue(ScrapyardBuildingDataHandler.CanCollectRewardsFromMission(missionSlotIndex));
			}
			else
			{
				_AnimatorConfiguration._IsOngoing.SetValue(false);
				_AnimatorConfiguration._IsOngoingFinished.SetValue(false);
			}
			
			// The cleared flag is reset on each rebuild; only OnScoutMissionCleared sets it true.
			_AnimatorConfiguration._IsCleared.SetValue(false);
			
			if (_RewardIndicators != null)
			{
				_RewardIndicators.DisplayRewards(CurrentMissionData);
			}
			
			_AnimatorConfiguration._EnoughScouts.SetValue(HasEnoughScouts());
		}
	}
	
	/// <summary>
	/// Any valid slot index counts as enough regardless of availability. Otherwise the available
	/// count is compared with the required count: 3 available against 4 required gives false. It
	/// reads ScoutMissionData unchecked, so call it only when a mission is set.
	/// </summary>
	protected bool HasEnoughScouts()
	{
		return IntExtensions.IsValidIndex(CurrentMissionData._OngoingMissionIndex) ||
			   (ScrapyardBuildingDataHandler.AvailableScoutsCount >= ScoutMissionData._RequiredScoutsCount);
	}
	#endregion
	
	#region MonoBehaviour
	/// <summary>
	/// The component lookup must run first, because Initialize needs _IndicatorAnimator to be
	/// resolved.
	/// </summary>
	protected void Awake()
	{
		UpdateComponentsWithID();
		base.Awake();
		_AnimatorConfiguration.Initialize(_IndicatorAnimator);
		_RemainingTimeGui = GetComponent<RemainingTimeGui>();
		_RewardIndicators = GetComponent<ScrapyardScoutMissionRewardIndicators>();
		// RebuildGUI checks this watcher first and defers the rebuild while it is blocked.
		_UpdateBlockWatcher = new UpdateBlock.Watcher(transform);
	}
	#endregion
	
	#region AnimatorConfiguration
	/// <summary>
	/// Holds the five bool parameters that RebuildGUI, SetSelected and OnScoutMissionCleared write,
	/// and registers them all with the base controller.
	/// </summary>
	[System.Serializable]
	private class AnimatorConfiguration : GUIAnimatorControllerBase
	{
		public GUIAnimatorBoolProperty _IsSelected = new GUIAnimatorBoolProperty("selected");
		public GUIAnimatorBoolProperty _EnoughScouts = new GUIAnimatorBoolProperty("enough_scouts");
		public GUIAnimatorBoolProperty _IsOngoing = new GUIAnimatorBoolProperty(string.Empty);
		public GUIAnimatorBoolProperty _IsOngoingFinished = new GUIAnimatorBoolProperty(string.Empty);
		public GUIAnimatorBoolProperty _IsCleared = new GUIAnimatorBoolProperty("is_cleared");
		
		protected override void RegisterProperties()
		{
			AddProperty(_IsSelected);
			AddProperty(_EnoughScouts);
			AddProperty(_IsOngoing);
			AddProperty(_IsOngoingFinished);
			AddProperty(_IsCleared);
		}
	}
	#endregion
	
	#region ScrapyardBuildingDataHandler callbacks
	/// <summary>
	/// When scouts are short and the missing-scouts string is set, that string is used instead of
	/// the normal one. An empty chosen string prints just the required number. A translation
	/// containing "{1}" also gets the available count: with 4 required and 2 available, the first
	/// argument is 4 and the second is 2. Otherwise only the required count is passed.
	/// </summary>
	private void UpdateScoutCountLabel()
	{
		int requiredScouts = ScoutMissionData._RequiredScoutsCount;
		bool hasEnoughScouts = HasEnoughScouts();
		
		LocalisedString scoutCountString = _ScoutCountValueString;
		if (!hasEnoughScouts && !_ScountCountWhenMissingValueString.IsEmpty)
		{
			scoutCountString = _ScountCountWhenMissingValueString;
		}
		
		if (scoutCountString.IsEmpty)
		{
			_RequiredScountsValueLabel.text = requiredScouts.ToString();
		}
		else if (scoutCountString.TranslatedRawString.Contains("{1}"))
		{
			int availableScouts = ScrapyardBuildingDataHandler.AvailableScoutsCount;
			_RequiredScountsValueLabel.text = scoutCountString.Format(requiredScouts, availableScouts);
		}
		else
		{
			_RequiredScountsValueLabel.text = scoutCountString.Format(requiredScouts);
		}
	}
	
	/// <summary>
	/// The counts in the event are ignored; the rebuild reads them from the handler.
	/// </summary>
	private void OnScoutCountsChanged(int availableScoutsCount, int allScoutsCount)
	{
		DataChanged();
	}
	
	private void OnScoutMissionFinished(int ongoingMissionSlotIndex)
	{
		DataChanged();
	}
	
	private void OnScoutMissionCleared(int ongoingMissionSlotIndex)
	{
		// Only the entry bound to the cleared slot sets the cleared flag, but every visible entry
		// calls DataChanged.
		if (Data != null && CurrentMissionData._OngoingMissionIndex == ongoingMissionSlotIndex)
		{
			_AnimatorConfiguration._IsCleared.SetValue(true);
		}
		
		DataChanged();
	}
	#endregion
}

}
