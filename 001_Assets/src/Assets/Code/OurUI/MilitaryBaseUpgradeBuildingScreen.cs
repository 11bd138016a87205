namespace Our.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;

    /// <summary>
    /// Upgrade building screen presented in militarybase.
    /// </summary>
    [RequireComponent(typeof(CurrencyValuesGUI))]
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    [RequireComponent(typeof(UpgradedBuildingPropertiesGUI))]
    public class MilitaryBaseUpgradeBuildingScreen : BaseUnityUIScreen, IRestrictiveScreen
    {
        public MilitaryBaseUpgradeBuildingScreen()
        {
        }

        #region Private info

        private const string TAG = "MilitaryBaseUpgradeBuildingScreen: ";

        /// <summary>
        /// Single active instance used by the building screens to open this screen; Get returns
        /// null before Awake.
        /// </summary>
        private static MilitaryBaseUpgradeBuildingScreen _Instance;

        #region Component IDs
        /// <summary> Id of the closing button component. </summary>
        [RequiredComponentID(typeof(Button), true)]
        [SerializeField]
        private string _CloseButtonComponentID = "close_button";

        /// <summary> Id of the instant upgrade button component. </summary>
        [RequiredComponentID(typeof(Button), true)]
        [SerializeField]
        private string _InstantUpgradeButtonComponentID = "instant_upgrade_button";

        /// <summary> Id of the standard upgrade button component. </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Button), true)]
        private string _UpgradeButtonComponentID = "upgrade_button";

        /// <summary> Id of the upgrade text component. </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        private string _UpgradeButtonLabelComponentID = "upgrade_button_label";

        /// <summary> Id of the needed level indicator component. </summary>
        [SerializeField]
        [RequiredComponentID(typeof(IntegerValueIndicatorWithStatusAndIconUI), true)]
        private string _NeededLevelIndicatorComponentID = "needed_level_indicator";

        /// <summary> Id of the instant upgrade cost label component. </summary>
        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _InstantUpgradeCostLabelComponentID = "instant_upgrade_cost_label";

        /// <summary> Id of the standard upgrade time label component. </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        private string _StandardUpgradeTimeLabelComponentID = "standard_upgrade_time_label";

        /// <summary> Id of the upgrade header text label component. </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        private string _UpgradeHeaderTextComponentID = "upgrade_header_text";

        /// <summary> Id of the next level label component. </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        private string _NextLevelLabelComponentID = "next_level_label";

        /// <summary> Id of the next level building image gui. </summary>
        [RequiredComponentID(typeof(BuildingImageGui), true)]
        [SerializeField]
        private string _NextLevelBuildingImageGuiComponentID = "next_level_building_image_gui";

        /// <summary> Id of the building name label component. </summary>
        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _BuildingNameLabelComponentID = "building_name";

        /// <summary> Id of the soldier icon p arent component. </summary>
        [RequiredComponentID(typeof(Transform), true)]
        [SerializeField]
        private string _UnitIconParentComponentID = "unit_icon_parent";

        /// <summary> Id of the soldier icon image component. </summary>
        [RequiredComponentID(typeof(Image), true)]
        [SerializeField]
        private string _UnitIconImageComponentID = "unit_icon_image";

        /// <summary> Id of the cover icon image component. </summary>
        [RequiredComponentID(typeof(Image), true)]
        [SerializeField]
        private string _CoverTypeIconImageComponentID = "cover_type_image";
        #endregion

        #region Behavior configuration

        /// <summary> Configuration for purchase window when user wants to instantly upgrade building for hard currency. Don't set cost; it will be updated from current level configuration. </summary>
        [Tooltip("Configuration for purchase window when user wants to instantly upgrade building for hard currency. Don't set cost; it will be updated from current level configuration.")]
        [SerializeField]
        private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantUpgradePurchaseConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

        /// <summary> Configuration for purchase window when user wants to instantly finish upgrade building for hard currency. Don't set cost; it will be updated from current level configuration. </summary>
        [Tooltip("Configuration for purchase window when user wants to instantly finish upgrade building for hard currency. Don't set cost; it will be updated from current level configuration.")]
        [SerializeField]
        private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantFinishUpgradePurchaseConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

        /// <summary> Configuration for purchase window when user wants to instantly upgrade building for hard currency while another building is upgrading. This purchase will instantly finish both. Don't set cost; it will be updated from current level configuration. </summary>
        [Tooltip("Configuration for purchase window when user wants to instantly upgrade building for hard currency while another building is upgrading. This purchase will instantly finish both. Don't set cost; it will be updated from current level configuration.")]
        [SerializeField]
        private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

        /// <summary> Configuration for purchase window when user wants upgrade building while another building is upgrading. This purchase will instantly finish other building Don't set cost; it will be updated from current level configuration. </summary>
        [Tooltip("Configuration for purchase window when user wants upgrade building while another building is upgrading. This purchase will instantly finish other building Don't set cost; it will be updated from current level configuration.")]
        [SerializeField]
        private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _UpgradeAndInstantUpgradeAnotherBuildingPurchaseConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

        #endregion

        #region Text localization
        /// <summary> Localized string representing building for build. </summary> 
        [SerializeField]
        private LocalisedString _BuildBuildingString = new LocalisedString();

        /// <summary> Localized string representing building for upgrade up. </summary>
        [SerializeField]
        private LocalisedString _UpgradeBuildingString = new LocalisedString();

        /// <summary>Localized string used when building header. </summary>
        [SerializeField]
        private LocalisedString _UpgradeHeaderString = new LocalisedString("BUILDING_UPGRADE_HEADER");
        #endregion

        // Components
        /// <summary> New components with ID component. </summary>
        private NewRequiredComponentsWithID _NewComponentsWithID;

        /// <summary> Currency values GUI. </summary>
        private CurrencyValuesGUI _CurrencyValuesGUI;

        /// <summary> Upgraded building properies GUI. </summary>
        private UpgradedBuildingPropertiesGUI _UpgradedBuildingPropertiesGUI;

        // Used components
        /// <summary> List of close buttons. </summary>
        private List<Button> _CloseButtons;

        /// <summary> Instant ugprade button. </summary>
        private Button _InstantUpgradeButton;

        /// <summary> Standard ugprade button. </summary>
        private Button _UpgradeButton;

        /// <summary> Upgrade button label. </summary>
        private Text _UpgradeButtonLabel;

        /// <summary> Needed level indicator. </summary>
        private IntegerValueIndicatorWithStatusAndIconUI _NeededLevelIndicator;

        /// <summary> Instant upgrade cost label. </summary>
        private Text _InstantUpgradeCostLabel;

        /// <summary> Standard upgrade time label. </summary>
        private Text _StandardUpgradeTimeLabel;

        /// <summary> Upgrade header text. </summary>
        private Text _UpgradeHeaderText;

        /// <summary> Next level label (middle). </summary>
        private Text _NextLevelLabel;

        /// <summary> Next level building image gui. </summary>
        private BuildingImageGui _NextLevelBuildingImageGui;

        /// <summary> Building name label. </summary>
        private Text _BuildingNameLabel;

        /// <summary> Icon parent transform. </summary>
        private Transform _UnitIconParent;

        /// <summary> Unit icon image. </summary>
        private Image _UnitIconImage;

        /// <summary> Cover type icon image. </summary>
        private Image _CoverTypeIconImage;

        // Data
        /// <summary> Current building. </summary>
        private MilitaryBaseBuildingBase _CurrentBuilding;

        /// <summary> Data of current building. </summary>
        private BuildingDataHandlerBase _CurrentBuildingData;

        /// <summary> Has user requested upgrade. </summary>
        private bool _RequestedUpgrade;
        #endregion

        #region Logic properties
        /// <summary> Fetch or get new required components. </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = this.gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        /// <summary> Fetch all used components registered in new components with ID. </summary>
        private void UpdateComponentsWithID()
        {
            // Unlike the base building screen, every ID here is looked up without an empty check,
            // and the results are used later without null checks.
            _CloseButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_CloseButtonComponentID);
            _InstantUpgradeButton = NewComponentsWithID.GetRegisteredComponent<Button>(_InstantUpgradeButtonComponentID);
            _UpgradeButton = NewComponentsWithID.GetRegisteredComponent<Button>(_UpgradeButtonComponentID);
            _UpgradeButtonLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_UpgradeButtonLabelComponentID);
            _NeededLevelIndicator = NewComponentsWithID.GetRegisteredComponent<IntegerValueIndicatorWithStatusAndIconUI>(_NeededLevelIndicatorComponentID);
            _InstantUpgradeCostLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_InstantUpgradeCostLabelComponentID);
            _StandardUpgradeTimeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_StandardUpgradeTimeLabelComponentID);
            _UpgradeHeaderText = NewComponentsWithID.GetRegisteredComponent<Text>(_UpgradeHeaderTextComponentID);
            _NextLevelLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_NextLevelLabelComponentID);
            _NextLevelBuildingImageGui = NewComponentsWithID.GetRegisteredComponent<BuildingImageGui>(_NextLevelBuildingImageGuiComponentID);
            _BuildingNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_BuildingNameLabelComponentID);
            _UnitIconParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_UnitIconParentComponentID);
            _UnitIconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_UnitIconImageComponentID);
            _CoverTypeIconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_CoverTypeIconImageComponentID);
        }

        /// <summary> Gets the instant upgrade purchase configuration. </summary>
        public GamePurchaseManager.PurchaseForHardCurrencyConfiguration InstantUpgradePurchaseConfiguration
        {
            get { return _InstantUpgradePurchaseConfiguration; }
        }

        /// <summary> Gets the instant finish upgrade purchase configuration. </summary>
        public GamePurchaseManager.PurchaseForHardCurrencyConfiguration InstantFinishUpgradePurchaseConfiguration
        {
            get { return _InstantFinishUpgradePurchaseConfiguration; }
        }

        /// <summary> Gets the purchase configuration for instant finishing upgrade and wanting to instantly upgrade another building. </summary>
        public GamePurchaseManager.PurchaseForHardCurrencyConfiguration InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration
        {
            get { return _InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration; }
        }

        /// <summary> Gets the purchase configuration for upgrading this building while another is upgrading. This will instantly finish other building and upgrade this one. </summary>
        public GamePurchaseManager.PurchaseForHardCurrencyConfiguration UpgradeAndInstantUpgradeAnotherBuildingPurchaseConfiguration
        {
            get { return _UpgradeAndInstantUpgradeAnotherBuildingPurchaseConfiguration; }
        }

        /// <summary> Gets the current player level. </summary>
        private int CurrentPlayerLevel
        {
            get { return GameData.Get().PlayerDataHandler.Level; }
        }

        /// <summary> Gets the soldier data handler if building data is ISoldierBuildingDataHandler; otherwise null.  </summary>
        private ISoldierBuildingDataHandler SoldierBuildingDataHandler
        {
            get { return _CurrentBuildingData as ISoldierBuildingDataHandler; }
        }

        /// <summary> Gets the data handler of the cover building if building data is ICoverBuildingDataHandler; otherwise null. </summary>
        private ICoverBuildingDataHandler CoverBuildingDataHandler
        {
            get { return _CurrentBuildingData as ICoverBuildingDataHandler; }
        }
        #endregion

        /// <summary>
        /// Get class active instance.
        /// </summary>
        public static MilitaryBaseUpgradeBuildingScreen Get()
        {
            return _Instance;
        }

        /// <summary>
        /// Open screen.
        /// </summary>
        public void OpenScreen(MilitaryBaseBuildingBase building, BuildingDataHandlerBase buildingData)
        {
            // Closing first runs OnBeginClosing, which unsubscribes from the previous building's
            // events. This must happen before the fields are replaced; otherwise the unsubscribe
            // would target the new building and leave the old handlers attached.
            if (IsOpenedOrOpening)
            {
                CloseScreen();
            }

            _CurrentBuilding = building;
            _CurrentBuildingData = buildingData;

            OpenScreen();
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            // The first instance wins; a duplicate returns before base.Awake and before any
            // buttons are wired.
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            base.Awake();

            UpdateComponentsWithID();

            _CurrencyValuesGUI = gameObject.GetOrAddComponent<CurrencyValuesGUI>();
            // The currency GUI uses the same status rule as the commander level indicator. Needs
            // count as met while the building is maxed or upgrading.
            _CurrencyValuesGUI._GetValueStatus = GetNeededResourceValueStatus;

            _UpgradedBuildingPropertiesGUI = gameObject.GetOrAddComponent<UpgradedBuildingPropertiesGUI>();

            _CloseButtons.ForEach(b => b.onClick.AddListener(OnCloseButtonClicked));
            _InstantUpgradeButton.onClick.AddListener(OnInstantUpgradeButtonClicked);
            _UpgradeButton.onClick.AddListener(OnUpgradeButtonClicked);
        }

        /// <summary> Called every frame, if the MonoBehaviour is enabled. </summary>
        protected void Update()
        {
            // While an upgrade runs, the remaining time and the finish cost change every frame, so
            // both labels are refreshed here. UpdateButtonsGUI does not set the time label while
            // an upgrade is running. Example: 12.6 remaining seconds is rounded to 13 before
            // formatting.
            if (_CurrentBuildingData != null &&
                _CurrentBuildingData.IsUpgrading)
            {
                _StandardUpgradeTimeLabel.text = GenericTimeFormatter.FormatDynamic((int)Mathf.Round(_CurrentBuildingData.RemainingSecondsToUpgrade));
                _InstantUpgradeCostLabel.text = _CurrentBuildingData.CalcInstantFinishUpgradeHCCost().ToString();
            }
        }

        /// <summary> Called when screen started opening. </summary>
        protected override void OnBeginOpening()
        {
            base.OnBeginOpening();

            // Each subscription here is removed in OnBeginClosing, so the handlers follow exactly
            // one building between an open and a close.
            _CurrentBuildingData._OnBuildingUpgrading += OnBuildingUpgrading;
            _CurrentBuildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;
            GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged += OnSoftCurrencyChanged;
            GameData.Get().PlayerDataHandler._OnLevelChanged += OnPlayerLevelChanged;

            // Clears any stale upgrade request, so events that arrive before the user clicks do
            // not close the screen.
            _RequestedUpgrade = false;
            RebuildGUI();
        }

        /// <summary> Called when screen started closing. </summary>
        protected override void OnBeginClosing()
        {
            base.OnBeginClosing();

            _CurrentBuildingData._OnBuildingUpgrading -= OnBuildingUpgrading;
            _CurrentBuildingData._OnBuildingLevelChanged -= OnBuildingLevelChanged;
            GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged -= OnSoftCurrencyChanged;
            GameData.Get().PlayerDataHandler._OnLevelChanged -= OnPlayerLevelChanged;

            _RequestedUpgrade = false;
        }

        /// <summary> Rebuild all components GUI. </summary>
        protected void RebuildGUI()
        {
            // Get current or next level (depends if maximized) and a building base and store it to data.
            int nextLevel = _CurrentBuildingData.IsBuildingLevelMaximized ? _CurrentBuildingData.BuildingLevel : _CurrentBuildingData.BuildingLevel + 1;
            // At max level the current level is used, for example 10 stays 10 instead of becoming
            // 11. The lookup therefore reuses the current level's data instead of asking for one
            // past the maximum; below max, level 3 shows 4.
            BuildingDataHandlerBase.BuildingLevelDataBase nextLevelData = _CurrentBuildingData.GetBuildingLevelDataBase(nextLevel);

            _BuildingNameLabel.text = _CurrentBuildingData.BuildingName;

            UpdateLevelGUI(nextLevel);
            UpdateNeededResourcesGUI(nextLevelData);
            UpdateButtonsGUI(nextLevelData);

            // Soldier handling is checked before cover, so data implementing both interfaces gets
            // the soldier layout.
            if (SoldierBuildingDataHandler != null)
            {
                UpdateSoldierBuildingGUI();
            }
            else if (CoverBuildingDataHandler != null)
            {
                UpdateCoverBuildingGUI();
            }
            else
            {
                UpdateNonUnitBuildingGUI();
            }
        }

        /// <summary> Rebuild GUI about upgrade level. </summary>
        /// <param name="nextLevel"> Building level after upgrade. </param>
        protected void UpdateLevelGUI(int nextLevel)
        {
            _NextLevelBuildingImageGui.SetBuilding(_CurrentBuilding, nextLevel);
            _NextLevelLabel.text = nextLevel.ToString();
            // The header string is formatted with the target level, the same number as the next
            // level label.
            _UpgradeHeaderText.text = _UpgradeHeaderString.Format(nextLevel);
        }

        /// <summary> Rebuild GUI about resources components. </summary>
        /// <param name="nextLevelData"> Building level data for upgrade. </param>
        protected void UpdateNeededResourcesGUI(BuildingDataHandlerBase.BuildingLevelDataBase nextLevelData)
        {
            // Configure and update needed resources indicator components.
            int neededCommanderLevel = nextLevelData._RequiredCommanderLevel;
            // A maxed building has nothing to pay for, so an empty SoftCurrency is shown instead
            // of the level's cost.
            SoftCurrency neededSoftCost = _CurrentBuildingData.IsBuildingLevelMaximized ? new SoftCurrency() : nextLevelData._StandardUpgradeCostConfig._SoftCurrencyCost;

            _CurrencyValuesGUI.SetData(new CurrencyValues(neededSoftCost));

            int currentPlayerLevel = CurrentPlayerLevel;

            _UpgradedBuildingPropertiesGUI.SetData(_CurrentBuildingData);
            _UpgradedBuildingPropertiesGUI.DataChanged();

            // The indicator is marked as met when the required level is at or below the player's
            // level. For example, required 5 with player 5 is met; required 6 with player 5 is
            // not, unless the building is maxed or upgrading.
            _NeededLevelIndicator.SetValue(neededCommanderLevel, GetNeededResourceValueStatus(neededCommanderLevel, currentPlayerLevel));
        }

        /// <summary> Rebuild GUI about button components. </summary>
        /// <param name="nextLevelData"> Building level data for upgrade. </param>
        protected void UpdateButtonsGUI(BuildingDataHandlerBase.BuildingLevelDataBase nextLevelData)
        {
            // Determine if all components are interactable or not; set up texts.
            bool componentsEnabled = !_CurrentBuildingData.IsBuildingLevelMaximized && !(nextLevelData._RequiredCommanderLevel > CurrentPlayerLevel);

            // At max level both labels show zero. During an upgrade only the cost is set here and
            // Update keeps both refreshed. Otherwise the full instant cost and the level's build
            // time are shown.
            if (_CurrentBuildingData.IsBuildingLevelMaximized)
            {
                _InstantUpgradeCostLabel.text = 0.ToString();
                _StandardUpgradeTimeLabel.text = GenericTimeFormatter.FormatStatic(0.0f);
            }
            else if (_CurrentBuildingData.IsUpgrading)
            {
                _InstantUpgradeCostLabel.text = _CurrentBuildingData.CalcInstantFinishUpgradeHCCost().ToString();
            }
            else
            {
                _InstantUpgradeCostLabel.text = _CurrentBuildingData.CalcInstantUpgradeHCCost().ToString();
                _StandardUpgradeTimeLabel.text = GenericTimeFormatter.FormatStatic(nextLevelData._BuildTime);
            }

            // The instant button stays enabled during an upgrade so it can finish it. The standard
            // upgrade button is also disabled then, since an upgrade is already running.
            _InstantUpgradeButton.interactable = componentsEnabled;
            _UpgradeButton.interactable = componentsEnabled && !_CurrentBuildingData.IsUpgrading;
            // A built building shows the upgrade text; an unbuilt one shows the build text.
            _UpgradeButtonLabel.text = (string) (_CurrentBuildingData.IsBuildingBuilt ? _UpgradeBuildingString : _BuildBuildingString);
        }

        /// <summary> Rebuild GUI components for soldier building data handler. </summary>
        protected void UpdateSoldierBuildingGUI()
        {
            // Set intstances game object enabled and update image.
            _UnitIconParent.gameObject.SetActive(true);
            _UnitIconImage.sprite = SoldierBuildingDataHandler.SoldierDataHandler.SoldierStandardSprite;

            // Instance of cover type icon image is for cannoneer building.
            _CoverTypeIconImage.gameObject.SetActive(false);
            // The screen is reused across buildings, so the cover type icon is hidden and its
            // sprite cleared; otherwise a previous cover building's icon would remain.
            _CoverTypeIconImage.sprite = null;
        }

        /// <summary> Rebuild GUI components for cover building data handler. </summary>
        protected void UpdateCoverBuildingGUI()
        {
            // Set intstances game object enabled and update image.
            _UnitIconParent.gameObject.SetActive(true);
            _UnitIconImage.sprite = CoverBuildingDataHandler.CoverDataHandler.CoverSprite;

            // Update cover type icon image automaticaly.
            _CoverTypeIconImage.gameObject.SetActive(true);
            _CoverTypeIconImage.sprite = CoverBuildingDataHandler.CoverDataHandler.CoverTypeSprite;
        }

        /// <summary>  Rebuild GUI components for concrete building handler. </summary>
        protected void UpdateNonUnitBuildingGUI()
        {
            // Buildings without a unit hide both icons and clear their sprites so no earlier
            // building's images carry over.
            _UnitIconParent.gameObject.SetActive(false);
            _UnitIconImage.sprite = null;

            _CoverTypeIconImage.gameObject.SetActive(false);
            _CoverTypeIconImage.sprite = null;
        }

        private bool GetNeededResourceValueStatus(int value, int currentUserValue)
        {
            // Returns true whenever the building is maxed or upgrading; otherwise it returns true
            // only when the value does not exceed the player's value.
            return _CurrentBuildingData.IsBuildingLevelMaximized || _CurrentBuildingData.IsUpgrading || value <= currentUserValue;
        }

        private void OnCloseButtonClicked()
        {
            CloseScreen();
        }

        private void OnInstantUpgradeButtonClicked()
        {
            // A running upgrade is finished instantly; otherwise the next level is bought
            // instantly. In both cases the flag is set before the call, so an event raised from
            // inside the call already sees the request.
            if (_CurrentBuildingData.IsUpgrading)
            {
                _RequestedUpgrade = true;
                _CurrentBuildingData.InstantFinishUpgrade();
            }
            else
            {
                _RequestedUpgrade = true;
                _CurrentBuildingData.InstantUpgradeBuilingLevel();
            }
        }

        private void OnUpgradeButtonClicked()
        {
            _RequestedUpgrade = true;
            _CurrentBuildingData.UpgradeBuilingLevel();
        }

        private void OnBuildingUpgrading(float remainingSeconds)
        {
            // Only an upgrade the user asked for closes the screen. The flag is cleared first, so
            // just one event reacts to it. The GUI is still rebuilt afterwards.
            if (_RequestedUpgrade)
            {
                _RequestedUpgrade = false;
                CloseScreen();
            }

            RebuildGUI();
        }

        private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            // Same rule as OnBuildingUpgrading: a requested upgrade that changes the level closes
            // the screen once.
            if (_RequestedUpgrade)
            {
                _RequestedUpgrade = false;
                CloseScreen();
            }

            RebuildGUI();
        }

        /// <summary>
        /// Currency and player level changes affect costs, needs status and button interactability,
        /// so the whole GUI is rebuilt.
        /// </summary>
        private void OnSoftCurrencyChanged(SoftCurrency newCurrencyValue, SoftCurrency oldCurrencyValue)
        {
            RebuildGUI();
        }

        private void OnPlayerLevelChanged(int newLevel, int oldLevel)
        {
            RebuildGUI();
        }
    }
} // namespace Our.UI
