// Stand-in for the SOOMLA store (Soomla.Store: SoomlaStore, StoreInfo, StoreInventory, StoreEvents): a billing service with no paying user, so a purchase is cancelled unless a test approves it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public static class StoreEvents
    {
        public static event Action OnBillingSupported;
        public static event Action OnBillingNotSupported;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseStarted;
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;

        internal static void Clear()
        {
            OnBillingSupported = null;
            OnBillingNotSupported = null;
            OnMarketPurchaseStarted = null;
            OnMarketPurchase = null;
            OnMarketPurchaseCancelled = null;
        }

        internal static void BillingSupported() { OnBillingSupported?.Invoke(); }
        internal static void PurchaseStarted(PurchasableVirtualItem item) { OnMarketPurchaseStarted?.Invoke(item); }
        internal static void Purchased(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra) { OnMarketPurchase?.Invoke(item, payload, extra); }
        internal static void PurchaseCancelled(PurchasableVirtualItem item) { OnMarketPurchaseCancelled?.Invoke(item); }
    }

    public static class SoomlaStore
    {
        private static readonly Queue<Dictionary<string, string>> _ApprovedPurchases = new Queue<Dictionary<string, string>>();

        public static bool Initialized { get; private set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterReset()
        {
            EngineLoop.Resetting += () =>
            {
                Initialized = false;
                _ApprovedPurchases.Clear();
                StoreInfo.Clear();
                StoreEvents.Clear();
            };
        }

        public static bool Initialize(IStoreAssets storeAssets)
        {
            if (Initialized)
            {
                return true;
            }
            StoreInfo.SetStoreAssets(storeAssets);
            Initialized = true;
            StoreEvents.BillingSupported();
            return true;
        }

        /// <summary>The user pays for the next market purchase; the store hands back this receipt data (e.g. "originalJson").</summary>
        public static void ApproveNextPurchase(Dictionary<string, string> receipt)
        {
            _ApprovedPurchases.Enqueue(receipt);
        }

        internal static void BuyMarketItem(PurchasableVirtualItem item, string payload)
        {
            StoreEvents.PurchaseStarted(item);
            if (_ApprovedPurchases.Count == 0)
            {
                Debug.Log("SoomlaStore: no payment for " + ((PurchaseWithMarket)item.PurchaseType).MarketItem.ProductId + ", purchase cancelled");
                StoreEvents.PurchaseCancelled(item);
                return;
            }
            StoreEvents.Purchased(item, payload, _ApprovedPurchases.Dequeue());
        }
    }

    public static class StoreInfo
    {
        private static readonly List<PurchasableVirtualItem> _Items = new List<PurchasableVirtualItem>();

        internal static void Clear() { _Items.Clear(); }

        internal static void SetStoreAssets(IStoreAssets assets)
        {
            _Items.Clear();
            _Items.AddRange(assets.GetGoods());
            _Items.AddRange(assets.GetCurrencyPacks());
        }

        public static PurchasableVirtualItem GetItemByItemId(string itemId)
        {
            return _Items.Find(x => x.ItemId == itemId);
        }

        public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
        {
            return _Items.Find(x => x.PurchaseType is PurchaseWithMarket && ((PurchaseWithMarket)x.PurchaseType).MarketItem.ProductId == productId);
        }
    }

    public static class StoreInventory
    {
        public static void BuyItem(string itemId)
        {
            BuyItem(itemId, "");
        }

        public static void BuyItem(string itemId, string payload)
        {
            PurchasableVirtualItem item = StoreInfo.GetItemByItemId(itemId);
            // An unknown id throws ArgumentException here, where SOOMLA throws its
            // VirtualItemNotFoundException, and an item whose purchase type is not
            // PurchaseWithMarket is ignored instead of being paid for with virtual currency.
            if (item == null)
            {
                throw new ArgumentException("SoomlaStore: no virtual item with id " + itemId);
            }
            if (item.PurchaseType is PurchaseWithMarket)
            {
                SoomlaStore.BuyMarketItem(item, payload);
            }
        }
    }
}
