/*
 * Cover-specific skill tree panel. It supplies the selected cover handler as the skill tree
 * source. When a skill is previewed, it shows that skill's effect on the cover's properties
 * through the CoverPropertyChangeIndicatorUI on the same object. While the screen is open it also
 * redraws whenever the cover building's level changes.
 */
using Our.UI;
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(CoverPropertyChangeIndicatorUI))]
    public class CoverBuildingScreenSkillTreeUI : BuildingScreenSkillTreeUI
    {
        private const string TAG = "CoverBuildingScreenSkillTreeUI: ";
        
        
        [SerializeField]
        [DefaultCoverDataHandlerFromScreen(true)]
        private CoverDataHandlerBase _CoverDataHandler = null;
        
        private CoverPropertyChangeIndicatorUI _CoverPropertyChangeIndicatorUI = null;

        public CoverDataHandlerBase CoverDataHandler 
        {
            get { return _CoverDataHandler; }
        }
        
        
        /// <summary>
        /// Public entry point for refreshing the skill indicators after the selected cover changes.
        /// </summary>
        public void OnCurrentlySelectedCoverDataHandlerChanged()
        {
            UpdateIndicators();
        }

        protected override IGameDataWithSkillTree GetGameDataWithSkillTree()
        {
            return CoverDataHandler;
        }
        
        protected override void OnIndicateSkillDataChange(SkillDataHandlerBase skillDataBase)
        {
            // A null skill clears the deltas. Otherwise the cover's properties are recalculated
            // with the skill applied and compared against the current ones.
            if (skillDataBase == null)
                _CoverPropertyChangeIndicatorUI.ClearPropertyChange();

            else
                _CoverPropertyChangeIndicatorUI.ShowPropertyChange(CoverDataHandler, CoverDataHandler.CalculateCurrentPlayerCoverPropertiesWithSkill(skillDataBase as CoverSkillDataHandlerBase));
        }

        protected override void OnScreenOpening()
        {
            base.OnScreenOpening();
            
            // Subscribed on opening and removed on closing, so each open has a matching close.
            GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged += OnCoverFactoryBuildingLevelChanged;
        }
        
        protected override void OnScreenClosed()
        {
            base.OnScreenClosed();
            
            GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged -= OnCoverFactoryBuildingLevelChanged;
        }
        
        protected void Awake()
        {
            base.Awake();
            // RequireComponent guarantees this component is present, and it is cached here for
            // OnIndicateSkillDataChange.
            _CoverPropertyChangeIndicatorUI = this.GetComponent<CoverPropertyChangeIndicatorUI>();
        }
        
        private void OnCoverFactoryBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            UpdateGUI();
        }
    }
}
