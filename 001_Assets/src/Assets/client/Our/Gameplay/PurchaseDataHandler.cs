/*
 * Routes shop purchases from request to reward. MakePurchase checks that a hard-currency price can
 * be paid and asks for confirmation. ExecutePurchase then branches on cost type. Hard-currency
 * items finish at once. Real-money items go through IAPManager.Purchase and come back through
 * OnPurchaseResult. FinishExecutePurchase activates the item before it spends any currency, fires
 * _OnPurchaseExecuted and reports real-money spending to the gameplay logger. The class also owns
 * the army surplus tuning data and its handler and connects them during initialisation.
 */
using UnityEngine;

using System;

using Our.UI;

namespace Our
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class PurchaseDataHandler : GameDataHandlerBase
    {
        private const string TAG = "PurchaseDataHandler: ";
        /// <summary>
        /// Serialized tuning that Initialize_ArmySurplus passes to _ArmySurplusShopItemDataHandler.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        [SerializeField]
        private ArmySurplusShopItemData _ArmySurplusShopItemData = new ArmySurplusShopItemData();

        // ----------------------------------------------------------------------------------------

        public override string GameDataTypeID { get { return "PurchaseDataHandler"; } }

        // ----------------------------------------------------------------------------------------

        public System.Action _OnPurchaseExecuted;
        /// <summary>
        /// Starts as an empty delegate, so the dialog's cancel path can invoke it without a null
        /// check. Assigning null would make that call throw. In this class, only that cancel path
        /// invokes it.
        /// </summary>
        public System.Action _OnPurchaseFailed = delegate{};

        // ----------------------------------------------------------------------------------------

        [SerializeField] private LocalisedString _NotEnoughDiamondsMessage = new LocalisedString("GAME_PURCHASE_MSG_BOX_WARNING_HARD");
        [SerializeField] private LocalisedString _OnPurchaseFailedString = new LocalisedString("PURCHASE_FAILED");
        [SerializeField] private LocalisedString _IAPNotInitializedErrorString = new LocalisedString("IAP_NOT_INITIALIZED");
        [SerializeField] private LocalisedString _PurchaseQuestion = new LocalisedString("POPUP_QUESTION");

        // ----------------------------------------------------------------------------------------

        public bool IAPInitialized { get { return IAPManager.Get() != null && IAPManager.Get().ManagerReady; } }

        // ----------------------------------------------------------------------------------------

        [SerializeField]
        public ArmySurplusShopItemDataHandler _ArmySurplusShopItemDataHandler = new ArmySurplusShopItemDataHandler();

        // ========================================================================================

        public override void Initialize()
        {
            // The base setup runs before the shop item loads its saved state.
            base.Initialize();

            // Shop Item Init
            Initialize_ArmySurplus();
        }

        /// <summary>
        /// Initialises only the army surplus item and skips the base Initialize.
        /// </summary>
        public void InitializeNotRunning()
        {
            Initialize_ArmySurplus();
        }

        // ========================================================================================

        public void MakePurchase(IShopItem shopItem)
        {
            // Only hard-currency items are blocked here. Real-money items always reach the
            // confirmation dialog.
            if (shopItem.ItemCostType == ShopItemCostType.HardCurrency && !CanMakePurchaseForHC(shopItem))
            {
                SimpleMessagePopup.Get().ShowWarning(_NotEnoughDiamondsMessage);
            }
            else
            {
                // An item's own question replaces the generic one only when that question is
                // non-empty.
                string question = _PurchaseQuestion;

                if (!shopItem.OverridePurchaseQuestion.IsEmptyOrNull())
                {
                    question = shopItem.OverridePurchaseQuestion;
                }
				// The purchase runs only if the player confirms. Declining invokes
				// _OnPurchaseFailed.
				MessageBoxScreen.Ask(question, MessageBoxScreen.MessageIconType.Info,
	                delegate
	                {
	                    ExecutePurchase(shopItem);
	                },
	                delegate
	                {
	                    _OnPurchaseFailed();
	                });
			}
        }

        // ----------------------------------------------------------------------------------------

        private bool CanMakePurchaseForHC(IShopItem shopItem)
        {
            // The cost is rounded to whole currency before the balance check, so an ItemCost of
            // 49.6 needs 50.
            return shopItem.ItemCostType == ShopItemCostType.HardCurrency && GameData.Get().PlayerDataHandler.CanSpendHardCurrency(Mathf.RoundToInt(shopItem.ItemCost));
        }

        // ----------------------------------------------------------------------------------------

        private void ExecutePurchase(IShopItem shopItem)
        {
            if (shopItem.ItemCostType == ShopItemCostType.HardCurrency)
            {
                // The balance is checked again because it may have changed while the confirmation
                // dialog was open. A failed check here ends the purchase silently.
                if (CanMakePurchaseForHC(shopItem))
                {
                    FinishExecutePurchase(shopItem);
                }
            }
            else if (shopItem.ItemCostType == ShopItemCostType.RealMoney && !shopItem.SkuGameCode.IsEmptyOrNull())
            {
                // A real-money item with an empty SKU falls through both branches, and nothing
                // happens.
                if (IAPInitialized)
                {
                    // The result arrives later through this callback, and OnPurchaseResult decides
                    // whether the item is granted.
                    IAPManager.Purchase(shopItem.SkuGameCode, delegate (string itemString, IAPClientInterface.PurchaseProcessResult result)
                    {
                        OnPurchaseResult(itemString, result, shopItem);
                    });
                }
                else
                {
					// In the editor, an unavailable IAP manager is treated as a completed
					// purchase, so items can be tested without a store.
					if (Application.isEditor)
					{
						OnPurchaseResult(shopItem.SkuGameCode, IAPClientInterface.PurchaseProcessResult.Complete, shopItem);
					}
					else
					{
						MessageBoxScreen.ShowMessage(_IAPNotInitializedErrorString, MessageBoxScreen.MessageIconType.Warning);
					}
				}
            }
        }

        // ----------------------------------------------------------------------------------------

        private void FinishExecutePurchase(IShopItem shopItem)
        {
            // The cost is rounded before activation, the same way CanMakePurchaseForHC rounds it.
            int itemCost = Mathf.RoundToInt(shopItem.ItemCost);

            // Activate Item
            if (shopItem.ExecutePurchase())
            {
                // Spend Jewels
                if (shopItem.ItemCostType == ShopItemCostType.HardCurrency)
                {
                    // Hard currency is spent only after the item accepted activation. When
                    // ExecutePurchase returns false, nothing is spent and no event fires.
                    GameData.Get().PlayerDataHandler.SpendHardCurrency(itemCost);
                }

                // Purchase Executed,
                if(_OnPurchaseExecuted != null)
                {
                    _OnPurchaseExecuted();
                }

                // Cleanup
                if (shopItem.ItemCostType == ShopItemCostType.RealMoney)
                {
                    // Inform gameplay logger
                    if (GameplayEventLogger.Get() != null)
                    {
                        GameplayEventLogger.Get().SendRealMoneySpent(shopItem.SkuGameCode);
                    }

                    // Only immediate-resource items that grant hard currency are also reported as
                    // acquired currency.
                    ShopItemImmediateResourceBase immediateResourceShopItem = shopItem as ShopItemImmediateResourceBase;

                    if (immediateResourceShopItem != null && immediateResourceShopItem.RewardType == ShopItemImmediateResourceBase.ResourceRewardType.HardCurrency)
                    {
                        // Casting to int truncates a fractional reward, so 99.9 is reported as 99.
                        int gainedHardCurrency = (int)immediateResourceShopItem.Reward;

                        // Inform gameplay logger, if we can.
                        if (GameplayEventLogger.Get() != null)
                        {
                            GameplayEventLogger.Get().SendHardCurrencyAcquiredInorganically(gainedHardCurrency);
                        }
                    }
                }
            }
        }

        // ----------------------------------------------------------------------------------------

        private void OnPurchaseResult(string itemString, IAPClientInterface.PurchaseProcessResult result, IShopItem shopItem)
        {
            // Any result other than Complete shows the generic failure message and grants nothing.
            if (result == IAPClientInterface.PurchaseProcessResult.Complete)
            {
                FinishExecutePurchase(shopItem);
            }
            else
            {
                Debug.Log(TAG + "Purchase result; SKU: {0}, item: {1}, result: {2}.".Format_(shopItem.SkuGameCode, itemString, result));

                MessageBoxScreen.ShowMessage(_OnPurchaseFailedString, MessageBoxScreen.MessageIconType.Warning);
            }
        }

        // ----------------------------------------------------------------------------------------
        
        private void Initialize_ArmySurplus()
        {
            // Gives the handler its tuning and, in play mode, loads its saved run.
            _ArmySurplusShopItemDataHandler.Initialize(_ArmySurplusShopItemData);
        }

        // ========================================================================================
    }
}
