/*
 * Hospital panel for finishing all healing at once or shortening it, paid either with hard
 * currency or by watching ads. It builds on the unit-creation boost panel, using the hospital
 * healing boost as its data. Its UI parts are found by inspector-set IDs; only the instant-heal
 * cost label and button are looked up unconditionally, and the other parts are checked for null
 * before use. While visible it rebuilds on healing start and finish and on injured-count changes
 * from every soldier handler. Both cost labels are also refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Our.UI
{
public class BuildingScreenHospitalHealAllGui : UnitCreationBoostGUI
{
	private const string TAG = "BuildingScreenHospitalHealAllGui: ";

    #region - GUI Components

    private Text _InstantHealAllHCCostLabel;
	private Button _InstantHealAllHCButton;
	private Button _InstantHealAllByWatchingAdsButton;
	private Text _SpeedUpHealingHCCostLabel;
	private Button _SpeedUpHealingHCButton;
	private Button _SpeedUpHealingByWatchingAdButton;

	#endregion
	#region - Components IDs (Set from inspector)
	
	[SerializeField]
	[RequiredComponentID(typeof(Text), true)]
	protected string _InstantHealAllHCCostLabelComponentID = "instant_heal_all_hc_label";

	[SerializeField]
	[RequiredComponentID(typeof(Button), true)]
	protected string _InstantHealAllHCButtonComponentID = "instant_heal_all_hc_button";
    [SerializeField]
    [RequiredComponentID(typeof(Button), true)]
    protected string _InstantHealAllByWatchingAdsButtonComponentID = "instant_heal_all_by_watching_ads_button";
	[SerializeField]
	[RequiredComponentID(typeof(Text), true)]
	protected string _SpeedUpHealingHCCostLabelComponentID = "speed_up_healing_hc_label";
	
	[SerializeField]
	[RequiredComponentID(typeof(Button), true)]
	protected string _SpeedUpHealingHCButtonComponentID = "speed_up_healing_hc_button";
    [SerializeField]
    [RequiredComponentID(typeof(Button), true)]
    protected string _SpeedUpHealingByWatchingAdButtonComponentID = "speed_up_healing_by_watching_ads_button";

	[SerializeField]
	[RequiredComponentID(typeof(Transform), true)]
	protected string _EnableOnInstantHealModeComponentID = "enable_on_instant_heal_mode";
	
	[SerializeField]
	[RequiredComponentID(typeof(Transform), true)]
	protected string _EnableOnSpeedUpHealingModeComponentID = "enable_on_speed_up_healing_mode";
	
	#endregion

	/// <summary>
	/// Default to empty lists so the ForEach calls in OnScreenBecameVisible do nothing when their
	/// ID is left empty.
	/// </summary>
	private List<Transform> _EnableOnInstantHealMode = new List<Transform>();
	private List<Transform> _EnableOnSpeedUpHealingMode = new List<Transform>();
	
	#region - Private Methods
	
	private void UpdateComponentsWithID()
	{
		_InstantHealAllHCCostLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_InstantHealAllHCCostLabelComponentID);
		_InstantHealAllHCButton = NewComponentsWithID.GetRegisteredComponent<Button>(_InstantHealAllHCButtonComponentID);
        // An empty ID leaves the field null or the list empty, and Awake and
        // UpdateInstantHealButtonLabels treat that as the part being absent.
        if (!_InstantHealAllByWatchingAdsButtonComponentID.IsEmptyOrNull())
        {
            _InstantHealAllByWatchingAdsButton = NewComponentsWithID.GetRegisteredComponent<Button>(_InstantHealAllByWatchingAdsButtonComponentID);
        }

        if (!_SpeedUpHealingHCCostLabelComponentID.IsEmptyOrNull())
		{
			_SpeedUpHealingHCCostLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SpeedUpHealingHCCostLabelComponentID);
		}
		if (!_SpeedUpHealingHCButtonComponentID.IsEmptyOrNull())
		{
			_SpeedUpHealingHCButton = NewComponentsWithID.GetRegisteredComponent<Button>(_SpeedUpHealingHCButtonComponentID);
		}
        if (!_SpeedUpHealingByWatchingAdButtonComponentID.IsEmptyOrNull())
        {
            _SpeedUpHealingByWatchingAdButton = NewComponentsWithID.GetRegisteredComponent<Button>(_SpeedUpHealingByWatchingAdButtonComponentID);
        }
		
		if (!_EnableOnInstantHealModeComponentID.IsEmptyOrNull())
		{
			_EnableOnInstantHealMode = NewComponentsWithID.GetRegisteredComponents<Transform>(_EnableOnInstantHealModeComponentID);
		}
		if (!_EnableOnSpeedUpHealingModeComponentID.IsEmptyOrNull())
		{
			_EnableOnSpeedUpHealingMode = NewComponentsWithID.GetRegisteredComponents<Transform>(_EnableOnSpeedUpHealingModeComponentID);
		}
	}

    #endregion

    protected override UnitCreationBoostDataHandler BoostDataHandler { get { return HospitalBuildingDataHandler.HealingBoost; } }

    private HospitalBuildingDataHandler HospitalBuildingDataHandler { get { return GameData.Get().HospitalDataHandler; } }

    #region - Display Game Data
    protected override void OnScreenBecameVisible()
    {
        // Handlers are added before base.OnScreenBecameVisible runs, so events raised during the
        // base call already reach them.
        HospitalBuildingDataHandler._OnSoldierStartHealing += OnSoldierStartHealing;
        HospitalBuildingDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealing;

        GameData gameData = GameData.Get();
        // Subscribes to every soldier handler present at this moment; OnScreenBecameInvisible
        // walks the same index range to unsubscribe.
        for (int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i)
        {
            gameData.GetSoldierDataHandler(i)._OnInjuredSoldiersCountChanged += OnInjuredSoldiersCountChanged;
        }

        // Mode objects are toggled only when the screen becomes visible, from CanInstantHealMode
        // and CanReduceHealingTimeMode; they are not updated while it stays open.
        _EnableOnInstantHealMode.ForEach(t => t.gameObject.SetActive(HospitalBuildingDataHandler.CanInstantHealMode()));
		_EnableOnSpeedUpHealingMode.ForEach(t => t.gameObject.SetActive(HospitalBuildingDataHandler.CanReduceHealingTimeMode()));

        base.OnScreenBecameVisible();
    }
	
	protected override void OnScreenBecameInvisible()
	{
        // Mirrors OnScreenBecameVisible in reverse order: the base runs first, then every handler
        // added there is removed.
        base.OnScreenBecameInvisible();

        HospitalBuildingDataHandler._OnSoldierStartHealing -= OnSoldierStartHealing;
        HospitalBuildingDataHandler._OnSoldierFinishedHealing -= OnSoldierFinishedHealing;

        GameData gameData = GameData.Get();
        for (int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i)
        {
            gameData.GetSoldierDataHandler(i)._OnInjuredSoldiersCountChanged -= OnInjuredSoldiersCountChanged;
        }
	}
	
	#endregion
	
	protected void Awake()
	{
		// base.Awake runs first, then the components are resolved, and only then are click
		// handlers attached to the buttons that were found.
		base.Awake();
		
		UpdateComponentsWithID();
		
		// The instant-heal button is used without a null check, so its ID must resolve to a
		// Button; the other three buttons are wired only if found.
		_InstantHealAllHCButton.onClick.AddListener(OnInstantHealAllButtonClicked);
        if(_InstantHealAllByWatchingAdsButton != null)
        {
            _InstantHealAllByWatchingAdsButton.onClick.AddListener(OnInstantHealByWatchingAdsButtonClicked);
        }
		if(_SpeedUpHealingHCButton != null)
		{
			_SpeedUpHealingHCButton.onClick.AddListener(OnSpeedUpHealingButtonClicked);
		}

        if (_SpeedUpHealingByWatchingAdButton != null)
        {
            _SpeedUpHealingByWatchingAdButton.onClick.AddListener(OnSpeedUpHealingByWatchingAdButtonClicked);
        }
    }
	
	protected void Update()
	{
		base.Update();

        // Costs are recomputed every frame as well as on each rebuild, so the labels do not depend
        // on any event firing.
        UpdateInstantHealButtonLabels();
	}
	
	protected override void RebuildGUI()
	{
		base.RebuildGUI();
		
		UpdateInstantHealButtonLabels();
	}

    private void UpdateInstantHealButtonLabels()
    {
        // Shows the hard-currency price for healing everyone at once; the speed-up price below is
        // written only when that optional label exists.
        _InstantHealAllHCCostLabel.text = 
            HospitalBuildingDataHandler.CalculateInstantHealAllCostHC().
                ToString();

		if(_SpeedUpHealingHCCostLabel != null)
		{
			_SpeedUpHealingHCCostLabel.text =
				HospitalBuildingDataHandler.GetReduceHealingTimeHCCost().
					ToString();
		}
	}
	
	private void OnSoldierStartHealing(int bedIndex, string soldierGameDataTypeID)
	{
		RebuildGUI();
	}
	
	private void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
	{
		RebuildGUI();
	}
	
	/// <summary>
	/// Any change in a soldier type's injured count rebuilds the whole panel, the same as a healing
	/// start or finish.
	/// </summary>
	private void OnInjuredSoldiersCountChanged(int newInjuredSoldiersCount)
	{
		RebuildGUI();
	}
	
	/// <summary>
	/// Each click handler only calls the matching hospital data handler method.
	/// </summary>
	private void OnInstantHealAllButtonClicked()
	{
		HospitalBuildingDataHandler.InstantHealAllForHC();
	}

    private void OnInstantHealByWatchingAdsButtonClicked()
    {
        HospitalBuildingDataHandler.InstantHealAllByWatchingAds();
    }

    private void OnSpeedUpHealingButtonClicked()
	{
		HospitalBuildingDataHandler.ReduceHealingTimeForHC();
	}

    private void OnSpeedUpHealingByWatchingAdButtonClicked()
    {
        HospitalBuildingDataHandler.ReduceHealingTimeByWatchingAds();
    }
}

}
