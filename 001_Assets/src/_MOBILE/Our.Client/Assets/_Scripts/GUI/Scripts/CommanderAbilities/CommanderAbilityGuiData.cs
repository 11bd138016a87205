/*
 * Shows one commander ability in the GUI and keeps its upgrade timer in step with the ability's
 * state. Awake binds optional Text, Image, Animator and RectTransform components by ID and
 * prepares the animator wrapper. RebuildGUI copies the icon, profile image and name from the data
 * handler in any mode, but sets the level, unlock level and animator flags only in Play Mode. The
 * base class's activate, deactivate, level-changed and started-upgrading hooks start or stop the
 * timer, which plays under the timer parent through the parent screen's TimerIndicatorUIManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class CommanderAbilityGuiData : CommanderAbilityGuiDataBase, ISelectableUI
    {
        private const string TAG = "CommanderAbilityGuiData: ";

        #region Inspector variables (private) -------------------------------------------

        // Animators
        [SerializeField] [RequiredComponentID(typeof(Animator), ComponentIDAttribute.Options.OptionOptional)]
        protected string _AnimatorComponentID = "animator";
        /// <summary>
        /// Stays null when the ID is empty or nothing matches. Every animator use below checks this
        /// field first, because _AnimatorController is initialized only when the field is set.
        /// </summary>
        private       Animator _Animator;

        // Name labels
        [SerializeField] [RequiredComponentID(typeof(UnityEngine.UI.Text), ComponentIDAttribute.Options.OptionOptional)]
        protected string _NameLabelComponentID = "name_label";

        /// <summary>
        /// A list lets one ID drive several labels or images, and each one receives the same value
        /// during RebuildGUI.
        /// </summary>
        private List<Text> _NameLabels;

        // Icon images
        [RequiredComponentID(typeof(UnityEngine.UI.Image), ComponentIDAttribute.Options.OptionOptional)]
        [SerializeField]
        protected string _IconImageComponentID = "icon_image";

        private Image _IconImage;

        // Profile image
        [SerializeField] [RequiredComponentID(typeof(UnityEngine.UI.Image), ComponentIDAttribute.Options.OptionOptional)]
        protected string _ProfileImageComponentID = string.Empty;

        private List<Image> _ProfileImages;

        // The level of the ability
        [SerializeField] [RequiredComponentID(typeof(UnityEngine.UI.Text), ComponentIDAttribute.Options.OptionOptional)]
        protected string _LevelLabelComponentID = "level_label";

        private Text _LevelLabel;

        // Upgrade timer
        [RequiredComponentID(typeof(RectTransform), ComponentIDAttribute.Options.OptionOptional)]
        [SerializeField]
        protected string _TimerIndicatorParentComponentID = string.Empty;

        private RectTransform _TimerIndicatorParent;

        // Required arsenal level for this ability to open up.
        [SerializeField] [RequiredComponentID(typeof(UnityEngine.UI.Text), ComponentIDAttribute.Options.OptionOptional)]
        protected string _RequiredArsenalLevelTextComponentID      = string.Empty;
        private   List<Text>          _RequiredArsenalLevelTexts;

        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();

        private TimerIndicatorUIManager _TimerIndicatorManager;

        #endregion


        #region Public Interface

        #region ISelectableUI Members

        /// <summary>
        /// An explicit interface implementation, so it can be read or assigned only through an
        /// ISelectableUI reference.
        /// </summary>
        OnSetSelectedUIDelegate ISelectableUI.OnSetSelectedUI { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// Each lookup runs only when its ID is non-empty, so an inspector field left blank leaves
        /// the matching reference null and RebuildGUI skips that part. The profile image, timer
        /// parent and arsenal level IDs are empty by default, so these parts stay off unless set in
        /// the inspector.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            if (!_AnimatorComponentID.IsEmptyOrNull())
            {
                _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            }

            if (!_NameLabelComponentID.IsEmptyOrNull())
            {
                _NameLabels = NewComponentsWithID.GetRegisteredComponents<Text>(_NameLabelComponentID);
            }

            if (!_IconImageComponentID.IsEmptyOrNull())
            {
                _IconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_IconImageComponentID);
            }

            if (!_ProfileImageComponentID.IsEmptyOrNull())
            {
                _ProfileImages = NewComponentsWithID.GetRegisteredComponents<Image>(_ProfileImageComponentID);
            }

            if (!_LevelLabelComponentID.IsEmptyOrNull())
            {
                _LevelLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_LevelLabelComponentID);
            }

            if (!_TimerIndicatorParentComponentID.IsEmptyOrNull())
            {
                _TimerIndicatorParent = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_TimerIndicatorParentComponentID);
            }

            if (!_RequiredArsenalLevelTextComponentID.IsEmptyOrNull())
            {
                _RequiredArsenalLevelTexts = NewComponentsWithID.GetRegisteredComponents<Text>(_RequiredArsenalLevelTextComponentID);
            }
        }

        /// <summary>
        /// Found lazily on the parent screen and cached. If the screen has no such component, the
        /// lookup returns null and is tried again on the next access.
        /// </summary>
        private TimerIndicatorUIManager TimerIndicatorManager
        {
            get
            {
                if (_TimerIndicatorManager == null)
                {
                    _TimerIndicatorManager = ParentScreen.GetComponent<TimerIndicatorUIManager>();
                }

                return _TimerIndicatorManager;
            }
        }

        public void SetSelected(bool selected)
        {
            if (_Animator != null)
            {
                // Has no effect when no animator was bound, because the controller was never
                // initialized in that case.
                _AnimatorController._IsSelected.SetValue(selected);
            }
        }

        protected override void RebuildGUI()
        {
            if (this.CommanderAbilityDataHandler != null)
            {
                if (_IconImage != null)
                {
                    _IconImage.sprite = CommanderAbilityDataHandler.AbilityIcon;
                }

                // IsEmptyOrNull covers both a list that was never bound and one whose lookup found
                // no matches.
                if (_ProfileImages.IsEmptyOrNull() == false)
                {
                    _ProfileImages.ForEach(i => i.sprite = CommanderAbilityDataHandler.AbilityProfileImage);
                }

                if (_NameLabels != null)
                {
                    _NameLabels.ForEach(l => l.text = CommanderAbilityDataHandler.AbilityName);
                }

                if (Application.isPlaying)
                {
                    // NOTE: Use the next stuff only during Play Mode, the Ability data is not valid in Edit Mode.

                    if (_LevelLabel!= null)
                    { 
                         _LevelLabel.text = CommanderAbilityDataHandler.CurrentLevel.ToString();
                    }

                    if (_Animator != null)
                    {
                        // These five flags are recomputed on every rebuild, so the animator shows
                        // the handler's state as of the last RebuildGUI call rather than tracking
                        // it continuously.
                        _AnimatorController._CanBeUpgraded.SetValue(CommanderAbilityDataHandler.CanUpgrade());
                        _AnimatorController._CanBeUpgradedNow.SetValue(CommanderAbilityDataHandler.CanUpgradeNow());
                        _AnimatorController._IsAtMaxLevel.SetValue(CommanderAbilityDataHandler.IsAtMaxLevel);
                        _AnimatorController._CanInstantFinishUpgrade.SetValue(CommanderAbilityDataHandler.CanInstantFinishUpgrade());
                        _AnimatorController._IsLocked.SetValue(CommanderAbilityDataHandler.IsLocked());
                    }

                    if (_RequiredArsenalLevelTexts.IsEmptyOrNull() == false)
                    {
                        // Every bound text receives the same unlock level value.
                        _RequiredArsenalLevelTexts.ForEach(t => t.text = CommanderAbilityDataHandler.GetUnlockLevel().ToString());
                    }
                }
            }
        }


        #region Class Functions

        protected void Awake()
        {
            // Components are bound first so _Animator is known when the controller is initialized
            // below. Subclasses with their own Awake reach this one through base.Awake after
            // binding their own components.
            UpdateComponentsWithID();
            base.Awake();
            if (_Animator != null)
            {
                _AnimatorController.Initialize(_Animator);
            }
        }

        protected override void ActivateCommanderAbilityGui()
        {
            base.ActivateCommanderAbilityGui();
            // The base activation first calls the overridden DeactivateCommanderAbilityGui, which
            // stops the timer here, so any running timer is stopped before it is started again.
            StartUpgradeTimer();
        }

        protected override void DeactivateCommanderAbilityGui()
        {
            base.DeactivateCommanderAbilityGui();
            StopUpgradeTimer();
        }

        protected override void OnAbilityLevelChanged(int newLevel, int oldLevel)
        {
            base.OnAbilityLevelChanged(newLevel, oldLevel);
          
            // A level change clears the upgrading flag and the timer without checking IsUpgrading.
            StopUpgradeTimer();
        }

        protected override void OnAbilityStartedUpgrading()
        {
            base.OnAbilityStartedUpgrading();
            StartUpgradeTimer();
        }

        /// <summary>
        /// Acts only when the handler reports IsUpgrading, so calling it for an idle ability
        /// changes nothing.
        /// </summary>
        private void StartUpgradeTimer()
        {
            // Start the upgrade preview (animations, timer animation, etc.)
            if (CommanderAbilityDataHandler != null)
            { 
                if (CommanderAbilityDataHandler.IsUpgrading())
                {
                    if (_Animator != null)
                    {
                        _AnimatorController._IsUpgrading.SetValue(true);
                    }

                    if (_TimerIndicatorParent != null)
                    {
                        TimerIndicatorManager.PlayTimer(_TimerIndicatorParent, CommanderAbilityDataHandler.UpgradeTimer);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike StartUpgradeTimer, it does not read the data handler, so it works when no data is
        /// set, for example during deactivation.
        /// </summary>
        private void StopUpgradeTimer()
        {
            // Stop the upgrade preview (animations, timer animation, etc.)
            if (_Animator != null)
            {
                _AnimatorController._IsUpgrading.SetValue(false);
            }

            if (_TimerIndicatorParent != null)
            {
                TimerIndicatorManager.StopTimer(_TimerIndicatorParent);
            }
        }

		#endregion


        /// <summary>
        /// Because the class is Serializable, Unity stores this instance and its property fields
        /// with the component. RegisterProperties adds each of the eight fields to the base
        /// controller.
        /// </summary>
        [Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
        {
			public GUIAnimatorBoolProperty  _IsLocked          = new GUIAnimatorBoolProperty("is_locked");
			public GUIAnimatorBoolProperty  _IsSelected        = new GUIAnimatorBoolProperty("is_selected");
			public GUIAnimatorIntProperty   _Level             = new GUIAnimatorIntProperty ("level");
			public GUIAnimatorBoolProperty  _CanBeUpgraded     = new GUIAnimatorBoolProperty("can_be_upgraded");
			public GUIAnimatorBoolProperty  _CanBeUpgradedNow  = new GUIAnimatorBoolProperty("can_be_upgraded_now");
            public GUIAnimatorBoolProperty  _IsUpgrading       = new GUIAnimatorBoolProperty(string.Empty);
            public GUIAnimatorBoolProperty  _IsAtMaxLevel      = new GUIAnimatorBoolProperty(string.Empty);
            public GUIAnimatorBoolProperty    _CanInstantFinishUpgrade = new GUIAnimatorBoolProperty("can_instant_finish_upgrade");
            // ----------------------------------------------------------------
            protected override void RegisterProperties()
            {
                AddProperty(_IsLocked         );
                AddProperty(_IsSelected       );
                AddProperty(_Level            );
                AddProperty(_CanBeUpgraded    );
                AddProperty(_CanBeUpgradedNow );
                AddProperty(_IsUpgrading      );
                AddProperty(_IsAtMaxLevel     );
                AddProperty(_CanInstantFinishUpgrade );
            }
        }
    }
}
