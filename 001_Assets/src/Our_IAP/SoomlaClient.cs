/*
 * Runs purchases through the Soomla store. Initialize checks the catalogue against the mapping,
 * subscribes to Soomla and Cloud events, builds the store assets and starts SoomlaStore.
 * PurchaseProduct saves the SKU and callback in fields and asks Soomla to buy the item. Soomla
 * events then report a cancel to that callback, or build a receipt that the verification handler
 * checks and reports. The handler exists only between OnUserAuthenticated and OnUserLoggedOut. All
 * three purchase kinds end in PurchaseProduct, and one pair of fields tracks the current purchase.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
using Soomla.Store;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class SoomlaClient : IAPClientInterface
{
	private const string TAG = "SoomlaClient: ";

	public bool DebugSucceedEverything = false;

	private SKUData _SKUData;
	/// <summary>
	/// Set by PurchaseProduct and read by the later store event handlers to tie an event back to
	/// the request.
	/// </summary>
	private string _CurrentSKU;
	private PurchaseResult _ResultDelegate;

	CloudReceiptVerificationHandler _PurchaseVerificationHandler;
	
	/// <summary>
	/// Returns false before any event subscription when the catalogue is empty or the mapping
	/// doesn't match it.
	/// </summary>
	public override bool Initialize()
	{
		_SKUData = IAPManager.Get ().SkuData;
		
		if (_SKUData == null || _SKUData.GetSKUs ().Count == 0) {
			Debug.LogError (TAG + "The SKU data is either null or empty");
			return false;
		}
		
		if(!CheckSKUMappings())
		{
			return false;
		}

		StoreEvents.OnBillingNotSupported += OnBillingNotSupported;
		StoreEvents.OnBillingSupported += OnBillingSupported;

		StoreEvents.OnMarketPurchase += OnSuccessfulPurchase;
		StoreEvents.OnMarketPurchaseStarted += OnPurchaseStarted;
		StoreEvents.OnMarketPurchaseCancelled += OnPurchaseCanceled;
		
		IStoreAssets assets = CreateIStoreAsset (_SKUData);

		if(Cloud.Get() != null)
		{
			Cloud.Get().OnUserAuthenticated += OnUserAuthenticated;
			Cloud.Get().OnUserLoggedOut += OnUserLoggedOut;
		}

		if (SoomlaStore.Initialize (assets)) {

			Debug.Log(TAG + "Initialized");
		} else {

			Debug.LogError(TAG + "soomla could not be initialized.");
		}

		// Readiness comes from SoomlaStore.Initialized, not from the value Initialize returned.
		return SoomlaStore.Initialized;
	}

	void OnBillingNotSupported()
	{
		Debug.LogError(TAG + "Biling not supported");
	}

	void OnBillingSupported()
	{
		Debug.Log(TAG + "Billing supported");
	}

	/// <summary>
	/// Reports a cancel as FailedToDoPurchase, then clears the callback so a later event can't fire
	/// it again.
	/// </summary>
	void OnPurchaseCanceled(PurchasableVirtualItem item)
	{
		Debug.Log (TAG + "Purchase Canceled");

		if(_ResultDelegate != null)
		{
			_ResultDelegate.Invoke(_CurrentSKU,IAPClientInterface.PurchaseProcessResult.FailedToDoPurchase);
		}
		_ResultDelegate = null;
	}

	void OnPurchaseStarted(PurchasableVirtualItem item)
	{
		Debug.Log (TAG + "Purchase started");
	}

	/// <summary>
	/// With opt-in serialization only the marked fields are filled; absent keys keep their
	/// empty-string or -1 defaults.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	private class GoogelOrderInfo
	{
		[JsonProperty]
		public string orderId = string.Empty;

		[JsonProperty]
		public string packageName = string.Empty;

		[JsonProperty]
		public string productId = string.Empty;

		[JsonProperty]
		public string purchaseTime = string.Empty;

		[JsonProperty]
		public int purchaseState = -1;

		[JsonProperty]
		public string purchaseToken = string.Empty;
	}

	void OnSuccessfulPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
	{
		
		CloudIAPReceiptData receipt = GetAndroidReceiptData(extra);		
		_PurchaseVerificationHandler.VerifyReceipt (receipt, _ResultDelegate);// This works only if _ResultDelegate != null
	}

	/// <summary>
	/// Parses the "originalJson" entry, finds the mapping row whose Android ID equals the order's
	/// productId and builds a Google Play receipt. The receipt holds the logged-in user ID, the
	/// current game code, the order ID, that product ID and the purchase token.
	/// </summary>
	CloudIAPReceiptData GetAndroidReceiptData(Dictionary<string, string> extra)
	{
		JObject jsonObject = JObject.Parse(extra["originalJson"]);

		var orderInfo = jsonObject.ToObject<GoogelOrderInfo>();

		Debug.Log("GoogelOrderInfo: orderId:"+ orderInfo.orderId);
		Debug.Log("GoogelOrderInfo: productId:"+ orderInfo.productId);
		Debug.Log("GoogelOrderInfo: purchaseToken:"+ orderInfo.purchaseToken);

		IAPClientInterface.SKUInfo skuInfo = _SKUMapping.Find (x => x._SkuAndroidID == orderInfo.productId);

		if(skuInfo == null)
		{
			Debug.LogError (TAG + "GetAndroidReceiptData: Failed to find product code in _SKUMapping:" + orderInfo.productId);
		}

		CloudIAPReceiptData newReceipt = new CloudIAPReceiptData(
			CloudIAPReceiptData.IAPStore.GooglePlay,Cloud.Get().AuthenticatedUser.UserID,_CurrentSKU,orderInfo.orderId,
			skuInfo._SkuAndroidID, orderInfo.purchaseToken);
	
		return newReceipt;
	}

	/// <summary>
	/// An App Store receipt takes its transaction ID and base64 receipt from the extra data and
	/// leaves the product ID empty.
	/// </summary>
	CloudIAPReceiptData GetIOSReceiptData(Dictionary<string, string> extra)
	{
		CloudIAPReceiptData newReceipt = new CloudIAPReceiptData(
			CloudIAPReceiptData.IAPStore.AppStore,Cloud.Get().AuthenticatedUser.UserID,_CurrentSKU,extra["transactionIdentifier"],
			string.Empty, extra["receiptBase64"]);
		
		return newReceipt;
	}

	IStoreAssets CreateIStoreAsset(SKUData data)
	{
		SoomlaStoreAssets assets = new SoomlaStoreAssets (data, _SKUMapping);

		return assets;
	}

	#region Implementation

	/// <summary>
	/// An unknown game code is logged and returns without calling the callback. A null result keeps
	/// the previous callback. BuyItem takes the game code because SoomlaStoreAssets uses it as each
	/// item's ID.
	/// </summary>
	public override void PurchaseProduct(string sku, PurchaseResult result)
	{	
		List<IAPManager.SKUItemData> skuItems = _SKUData.GetSKUs ();
		
		int skuID = skuItems.FindIndex (x => x._SkuGameCode == sku);
		
		if (skuID == -1) {
			Debug.LogError (TAG + "the product " + sku + " can not be found in game codes of the defined SKUs");
			return;
		}

		_CurrentSKU = sku;

		IAPManager.SKUItemData skuData = skuItems [skuID];
		if(result != null)
		{
			_ResultDelegate = result;
		}
		StoreInventory.BuyItem (skuData._SkuGameCode);
	}

	/// <summary>
	/// Returns null when the code has no product ID or the market title is still empty. The price
	/// is given in micros, so 0.99 becomes 990000.
	/// </summary>
	public override MarketItemInfo GetMarketItemInfo (string skuGameCode)
	{
		string productID = GetSKUFromGameCode(skuGameCode);
		
		if(productID.IsEmptyOrNull())
		{
			return null;
		}
		
		PurchasableVirtualItem pvi = StoreInfo.GetPurchasableItemWithProductId(productID);
		MarketItem mi = ((PurchaseWithMarket)pvi.PurchaseType).MarketItem;
		
		if(mi != null && !mi.MarketTitle.IsEmptyOrNull())
		{
			MarketItemInfo result = new MarketItemInfo();
			result._ItemName = mi.MarketTitle;
			result._PriceAndCurrency = mi.MarketPriceAndCurrency;
			result._Price = mi.MarketPriceMicros;

			Debug.LogWarning(TAG + "info: " + mi.MarketPriceAndCurrency +  "  C " + mi.MarketCurrencyCode + " dd " + mi.Price.ToString());
			
			return result;
		}
		
		return null;
	}

	public override void PurchaseSubscription(string sku, PurchaseResult result)
	{
		//We do not have operational subscriptions at the moment, SKU will be set as a product.
		PurchaseProduct (sku, result);
	}

	public override void PurchaseConsumable(string sku, PurchaseResult result)
	{
		//there is no concept of consumable item in Soomla we set this SKU as a Product
		PurchaseProduct (sku, result);
	}

	#endregion Implementation

	/// <summary>
	/// Passes only when both lists have the same length and every mapping game code is found in the
	/// catalogue.
	/// </summary>
	private bool CheckSKUMappings()
	{
		List<IAPManager.SKUItemData> skus = _SKUData.GetSKUs ();
		
		if (_SKUMapping.Count != skus.Count) {
			Debug.Log (TAG + "SKU map and SKU data don't have the same length");
			return false;
		}
		
		for(int x = 0; x<_SKUMapping.Count;x++)
		{
			string gameCodeInMapping = _SKUMapping[x]._SkuGameCode;
			int skuID = skus.FindIndex (y => y._SkuGameCode == gameCodeInMapping);
			
			if (skuID == -1) {
				Debug.LogError (TAG + "the SKU game code in mapping:" + gameCodeInMapping + " doesn't have a pair in SKU data.");
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Reuses saved receipts if any load, otherwise starts a new handler, then resends stored
	/// receipts for the new user.
	/// </summary>
	protected override void OnUserAuthenticated()
	{
		Debug.Log(TAG + "OnUserAuthenticated");
		
		//Try to load local receipts
		_PurchaseVerificationHandler = CloudReceiptVerificationHandler.Load ();

		if (_PurchaseVerificationHandler == null) {
			
			//If we could not load any local receipts, create a new one
			_PurchaseVerificationHandler = new CloudReceiptVerificationHandler ();
		}

		_PurchaseVerificationHandler.ReTrySendingAllReceipts ();
	}
	
	protected override void OnUserLoggedOut()
	{
		Debug.Log (TAG + "OnUserLoggedOut");
		
		//Remove the reference for consistency
		_PurchaseVerificationHandler = null;
	}
}

}
