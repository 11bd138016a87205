/*
 * Drives a single specialization button on a building screen: clicking it selects the button in
 * the skill selection and opens an info popup for the soldier's special ability. While that button
 * is the selected object, the skill panel shows the ability's header and description with no price
 * and the already-upgraded state. The property change indicator then compares the soldier's
 * current properties with newly calculated ones. The panel is rebuilt when the selection changes,
 * when the screen becomes visible, and when the building level changes; level changes count only
 * while the screen is visible.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(BuildingScreenSkillSelection))]
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    [RequireComponent(typeof(BaseUnityUIScreen))]
    [RequireComponent(typeof(SoldierPropertyChangeIndicatorUI))]
    public class SoldierSpecializationUI : ScreenComponentBase
    {
        private const string TAG = "SoldierSpecializationUI: ";

        #region Screen components

        private BuildingScreenSoldierSpecializationButton _Button;

        #endregion

        #region Component references

        [SerializeField]
        [DefaultSoldierDataHandlerFromScreen(true)]
        private SoldierDataHandlerBase _SoldierData;

        private BuildingScreenSkillSelection _BuildingScreenSkillSelection;
        private SoldierPropertyChangeIndicatorUI _SoldierPropertyChangeIndicatorUI;

        #endregion

        #region Data

        [SerializeField]
        [RequiredComponentID(typeof(BuildingScreenSoldierSpecializationButton), true)]
        protected string _SpecializationButtonComponentID = "specialization_a_button";

        #endregion

        #region Unity UI screen logic methods

        private void UpdateComponentsWithID()
        {
            _Button = NewComponentsWithID.GetRegisteredComponent<BuildingScreenSoldierSpecializationButton>(_SpecializationButtonComponentID);
        }

        // MONO. 

        protected void Awake()
        {
            UpdateComponentsWithID();
            // The button must be resolved by ID before its click event can be subscribed, so the
            // lookup comes first.
            _Button._OnClicked += OnSpecializationButtonClickedDelegate;
            
            base.Awake();

            var baseUnityUIScreen = GetComponent<BaseUnityUIScreen>();
            baseUnityUIScreen._OnScreenOpening += OnScreenOpening;
            baseUnityUIScreen._OnScreenClosed += OnScreenClosed;

            _BuildingScreenSkillSelection = GetComponent<BuildingScreenSkillSelection>();
            _SoldierPropertyChangeIndicatorUI = GetComponent<SoldierPropertyChangeIndicatorUI>();
            _BuildingScreenSkillSelection._OnSelectionChanged += OnSelectedGameObjectChanged;
        }

        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();

            // Subscribing here and unsubscribing when the screen becomes invisible limits
            // level-change rebuilds to the visible period and keeps handlers from stacking across
            // repeated opens.
            _SoldierData.BuildingDataHandler._OnBuildingLevelChanged += OnBuildingLevelChanged;

            RebuildGUI();
            UpdateSpecializationButtonAnimatorStates();
        }

        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();

            _SoldierData.BuildingDataHandler._OnBuildingLevelChanged -= OnBuildingLevelChanged;
        }

        protected bool IsSpecializationSelected()
        {
            // This is a reference comparison against the button cast to ISelectableUI; it is false
            // when anything else, or nothing, is selected.
            return _BuildingScreenSkillSelection.SelectedObject == (ISelectableUI)_Button;
        }

        protected void RebuildGUI()
        {
            // When something other than the specialization button is selected, this method changes
            // nothing.
            if (IsSpecializationSelected() == true)
            {
                var header = (string)_SoldierData._SpecialAbilityGuiData._Header;
                var description = (string)_SoldierData._SpecialAbilityGuiData._Description;
                var skillPriceLabel = string.Empty;
                var upgradeState = BuildingScreenSkillSelection.UpgradeState.AlreadyUpgraded;
                // The specialization is shown as already upgraded, with an empty cost and an empty
                // price label.
                _BuildingScreenSkillSelection.UpdateConfiguration(header, description, new SoftCurrency(), upgradeState, null, skillPriceLabel);
                // Compares the soldier's current properties with a fresh
                // CalculateSoldierProperties result, so the labels show only where the two differ.
                _SoldierPropertyChangeIndicatorUI.ShowPropertyChange(_SoldierData, _SoldierData.CalculateSoldierProperties());
            }
        }

        protected void UpdateSpecializationButtonAnimatorStates()
        {
            _Button.SetUpgradeActive(true /* Always display special ability as active */);
        }

        // HANDLERS.

        private void OnSpecializationButtonClickedDelegate(BuildingScreenSelectableUpgradeButtonBase specializationButton)
        {
            _BuildingScreenSkillSelection.Select(specializationButton);

            // The popup is anchored to the clicked button's RectTransform; the cast relies on the
            // button being a Component.
            InfoPopupManager.Get().OpenInfoPopupScreen(_SoldierData._SpecialAbilityGuiData, (specializationButton as Component).transform.GetRectTransform());
        }

        private void OnSelectedGameObjectChanged(ISelectableUI selectedObject)
        {
            RebuildGUI();
        }

        private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            RebuildGUI();
        }
        
        #endregion
    }
}
