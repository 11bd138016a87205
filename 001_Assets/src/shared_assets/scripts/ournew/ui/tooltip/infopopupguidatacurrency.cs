/*
 * Fills an info popup for a soft currency: the storage capacity and vault-protected amount for the
 * data's currency type, plus a refill offer priced in hard currency. Each rebuild reads the player
 * data, creates a new ShopItemRelativeSCForHC for that currency and shows its cost, disabling the
 * refill button when the cost is below 1. Clicking refill subscribes to the purchase handler's
 * success and failure events and starts the purchase. The result handler then unsubscribes and
 * rebuilds, so the shown values follow the purchase.
 */
using System;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Our.UI;

namespace Our.UI
{
    /// <summary>
	/// GUI data component (info popup, currency).
	/// </summary>
    public class InfoPopupGuiDataCurrency : InfoPopupGuiDataBase
    {
        #region Member variables

        /// <summary>
        /// Tag for use in debug messages.
        /// </summary>
        private const string TAG = "InfoPopupGuiDataCurrency: ";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _StorageCapacityLabelComponentID = "storage_capacity_label";
        private Text _StorageCapacityLabel;

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _ProtectedByVaultLabelComponentID = "protected_by_vault_label";
        private Text _ProtectedByVaultLabel;

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _RefillHCCostTextID = "refill_hc_cost";
        protected Text _RefillHCCostText;

        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        protected string _RefillByHCButtonID = "refill_button";
        protected Button _RefillByHCButton;

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform))]
        protected string _RefillbyHCDisabledObjectRootID = "refill_disabled_root";
        protected RectTransform _RefillbyHCDisabledObjectRoot;

        /// <summary>
        /// Formats the capacity and protected amounts into display text.
        /// </summary>
        [SerializeField]
        private IntegerValueUIFormatter _CurrencyValueFormatter = new IntegerValueUIFormatter();

        /// <summary>
        /// Replaced on each rebuild and null before the first one; while it is null, a refill click
        /// does nothing.
        /// </summary>
        protected ShopItemRelativeSCForHC _RefillPurchase;

        #endregion Member variables

        #region Data classes

        //  Base (data)
        [Serializable]
        public class CurrencyData : DataBase
        {
            [SerializeField]
            public SoftCurrencyType _CurrencyType;
        }

        #endregion Data classes

        #region Class methods

        #region Components with ID

        /// <summary>
        /// Updates the components with ID.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _StorageCapacityLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_StorageCapacityLabelComponentID);
            _ProtectedByVaultLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ProtectedByVaultLabelComponentID);

            _RefillHCCostText = NewComponentsWithID.GetRegisteredComponent<Text>(_RefillHCCostTextID);
            _RefillByHCButton = NewComponentsWithID.GetRegisteredComponent<Button>(_RefillByHCButtonID);
            _RefillbyHCDisabledObjectRoot = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_RefillbyHCDisabledObjectRootID);
        }

        #endregion Components with ID

        #region GUI controller

        public override bool CheckDataValidity(object data)
        {
            return (data != null && data.GetType().IsChildOfOrEqual(typeof(CurrencyData)));
        }

        /// <summary>
        /// Called by the RebuildGUI method before updating the GUI's components.
        /// </summary>
        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            SoftCurrencyType currencyType = (this.Data as CurrencyData)._CurrencyType;

            PlayerDataHandler playerDataHandler = GameData.Get().PlayerDataHandler;
            // Capacity and protected amount are both looked up by currency type in the player's
            // per-currency collections.
            _StorageCapacityLabel.text = _CurrencyValueFormatter.Format(playerDataHandler.MaxSoftCurrency[currencyType]);

            _ProtectedByVaultLabel.text = _CurrencyValueFormatter.Format(playerDataHandler.ProtectedSoftCurrency[currencyType]);

            _RefillPurchase = new ShopItemRelativeSCForHC(1, currencyType);

            // The cost is floored for display, and the button state uses the unfloored value.
            // Example: an ItemCost of 0.4 shows 0, shows the disabled overlay and makes the button
            // non-interactable. An ItemCost of 12.7 shows 12 and enables the button.
            _RefillHCCostText.text = Mathf.FloorToInt(_RefillPurchase.ItemCost).ToString();
            if (_RefillPurchase.ItemCost < 1)
            {
                _RefillbyHCDisabledObjectRoot.gameObject.SetActive(true);
                _RefillByHCButton.interactable = false;
            }
            else
            {
                _RefillbyHCDisabledObjectRoot.gameObject.SetActive(false);
                _RefillByHCButton.interactable = true;
            }
        }

        #endregion GUI controller

        #region Event callbacks

        #region Refill button

        /// <summary>
        /// The handlers are subscribed before MakePurchase, so a result raised during that call is
        /// still received.
        /// </summary>
        private void OnRefillButtonClicked()
        {
            if (_RefillPurchase != null)
            {
                var purchaseDataHandler = GameData.Get().PurchaseDataHandler;

                // Attach to callbacks (on item purchased / on item purchase failed).
                purchaseDataHandler._OnPurchaseExecuted += OnPurchaseResult;
                purchaseDataHandler._OnPurchaseFailed += OnPurchaseResult;
                
                // Start item purchase.
                purchaseDataHandler.MakePurchase(_RefillPurchase);
            }
        }

        /// <summary>
        /// Success and failure are handled the same way. Removing both subscriptions ends the
        /// listening whichever event fired.
        /// </summary>
        private void OnPurchaseResult()
        {
            var purchaseDataHandler = GameData.Get().PurchaseDataHandler;
            
            // Detach from callback.
            purchaseDataHandler._OnPurchaseExecuted -= OnPurchaseResult;
            purchaseDataHandler._OnPurchaseFailed -= OnPurchaseResult;

            // Rebuild GUI (if any impact on data values).
            RebuildGUI();
        }

        #endregion Refill button

        #endregion Event callbacks

        #region MonoBehaviour

        /// <summary>
        /// Resolves this class's components before the base Awake. Clearing the script-added
        /// listeners first leaves OnRefillButtonClicked as the only script listener on the refill
        /// button.
        /// </summary>
        protected new void Awake()
        {
            UpdateComponentsWithID();

            _RefillByHCButton.onClick.RemoveAllListeners();
            _RefillByHCButton.onClick.AddListener(OnRefillButtonClicked);

            base.Awake();
        }

        /// <summary>
        /// Removes the script-added listeners from the refill button before the base cleanup runs.
        /// </summary>
        protected override void OnDestroy()
        {
            _RefillByHCButton.onClick.RemoveAllListeners();

            base.OnDestroy();
        }

        #endregion MonoBehaviour

        #endregion Class methods
    }
}
