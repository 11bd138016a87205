/*
 * Extends the ability display with an upgrade button, a cost display, a duration label, two
 * indicator parents and a nested CommanderAbilityGuiData used as a preview. When the data changes,
 * the preview receives the same handler and is marked selected. Each Play Mode rebuild uses the
 * handler's upgrade checks to set the button state, the cost shown and the active indicator.
 * Clicking the button either starts an upgrade or instantly finishes the running one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class CommanderAbilityGuiDataExtendedWithUpgradeButton : CommanderAbilityGuiDataExtended
    {
        private const string TAG = "CommanderAbilityGuiDataExtendedWithUpgradeButton: ";

        #region Inspector variables (private) -------------------------------------------

        // Buttons
        [SerializeField] [RequiredComponentID(typeof(UnityEngine.UI.Button), ComponentIDAttribute.Options.OptionOptional)]
        protected string _UpgradeButtonComponentID = "upgrade_button";

        [RequiredComponentID(typeof(CommanderAbilityGuiData), ComponentIDAttribute.Options.OptionOptional)]
        [SerializeField]
        protected string _UpgradeCommanderAbilityGuiDataComponentID = "upgrade_commander_ability_gui_data";

        // Upgrade cost
        [SerializeField] [RequiredComponentID(typeof(CurrencyValuesGUI), ComponentIDAttribute.Options.OptionOptional)]
        protected string _UpgradeCostCurrencyGuiComponentID = "upgrade_cost_currency_gui";

        // Duration text
        [RequiredComponentID(typeof(UnityEngine.UI.Text), ComponentIDAttribute.Options.OptionOptional)]
        [SerializeField]
        protected string _UpgradeDurationTextComponentID = "upgrade_duration_text";

        // Duration indicator parent
        [SerializeField] [RequiredComponentID(typeof(Transform), ComponentIDAttribute.Options.OptionOptional)]
        protected string _UpgradeDurationIndicatorParentComponentID = "upgrade_duration_indicator_parent";


        // In progress parent.
        [RequiredComponentID(typeof(Transform), ComponentIDAttribute.Options.OptionOptional)]
        [SerializeField]
        protected string _UpgradeInProgressIndicatorParentComponentID = "upgrade_in_progress_indicator_parent";


        #region Internal use only

        private Button _UpgradeButton;
        private CommanderAbilityGuiData _UpgradeCommanderAbilityGuiData;
        private CurrencyValuesGUI _UpgradeCostCurrencyGui;
        private Text _UpgradeDurationText;
        private Transform _UpgradeDurationIndicatorParent;
        private Transform _UpgradeInProgressIndicatorParent;

        #endregion

        #endregion


        #region Public Interface

        /// <summary>
        /// All six lookups run unconditionally, and later code uses their results without null
        /// checks, so each ID must match a registered component.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _UpgradeButton = NewComponentsWithID.GetRegisteredComponent<Button>(_UpgradeButtonComponentID);
            _UpgradeCommanderAbilityGuiData = NewComponentsWithID.GetRegisteredComponent<CommanderAbilityGuiData>(_UpgradeCommanderAbilityGuiDataComponentID);
            _UpgradeCostCurrencyGui = NewComponentsWithID.GetRegisteredComponent<CurrencyValuesGUI>(_UpgradeCostCurrencyGuiComponentID);
            _UpgradeDurationText = NewComponentsWithID.GetRegisteredComponent<Text>(_UpgradeDurationTextComponentID);
            _UpgradeDurationIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_UpgradeDurationIndicatorParentComponentID);
            _UpgradeInProgressIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_UpgradeInProgressIndicatorParentComponentID);
        }

        protected override void OnAfterDataChange()
        {
            base.OnAfterDataChange();
            // Initialize the preview GUI.
            _UpgradeCommanderAbilityGuiData.SetData(this.CommanderAbilityDataHandler);
            _UpgradeCommanderAbilityGuiData.SetSelected(this.CommanderAbilityDataHandler != null);
        }

        protected override void RebuildGUI()
        {
            base.RebuildGUI();
            if (Application.isPlaying)
            {
                var hasData = (this.CommanderAbilityDataHandler != null);
                var canUpgrade = hasData && this.CommanderAbilityDataHandler.CanUpgrade();
                var canUpgradeNow = hasData && this.CommanderAbilityDataHandler.CanUpgradeNow();
                var canInstantFinishUpgrade = hasData && this.CommanderAbilityDataHandler.CanInstantFinishUpgrade();
                // The button is clickable when either action in OnUpgradeButtonClicked is
                // possible; with no data both flags are false and the button is disabled.
                this._UpgradeButton.interactable = canUpgradeNow || canInstantFinishUpgrade;

                // Show the cost of upgrade or the cost of instant finish upgrade. 
                if (canInstantFinishUpgrade)
                {
                    // Instant finish takes priority. While it is possible, the hard currency cost
                    // of finishing is shown; otherwise the next level's soft currency upgrade cost
                    // is shown; if neither applies, default CurrencyValues are set.
                    _UpgradeCostCurrencyGui.SetData(new CurrencyValues(this.CommanderAbilityDataHandler.CalcInstantFinishUpgradeCostHC()));
                }
                else if (canUpgrade)
                {
                    _UpgradeCostCurrencyGui.SetData(new CurrencyValues(this.CommanderAbilityDataHandler.GetNextLevelAbilityData()._StandardUpgradeCostConfig._SoftCurrencyCost));
                }
                else
                {
                    _UpgradeCostCurrencyGui.SetData(default(CurrencyValues));
                }

                // Update the indicator parents.
                _UpgradeDurationIndicatorParent.gameObject.SetActive(hasData && this.CommanderAbilityDataHandler.IsUpgrading() == false && this.CommanderAbilityDataHandler.CanUpgrade());
                _UpgradeInProgressIndicatorParent.gameObject.SetActive(hasData && this.CommanderAbilityDataHandler.IsUpgrading());

                // Update the texts.
                if (hasData && this.CommanderAbilityDataHandler.CanUpgrade())
                {
                    // Updated only when an upgrade is possible; otherwise the label keeps the text
                    // it last had.
                    _UpgradeDurationText.text = TimeUtils.FormatStaticTime(this.CommanderAbilityDataHandler.GetNextLevelAbilityData()._UpgradeTime);
                }
            }
        }

        #region Class Functions

        protected void Awake()
        {
            UpdateComponentsWithID();
            // The listener needs _UpgradeButton, so the lookup must run first; base.Awake then
            // binds the parent classes' components.
            _UpgradeButton.onClick.AddListener(OnUpgradeButtonClicked);
            base.Awake();
        }

        private void OnUpgradeButtonClicked()
        {
            // Starting an upgrade is tried before instant finish, and if neither is possible the
            // click does nothing. The handler is not checked for null here, but the button is
            // disabled whenever there is no data.
            if (CommanderAbilityDataHandler.CanUpgradeNow())
            {
                CommanderAbilityDataHandler.Upgrade();
            }
            else if (CommanderAbilityDataHandler.CanInstantFinishUpgrade())
            {
                CommanderAbilityDataHandler.InstantFinishUpgrade();
            }
        }

        #endregion


		#endregion
    }
}
