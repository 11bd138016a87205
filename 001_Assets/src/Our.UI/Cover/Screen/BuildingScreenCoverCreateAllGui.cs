/*
 * Runs the panel for speeding up or instantly finishing cover creation across all covers, on top
 * of the unit creation boost GUI, whose boost handler is the cover institute's FactoryBoost. Awake
 * resolves buttons, cost labels and mode groups by registered ID, and each button calls one
 * institute method. While the screen is visible, the panel listens to the institute's start and
 * finish events and to the count change event of every cover in CoverDataHandlerHelper's list, and
 * rebuilds on each one. Cost labels are recomputed on every rebuild and on every frame. The mode
 * groups are switched on or off only when the screen becomes visible.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Our.UI
{
    public class BuildingScreenCoverCreateAllGui : UnitCreationBoostGUI
    {
        private const string TAG = "BuildingScreenCoverCreateAllGui: ";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        private string _InstantCreateAllHCCostLabelComponentID = "instant_create_all_hc_label";
        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _InstantCreateAllHCButtonComponentID = "instant_create_all_hc_button";
        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _InstantCreateAllByWatchingAdsButtonComponentID = "instant_create_all_by_watching_ads_button";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        private string _SpeedUpCreatingHCCostLabelComponentID = "speed_up_creating_hc_label";
        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _SpeedUpCreatingHCButtonComponentID = "speed_up_creating_hc_button";
        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _SpeedUpCreatingByWatchingAdButtonComponentID = "speed_up_creating_by_watching_ads_button";

        [SerializeField]
        [RequiredComponentID(typeof(Transform))]
        private string _EnableOnInstantCreateCoverModeComponentID = "enable_on_instant_create_cover_mode";
        [SerializeField]
        [RequiredComponentID(typeof(Transform))]
        private string _EnableOnSpeedUpCoverCreatingModeComponentID = "enable_on_speed_up_cover_creating_mode";

        private Text _InstantCreateAllHCCostLabel = null;
        private Button _InstantCreateAllHCButton = null;
        private Button _InstantCreateAllByWatchingAdsButton = null;
        private Text _SpeedUpCreatingHCCostLabel = null;
        private Button _SpeedUpCreatingHCButton = null;
        private Button _SpeedUpCreatingByWatchingAdButton = null;
        private List<Transform> _EnableOnInstantCreateCoverMode = null;
        private List<Transform> _EnableOnSpeedUpCoverCreatingMode = null;

        /// <summary>
        /// The instant create all label and button are looked up without an emptiness check and are
        /// later used without null checks, so both IDs must resolve; every other part is optional.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _InstantCreateAllHCCostLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_InstantCreateAllHCCostLabelComponentID);
            _InstantCreateAllHCButton = NewComponentsWithID.GetRegisteredComponent<Button>(_InstantCreateAllHCButtonComponentID);
            if (!_InstantCreateAllByWatchingAdsButtonComponentID.IsEmptyOrNull())
                _InstantCreateAllByWatchingAdsButton = NewComponentsWithID.GetRegisteredComponent<Button>(_InstantCreateAllByWatchingAdsButtonComponentID);

            if(!_SpeedUpCreatingHCCostLabelComponentID.IsEmptyOrNull())
                _SpeedUpCreatingHCCostLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SpeedUpCreatingHCCostLabelComponentID);
            if(!_SpeedUpCreatingHCButtonComponentID.IsEmptyOrNull())
                _SpeedUpCreatingHCButton = NewComponentsWithID.GetRegisteredComponent<Button>(_SpeedUpCreatingHCButtonComponentID);
            if (!_SpeedUpCreatingByWatchingAdButtonComponentID.IsEmptyOrNull())
                _SpeedUpCreatingByWatchingAdButton = NewComponentsWithID.GetRegisteredComponent<Button>(_SpeedUpCreatingByWatchingAdButtonComponentID);

            if(!_EnableOnInstantCreateCoverModeComponentID.IsEmptyOrNull())
                _EnableOnInstantCreateCoverMode = NewComponentsWithID.GetRegisteredComponents<Transform>(_EnableOnInstantCreateCoverModeComponentID);
            if (!_EnableOnSpeedUpCoverCreatingModeComponentID.IsEmptyOrNull())
                _EnableOnSpeedUpCoverCreatingMode = NewComponentsWithID.GetRegisteredComponents<Transform>(_EnableOnSpeedUpCoverCreatingModeComponentID);
        }

        /// <summary>
        /// Gives the base boost GUI the institute's factory boost, so the base class logic works on
        /// cover creation.
        /// </summary>
        protected override UnitCreationBoostDataHandler BoostDataHandler
        {
            get
            {
                return CoverBuildingDataHandler.FactoryBoost;
            }
        }

        /// <summary>
        /// Reads GameData on each access instead of caching, so every call uses the handler
        /// GameData holds at that moment.
        /// </summary>
        private CoverInstituteBuildingDataHandler CoverBuildingDataHandler
        {
            get
            {
                return GameData.Get().CoverBuildingDataHandler;
            }
        }

        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();

            // Each += here has a matching -= in OnScreenBecameInvisible; if one is dropped, the
            // panel keeps rebuilding while hidden or gains duplicate handlers on the next show.
            CoverBuildingDataHandler._OnStartedCreatingCover += OnStartedCreatingCover;
            CoverBuildingDataHandler._OnFinishedCreatingCover += OnFinishedCreatingCover;

            // Subscribes to every cover handler in the list, so a count change on any cover
            // refreshes the panel.
            for (int i = 0; i < CoverDataHandlerHelper.CoverDataHandlerList.Length; i++)
            {
                CoverDataHandlerHelper.CoverDataHandlerList[i]._OnCreatedCoversCountChanged += OnCreatedCoversCountChanged;
            }

            // Mode visibility is set only here, so a mode change while the screen stays visible is
            // not shown until it is shown again.
            if(!_EnableOnInstantCreateCoverMode.IsEmptyOrNull())
                _EnableOnInstantCreateCoverMode.ForEach(t => t.gameObject.SetActive(CoverBuildingDataHandler.CanInstantCreateCoverMode()));
            if (!_EnableOnSpeedUpCoverCreatingMode.IsEmptyOrNull())
                _EnableOnSpeedUpCoverCreatingMode.ForEach(t => t.gameObject.SetActive(CoverBuildingDataHandler.CanReduceCoverCreationTimeMode()));

            RebuildGUI();
        }
        
        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();

            CoverBuildingDataHandler._OnStartedCreatingCover -= OnStartedCreatingCover;
            CoverBuildingDataHandler._OnFinishedCreatingCover -= OnFinishedCreatingCover;

            // Walks the same list as the subscription loop; if the list changes while the screen
            // is visible, a handler could stay attached.
            for (int i = 0; i < CoverDataHandlerHelper.CoverDataHandlerList.Length; i++)
            {
                CoverDataHandlerHelper.CoverDataHandlerList[i]._OnCreatedCoversCountChanged -= OnCreatedCoversCountChanged;
            }
        }

        /// <summary>
        /// Hides the base Awake, so base.Awake is called first and the ID lookups and listeners
        /// follow it.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();

            UpdateComponentsWithID();
            
            // The hard currency instant button is required and wired unconditionally; the advert
            // and speed up buttons are wired only if they were found.
            _InstantCreateAllHCButton.onClick.AddListener(OnInstantCreateAllCoversButtonClicked);
            if (_InstantCreateAllByWatchingAdsButton != null)
                _InstantCreateAllByWatchingAdsButton.onClick.AddListener(OnInstantCrateAllCoversByWatchingAdsButtonClicked);

            if (_SpeedUpCreatingHCButton != null)
                _SpeedUpCreatingHCButton.onClick.AddListener(OnSpeedUpCoverCreatingButtonClicked);
            if (_SpeedUpCreatingByWatchingAdButton != null)
                _SpeedUpCreatingByWatchingAdButton.onClick.AddListener(OnSpeedUpCoverCreatingByWatchingAdButtonClicked);
        }

        /// <summary>
        /// Hides the base Update and calls it first, then recomputes the cost labels on every frame
        /// rather than only when an event arrives.
        /// </summary>
        protected new void Update()
        {
            base.Update();
            UpdateInstantFinishButtonLabels();
        }
        
        /// <summary>
        /// The base rebuild runs first, then the cost labels are refreshed.
        /// </summary>
        protected override void RebuildGUI()
        {
            base.RebuildGUI();
            UpdateInstantFinishButtonLabels();
        }

        /// <summary>
        /// Both costs come straight from the institute handler on each call and are shown as plain
        /// integers with no formatting.
        /// </summary>
        private void UpdateInstantFinishButtonLabels()
        {
            _InstantCreateAllHCCostLabel.text = CoverBuildingDataHandler.CalculateInstantCreateAllCoversCostHC().ToString();
            if (_SpeedUpCreatingHCCostLabel != null)
                _SpeedUpCreatingHCCostLabel.text = CoverBuildingDataHandler.GetReduceCoverCreationTimeHCCost().ToString();
        }
        
        /// <summary>
        /// Both institute events rebuild for any cover, since this panel covers all of them.
        /// </summary>
        private void OnStartedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler)
        {
            RebuildGUI();
        }

        private void OnFinishedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler)
        {
            RebuildGUI();
        }

        private void OnCreatedCoversCountChanged(CoverDataHandlerBase coverDataHandler, int newCoverCount, int oldCoverCount)
        {
            RebuildGUI();
        }

        /// <summary>
        /// Each click handler only forwards to the institute handler; the panel updates through the
        /// resulting events, not here.
        /// </summary>
        private void OnInstantCreateAllCoversButtonClicked()
        {
            CoverBuildingDataHandler.InstantCreateAllCoversForHC();
        }

        private void OnInstantCrateAllCoversByWatchingAdsButtonClicked()
        {
            CoverBuildingDataHandler.InstantCreateAllCoversForByWatchingAds();
        }

        private void OnSpeedUpCoverCreatingButtonClicked()
        {
            CoverBuildingDataHandler.ReduceCoverCreationTimeForHC();
        }

        private void OnSpeedUpCoverCreatingByWatchingAdButtonClicked()
        {
            CoverBuildingDataHandler.ReduceCoverCreationTimeByWatchingAds();
        }
    }
}
