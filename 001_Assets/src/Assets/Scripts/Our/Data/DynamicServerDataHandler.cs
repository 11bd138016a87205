/*
 * Holds per-SKU purchase settings delivered as game data: a bonus percentage and a best-value flag
 * for each SKU. The handler overrides ForceSyncFromServer to always return true.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Our;
using Our.TableEditor;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public class DynamicServerDataHandler : GameDataHandlerBase
	{
		private const string TAG = "DynamicServerDataHandler: ";
		[SerializeField]
		[JsonProperty]
		protected List<IAPData> _IAPDynamicData = new List<IAPData>();

		/// <summary>
		/// The name of this GameData.
		/// </summary>
		public override string GameDataTypeID { get { return "DynamicServerData"; } }

		public override void Initialize()
		{
			base.Initialize();
		}

		public override bool ForceSyncFromServer()
		{
			return true;
		}

		#region Implementation
		[System.Serializable]
		public class IAPData
		{
			[SerializeField]
			[JsonProperty]
			public string _GameSKU = "EMPTY";
			[SerializeField]
			[JsonProperty]
			public int _BonusPercentage; //if value 10, this is 10% bonus
			[JsonProperty]
			[SerializeField]
			public bool _ShowBestValue;

			public IAPData() : base() { }
		}

		protected virtual IAPData GetIAPDataForSKU(string SKUGameCode)
		{
			// Matches the SKU with an exact string comparison. With duplicate SKUs the first entry
			// wins, and an unknown SKU gives null.
			int index = _IAPDynamicData.FindIndex((IAPData IAP) => { return IAP._GameSKU == SKUGameCode; });
			if (index >= 0)
				return _IAPDynamicData[index];
			else
				return null;
		}

		/// <summary>
		/// An unknown SKU yields a 0 bonus instead of an error.
		/// </summary>
		public int GetBonusPercentageForSKU(string SKUGameCode)
        {
			IAPData IAPForSKU = GetIAPDataForSKU(SKUGameCode);
			if (IAPForSKU != null)
				return IAPForSKU._BonusPercentage;
			else
				return 0;
		}

		public bool IsSKUMarkedAsBestValue(string SKUGameCode)
		{
			IAPData IAPForSKU = GetIAPDataForSKU(SKUGameCode);
			// False both for an unknown SKU and for an entry whose flag is not set.
			return (IAPForSKU != null) && IAPForSKU._ShowBestValue;
		}
		#endregion
	}
}
