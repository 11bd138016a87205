/*
 * Runs in-game purchases paid in soft or hard currency, and general confirmation messages, through
 * one shared GamePurchaseMessageBoxScreen. A public entry point stores the current purchase data
 * and an execute callback in fields. A chain of private steps then checks the balance through
 * PlayerDataHandler and either completes the purchase or shows a message box. The box's button
 * delegate continues the flow and its close delegate cancels it. A stored execute callback marks
 * the manager as busy, so only one purchase or message can be active at a time. Clear resets every
 * per-flow field and closes the box once the flow ends. When soft currency is short, the player is
 * offered to convert hard currency; when hard currency is short, the shop is offered.
 */
using System;
using UnityEngine;
using Our.UI;

namespace Our
{
    /// <summary>
    /// Single-instance component reached through the static Get; the first Awake registers it.
    /// </summary>
    public class GamePurchaseManager : MonoBehaviour
    {
        /// <summary>
        /// Inspector data for soft-currency purchases; its bad icon is shown both in the conversion
        /// offer and in the shop offer that may follow.
        /// </summary>
        [Serializable]
        public class  PurchaseForSoftCurrencyConfiguration
        {
            [Tooltip("Icon for message box indicating that user doesn't have enough currency.")]
            [SerializeField]
            public Sprite _BadIcon;
        }

        /// <summary>
        /// Inspector data for hard-currency purchases. When both localization keys are empty,
        /// OfferHardCurrencyPurchase skips the confirmation box and charges straight away. The good
        /// icon appears in the confirmation and the bad icon in the shop offer.
        /// </summary>
        [Serializable]
        public class  PurchaseForHardCurrencyConfiguration
        {
            [Tooltip("Icon to be displayed when user has enough Hard Currency for the purchase.")]
            [SerializeField]
            public Sprite _GoodIcon;

            [Tooltip("Icon to be displayed when user has not enough Hard Currency for the purchase.")]
            [SerializeField]
            public Sprite _BadIcon;

            [Tooltip("Localization key for name of this purchase to be displayed in purchase message box's title.")]
            [SerializeField]
            [LocalisedString]
            public string _PurchaseNameLocKey = string.Empty;

            [Tooltip("Localization key for question to be displayed to the user in purchase message box.")]
            [SerializeField]
            [LocalisedString]
            public string _PurchaseQuestionLocKey = string.Empty;
        }

        /// <summary>
        /// Content for ShowGeneralMessage. The NonSerialized fields are set from code:
        /// _DisplaySoftCurrency picks the message type that shows currency, and _SoftCurrency is
        /// the amount put into the box.
        /// </summary>
        [Serializable]
        public class GeneralMessageConfiguration
        {
            [Tooltip("Icon for this message.")]
            [SerializeField]
            public Sprite _Icon;

            [Tooltip("Localization key for this header.")]
            [SerializeField]
            [LocalisedString]
            public string _HeaderLocKey = string.Empty;

            [Tooltip("Localization key for this message.")]
            [SerializeField]
            [LocalisedString]
            public string _MessageLocKey = string.Empty;

            [Tooltip("Localization key for button label. Leave it empty to hide the button.")]
            [SerializeField]
            [LocalisedString]
            private string _ButtonLabelLocKey = string.Empty;
            /// <summary>
            /// Resolved label text cached per configuration; once it is non-empty it is returned as
            /// is and the key is not looked up again.
            /// </summary>
            private string _ButtonLabelText = string.Empty;
            
            [NonSerialized]
            public bool _DisplaySoftCurrency = false;
            [NonSerialized]
            public SoftCurrency _SoftCurrency;

            public string ButtonLabelLocKey
            {
                get { return this._ButtonLabelLocKey; }
            }

            public string ButtonLabelText
            {
                // Fills the cache lazily on first read, so a label assigned through the setter or
                // FormatButtonLabelText takes priority over the plain key text.
                get 
                {
                    UpdateButtonLabelText();
                    return this._ButtonLabelText;
                }
                set { this._ButtonLabelText = value; }
            }

            /// <summary>
            /// Overwrites the cache with the key's text formatted with args. Later reads of
            /// ButtonLabelText return this formatted string.
            /// </summary>
            public void FormatButtonLabelText(params object[] args)
            {
                this._ButtonLabelText = Localisation.Get().GetString(this._ButtonLabelLocKey, args);
            }

            /// <summary>
            /// Assigning an empty string through the setter makes the next read resolve the key
            /// again. If both the text and the key are empty, the result stays empty, which
            /// StartGeneralmessage passes on as a null label.
            /// </summary>
            private void UpdateButtonLabelText()
            {
                //if we don't have any text then use locKey (unless they're both empty)
                if (this._ButtonLabelText.IsEmptyOrNull() == true)
                {
                    if (this._ButtonLabelLocKey.IsEmptyOrNull() == true)
                    {
                        this._ButtonLabelText = string.Empty;
                    }
                    else
                    {
                        this._ButtonLabelText = Localisation.Get().GetString(this._ButtonLabelLocKey);
                    }
                }
            }
        }

        /// <summary>
        /// Per-flow state of a soft-currency purchase. The two missing-currency fields are filled
        /// when the conversion offer is built and read by the later conversion steps.
        /// </summary>
        private class SoftCurrencyPurchase
        {
            public PurchaseForSoftCurrencyConfiguration				_PurchaseConfig;
            public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration	_CostConfig;

            public SoftCurrency	_MissingSoftCurrency;
            public int			_HardCurrencyForMissingSoftCurrency;

            public SoftCurrencyPurchase(PurchaseForSoftCurrencyConfiguration purchaseConfig, BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration costConfig) 
            {
                this._PurchaseConfig = purchaseConfig;
                this._CostConfig = costConfig;
            }
        }

        /// <summary>
        /// Per-flow state of a hard-currency purchase: the display configuration paired with its
        /// cost.
        /// </summary>
        private class HardCurrencyPurchase
        {
            public PurchaseForHardCurrencyConfiguration						_PurchaseConfig;
            public BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration	_CostConfig;

            public HardCurrencyPurchase(PurchaseForHardCurrencyConfiguration purchaseConfig, BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration costConfig) 
            {
                this._PurchaseConfig = purchaseConfig;
                this._CostConfig = costConfig;
            }
        }

        /// <summary>
        /// Receives true only after currency was actually spent; receives false on a busy
        /// rejection, cancel, close or shop redirect.
        /// </summary>
        public delegate void OnPurchaseFinishedDelegate(bool result);
        /// <summary>
        /// Runs just before currency is deducted. Returning false skips the spending and the
        /// success report, but the flow is still cleared.
        /// </summary>
        public delegate bool ExecutePurchaseDelegate();
        public delegate void ConfirmGeneralMessageDelegate();

        //CONSTS
        private const string TAG = "GamePurchaseManager: ";

        /// <summary>
        /// Assigned only by the first Awake to run; later instances leave it unchanged.
        /// </summary>
        private static GamePurchaseManager _Instance = null;

        //strings
        [SerializeField]
        private LocalisedString _MissingSoftCurrencyHeader = new LocalisedString("GAME_PURCHASE_MSG_BOX_WARNING");
        [SerializeField]
        private LocalisedString _MissingSoftCurrencyMessage = new LocalisedString("GAME_PURCHASE_MSG_BOX_PURCHASE_SC_FOR_HC");
        [SerializeField]
        private LocalisedString _MissingHardCurrencyHeader = new LocalisedString("GAME_PURCHASE_MSG_BOX_WARNING");
        [SerializeField]
        private LocalisedString _MissingHardCurrencyMessage = new LocalisedString("GAME_PURCHASE_MSG_BOX_OFFER_HC_SHOP_DESCRIPTION");
        /// <summary>
        /// Label of the button that opens the hard-currency shop.
        /// </summary>
        [SerializeField]
        private LocalisedString _MissingHardCurrencyButton = new LocalisedString("GAME_PURCHASE_MSG_BOX_OFFER_HC_SHOP_BUTTON");

        /// <summary>
        /// The stored execute callback doubles as the busy flag. Each public entry sets it, and
        /// only Clear resets it.
        /// </summary>
        public bool IsPurchaseRunning
        {
            get { return this._CurrentExecutePurchaseCallback != null; }
        }

        private PlayerDataHandler PlayerDataHandler
        {
            get { return GameData.Get().PlayerDataHandler; }
        }

        private SoftCurrencyPurchase                        _CurrentSCPurchaseConfig = null;
        private HardCurrencyPurchase                        _CurrentHCPurchaseConfig = null;
        private GeneralMessageConfiguration                 _CurrentGeneralMessageConfig = null;

        /// <summary>
        /// Non-null for the whole lifetime of a purchase or general message, from its start until
        /// Clear.
        /// </summary>
        private ExecutePurchaseDelegate                     _CurrentExecutePurchaseCallback = null;
        
        /// <summary>
        /// Assigned only by the two simple overloads. Flows started directly through the
        /// configuration overloads report nothing.
        /// </summary>
        private OnPurchaseFinishedDelegate                  _OnPurchaseFinishedCallback = null;

        //public
        public static GamePurchaseManager Get()
        {
            return _Instance;
        }

        public void PurchaseForSoftCurrency(SoftCurrency softCurrencyCost, OnPurchaseFinishedDelegate onPurchaseFinished)
        {
            // A busy manager rejects the request at once by reporting false, without logging.
            if (IsPurchaseRunning == true)
            {
                if (onPurchaseFinished != null)
                {
                    onPurchaseFinished(false);
                }

                return;
            }

            // Default configurations carry no icons and no localization keys. For hard currency,
            // this means the confirmation box is skipped.
            BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration costConfig = new BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration(softCurrencyCost);
            PurchaseForSoftCurrencyConfiguration purchaseConfig = new PurchaseForSoftCurrencyConfiguration();
            // Stored before delegating, so that the cancel and finish steps can report the
            // outcome.
            this._OnPurchaseFinishedCallback = onPurchaseFinished;

            // DefaultExecutePurchaseCallback always returns true, so a successful check always
            // deducts the cost.
            this.PurchaseForSoftCurrency(purchaseConfig, costConfig, DefaultExecutePurchaseCallback);
        }

        public void PurchaseForSoftCurrency(PurchaseForSoftCurrencyConfiguration purchaseConfiguration,
            BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration costConfiguration, ExecutePurchaseDelegate executePurchaseCallback)
        {
            // Unlike the simple overload, rejections here only log and call no callback.
            if (IsPurchaseRunning == true)
            {
                Debug.LogError(TAG + "Cannot start new purchase while another is already in progress!");
                return;
            }
            if (purchaseConfiguration == null || executePurchaseCallback == null)
            {
                Debug.LogError(TAG + "Cannot start purchase with empty data!");
                return;
            }

            // A cost above MaxSoftCurrency could not be held even after conversion. A warning is
            // shown and the method returns before any state is stored, so the manager does not
            // become busy.
            if(costConfiguration._SoftCurrencyCost.IsLessOrEqual(GameData.Get().PlayerDataHandler.MaxSoftCurrency) == false)
            {
                MessageBoxScreen.ShowMessage(Localisation.Get().GetString("CANNOT_MAKE_PURCHASE_LOW_CAPACITY"), MessageBoxScreen.MessageIconType.Warning);
                return;
            }

            // Both fields must be set before the flow starts, because StartSoftCurrencyPurchase
            // reads them synchronously and may finish the purchase at once.
            this._CurrentSCPurchaseConfig = new SoftCurrencyPurchase(purchaseConfiguration, costConfiguration);
            this._CurrentExecutePurchaseCallback = executePurchaseCallback;

            StartSoftCurrencyPurchase();
        }

        /// <summary>
        /// Default execute step: never vetoes, so the cost is always spent.
        /// </summary>
        private bool DefaultExecutePurchaseCallback()
        {
            return true;
        }

        //public
        public void PurchaseForHardCurrency(int HCCost, OnPurchaseFinishedDelegate onPurchaseFinished)
        {
            // Same busy rejection as the soft-currency overload; the caller is told false
            // immediately.
            if (IsPurchaseRunning == true)
            {
                if (onPurchaseFinished != null)
                {
                    onPurchaseFinished(false);
                }

                return;
            }

            BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration costConfig = new BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration(HCCost);
            PurchaseForHardCurrencyConfiguration purchaseConfig = new PurchaseForHardCurrencyConfiguration();
            this._OnPurchaseFinishedCallback = onPurchaseFinished;

            this.PurchaseForHardCurrency(purchaseConfig, costConfig, DefaultExecutePurchaseCallback);
        }

        public void PurchaseForHardCurrency(PurchaseForHardCurrencyConfiguration purchaseConfiguration,
            BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration costConfiguration, ExecutePurchaseDelegate executePurchaseCallback)
        {
            // Hard-currency purchases have no capacity check, unlike soft-currency ones.
            if (IsPurchaseRunning == true)
            {
                Debug.LogError(TAG + "Cannot start new purchase while another is already in progress!");
                return;
            }
            if (purchaseConfiguration == null || executePurchaseCallback == null)
            {
                Debug.LogError(TAG + "Cannot start purchase with empty data!");
                return;
            }

            this._CurrentHCPurchaseConfig = new HardCurrencyPurchase(purchaseConfiguration, costConfiguration);
            this._CurrentExecutePurchaseCallback = executePurchaseCallback;

            StartHardCurrencyPurchase();
        }

        //general
        public void ShowGeneralMessage(GeneralMessageConfiguration generalMessageConfiguration, ConfirmGeneralMessageDelegate confirmMessageCallback)
        {
            // General messages share the busy flag with purchases, so a message cannot open during
            // a purchase and the reverse.
            if (IsPurchaseRunning == true)
            {
                Debug.LogError(TAG + "Cannot display new message while another is already displayed!");
                return;
            }
            if (generalMessageConfiguration == null)
            {
                Debug.LogError(TAG + "Cannot display message with empty data!");
                return;
            }

            this._CurrentGeneralMessageConfig = generalMessageConfiguration;
            // The confirm callback is wrapped as an execute callback that returns true. This
            // stores it and also marks the manager busy until the message is confirmed or closed.
            this._CurrentExecutePurchaseCallback = () =>
            {
                confirmMessageCallback();
                return true;
            };

            StartGeneralmessage();
        }

        /// <summary>
        /// Passes an empty delegate, so the wrapper always has something to call.
        /// </summary>
        public void ShowGeneralMessage(GeneralMessageConfiguration generalMessageConfiguration)
        {
            this.ShowGeneralMessage(generalMessageConfiguration, () => { });
        }

        protected void Awake()
        {
            // A later instance only logs; it is not registered, and Get keeps returning the first
            // instance.
            if (_Instance != null)
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            _Instance = this;
        }

        /// <summary>
        /// Called at the end of every flow. Finishing steps reached from a box button leave the box
        /// open, so this closes it as well.
        /// </summary>
        private void Clear()
        {
            this._CurrentSCPurchaseConfig = null;
            this._CurrentHCPurchaseConfig = null;
            this._CurrentGeneralMessageConfig = null;
            this._CurrentExecutePurchaseCallback = null;
            this._OnPurchaseFinishedCallback = null;

            if (GamePurchaseMessageBoxScreen.Get().IsOpenedOrOpening == true)
            {
                Debug.LogWarning(TAG + "Purchase Message box is opened!");
                GamePurchaseMessageBoxScreen.Get().CloseScreen();
            }
        }

        /// <summary>
        /// Used as the close delegate of every box and after the shop redirect; reports failure,
        /// then resets.
        /// </summary>
        private void CancelPurchase()
        {
            if (this._OnPurchaseFinishedCallback != null)
            {
                this._OnPurchaseFinishedCallback(false);
            }
        
            Clear();
        }

        private void StartSoftCurrencyPurchase()
        {
            // An affordable cost completes at once with no message box. Otherwise the conversion
            // offer is shown.
            if (GameData.Get().PlayerDataHandler.CanSpendSoftCurrency(this._CurrentSCPurchaseConfig._CostConfig._SoftCurrencyCost) == true)
            {
                FinishSoftCurrencyPurchaseSuccess();
            }
            else
            {
			    OfferHardCurrencyInsteadOfSoftCurrencyPurchase();
            }
        }

        /// <summary>
        /// Computes the missing soft currency and its hard-currency price. Both are stored on the
        /// current purchase so that the button handlers can reuse them.
        /// </summary>
        private void OfferHardCurrencyInsteadOfSoftCurrencyPurchase()
        {
            GamePurchaseMessageBoxScreen.MessageConfig config = new GamePurchaseMessageBoxScreen.MessageConfig();
		
            this._CurrentSCPurchaseConfig._MissingSoftCurrency = GameData.Get().PlayerDataHandler.CalcMissingSoftCurrency(this._CurrentSCPurchaseConfig._CostConfig._SoftCurrencyCost);
            this._CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency = GameData.Get().PlayerDataHandler.CalcSoftCurrencyToHardCurrency(this._CurrentSCPurchaseConfig._MissingSoftCurrency);
		
            config._Header = (string)this._MissingSoftCurrencyHeader;
            config._Message = (string)this._MissingSoftCurrencyMessage;
            config._Icon = this._CurrentSCPurchaseConfig._PurchaseConfig._BadIcon;
            // The purchase button shows the hard-currency price of the missing amount as a plain
            // number.
            config._PurchaseButtonLabel = this._CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency.ToString();
            config._Type = GamePurchaseMessageBoxScreen.MessageType.MissingSoftCurrency;
            config._MissingCurrency = new CurrencyValues(this._CurrentSCPurchaseConfig._MissingSoftCurrency);
            config._OnPurchaseButtonClicked = PurchaseMissingSoftCurrencyForHardCurrency;
            config._OnClosedDelegate = CancelPurchase;
		
            GamePurchaseMessageBoxScreen.Get().DisplayMessage(config);
        }

        /// <summary>
        /// Called from the conversion offer's button. If hard currency is also short, the shop
        /// offer replaces the conversion offer.
        /// </summary>
        private void PurchaseMissingSoftCurrencyForHardCurrency()
        {
            if (GameData.Get().PlayerDataHandler.CanSpendHardCurrency(this._CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency) == true)
            {
                FinishPurchaseMissingSoftCurrencyForHardCurrency();
            }
            else
            {
			    OfferHardCurrencyShop(GameData.Get().PlayerDataHandler.CalcMissingHardCurrency(this._CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency), this._CurrentSCPurchaseConfig._PurchaseConfig._BadIcon);
            }
        }

        /// <summary>
        /// Checks the balance again, because it may have changed while a box was open. If the cost
        /// is no longer affordable, the flow restarts with the conversion offer instead of
        /// spending.
        /// </summary>
        private void FinishSoftCurrencyPurchaseSuccess()
        {
            if (GameData.Get().PlayerDataHandler.CanSpendSoftCurrency(this._CurrentSCPurchaseConfig._CostConfig._SoftCurrencyCost) == true)
            {
                // The execute callback runs before the currency is spent. On false, nothing is
                // deducted and no success is reported.
                if (this._CurrentExecutePurchaseCallback())
                {
                    GameData.Get().PlayerDataHandler.SpendSoftCurrency(this._CurrentSCPurchaseConfig._CostConfig._SoftCurrencyCost);
                    if(this._OnPurchaseFinishedCallback != null)
                    {
                        this._OnPurchaseFinishedCallback(true);
                    }
                }
                Clear();
            }
            else
            {
                StartSoftCurrencyPurchase();
            }
        }

        /// <summary>
        /// Adds the missing soft currency before spending the hard currency, then restarts the soft
        /// purchase. With the topped-up balance, that restart normally ends in
        /// FinishSoftCurrencyPurchaseSuccess.
        /// </summary>
        private void FinishPurchaseMissingSoftCurrencyForHardCurrency()
        {
            if (GameData.Get().PlayerDataHandler.CanSpendHardCurrency(this._CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency) == true)
            {
                GameData.Get().PlayerDataHandler.AddSoftCurrency(this._CurrentSCPurchaseConfig._MissingSoftCurrency);
                GameData.Get().PlayerDataHandler.SpendHardCurrency(this._CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency);
                StartSoftCurrencyPurchase();
            }
            else
            {
                this.PurchaseMissingSoftCurrencyForHardCurrency();
            }
        }

        //hard currency
        private void StartHardCurrencyPurchase()
        {
            OfferHardCurrencyPurchase();
        }

        /// <summary>
        /// If either localization key is set, the player must confirm in a box; only when both are
        /// empty is the purchase charged directly.
        /// </summary>
        private void OfferHardCurrencyPurchase()
        {	
            if (this._CurrentHCPurchaseConfig._PurchaseConfig._PurchaseNameLocKey.IsEmptyOrNull() == true &&
                this._CurrentHCPurchaseConfig._PurchaseConfig._PurchaseQuestionLocKey.IsEmptyOrNull() == true)
            { 
                this.DoHardCurrencyPurchase();
            }
            else
            {
                GamePurchaseMessageBoxScreen.MessageConfig config = new GamePurchaseMessageBoxScreen.MessageConfig();

                config._Header = Localisation.Get().GetString(this._CurrentHCPurchaseConfig._PurchaseConfig._PurchaseNameLocKey);
                config._Message = Localisation.Get().GetString(this._CurrentHCPurchaseConfig._PurchaseConfig._PurchaseQuestionLocKey);
                config._Icon = this._CurrentHCPurchaseConfig._PurchaseConfig._GoodIcon;
                config._PurchaseButtonLabel = this._CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost.ToString();
                config._Type = GamePurchaseMessageBoxScreen.MessageType.PurchaseForHardCurrency;
                // The missing amount is filled in even when the purchase is affordable, so the box
                // can show any shortfall up front.
                config._MissingCurrency = new CurrencyValues(GameData.Get().PlayerDataHandler.CalcMissingHardCurrency(this._CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost));
                config._OnPurchaseButtonClicked = DoHardCurrencyPurchase;
                config._OnClosedDelegate = CancelPurchase;

                GamePurchaseMessageBoxScreen.Get().DisplayMessage(config);
            }
        }

        /// <summary>
        /// Reached either directly or from the confirmation button. A shortfall leads to the shop
        /// offer with the configured bad icon.
        /// </summary>
        private void DoHardCurrencyPurchase()
        {
            if (GameData.Get().PlayerDataHandler.CanSpendHardCurrency(this._CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost) == true)
            {
                FinishHardCurrencyPurchaseSuccess();
            }
            else
            {
				OfferHardCurrencyShop(GameData.Get().PlayerDataHandler.CalcMissingHardCurrency(this._CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost), this._CurrentHCPurchaseConfig._PurchaseConfig._BadIcon);
            }
        }

        private void FinishHardCurrencyPurchaseSuccess()
        {
            // Same re-check and veto pattern as the soft-currency finish: the cost is spent only
            // when it is still affordable and the execute callback returns true.
            if (GameData.Get().PlayerDataHandler.CanSpendHardCurrency(this._CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost) == true)
            {
                if (this._CurrentExecutePurchaseCallback())
                {
                    GameData.Get().PlayerDataHandler.SpendHardCurrency(this._CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost);
                    if (this._OnPurchaseFinishedCallback != null)
                    {
                        this._OnPurchaseFinishedCallback(true);
                    }
                }
                Clear();
            }
            else
            {
                DoHardCurrencyPurchase();
            }
        }

        //general 
        private void StartGeneralmessage()
        {
            // Builds the box from the current general message configuration, resolving the header
            // and message keys at display time.
            GamePurchaseMessageBoxScreen.MessageConfig config = new GamePurchaseMessageBoxScreen.MessageConfig();
            bool displayCurrency = this._CurrentGeneralMessageConfig._DisplaySoftCurrency;

            config._Header = Localisation.Get().GetString(this._CurrentGeneralMessageConfig._HeaderLocKey);
            config._Message = Localisation.Get().GetString(this._CurrentGeneralMessageConfig._MessageLocKey);
            config._Icon = this._CurrentGeneralMessageConfig._Icon;
            // An empty label is passed as null rather than as an empty string.
            config._PurchaseButtonLabel = this._CurrentGeneralMessageConfig.ButtonLabelText.IsEmptyOrNull() == false ? this._CurrentGeneralMessageConfig.ButtonLabelText : null;
            config._Type = displayCurrency ? GamePurchaseMessageBoxScreen.MessageType.GeneralMessageWithCurrency : GamePurchaseMessageBoxScreen.MessageType.GeneralMessage;
            // Only the soft-currency part of the currency values is filled in for general
            // messages.
            config._MissingCurrency = new CurrencyValues();
            config._MissingCurrency._SoftCurrency = this._CurrentGeneralMessageConfig._SoftCurrency;
            config._OnPurchaseButtonClicked = ConfirmGeneralMessage;
            config._OnClosedDelegate = CancelPurchase;

            GamePurchaseMessageBoxScreen.Get().DisplayMessage(config);
        }

        /// <summary>
        /// Runs the wrapped confirm callback; its return value is always true and is ignored, and
        /// the flow is then cleared.
        /// </summary>
        private void ConfirmGeneralMessage()
        {
            this._CurrentExecutePurchaseCallback();
            Clear();
        }

        /// <summary>
        /// Shared shortfall box for both currencies. Its button goes to the shop and closing it
        /// cancels the purchase.
        /// </summary>
        private void OfferHardCurrencyShop(int missingHardCurrency, Sprite icon)
        {
            GamePurchaseMessageBoxScreen.MessageConfig config = new GamePurchaseMessageBoxScreen.MessageConfig();

            config._Header = (string)this._MissingHardCurrencyHeader; 
            config._Message = (string)this._MissingHardCurrencyMessage;
            config._Icon = icon;
            config._PurchaseButtonLabel = (string)this._MissingHardCurrencyButton;
            config._Type = GamePurchaseMessageBoxScreen.MessageType.OfferShop;
            config._MissingCurrency = new CurrencyValues(missingHardCurrency);
            config._OnPurchaseButtonClicked = GoToHardCurrencyShop;
            config._OnClosedDelegate = CancelPurchase;

            GamePurchaseMessageBoxScreen.Get().DisplayMessage(config);
        }

        private void GoToHardCurrencyShop()
        {
            // The shop opens and the purchase is then cancelled, so the caller receives false. The
            // player has to start the purchase again after buying currency.
            ShopScreen.Get().OpenScreen();
            CancelPurchase();
        }
    }
}
