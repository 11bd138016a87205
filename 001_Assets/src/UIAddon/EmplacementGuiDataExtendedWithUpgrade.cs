/*
 * Adds an upgrade button and a cost display to the extended emplacement GUI, and passes its data
 * on to a nested EmplacementGuiData. On rebuild, the button becomes clickable when the emplacement
 * can upgrade now or can finish an upgrade instantly. The cost shown follows a fixed priority: the
 * hard-currency instant-finish cost first, then the next level's soft-currency cost, otherwise an
 * empty value. A click checks upgrade-now before instant-finish.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class EmplacementGuiDataExtendedWithUpgrade : EmplacementGuiDataExtended
    {
        #region Fields

        private const string TAG = "EmplacementGuiDataExtendedWithUpgrade: ";

        /// <summary>
        /// Upgrade button component ID. Button component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Button), true)]
        protected string _UpgradeButtonComponentID = "upgrade_button";

        /// <summary>
        /// Upgrade emplacement gui data component ID. EmplacementGuiData component will be received from this ID.
        /// </summary>
        [FormerlySerializedAs("_UpgradeArsenalGuiDataComponentID")]
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(EmplacementGuiData), true)]
        protected string _UpgradeEmplacementGuiDataComponentID = "upgrade_emplacement_gui_data";

        /// <summary>
        /// Upgrade cost currency gui component ID. CurrencyValuesGUI component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(CurrencyValuesGUI), true)]
        protected string _UpgradeCostCurrencyGuiComponentID = "upgrade_cost_currency_gui";

        /// <summary>
        /// Upgrade button component.
        /// </summary>
        private Button _UpgradeButton = null;

        /// <summary>
        /// Upgrade emplacement gui data component.
        /// </summary>
        private EmplacementGuiData _UpgradeEmplacementGuiData = null;

        /// <summary>
        /// Upgrade cost currency gui component.
        /// </summary>
        private CurrencyValuesGUI _UpgradeCostCurrencyGui = null;

        #endregion

        #region Methods

        private void UpdateComponentsWithID()
        {
            // None of the three IDs is checked for being empty, unlike the optional lookups in the
            // parent classes. The button is used straight away in Awake.
            _UpgradeButton = NewComponentsWithID.GetRegisteredComponent<Button>(_UpgradeButtonComponentID);
            _UpgradeEmplacementGuiData = NewComponentsWithID.GetRegisteredComponent<EmplacementGuiData>(_UpgradeEmplacementGuiDataComponentID);
            _UpgradeCostCurrencyGui = NewComponentsWithID.GetRegisteredComponent<CurrencyValuesGUI>(_UpgradeCostCurrencyGuiComponentID);
        }

        #endregion


        #region EmplacementGuiData Implementation

        protected override void OnAfterDataChange()
        {
            base.OnAfterDataChange();

            // The nested view gets the same handler, null included. It is marked selected exactly
            // when a handler is set.
            _UpgradeEmplacementGuiData.SetData(EmplacementDataHandler);
            _UpgradeEmplacementGuiData.SetSelected(EmplacementDataHandler != null);
        }

        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            if (Application.isPlaying)
            {
                // Each flag below is false when no handler is set, so a cleared component ends up
                // with a non-interactable button and an empty cost.
                bool isEmplacementHandlerNull = EmplacementDataHandler == null;

                bool canInstantFinishUpgrade = !isEmplacementHandlerNull && EmplacementDataHandler.CanInstantFinishUpgrade();
                bool canUpgradeNow = !isEmplacementHandlerNull && EmplacementDataHandler.CanUpgradeNow();
                bool canUpgrade = !isEmplacementHandlerNull && EmplacementDataHandler.CanUpgrade();

                _UpgradeButton.interactable = canUpgradeNow || canInstantFinishUpgrade;

                if (canInstantFinishUpgrade)
                {
                    // Instant finish takes priority: its hard-currency cost is shown even when
                    // canUpgrade is also true.
                    _UpgradeCostCurrencyGui.SetData(new CurrencyValues(EmplacementDataHandler.CalcInstantFinishUpgradeCostHC()));
                }
                else if (canUpgrade)
                {
                    _UpgradeCostCurrencyGui.SetData(new CurrencyValues(EmplacementDataHandler.GetNextLevelEmplacementData()._UpgradeCost._SoftCurrencyCost));
                }
                else
                {
                    // The default value clears the cost display when neither action is possible.
                    _UpgradeCostCurrencyGui.SetData(default(CurrencyValues));
                }
            }
        }


        #endregion

        #region ScreenComponentBase Implementation

        protected void Awake()
        {
            UpdateComponentsWithID();

            // The listener is added before base.Awake. That call runs the extended class's
            // lookups, then EmplacementGuiData's lookups and animator setup.
            _UpgradeButton.onClick.AddListener(OnUpgradeButtonClicked);

            base.Awake();
        }

        #endregion

        private void OnUpgradeButtonClicked()
        {
            // There is no null check on the handler; RebuildGUI makes the button non-interactable
            // when no handler is set. Upgrade-now is tried before instant-finish, the reverse of
            // the order used for the cost display.
            if (EmplacementDataHandler.CanUpgradeNow())
            {
                EmplacementDataHandler.Upgrade();
            }
            else if (EmplacementDataHandler.CanInstantFinishUpgrade())
            {
                EmplacementDataHandler.InstantFinishUpgrade();
            }
        }
    }
}
