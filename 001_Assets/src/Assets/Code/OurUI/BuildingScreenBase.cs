namespace Our.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;

    /// <summary>
    /// Base class for all building screens.
    /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public abstract class BuildingScreenBase : BaseUnityUIScreen, IRestrictiveScreen
    {
        #region Local types
        /// <summary>
        /// Default elite status is None; derived screens override BuildingInfoEliteStatus to report
        /// Standard or Elite.
        /// </summary>
        public enum BuildingInfoDataEliteStatus
        {
            None,
            Standard,
            Elite,
        }
        #endregion

        #region Properties

        #region Abstract
        /// <summary> Gets the managed military base building. </summary>
        public abstract MilitaryBaseBuilding MilitaryBaseBuilding { get; }

        /// <summary> Gets the managed building data. </summary>
        public abstract BuildingDataHandlerBase BuildingDataBase { get; }

        #endregion

        public virtual BuildingInfoDataEliteStatus BuildingInfoEliteStatus { get { return BuildingInfoDataEliteStatus.None; } }
        #endregion

        #region Component IDs

        /// <summary> Id of the building name component. </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _BuildingNameTextComponentID = string.Empty;

        /// <summary> Id of the building info text buttons components. </summary>
        [RequiredComponentID(typeof(Button), true)]
        [SerializeField]
        protected string _BuildingInfoButtonComponentID = "building_info_button";

        /// <summary> Id of the close screen button component. </summary>
        [RequiredComponentID(typeof(Button), true)]
        [SerializeField]
        protected string _CloseScreenButtonComponentID = "close_screen_button";

        /// <summary> Id of the building level label component. </summary>
        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        protected string _BuildingLevelLabelComponentID = "building_level_label";

        /// <summary> Id of the building image gui component. </summary>
        [SerializeField]
        [RequiredComponentID(typeof(BuildingImageGui), true)]
        protected string _BuildingImageGuiComponentID = "building_image_gui";

        /// <summary> Id of the building level up button component. </summary>
        [RequiredComponentID(typeof(Button), true)]
        [SerializeField]
        protected string _BuildingLevelUpButtonComponentID = "building_level_up_button";

        #endregion

        #region Private info
        private const string TAG = "BuildingScreenBase: ";

        /// <summary>
        /// Registry of all live building screens. Screens are added in Awake and removed in
        /// OnDestroy, and FindBuildingScreenForData searches it.
        /// </summary>
        private static List<BuildingScreenBase> _BuildingScreens = new List<BuildingScreenBase>();

        // Used components
        /// <summary> Text component representing building name. </summary>
        private Text _BuildingNameText;

        /// <summary> Building info button components. </summary>
        private List<Button> _BuildingInfoButtons;

        /// <summary> Close screen button components. </summary>
        private List<Button> _CloseScreenButtons;

        /// <summary> Building level label component. </summary>
        private Text _BuildingLevelLabel;

        /// <summary> Building image GUI. </summary>
        private BuildingImageGui _BuildingImageGui;

        /// <summary> Building level up button. </summary>
        private Button _LevelUpButton;

        /// <summary> new components with id component. </summary>
        private NewRequiredComponentsWithID _NewComponentsWithID;
        #endregion

        #region Logic properties
        /// <summary> Fetch or get new required components. </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            // Caches the component on first access and adds it if it is missing, so lookups work
            // even when called before Awake.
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
            // An empty ID skips the lookup and leaves the field null. RebuildGUI null-checks these
            // fields, so a screen can leave out any of them. The name text ID is empty by default,
            // so the name is not shown unless it is set in the inspector.
            if (!string.IsNullOrEmpty(_BuildingNameTextComponentID))
            {
                _BuildingNameText = NewComponentsWithID.GetRegisteredComponent<Text>(_BuildingNameTextComponentID);
            }

            if (!string.IsNullOrEmpty(_BuildingInfoButtonComponentID))
            {
                // These IDs can match several buttons, so the whole list is kept and each one gets
                // the listener.
                _BuildingInfoButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_BuildingInfoButtonComponentID);
            }

            if (!string.IsNullOrEmpty(_CloseScreenButtonComponentID))
            {
                _CloseScreenButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_CloseScreenButtonComponentID);
            }

            if (!string.IsNullOrEmpty(_BuildingLevelLabelComponentID))
            {
                _BuildingLevelLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_BuildingLevelLabelComponentID);
            }

            if (!string.IsNullOrEmpty(_BuildingImageGuiComponentID))
            {
                _BuildingImageGui = NewComponentsWithID.GetRegisteredComponent<BuildingImageGui>(_BuildingImageGuiComponentID);
            }

            if (!string.IsNullOrEmpty(_BuildingLevelUpButtonComponentID))
            {
                _LevelUpButton = NewComponentsWithID.GetRegisteredComponent<Button>(_BuildingLevelUpButtonComponentID);
            }
        }
        #endregion

        /// <summary>
        /// Finds the building screen for certain managed building data.
        /// </summary>
        /// <returns> Managed building screen for certain building data, null if not found. </returns>
        /// <param name="buildingData"> Building data used to search for managed building screen for it. </param>
        public static BuildingScreenBase FindBuildingScreenForData(BuildingDataHandlerBase buildingData)
        {
            // Returns the first registered screen whose BuildingDataBase equals the argument, or
            // null when none matches or the registry is empty.
            return _BuildingScreens.Find(s => s.BuildingDataBase == buildingData);
        }

        /// <summary> Called when screen starts oppening. </summary>
        protected override void OnBeginOpening()
        {
            base.OnBeginOpening();
            // The GUI is rebuilt before subscribing, so the screen shows current data on open;
            // later level changes then rebuild it through the event.
            RebuildGUI();

            // Subscribes on open and unsubscribes in OnClosed, so each open is paired with one
            // close and closed screens do not rebuild on level changes.
            BuildingDataBase._OnBuildingLevelChanged += OnBuildingLevelChanged;
        }

        protected override void OnClosed()
        {
            base.OnClosed();

            BuildingDataBase._OnBuildingLevelChanged -= OnBuildingLevelChanged;
        }

        /// <summary> Rebuild GUI with current data. </summary>
        protected virtual void RebuildGUI()
        {
            // Each field may be null when its ID was empty or nothing was registered under it.
            if (_BuildingNameText != null)
            {
                _BuildingNameText.text = BuildingDataBase.BuildingName;
            }

            if (_BuildingLevelLabel != null)
            {
                _BuildingLevelLabel.text = BuildingDataBase.BuildingLevel.ToString();
            }

            if (_BuildingImageGui != null)
            {
                _BuildingImageGui.SetBuilding(MilitaryBaseBuilding, BuildingDataBase.BuildingLevel);
            }
        }

        protected override void Awake()
        {
            // Registers before base.Awake, so the screen is findable even though its components
            // are resolved afterwards.
            _BuildingScreens.Add(this);
            UpdateComponentsWithID();

            base.Awake();

            // Info buttons are optional; a null or empty list wires nothing.
            if (!_BuildingInfoButtons.IsEmptyOrNull())
            {
                _BuildingInfoButtons.ForEach(b => b.onClick.AddListener(OnBuildingInfoButtonClicked));
            }
        }

        protected virtual void Start()
        {
            if (_LevelUpButton != null)
            {
                _LevelUpButton.onClick.AddListener(OnLevelUpButtonClicked);
            }

            // Close buttons are wired here without a null check, unlike the info buttons in Awake.
            _CloseScreenButtons.ForEach(b => b.onClick.AddListener(OnCloseScreenButtonClicked));
        }

        protected override void OnDestroy()
        {
            // Removing a screen that was never added leaves the registry unchanged.
            _BuildingScreens.Remove(this);
            base.OnDestroy();
        }

        protected virtual void OnCloseScreenButtonClicked()
        {
            CloseScreen();
        }

        private void OnLevelUpButtonClicked()
        {
            MilitaryBaseUpgradeBuildingScreen.Get().OpenScreen(MilitaryBaseBuilding, BuildingDataBase);
        }

        private void OnBuildingInfoButtonClicked()
        {
            MilitaryBaseBuildingInfoScreen.Get().OpenScreen(MilitaryBaseBuilding, BuildingDataBase);
        }

        /// <summary>
        /// Any level change on the watched building rebuilds the whole GUI; the level arguments are
        /// not used.
        /// </summary>
        private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            RebuildGUI();
        }
    }
} // namespace Our.UI
