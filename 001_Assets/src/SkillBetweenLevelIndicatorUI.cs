/*
 * Shows the spacer between two neighbouring skill tree levels by setting two animator bools, each
 * telling whether the current level is below one of its two stored levels. Initialize stores the
 * levels and UpdateIndicator compares against them. The animator is registered by ID and bound to
 * the configuration in Awake.
 */
using System;
using UnityEngine;


namespace Our.UI
{
    public class SkillBetweenLevelIndicatorUI : AdditionalRequiredComponentsWithIDSource
    {
        private const string TAG = "SkillBetweenLevelIndicatorUI: ";

        [SerializeField]
        private AnimatorConfiguration _AnimatorConfiguration = new AnimatorConfiguration();

        private const string _AnimatorComponentID = "animator";
        private Animator Animator { get { return _ComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID); } }
        private int _BottomLevel;
        private int _TopLevel;
        private int _CurrentLevel;
        public void Initialize(int bottomLevel, int topLevel) {
            _BottomLevel = bottomLevel;
            _TopLevel = topLevel;
        }

        /// <summary>
        /// Example: with bottom level 5, top level 10 and current level 7, locked_bottom_level is
        /// false and locked_top_level is true. At level 10 or above, both are false.
        /// </summary>
        public void UpdateIndicator(int currentLevel)
        {
            _AnimatorConfiguration._LockedBottomLevel.SetValue(currentLevel < _BottomLevel);
            _AnimatorConfiguration._LockedTopLevel.SetValue(currentLevel < _TopLevel);
        }

        protected override void OnRegisterComponentsWithID()
        {
            _ComponentsWithID.RegisterComponent<Animator>(_AnimatorComponentID);
        }
        
        protected void Awake()
        {
            base.Awake();

            _AnimatorConfiguration.Initialize(Animator);
        }
        
        
        [Serializable]
        private class AnimatorConfiguration : GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _LockedBottomLevel = new GUIAnimatorBoolProperty("locked_bottom_level");
            public GUIAnimatorBoolProperty _LockedTopLevel = new GUIAnimatorBoolProperty("locked_top_level");
            protected override void RegisterProperties()
            {
                AddProperty(_LockedBottomLevel);
                AddProperty(_LockedTopLevel);
            }
        }
    }

}
