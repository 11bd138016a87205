/*
 * Shows one skill tree level row: a level label, a lock animator and two skill buttons, all found
 * through registered component IDs. Initialize binds the row to one level's data and forwards
 * clicks from either button through _OnSkillButtonClicked. UpdateIndicator refreshes both buttons
 * and the row's lock state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;


namespace Our.UI
{
    public class SkillLevelDataIndicatorUI : AdditionalRequiredComponentsWithIDSource
    {
        private const string TAG = "SkillLevelDataIndicatorUI: ";

        [SerializeField]
        private LevelIndicatorAnimatorConfiguration _LevelIndicatorAnimatorConfiguration = new LevelIndicatorAnimatorConfiguration();

        private const string _LevelIndicatorLabelComponentID = "level_indicator_label";
        private const string _LevelIndicatorAnimatorComponentID = "level_indicator_animator";
        private const string _SkillAButtonComponentID = "skill_a_button";
        private const string _SkillBButtonComponentID = "skill_b_button";
        /// <summary>
        /// Each of these properties looks its component up by ID again on every access instead of
        /// caching it.
        /// </summary>
        private Text LevelIndicatorLabel { get { return _ComponentsWithID.GetRegisteredComponent<Text>(_LevelIndicatorLabelComponentID); } }
        private Animator LevelIndicatorAnimator { get { return _ComponentsWithID.GetRegisteredComponent<Animator>(_LevelIndicatorAnimatorComponentID); } }
        public BuildingScreenSkillButton SkillAButton { get { return _ComponentsWithID.GetRegisteredComponent<BuildingScreenSkillButton>(_SkillAButtonComponentID); } }
        public BuildingScreenSkillButton SkillBButton { get { return _ComponentsWithID.GetRegisteredComponent<BuildingScreenSkillButton>(_SkillBButtonComponentID); } }

        /// <summary>
        /// Set by the owning tree screen; it is invoked with whichever button was clicked and
        /// skipped when nothing is subscribed.
        /// </summary>
        public BuildingScreenSelectableUpgradeButtonBase.OnClickedDelegate _OnSkillButtonClicked;
        private SkillTree.LevelData _LevelData;
        
        /// <summary>
        /// Outside play mode, the ID references are refreshed first so the label and buttons can be
        /// reached in the editor; click handlers are attached only in play mode. Both buttons are
        /// initialized with the level's skills, even when _SkillB is null.
        /// </summary>
        public void Initialize(SkillTree.LevelData levelData, TimerIndicatorUIManager timerIndicatorManager)
        {
            if (!Application.isPlaying)
            {
                UpdateComponentsWithIDReference();
            }
            
            _LevelData = levelData;
            LevelIndicatorLabel.text = levelData.Level.ToString();

            SkillAButton.Initialize(levelData._SkillA, timerIndicatorManager);
            SkillBButton.Initialize(levelData._SkillB, timerIndicatorManager);
            
            if (Application.isPlaying)
            {
                SkillAButton._OnClicked += OnSkillButtonClicked;
                SkillBButton._OnClicked += OnSkillButtonClicked;
            }
        }

        public void UpdateIndicator()
        {        
            SkillAButton.UpdateState();
            SkillBButton.UpdateState();

            // _SkillA is read without a null check, while _SkillB may be missing. The row is
            // locked if either present skill is locked, so a locked _SkillB locks the row even
            // when _SkillA is unlocked.
            bool isLocked = _LevelData._SkillA.IsLocked() || (_LevelData._SkillB != null && _LevelData._SkillB.IsLocked());
            _LevelIndicatorAnimatorConfiguration._IsLocked.SetValue(isLocked);
        }

        protected override void OnRegisterComponentsWithID()
        {
            _ComponentsWithID.RegisterComponent<Text>(_LevelIndicatorLabelComponentID);
            _ComponentsWithID.RegisterComponent<Animator>(_LevelIndicatorAnimatorComponentID);
            _ComponentsWithID.RegisterComponent<BuildingScreenSkillButton>(_SkillAButtonComponentID);
            _ComponentsWithID.RegisterComponent<BuildingScreenSkillButton>(_SkillBButtonComponentID);
        }

        protected void Awake()
        {
            base.Awake();

            _LevelIndicatorAnimatorConfiguration.Initialize(LevelIndicatorAnimator);
        }

        /// <summary>
        /// Relays a click from either skill button to the row's single subscriber, passing along
        /// the button that was clicked.
        /// </summary>
        private void OnSkillButtonClicked(BuildingScreenSelectableUpgradeButtonBase skillButton)
        {
            if(_OnSkillButtonClicked != null)
            {
                _OnSkillButtonClicked(skillButton);
            }
        }

        [Serializable]
        private class LevelIndicatorAnimatorConfiguration : GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _IsLocked = new GUIAnimatorBoolProperty("locked");
            protected override void RegisterProperties()
            {
                AddProperty(_IsLocked);
            }
        }
    }
}
