/*
 * Runs the purchase system as a singleton that owns the SKU catalogue asset and sends purchases to
 * one active store client. At Start it looks for one enabled IAPController among its children,
 * takes that controller's client and becomes ready when the client's Initialize succeeds. A
 * purchase first sends a cloud Ping, and the reply is moved back to the main thread. On success,
 * the SKU's catalogue type picks which client purchase method runs; otherwise the caller gets
 * CloudUnAvailableToStartPurchase. The static methods all go through _Instance, so they need Awake
 * to have run.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
public class IAPManager : MonoBehaviour
{
	#region Enumerations
	[System.Serializable]
	public enum SKUType
	{	
		Product,
		Consumable,
		Subscription
	}

	/// <summary>
	/// One catalogue entry; _SkuGameCode is the key every lookup in the IAP code matches on.
	/// </summary>
	[System.Serializable]
	public struct SKUItemData
	{
		public string _SkuGameCode;
		public SKUType _SkuType;
		public string _Name;
		public string _Description;

		public int _HardCurrencyReward;
		public float _DefaultRealMoneyCost;

		public int BonusPercentage
		{
			get
			{
				// Read from server data on every access, so the bonus can change while the game
				// runs.
				return GameData.Get().DynamicServerDataHandler.GetBonusPercentageForSKU(_SkuGameCode);
			}
		}

		/// <summary>
		/// Adds the bonus percentage and rounds: a 100 reward with a 25 bonus gives 100 * 1.25 =
		/// 125, and 10 with 33 gives 13.3, rounded to 13.
		/// </summary>
		public int FullHardCurrencyReward
		{
			get
			{
				return Mathf.RoundToInt(_HardCurrencyReward * (1 + BonusPercentage*0.01f));
			}
		}	
	}

	#endregion Enumerations

	#region Fields - Non Inspector
	public SKUData SkuData {
		get {
			return _SkuData;
		}
	}
	#endregion Fields - Non Inspector

	#region Fields - Inspector
	[SerializeField]
	protected SKUData _SkuData;
	#endregion Inspector

	#region Methods

	private const string TAG = "IAPManager: ";

	private static IAPManager _Instance;
	private IAPClientInterface _CurrentIAPClient;
	private bool _ManagerReady = false;

	public static List<SKUItemData> GetSKUs()
	{
		return _Instance._SkuData.GetSKUs();
	}

	public bool ManagerReady {
		get {
			return _ManagerReady;
		}
	}

	public static IAPManager Get()
	{
		return _Instance;
	}

	/// <summary>
	/// A second manager is destroyed before the asset check. A missing SKUData is only logged, and
	/// the instance stays.
	/// </summary>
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

		if(_SkuData == null)
		{
			Debug.LogError(TAG + "ScriptableObject reference is missing on object: " + gameObject.name);
		}
	}

	void Start()
	{
		// Awake isn't a great place for initialization, as execution order with other objects than this is undefined
		Initialize();
	}

	/// <summary>
	/// With no controller, or a controller that returns no client, the client is left null and the
	/// manager stays not ready. Otherwise readiness is whatever the client's Initialize returns.
	/// </summary>
	void Init()
	{
		IAPController controller = FindController();
		_CurrentIAPClient = controller != null ? controller.GetClientInterface () : null;
		
		if(!IsClientValid())
		{
			Debug.LogError(TAG + "Client interface not found! Enable at least one IAP market controller.");

			_CurrentIAPClient = null;
			return;
		}

		_ManagerReady = _CurrentIAPClient.Initialize();

		Debug.Log (TAG + "Initialized.");
	}

	protected bool IsClientValid()
	{
		if(_CurrentIAPClient == null)
		{
			Debug.LogError (TAG + "Client not initialized!");
			return false;
		}
		return true;
	}

	/// <summary>
	/// GetComponentsInChildren also checks this object and skips inactive ones. The first enabled
	/// controller wins; any later enabled ones only cause a warning.
	/// </summary>
	protected IAPController FindController()
	{	
		IAPController controller = null;
		IAPController[] controllerArray = gameObject.GetComponentsInChildren<IAPController>();
		for (int i = 0; i < controllerArray.Length; i++)
		{		
			if(controllerArray[i].enabled)
			{
				if(controller == null)
				{
					controller = controllerArray[i];
				}
				else
				{
					Debug.LogWarning (TAG + "More than one IAP controllers enabled at a time. This is not supported.");
				}
			}
		}
			
		if(controller == null)
		{
			Debug.LogError(TAG + "No IAP controller found. IAPs will not be available.");
		}
			
		return controller;
	}

	#region Public static methods

	/// <summary>
	/// Init runs again only while not ready, so repeated calls after a success are cheap and calls
	/// after a failure retry.
	/// </summary>
	public static bool Initialize()
	{
		if(!_Instance._ManagerReady)
		{
			_Instance.Init();
		}
		return _Instance._ManagerReady;
	}

	public static void Purchase(string sku, IAPClientInterface.PurchaseResult result)
	{
		PingCloudAndExecutePurchase (sku, result);
	}

	/// <summary>
	/// The ping reply can arrive off Unity's main thread, so both branches queue their work onto it
	/// before touching clients or the caller's callback.
	/// </summary>
	static void PingCloudAndExecutePurchase(string sku,IAPClientInterface.PurchaseResult result)
	{
		CloudGameMessage gameMessage = new CloudGameMessage(CloudGameMessage.Type.Ping, delegate(CloudGameMessage.Type type, DalviVex.GCRetCode retCode, object data) {
			
			if(retCode == DalviVex.GCRetCode.SUCCESS)
			{
				ThreadingHelper.Get().QueueOnMainThread(() =>
				{
					//Should NEVER be null by this stage. The crash we get here with NPEs, or "cannot transfer object between threads" are when we have configured something wrong - typically copying object to other thread to avoid Unity threading issues
					ExecutePurchase(sku, result);
				});
			}
			else
			{
				ThreadingHelper.Get().QueueOnMainThread(() =>
				{				
					result.Invoke(sku, IAPClientInterface.PurchaseProcessResult.CloudUnAvailableToStartPurchase);				
				});
			}		
		});
		
		gameMessage.Send();
	}
	
	/// <summary>
	/// Instance method, so it is reached through Get(); returns null while no client exists.
	/// </summary>
	public IAPClientInterface.MarketItemInfo GetMarketItemInfo(string gameCode)
	{
		if(!IsClientValid())
		{
			Debug.LogWarning (TAG + "Client is not initialized.");
			return null;
		}
		
		return _CurrentIAPClient.GetMarketItemInfo(gameCode);
	}

	
	/// <summary>
	/// With no valid client nothing happens and the callback is never called. An unknown SKU
	/// reports FailedToDoPurchase with an empty string in place of the SKU.
	/// </summary>
	static void ExecutePurchase(string sku, IAPClientInterface.PurchaseResult result)
	{	
		if(_Instance.IsClientValid())
		{
			SKUType type;
			if(GetSKUType(sku,out type))
			{
				if(type == SKUType.Product)
				{
					_Instance._CurrentIAPClient.PurchaseProduct(sku, result);
				}

				else if(type == SKUType.Consumable)
				{
					_Instance._CurrentIAPClient.PurchaseConsumable (sku, result);
				}

				else if(type == SKUType.Subscription)
				{
					_Instance._CurrentIAPClient.PurchaseSubscription (sku, result);
				}
			}

			else
			{
				Debug.LogError(TAG + "SKU is not valid. Check manager prefab for settings.");
				if(result != null)
				{
					result.Invoke (string.Empty,IAPClientInterface.PurchaseProcessResult.FailedToDoPurchase);		
				}
			}
		}
	}

	/// <summary>
	/// Linear scan for the first entry with this game code; on a miss it returns false with type
	/// set to Product.
	/// </summary>
	public static bool GetSKUType(string sku, out SKUType type)
	{
		List<SKUItemData> skus = _Instance._SkuData.GetSKUs ();
		
		for (int i = 0; i < skus.Count; ++i) {

			if(sku == skus [i]._SkuGameCode)
			{
				type = skus [i]._SkuType;
				return true;
			}
		}
		type = SKUType.Product;
		return false;
	}
	#endregion Public static methods

}
#endregion Methods
}
