/*
 * Level-up reward screen that opens whenever the player has an unclaimed level reward and nothing
 * else blocks it. Start subscribes to five events: level change, currency animation closed,
 * restrictive-screen state, base mode and fade closed. Each one calls
 * CheckPendingPlayerLevelRewards, which opens the screen when allowed. Opening fills the labels
 * from the pending reward. The Next button only fires the animator trigger, and the animator then
 * calls back through the proxy to grant the currency and close. Closing checks again, so several
 * pending levels show one after another.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Quanolix.Utility;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class LevelUpRewardScreen : BaseUnityUIScreen, IRestrictiveScreen
    {
        /// <summary>
        /// Wraps the screen's Animator. The single trigger property is named StartAnimation and is
        /// registered so Initialize can bind it.
        /// </summary>
        [System.Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorTriggerProperty _Animate = new GUIAnimatorTriggerProperty("StartAnimation");

            protected override void RegisterProperties()
            {
                AddProperty(_Animate);
            }
        }

        private const string TAG = "LevelUpRewardScreen: ";

        //Animator Component ID
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Animator), true)]
        string _AnimatorComponentID = "animator";

        //Next Button ID
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button), true)]
        string _NextButtonComponentID = "next_button";

        //Hc Icon Explode Center Point Component ID
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Transform), true)]
        string _HcIconExplodeCenterPointComponentID = "hc_icon_explode_center_point";

        //Level Label Text
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(UnityEngine.UI.Text), true)]
        string _PreviousLevelLabelComponentID = "previous_level_label";

        [SerializeField]
        [RequiredComponentIDAttribute(typeof(UnityEngine.UI.Text), true)]
        string _LevelLabelComponentID = "level_label";

        //Level Up Reward Text
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(UnityEngine.UI.Text), true)]
        string _HcRewardLabelComponentID = "hc_reward_label";

        //Building Name Label Text
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(UnityEngine.UI.Text), true)]
        string _UnlockedBuildingLabelComponentID = "unlocked_building_label";

        //Building Indicator
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Transform), true)]
        string _UnlockedBuildingIndicatorComponentID = "unlocked_building_indicator";

        [SerializeField]
        string _LevelupSoundID = "snd_levelup_01";

        [SerializeField]
        AnimatorController _AnimatorController = new AnimatorController();

        private Animator _Animator;
        private UnityEngine.UI.Button _NextButton;
        private Transform _HcIconExplodeCenterPoint;
        private List<UnityEngine.UI.Text> _PreviousLevelLabel;
        private List<UnityEngine.UI.Text> _LevelLabel;
        private UnityEngine.UI.Text _HcRewardLabel;
        private UnityEngine.UI.Text _UnlockedBuildingLabel;
        private List<Transform> _UnlockedBuildingIndicator;
        private NewRequiredComponentsWithID _NewComponentsWithID;

        //NewComponentsWithID
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            // Created lazily, and added to the object if it is absent.
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        // Utilities
        private void UpdateComponentsWithID()
        {
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            _NextButton = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Button>(_NextButtonComponentID);
            _HcIconExplodeCenterPoint = NewComponentsWithID.GetRegisteredComponent<Transform>(_HcIconExplodeCenterPointComponentID);
            // Both level labels and the building indicators are fetched as lists, so every
            // component registered under those IDs is updated together.
            _PreviousLevelLabel = NewComponentsWithID.GetRegisteredComponents<UnityEngine.UI.Text>(_PreviousLevelLabelComponentID);
            _LevelLabel = NewComponentsWithID.GetRegisteredComponents<UnityEngine.UI.Text>(_LevelLabelComponentID);
            _HcRewardLabel = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(_HcRewardLabelComponentID);
            _UnlockedBuildingLabel = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(_UnlockedBuildingLabelComponentID);
            _UnlockedBuildingIndicator = NewComponentsWithID.GetRegisteredComponents<Transform>(_UnlockedBuildingIndicatorComponentID);
        }

        #region Animator Callbacks
        /// <summary>
        /// For Animator
        /// </summary>
        public void Animator_BeginExplodeAnimation()
        {
            var playerData = GameData.Get().PlayerDataHandler;
            // The amount is read before the reward is granted, so the animation uses the value
            // this screen displayed.
            int gainedHcAmount = playerData.GetPendingRewardForLevel()._HardCurrency;
            playerData.GivePendingRewardForLevel();
            GainedCurrencyAnimScreen.Get().AnimateHardCurrency(gainedHcAmount, _HcIconExplodeCenterPoint);
            // Closing runs OnClosed, which rechecks for rewards. If the currency animation screen
            // is open or opening at that point, the check does not open, and it waits for that
            // screen's close event.
            CloseScreen();
        }

        /// <summary>
        /// For Animator
        /// </summary>
        public void Animator_OpenTechTree()
        {
            // Skips the call if the tech tree is already open or opening.
            if (!TechTreeScreen.Get().IsOpenedOrOpening)
            {
                TechTreeScreen.Get().OpenScreen();
            }
        }
        #endregion

        #region Unity Callbacks
        protected override void Awake()
        {
            // Components must be resolved before the controller is bound to _Animator and before
            // the Next button listener is added after base.Awake.
            UpdateComponentsWithID();
            _AnimatorController.Initialize(_Animator);
            base.Awake();
            _NextButton.onClick.AddListener(OnNextButtonClicked);
        }

        protected void Start()
        {
            GameData.Get().PlayerDataHandler._OnLevelChanged += OnPlayerLevelChanged;

            GainedCurrencyAnimScreen.Get()._OnScreenClosed += OnGainedCurrencyScreenClosed;

            RestrictiveScreensWatcher.Get()._OnStateChanged += OnRestrictiveScreensWatcherStateChanged;
            MilitaryBaseController.Get().OnBaseModeChanged += OnMilitaryBaseModeChanged;
            FadeScreen.Get()._OnScreenClosed += OnFadeScreenClosed;


            // One check at startup covers a reward that was already pending before any event
            // fires.
            CheckPendingPlayerLevelRewards();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            GameData.Get().PlayerDataHandler._OnLevelChanged -= OnPlayerLevelChanged;
            GainedCurrencyAnimScreen.Get()._OnScreenClosed -= OnGainedCurrencyScreenClosed;
            RestrictiveScreensWatcher.Get()._OnStateChanged -= OnRestrictiveScreensWatcherStateChanged;
            MilitaryBaseController.Get().OnBaseModeChanged -= OnMilitaryBaseModeChanged;
            FadeScreen.Get()._OnScreenClosed -= OnFadeScreenClosed;
        }
        #endregion

        #region BaseUnityUIScreen
        protected override void OnBeginOpening()
        {
            // Labels are filled before the screen shows, from the reward that is still pending.
            RebuildGUI();

            TCSoundManager.Get().Play(_LevelupSoundID);
            InfoPopupManager.Get().CloseAllInfoPopups();
            TechTreeScreen.Get().UpdateLevelGraphic();
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            // Lets the next pending level reward open straight after this one closes, if nothing
            // is blocking.
            CheckPendingPlayerLevelRewards();
        }
        #endregion

        #region Internal
        protected void RebuildGUI()
        {
            int hcRewardValue = GameData.Get().PlayerDataHandler.GetPendingRewardForLevel()._HardCurrency;

            var buildingDataHandler = GameData.Get().PlayerDataHandler.FindPendingUnlockedBuildingRewardForLevel();
            bool isBuildingUnlocked = buildingDataHandler != null;

            // The shown level is one past the last rewarded level. With LastReceivedRewardsLevel
            // at 4, the labels read 5 and the previous-level labels read 4.
            int unlockedLevel = GameData.Get().PlayerDataHandler.LastReceivedRewardsLevel + 1;

            string unlockedLevelText = unlockedLevel.ToString();
            _LevelLabel.ForEach((UnityEngine.UI.Text l)  => { l.text = unlockedLevelText; });

            string previousLevelText = (unlockedLevel  - 1).ToString();
            _PreviousLevelLabel.ForEach((UnityEngine.UI.Text l) => { l.text = previousLevelText; });

            _HcRewardLabel.text = hcRewardValue.ToString();

            // Indicators follow whether a building is unlocked at this level. The building label
            // is only rewritten when one is, and otherwise keeps its last text.
            _UnlockedBuildingIndicator.ForEach((Transform i) => { i.gameObject.SetActive(isBuildingUnlocked); });
            if(buildingDataHandler != null)
            {
                _UnlockedBuildingLabel.text = Localisation.Get().GetString("LEVEL_UP_REWARD_UNLOCKED_BUILDING", buildingDataHandler.BuildingName);
            }
        }

        protected void CheckPendingPlayerLevelRewards()
        {
            // Any one of these six conditions holds the screen back until a later event reruns
            // this check.
            bool pendingRestrictions = 
                GainedCurrencyAnimScreen.Get().IsOpenedOrOpening || 
                RestrictiveScreensWatcher.Get().IsRestrictiveScreenOpened || 
                MilitaryBaseController.Get().BaseMode != MilitaryBaseController.MilitaryBaseMode.MilitaryBase ||
                FadeScreen.IsFading ||
                App.IsShuttingDown ||
                TutorialFlowController.TutorialRunning;

            // Opens only if the screen is not already open or opening, a level reward is pending
            // and nothing blocks it.
            if (!IsOpenedOrOpening && GameData.Get().PlayerDataHandler.IsPendingRewardForLevel() && !pendingRestrictions)
            {
                OpenScreen();
            }
        }

        // Event Handlers
        private void OnPlayerLevelChanged(int newLevel, int oldLevel)
        {
            CheckPendingPlayerLevelRewards();
        }

        private void OnGainedCurrencyScreenClosed()
        {
            CheckPendingPlayerLevelRewards();
        }
        private void OnRestrictiveScreensWatcherStateChanged(bool isRestrictiveScreenOpened)
        {
            CheckPendingPlayerLevelRewards();
        }
        private void OnMilitaryBaseModeChanged(MilitaryBaseController.MilitaryBaseMode newMode)
        {
            CheckPendingPlayerLevelRewards();
        }

        private void OnFadeScreenClosed()
        {
            CheckPendingPlayerLevelRewards();
        }

        private void OnNextButtonClicked()
        {
            // The click only starts the animation. Granting the reward and closing happen when the
            // animator calls Animator_BeginExplodeAnimation.
            _AnimatorController._Animate.SetTrigger();
        }
        #endregion
    }
}
