using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    /// <summary>
    /// GUI data for an EmplacementDataHandler
    /// </summary>
    public class EmplacementGuiData : EmplacementGuiDataBase
    {
        #region Fields

        private const string TAG = "EmplacementGuiData: ";

        /// <summary>
        /// Animator component ID. Animator component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Animator), true)]
        protected string _AnimatorComponentID = "animator";

        /// <summary>
        /// Name label component ID. Text component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Text), true)]
        protected string _NameLabelComponentID = "name_label";

        /// <summary>
        /// Icon image component ID. Image component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Image), true)]
        protected string _IconImageComponentID = "icon_image";

        /// <summary>
        /// Level label component ID. Text component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Text), true)]
        protected string _LevelLabelComponentID = "level_label";

        /// <summary>
        /// Required workshop level label component ID. Text component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Text), true)]
        protected string _RequiredWorkshopLevelLabelComponentID = string.Empty;

        /// <summary>
        /// Timer indicator parent component ID. RectTransform component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(RectTransform), true)]
        protected string _TimerIndicatorParentComponentID = string.Empty;

        /// <summary>
        /// Animator controller.
        /// </summary>
        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();

        /// <summary>
        /// String for required workshop level.
        /// </summary>
        [SerializeField]
        private LocalisedString _RequiredWorkshopLevelString = new LocalisedString();

        /// <summary>
        /// Fetched without an empty-ID check, unlike the lists below. It is passed to the animator
        /// controller in Awake.
        /// </summary>
        private Animator _Animator;

        /// <summary>
        /// Name label components.
        /// </summary>
        private List<Text> _NameLabels = null;

        /// <summary>
        /// Icon image components.
        /// </summary>
        private List<Image> _IconImages = null;

        /// <summary>
        /// Level label components.
        /// </summary>
        private List<Text> _LevelLabels = null;

        /// <summary>
        /// Required workshop level label components.
        /// </summary>
        private List<Text> _RequiredWorkshopLevelLabels = null;

        /// <summary>
        /// Emplacement's parent, on which timer indicator will be instantiated.
        /// </summary>
        private RectTransform _TimerIndicatorParent = null;

        /// <summary>
        /// Manages timer indicators instantiated on UI.
        /// </summary>
        private TimerIndicatorUIManager _TimerIndicatorManager = null;

        #endregion

        #region Properties

        /// <summary>
        /// Getter for timer indicator manager.
        /// Sets _TimerIndicatorManager if it is null.
        /// </summary>
        private TimerIndicatorUIManager TimerIndicatorManager
        {
            // Resolved lazily from ParentScreen on first use. It is only reached when a timer
            // parent was resolved.
            get
            {
                if (_TimerIndicatorManager == null)
                {
                    _TimerIndicatorManager = ParentScreen.GetComponent<TimerIndicatorUIManager>();
                }

                return _TimerIndicatorManager;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the emplacement as selected, used to highlight it.
        /// </summary>
        /// <param name="selected"></param>
        public void SetSelected(bool selected)
        {
            // Only sets the is_selected animator flag. Selection state is not stored anywhere else
            // here.
            _AnimatorController._IsSelected.SetValue(selected);
        }

        /// <summary>
        /// An empty component ID leaves its list null. RebuildGUI checks each list before writing,
        /// so empty IDs turn those elements off.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);

            if (!string.IsNullOrEmpty(_NameLabelComponentID))
            {
                _NameLabels = NewComponentsWithID.GetRegisteredComponents<Text>(_NameLabelComponentID);
            }

            if (!string.IsNullOrEmpty(_IconImageComponentID))
            {
                _IconImages = NewComponentsWithID.GetRegisteredComponents<Image>(_IconImageComponentID);
            }

            if (!string.IsNullOrEmpty(_LevelLabelComponentID))
            {
                _LevelLabels = NewComponentsWithID.GetRegisteredComponents<Text>(_LevelLabelComponentID);
            }

            if (!string.IsNullOrEmpty(_RequiredWorkshopLevelLabelComponentID))
            {
                _RequiredWorkshopLevelLabels = NewComponentsWithID.GetRegisteredComponents<Text>(_RequiredWorkshopLevelLabelComponentID);
            }

            if (!string.IsNullOrEmpty(_TimerIndicatorParentComponentID))
            {
                _TimerIndicatorParent = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_TimerIndicatorParentComponentID);
            }
        }

        #endregion

        #region GuiDataComponentBase Implementation

        protected override void RebuildGUI()
        {
            // With null data nothing is rewritten, so labels and images keep whatever they last
            // showed.
            if (EmplacementDataHandler != null)
            {
                // Rebuild icons.
                if (!_IconImages.IsEmptyOrNull())
                {
                    // Every image registered under the ID gets the same sprite.
                    _IconImages.ForEach(image => image.sprite = EmplacementDataHandler.Icon);
                }

                // Rebuild names.
                if(_NameLabels != null) {
                    _NameLabels.ForEach(label => label.text = EmplacementDataHandler.EmplacementName);
                }

                // In edit mode only icons and names are refreshed. Level text, unlock level and
                // all animator flags are written only while playing.
                if (Application.isPlaying)
                {
                    // Rebuild level labels.
                    if (!_LevelLabels.IsEmptyOrNull())
                    {
                        _LevelLabels.ForEach(label => label.text = EmplacementDataHandler.CurrentLevel.ToString());
                    }

                    // Rebuild required workshop level labels.
                    if (!_RequiredWorkshopLevelLabels.IsEmptyOrNull())
                    {
                        // Computed once and shared by every required workshop level label.
                        int requiredWorkshopLevel = EmplacementDataHandler.GetUnlockLevel();
                        string labelText;

                        // An empty localised string shows the bare number. Otherwise the level is
                        // passed as the format argument.
                        if (_RequiredWorkshopLevelString.IsEmpty)
                        {
                            labelText = requiredWorkshopLevel.ToString();
                        }
                        else
                        {
                            labelText = _RequiredWorkshopLevelString.Format(requiredWorkshopLevel);
                        }

                        _RequiredWorkshopLevelLabels.ForEach(label => label.text = labelText);
                    }

                    // Check whether emplacement can be upgraded.
                    _AnimatorController._CanBeUpgraded.SetValue(EmplacementDataHandler.CanUpgrade());

                    // Check whether emplacement can be upgraded now.
                    _AnimatorController._CanBeUpgradedNow.SetValue(EmplacementDataHandler.CanUpgradeNow());

                    // Check whether emplacement is at max level.
                    _AnimatorController._IsAtMaxLevel.SetValue(EmplacementDataHandler.IsAtMaxLevel);

                    // Check whether emplacement can be instant finished upgrade.
                    _AnimatorController._CanInstantFinishUpgrade.SetValue(EmplacementDataHandler.CanInstantFinishUpgrade());

                    // Check whether emplacement is locked.
                    _AnimatorController._IsLocked.SetValue(EmplacementDataHandler.IsLocked());

                    // Check whether emplacement is turret.
                    _AnimatorController._IsTurret.SetValue(TurretDataHandler != null);

                    // Check whether emplacement is power generator.
                    _AnimatorController._IsPowerGenerator.SetValue(PowerGeneratorDataHandler != null);
                }
            }
        }

        #endregion

        #region ScreenComponentBase Implementation

        /// <summary>
        /// This class's components are resolved before base.Awake, so they are already set when it
        /// runs. The animator controller is initialized last, with the Animator resolved above.
        /// </summary>
        protected void Awake()
        {
            UpdateComponentsWithID();
            base.Awake();

            // Initialize animator controller.
            _AnimatorController.Initialize(_Animator);
        }

        #endregion

        #region EmplacementGuiDataBase Implementation

        /// <summary>
        /// The base subscribes first. The timer then starts only if an upgrade is already running
        /// when the panel becomes active.
        /// </summary>
        protected override void ActivateEmplacementGui()
        {
            base.ActivateEmplacementGui();
            StartUpgradeTimer();
        }

        /// <summary>
        /// Clears the upgrading flag and removes any timer, whether or not one was started.
        /// </summary>
        protected override void DeactivateEmplacementGui()
        {
            base.DeactivateEmplacementGui();
            StopUpgradeTimer();
        }

        /// <summary>
        /// Any level change stops the timer and clears is_upgrading. A new upgrade restarts it
        /// through OnEmplacementStartedUpgrading.
        /// </summary>
        protected override void OnEmplacementLevelChanged(int newLevel, int oldLevel)
        {
            base.OnEmplacementLevelChanged(newLevel, oldLevel);

            StopUpgradeTimer();
        }

        /// <summary>
        /// Fires for this emplacement only. StartUpgradeTimer checks IsUpgrading again before
        /// showing anything.
        /// </summary>
        protected override void OnEmplacementStartedUpgrading()
        {
            base.OnEmplacementStartedUpgrading();

            StartUpgradeTimer();
        }

        #endregion

        #region Upgrade timer

        /// <summary>
        /// Does nothing unless there is data and it is upgrading. Without a timer parent, only the
        /// animator flag is set.
        /// </summary>
        private void StartUpgradeTimer()
        {
            if (EmplacementDataHandler != null && EmplacementDataHandler.IsUpgrading())
            {
                _AnimatorController._IsUpgrading.SetValue(true);

                if (_TimerIndicatorParent != null)
                {
                    TimerIndicatorManager.PlayTimer(_TimerIndicatorParent, EmplacementDataHandler.UpgradeTimer);
                }
            }
        }

        /// <summary>
        /// Called unconditionally on deactivate and on level change, so it must tolerate having
        /// nothing to stop.
        /// </summary>
        private void StopUpgradeTimer()
        {
            _AnimatorController._IsUpgrading.SetValue(false);

            if (_TimerIndicatorParent != null)
            {
                TimerIndicatorManager.StopTimer(_TimerIndicatorParent);
            }
        }

        #endregion

        #region AnimatorController class methods

        /// <summary>
        /// Animator controller.
        /// </summary>
        [Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
        {
            #region Fields

            // Animator properties.

            public GUIAnimatorBoolProperty _IsLocked = new GUIAnimatorBoolProperty("is_locked");

            public GUIAnimatorBoolProperty _IsSelected = new GUIAnimatorBoolProperty("is_selected");

            public GUIAnimatorIntProperty _Level = new GUIAnimatorIntProperty("level");

            public GUIAnimatorBoolProperty _CanBeUpgraded = new GUIAnimatorBoolProperty("can_be_upgraded");

            public GUIAnimatorBoolProperty _CanBeUpgradedNow = new GUIAnimatorBoolProperty("can_be_upgraded_now");

            public GUIAnimatorBoolProperty _IsUpgrading = new GUIAnimatorBoolProperty(string.Empty);

            public GUIAnimatorBoolProperty _IsAtMaxLevel = new GUIAnimatorBoolProperty(string.Empty);

            public GUIAnimatorBoolProperty _CanInstantFinishUpgrade = new GUIAnimatorBoolProperty("can_instant_finish_upgrade");

            public GUIAnimatorBoolProperty _IsTurret = new GUIAnimatorBoolProperty("is_turret");

            public GUIAnimatorBoolProperty _IsPowerGenerator = new GUIAnimatorBoolProperty("is_power_generator");

            #endregion

            /// <summary>
            /// A property left out of this list is not registered with the controller.
            /// </summary>
            protected override void RegisterProperties()
            {
                AddProperty(_IsLocked);
                AddProperty(_IsSelected);
                AddProperty(_Level);
                AddProperty(_CanBeUpgraded);
                AddProperty(_CanBeUpgradedNow);
                AddProperty(_IsUpgrading);
                AddProperty(_IsAtMaxLevel);
                AddProperty(_CanInstantFinishUpgrade);
                AddProperty(_IsTurret);
                AddProperty(_IsPowerGenerator);
            }
        }

        #endregion
    }
}
