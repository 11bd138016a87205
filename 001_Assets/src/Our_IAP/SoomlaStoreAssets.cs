/*
 * Supplies the store description Soomla reads during SoomlaStore.Initialize. There are no
 * categories, currencies or currency packs. Each catalogue SKU becomes a SingleUseVG whose item ID
 * is its game code and whose market product ID comes from the Android column of the mapping. The
 * version is passed straight through from SKUData.
 */
namespace Our
{

using Soomla.Store;
using System.Collections.Generic;
using UnityEngine;

public class SoomlaStoreAssets : IStoreAssets {

	private const string TAG = "SoomlaStoreAssets ";

	private SKUData _Data;
	private List<IAPClientInterface.SKUInfo> _SKUMap;

	public SoomlaStoreAssets(SKUData data, List<IAPClientInterface.SKUInfo> mapp)
	{
		_Data = data;
		_SKUMap = mapp;
	}

	/// <summary>
	/// Reads the Android column on every platform; an unmapped code logs and yields null.
	/// </summary>
	private string GetProductIDFromGameCode (string gameCode) {
		
		int skuId = _SKUMap.FindIndex(x => x._SkuGameCode == gameCode);
		
		if (skuId == -1) {
			Debug.LogError (TAG + "The game code " + gameCode + " doesn't exist in the map");
			return null;
		}
		return _SKUMap [skuId]._SkuAndroidID;
	}

	public VirtualCategory[] GetCategories () {
		return new VirtualCategory[0];
	}

	public VirtualCurrency[] GetCurrencies () {
		
		return new VirtualCurrency[0];
	}

	public VirtualCurrencyPack[] GetCurrencyPacks () {

		return new VirtualCurrencyPack[0];
	}

	/// <summary>
	/// Goods follow catalogue order, and each market purchase is created with a price of 0. An
	/// empty or missing catalogue gives an empty array instead of null.
	/// </summary>
	public VirtualGood[] GetGoods () {

		if (_Data == null || _Data.GetSKUs().Count == 0) {
			Debug.LogError (TAG + "The data suplied to soomla store is either empty or null, please suply real SKUs");
			return new VirtualGood[0];
		}

		List<IAPManager.SKUItemData> skuKeys = _Data.GetSKUs ();	

		VirtualGood[] goods = new VirtualGood[skuKeys.Count];
		
		for (int i=0; i < skuKeys.Count; ++i) {
			VirtualGood storeVirtualGood;

			IAPManager.SKUItemData itemData = skuKeys[i];
			storeVirtualGood = new SingleUseVG(
				itemData._Name,
				skuKeys[i]._Description,
				skuKeys[i]._SkuGameCode,
				new PurchaseWithMarket(GetProductIDFromGameCode(skuKeys[i]._SkuGameCode), 0));
			
			goods[i] = storeVirtualGood;
		}

		return goods;
	}

	public int GetVersion () {

		return _Data.GetVersion();
	}
}

}
