/*
 * Defines the base class that every store-specific purchase client extends. Subclasses supply the
 * market work: initialization, the three purchase kinds, price lookup and the reactions to login
 * and logout. The base class keeps one instance alive across scene loads and turns game codes into
 * platform product IDs through the inspector-filled _SKUMapping list. Results go back to callers
 * through the PurchaseResult delegate. IsConsumable reads the SKU type table held by IAPManager,
 * so that manager must have run Awake first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
public abstract class IAPClientInterface : MonoBehaviour
{
	private const string TAG = "IAPClientInterface: ";
	
	/// <summary>
	/// One inspector row linking a game code to its product ID on each store, read by
	/// GetSKUFromGameCode and by subclasses.
	/// </summary>
	[System.Serializable]
	public class SKUInfo
	{
		public string _SkuGameCode;
		public string _SkuAndroidID;
		public string _SkuIOSID;
	}
	
	public class MarketItemInfo
	{
		public long _Price;
		public string _ItemName;
		public string _PriceAndCurrency;
	}

	#region IAP callbacks and enumerations
	/// <summary>
	/// Callers get the SKU they asked for and the outcome; a failure before the store is reached
	/// still arrives through this same delegate.
	/// </summary>
	public delegate void PurchaseResult(string item, PurchaseProcessResult result);

    public enum PurchaseProcessResult : byte
    {
        Complete = 0,
        FailedToDoPurchase = 1,
        FailedToDoVerification = 2,
        CorruptedRceipt = 3,
        CloudUnAvailableToStartPurchase = 4
    }
	#endregion IAP callbacks and enumerations

	#region Prototypes

	public abstract bool Initialize();

    public abstract void PurchaseProduct(string sku, PurchaseResult result);
    public abstract void PurchaseConsumable(string sku, PurchaseResult result);
    public abstract void PurchaseSubscription(string sku, PurchaseResult result);
	public abstract MarketItemInfo GetMarketItemInfo(string gameCode);

	protected abstract void OnUserAuthenticated();
	protected abstract void OnUserLoggedOut();

	#endregion Prototypes

	#region Fields - Inspector

	[SerializeField]
	protected List<SKUInfo> _SKUMapping;

	#endregion Fields - Inspector

	#region Fields - non-Inspector

	/// <summary>
	/// The field is static on the abstract base, so all subclasses share it and only the first
	/// client of any kind survives.
	/// </summary>
	private static IAPClientInterface _Instance;

	#endregion Fields - non-Inspector

	#region MonoBehaviour methods

	void Awake()
	{
		if(_Instance == null)
		{
			_Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Debug.LogError(TAG + "Instance already exists! Destroying gameobject: " + gameObject.name);
			Destroy(gameObject);
			return;
		}
	}

    #endregion MonoBehaviour methods

	#region Protected methods

	/// <summary>
	/// GetSKUType reports Product for an unknown code, so an unmapped SKU yields false here, not an
	/// error.
	/// </summary>
	protected bool IsConsumable(string sku)
	{
		IAPManager.SKUType skuType;
		IAPManager.GetSKUType(sku,out skuType);

		if(skuType == IAPManager.SKUType.Consumable)
		{
			return true;
		}

		return false;
	}

	#endregion Protected methods

	#region Private methods

	/// <summary>
	/// Picks the platform column of the matching row: Android gives _SkuAndroidID and iPhone gives
	/// _SkuIOSID. The editor is not Android or iPhone, so it falls through to the game code itself.
	/// A missing code, or any other player platform, logs an error and returns null.
	/// </summary>
	protected virtual string GetSKUFromGameCode(string gameCode)
	{
		int skuId = _SKUMapping.FindIndex(x => x._SkuGameCode == gameCode);

		if (skuId == -1) {
			Debug.LogError (TAG + "The game code " + gameCode + " doesn't exist in the map");
			return null;
		}

		if (Application.platform == RuntimePlatform.Android) {
			return _SKUMapping [skuId]._SkuAndroidID;
		} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			return _SKUMapping [skuId]._SkuIOSID;
		} else if (Application.isEditor) {
			return _SKUMapping [skuId]._SkuGameCode;
		}

		Debug.LogError (TAG + "IPAs are not supported on current platform.");

		return null;
	}

	/// <summary>
	/// Returns -1 for an unknown code after logging, so callers must check before indexing
	/// _SKUMapping.
	/// </summary>
	protected int GetSKUIndexFromGameCode(string gameCode)
	{
		int skuId = _SKUMapping.FindIndex(x => x._SkuGameCode == gameCode);
		
		if (skuId == -1) {
			Debug.LogError (TAG + "The game code " + gameCode + " doesn't exist in the map");
		}
		
		return skuId;
	}

	#endregion Private methods
}

}
