/*
 * Holds the SKU catalogue and a version number in a ScriptableObject asset edited in the
 * inspector. IAPManager, SoomlaClient and SoomlaStoreAssets read it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
public class SKUData : ScriptableObject
{

	public const string _DefaultCurrencyCode = "USD";

	#region Fields - inspector
	[SerializeField]
	protected List<IAPManager.SKUItemData> _SKUs;
	[SerializeField]
	protected int _Version;
	#endregion Fields - inspector

	#region Public methods
	
	public List<IAPManager.SKUItemData> GetSKUs()
	{
		return _SKUs;
	}

	/// <summary>
	/// Never returns null; an unknown code gives a placeholder with an empty game code and the
	/// default type Product.
	/// </summary>
	public IAPManager.SKUItemData GetSKUItem(string SKUGameCode)
	{
		int itemIndex = _SKUs.FindIndex(item => item._SkuGameCode == SKUGameCode);
		if(itemIndex != -1)
		{
			return _SKUs [itemIndex];
		}
		else
		{
			/// Return junk sku 
			return new IAPManager.SKUItemData{_Name = "incorrect_SKU", _SkuGameCode = string.Empty};
		}
	}

	public int GetVersion()
	{
		return _Version;
	}
	#endregion Public methods
}

}
