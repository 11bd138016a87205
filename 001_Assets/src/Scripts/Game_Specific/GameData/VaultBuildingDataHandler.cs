/*
 * Holds the vault building's per-level storage capacity and currency protection, along with the
 * GUI configuration used to display them. UpdateLevelBasedValues caches the row for the current
 * built level, and CurrentPlayerProperties exposes it. The two GUI enumerators combine the base
 * building rows with four vault rows read from the level list: coin and scrap storage, plus
 * protected coins and protected scraps.
 */
namespace Our
{
	using UnityEngine;
	using UnityEngine.Serialization;
	using System.Collections;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	
	[JsonObject(MemberSerialization.OptIn)]
	public class VaultBuildingDataHandler : BuildingDataHandlerBase
	{
		private const string TAG = "VaultBuildingDataHandler: ";
		private const string _BuildingLevelSaveKey = "Vault/BuildingLevel";
		private const string _UpgradeTimerSaveKey = "Vault/UpgradeTimer";
		
		[SerializeField]
		[JsonProperty]
		public List<BuildingLevelData> _BuildingLevelData;
		private BuildingLevelData _CurrentPlayerProperties;
		
		/// <summary>
		/// Creates the list and config up front so a newly constructed handler has an empty level
		/// list rather than null.
		/// </summary>
		public VaultBuildingDataHandler()
		{
			_GUIPropertiesConfig = new GUIPropertiesConfig();
			_BuildingLevelData	 = new List<BuildingLevelData>();
		}
		
		public override string GameDataTypeID																		{ get { return "VaultBuilding"; } }
		public override string BuildingName 																		{ get { return Localisation.Get().GetString( "VAULT_BUILDING_NAME" ); } }
		public override string BuildingLevelSaveKey 																{ get { return _BuildingLevelSaveKey; } }
		protected override string BuildingTimerSaveKey 																{ get { return _UpgradeTimerSaveKey; } }
		public override int MaxBuildingLevel 																		{ get { return _BuildingLevelData.Count; } set { _BuildingLevelData.SetSize( value ); } }
		/// <summary>
		/// When the building is not built, this logs an error but still returns the cached value,
		/// which UpdateLevelBasedValues sets to null in that case.
		/// </summary>
		public BuildingLevelData CurrentPlayerProperties 															{ get { if( false==IsBuildingBuilt ){ Debug.LogError( TAG+"Accessing vault building data while building wasn't even built!" ); } return _CurrentPlayerProperties; } private set { _CurrentPlayerProperties = value; } }
		/// <summary>
		/// Uses a 1-based level, so level 3 reads index 2.
		/// </summary>
		public BuildingLevelData GetBuildingLevelData( int level )													{ return _BuildingLevelData[ level-1 ]; }
		public override BuildingLevelDataBase GetBuildingLevelDataBase( int level )									{ return GetBuildingLevelData( level ); }
		
		public override void Initialize()
		{
			base.Initialize();
		}
		
		/// <summary>
		/// Runs the base refresh first and then caches the row for BuildingLevel. Keeping the null
		/// assignment means an unbuilt vault never exposes a stale row.
		/// </summary>
		protected override void UpdateLevelBasedValues()
		{
			base.UpdateLevelBasedValues();
			if( true==IsBuildingBuilt ) {
				CurrentPlayerProperties = GetBuildingLevelData( BuildingLevel );
			} else {
				CurrentPlayerProperties = null;
			}
		}
		
		/// <summary>
		/// Lazy iterator. The vault row lookup runs only after the consumer has read every base
		/// property, and an invalid level throws at that point.
		/// </summary>
		public override IEnumerable<BuildingGUIProperty> GetGUIProperties( int level )
		{
			foreach( var property in base.GetGUIProperties(level) ) {
				yield return property;
			}
			
			// The order of the four rows is coin storage, scrap storage, protected coins and
			// protected scraps. _Resources is shown as scraps.
			var levelData = GetBuildingLevelData( level );
            yield return new BuildingGUIProperty{ _Value=levelData._SoftCurrencyStorage._Coins,            _Configuration=_GUIPropertiesConfig._StorageCapacityCoins };
            yield return new BuildingGUIProperty{ _Value=levelData._SoftCurrencyStorage._Resources,        _Configuration=_GUIPropertiesConfig._StorageCapacityScraps };
            yield return new BuildingGUIProperty{ _Value=levelData._SoftCurrencyProtection._Coins,         _Configuration=_GUIPropertiesConfig._ProtectedCoins };
            yield return new BuildingGUIProperty{ _Value=levelData._SoftCurrencyProtection._Resources,     _Configuration=_GUIPropertiesConfig._ProtectedScraps };
		}
		
		/// <summary>
		/// Lists the vault's own four upgrade rows first and the base rows after them, the reverse
		/// of GetGUIProperties. The same upgradeProperty variable is refilled and yielded for each
		/// row.
		/// </summary>
		public override IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties( int level )
		{
			var upgradeProperty = new BuildingUpgradeGUIProperty();
			
			// Level 1 has no previous row, so a default-constructed row stands in and its fields
			// supply the previous values.
			var prevLevelData = (level == 1) ? new BuildingLevelData() : GetBuildingLevelData( level-1 );
			var currLevelData = GetBuildingLevelData( level );
			// MaxBuildingLevel equals the row count, so this reads the last row.
			var maxLevelData  = GetBuildingLevelData( MaxBuildingLevel );
			
			upgradeProperty._Configuration						= _GUIPropertiesConfig._UpgradeStorageCapacityCoins;
			upgradeProperty._PreviousLevelBaseValue				= prevLevelData._SoftCurrencyStorage._Coins;
			upgradeProperty._CurrentLevelBaseValue				= currLevelData._SoftCurrencyStorage._Coins;
			upgradeProperty._MaxLevelBaseValue					= maxLevelData._SoftCurrencyStorage._Coins;
			yield return upgradeProperty;

			upgradeProperty._Configuration						= _GUIPropertiesConfig._UpgradeStorageCapacityScraps;
			upgradeProperty._PreviousLevelBaseValue				= prevLevelData._SoftCurrencyStorage._Resources;
			upgradeProperty._CurrentLevelBaseValue				= currLevelData._SoftCurrencyStorage._Resources;
			upgradeProperty._MaxLevelBaseValue					= maxLevelData._SoftCurrencyStorage._Resources;
			yield return upgradeProperty;

			upgradeProperty._Configuration						= _GUIPropertiesConfig._UpgradeProtectedCoins;
			upgradeProperty._PreviousLevelBaseValue				= prevLevelData._SoftCurrencyProtection._Coins;
			upgradeProperty._CurrentLevelBaseValue				= currLevelData._SoftCurrencyProtection._Coins;
			upgradeProperty._MaxLevelBaseValue					= maxLevelData._SoftCurrencyProtection._Coins;
			yield return upgradeProperty;

			upgradeProperty._Configuration						= _GUIPropertiesConfig._UpgradeProtectedScraps;
			upgradeProperty._PreviousLevelBaseValue				= prevLevelData._SoftCurrencyProtection._Resources;
			upgradeProperty._CurrentLevelBaseValue				= currLevelData._SoftCurrencyProtection._Resources;
			upgradeProperty._MaxLevelBaseValue					= maxLevelData._SoftCurrencyProtection._Resources;
			yield return upgradeProperty;
			
			foreach( var property in base.GetUpgradeGUIProperties(level) ) {
				yield return property;
			}
		}
		
		[System.Serializable]
		public new class BuildingLevelData : BuildingLevelDataBase
		{
			[JsonProperty]						[SerializeField] [TableEditor.ExpandColumn]	public SoftCurrency _SoftCurrencyStorage	= new SoftCurrency();
			/// <summary>
			/// Protection uses the float currency type while storage uses SoftCurrency.
			/// </summary>
			[JsonProperty]						[SerializeField] [TableEditor.ExpandColumn]	public SoftCurrencyFloat _SoftCurrencyProtection	= new SoftCurrencyFloat();
		}
		
		[System.Serializable]
		struct GUIPropertiesConfig
		{
			[SerializeField]							public BuildingGUIProperty.Config	_StorageCapacityCoins;
			[SerializeField] [FormerlySerializedAs("_StorageCapacityResources")]	public BuildingGUIProperty.Config	_StorageCapacityScraps;
			[SerializeField]							public BuildingGUIProperty.Config	_ProtectedCoins;
			[SerializeField] [FormerlySerializedAs("_ProtectedResources")]	public BuildingGUIProperty.Config	_ProtectedScraps;

			[SerializeField]							public BuildingUpgradeGUIProperty.Config	_UpgradeStorageCapacityCoins;
			[SerializeField] [FormerlySerializedAs("_UpgradeStorageCapacityResources")]	public BuildingUpgradeGUIProperty.Config	_UpgradeStorageCapacityScraps;
			[SerializeField]							public BuildingUpgradeGUIProperty.Config	_UpgradeProtectedCoins;
			[SerializeField] [FormerlySerializedAs("_UpgradeProtectedResources")]			public BuildingUpgradeGUIProperty.Config	_UpgradeProtectedScraps;
		}
		
		[SerializeField] private GUIPropertiesConfig _GUIPropertiesConfig;
	}
}
