/*
 * Holds a store purchase receipt and converts it to and from JSON with Newtonsoft. With opt-in
 * serialization, only fields marked JsonProperty are written, under their private field names, so
 * _MarketProductID is left out of the JSON. Equality compares purchase IDs only, and both
 * conversions log any exception and return null.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CloudIAPReceiptData : IEquatable<CloudIAPReceiptData>
	{
		private const string TAG = "CloudIAPReceiptData: ";
		/// <summary>
		/// AppStore and GooglePlay are aliases with the same values as Apple (0) and Google (1).
		/// </summary>
		public enum IAPStore : byte
		{
			Apple = 0,
			Google,
			AppStore = Apple,
			GooglePlay = Google,
		}

		[JsonProperty] 
		private IAPStore _Store;

		[JsonProperty] 
		private string _UserID;	
	
		[JsonProperty] 
		private string _PurchaseID;
		
		private string _MarketProductID;

		[JsonProperty] 
		private string _Receipt;

		[JsonProperty]
		private string _Sku;

		public CloudIAPReceiptData()
		{
		}
		
		public CloudIAPReceiptData(IAPStore store, string userId, string sku, string pruchaseId, string receipt)
		{
			_Store = store;
			_UserID = userId;
			_PurchaseID = pruchaseId;
			_Receipt = receipt;
			_Sku = sku;
		}

		public CloudIAPReceiptData(IAPStore store, string userId, string sku, string pruchaseId, string marketProductID, string receipt)
		{
			_Store = store;
			_UserID = userId;
			_PurchaseID = pruchaseId;
			_Receipt = receipt;
			_Sku = sku;
			_MarketProductID = marketProductID;
		}

		/// <summary>
		/// Two receipts count as equal when their purchase IDs match, whatever their other fields
		/// hold.
		/// </summary>
		bool System.IEquatable<CloudIAPReceiptData>.Equals(CloudIAPReceiptData other)
		{
			return _PurchaseID == other._PurchaseID;
		}

		public IAPStore Store { get { return _Store; } }

		public string Sku { get { return _Sku; } }

		public JObject ToJson()
		{
			try
			{
				string json = JsonConvert.SerializeObject(this);
				JObject jObject = JObject.Parse(json);
				return jObject;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		public static CloudIAPReceiptData FromJson(string json)
		{
			try
			{
				JObject jObject = JObject.Parse(json);
				// ToObject fills the marked private fields by name through the parameterless
				// constructor, so _MarketProductID stays null.
				var data = jObject.ToObject<CloudIAPReceiptData>();
				return data;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}

		}

		/// <summary>
		/// True when at least one of the user ID, receipt or purchase ID is non-empty; for example,
		/// a receipt with only a user ID set passes.
		/// </summary>
		public bool IsValid()
		{
			return !string.IsNullOrEmpty(_UserID) || !string.IsNullOrEmpty(_Receipt) || !string.IsNullOrEmpty(_PurchaseID);
		}
	}
}
