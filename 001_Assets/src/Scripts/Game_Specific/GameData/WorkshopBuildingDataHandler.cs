/*
 * Holds workshop building data and gathers the emplacements available in the workshop from every
 * GameData handler. It sorts them into an emplacement list, a turret list and a power generator
 * list. Initialize builds those lists before the base setup and computes property limits after it.
 * On each level refresh it caches the current row and tells every emplacement to update. It
 * forwards emplacement upgrade start and finish events, and it stores per-property minimum and
 * maximum values across the first and last levels of all turrets and generators.
 */
namespace Our
{
	using UnityEngine;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	
	[JsonObject(MemberSerialization.OptIn)]
	public class WorkshopBuildingDataHandler : BuildingDataHandlerBase
	{
		private const string TAG = "WorkshopBuildingDataHandler: ";
		private const string _BuildingLevelSaveKey = "Workshop/BuildingLevel";
		private const string _UpgradeTimerSaveKey = "Workshop/UpgradeTimer";
		
		[JsonProperty]
		[SerializeField]
		public List<BuildingLevelData>	_BuildingLevelData;
		private BuildingLevelData		_CurrentPlayerProperties;
		
		public override string GameDataTypeID { get { return "WorkshopBuilding"; } }
		public override string BuildingName	{ get { return Localisation.Get().GetString( "WORKSHOP_BUILDING_NAME" ); } }
		public override string BuildingLevelSaveKey { get { return _BuildingLevelSaveKey; } }
		protected override string BuildingTimerSaveKey { get { return _UpgradeTimerSaveKey; } }
		public override int MaxBuildingLevel { get { return _BuildingLevelData.Count; } set { _BuildingLevelData.SetSize( value ); } }
		
		/// <summary>
		/// Creates lists and purchase configs so that none of these fields is null before
		/// Initialize.
		/// </summary>
		public WorkshopBuildingDataHandler()
		{
			_MinPropertyValues					= new List<float>();
			_MaxPropertyValues					= new List<float>();
			_UpgradeEmplacementPurchaseConfig	= new GamePurchaseManager.PurchaseForSoftCurrencyConfiguration();
			_InstantEmplacementUpgradePurchaseConfig			= new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();
			
			_GUIPropertiesConfig = new GUIPropertiesConfig();
			_BuildingLevelData			    = new List<BuildingLevelData>();
		}

		public BuildingLevelData GetBuildingLevelData( int level )									{ return _BuildingLevelData[ level-1 ]; }
		public override BuildingLevelDataBase GetBuildingLevelDataBase( int level )				   	{ return GetBuildingLevelData( level ); }
		/// <summary>
		/// Building the lists first means UpdateLevelBasedValues, which iterates EmplacementList,
		/// finds them filled. The limits need the turret and generator lists, so they are computed
		/// last.
		/// </summary>
		public override void Initialize()
		{
			Initialize_EmplacementList();
			
			base.Initialize();
			
			Initialize_PropertiesLimits();
		}
		
		public BuildingLevelData CurrentPlayerProperties
		{
			get
			{
				// Logs the misuse but still returns the cached value, which is null while unbuilt.
				if( false==IsBuildingBuilt ) { Debug.LogError( TAG+"Accessing workshop building data while the building is not even built!" ); }
				return _CurrentPlayerProperties;
			}
			set
			{
				_CurrentPlayerProperties = value;
			}
		}
		
		/// <summary>
		/// After caching the row, this notifies every emplacement, so emplacement values derived
		/// from workshop properties follow the workshop level.
		/// </summary>
		protected override void UpdateLevelBasedValues()
		{
			base.UpdateLevelBasedValues();
			
			if( true==IsBuildingBuilt ) {
				_CurrentPlayerProperties = GetBuildingLevelData( BuildingLevel );
			} else {
				_CurrentPlayerProperties = null;
			}
			
			for( int i=0; i<EmplacementList.Count; i++ ) {
				EmplacementList[i].OnWorkshopPropertiesUpdated();
			}
		}
		
		public List<EmplacementDataHandlerBase> EmplacementList { get { return _EmplacementList; }	}
		public List<TurretDataHandlerBase> TurrentList			{ get { return _TurretList; } }
		public List<PowerGeneratorDataHandlerBase> PowerGeneratorList			{ get { return _PowerGeneratorList; } }

		/// <summary>
		/// Returns the first emplacement whose first level requires exactly the given workshop
		/// level, or null if none does.
		/// </summary>
		public EmplacementDataHandlerBase		FindEmplacementUnlockedOnLevel( int level )	{ return _EmplacementList.Find( (EmplacementDataHandlerBase e) => e.GetFirstLevelEmplacementData()._RequiredWorkshopBuildingLevel==level ); }
		public bool								IsEmplacementUpgrading() 					{ return _EmplacementList.Contains(e => e.IsUpgrading()); }
		/// <summary>
		/// Returns false for an unbuilt workshop even if an emplacement could otherwise upgrade.
		/// </summary>
		public bool								CanStartEmplacementUpgrade()				{ return IsBuildingBuilt && _EmplacementList.Contains( e => e.CanUpgradeNow()); }
		
		/// <summary>
		/// Rebuilds all three lists on every call. Only handlers that are emplacements and marked
		/// available in the workshop are added. Each one is also placed in the turret list or
		/// generator list when its type matches.
		/// </summary>
		private void Initialize_EmplacementList()
		{
			_EmplacementList 			= new List<EmplacementDataHandlerBase>();
			_TurretList 				= new List<TurretDataHandlerBase>();
			_PowerGeneratorList 		= new List<PowerGeneratorDataHandlerBase>();
			
			var gameData = GameData.Get();
			foreach( var dataHandlerKeyPair in gameData.AllDataHandlers )
			{
				var emplacement = dataHandlerKeyPair.Value as EmplacementDataHandlerBase;
				if( null!=emplacement && emplacement.IsAvailableInWorkshopBuilding ) {
					_EmplacementList.Add( emplacement );

					var turret = emplacement as TurretDataHandlerBase;
					if( null != turret ) {
						_TurretList.Add( turret );
					}

					var powerGenerator = emplacement as PowerGeneratorDataHandlerBase;
					if( null != powerGenerator ) {
						_PowerGeneratorList.Add( powerGenerator );
					}
				}
			}

			// system event hooks
			if( false==IsReinitializing ) {
				// The lists are recreated on reinitialization, but the emplacement objects and
				// their delegates remain. Subscribing again would raise each forwarded event
				// twice, so hooks are added only on the first initialization.
				_EmplacementList.ForEach( 
					(EmplacementDataHandlerBase emplacement) => {
						emplacement._OnEmplacementStartedUpgrade	+= () => OnEmplacementStartUpgrading( emplacement );
						// The new and old levels are dropped. Listeners get only the emplacement.
						emplacement._OnEmplacementLevelChanged		+= (newLevel,oldLevel) => OnEmplacementFinishUpgrading( emplacement );
					}
				);
			}
		}
		
		/// <summary>
		/// Public delegate, null until something subscribes. The private forwarder checks for null
		/// before invoking it.
		/// </summary>
		public Action<EmplacementDataHandlerBase> _OnEmplacementStartUpgrading;
		private void OnEmplacementStartUpgrading( EmplacementDataHandlerBase emplacement )
		{
			if( null!=_OnEmplacementStartUpgrading ) {
				_OnEmplacementStartUpgrading( emplacement );
			}
		}
		
		public Action<EmplacementDataHandlerBase> _OnEmplacementFinishUpgrading;
		private void OnEmplacementFinishUpgrading( EmplacementDataHandlerBase emplacement )
		{
			if( null!=_OnEmplacementFinishUpgrading ) {
				_OnEmplacementFinishUpgrading( emplacement );
			}
		}

		private List<EmplacementDataHandlerBase> _EmplacementList;
		private List<TurretDataHandlerBase> _TurretList;
		private List<PowerGeneratorDataHandlerBase> _PowerGeneratorList;
		
		public PowerGeneratorDataHandlerBase.PowerGeneratorProperties MaxPowerGeneratorProperties	{ get; private set; }
		public TurretDataHandlerBase.TurretProperties MaxTurretProperties { get; private set; }
		
		[SerializeField] 											public	GamePurchaseManager.PurchaseForSoftCurrencyConfiguration		_UpgradeEmplacementPurchaseConfig;
		[SerializeField] 											public	GamePurchaseManager.PurchaseForHardCurrencyConfiguration		_InstantEmplacementUpgradePurchaseConfig;

		public List<float>	MinPropertyValues { get { return _MinPropertyValues; } }
		public List<float>	MaxPropertyValues { get { return _MaxPropertyValues; } }
		private List<float> _MinPropertyValues;
		private List<float> _MaxPropertyValues;
		
		/// <summary>
		/// Sizes all three lists to the emplacement property count. The minimum starts at
		/// float.MaxValue and the maximum at 0, so the maximum never falls below 0 and a slot no
		/// emplacement reports keeps float.MaxValue as its minimum. Power generators are folded in
		/// first, then turrets.
		/// </summary>
		private void Initialize_PropertiesLimits()
		{
			var emplacementPropertyValuesCache = new List<float>();
			emplacementPropertyValuesCache.SetSize( EmplacementDataHandlerBase._PropertyTypesCount );

			MinPropertyValues.SetSize( EmplacementDataHandlerBase._PropertyTypesCount );
			MaxPropertyValues.SetSize( EmplacementDataHandlerBase._PropertyTypesCount );
			for( int i=0; i<MaxPropertyValues.Count; i++ ) {
				emplacementPropertyValuesCache[i]	= 0f;
				MinPropertyValues[i] 				= float.MaxValue;
				MaxPropertyValues[i] 				= 0f;
			}
			
			for( int i=0; i<_PowerGeneratorList.Count; i++ ) {
				UpdateEmplacementMinMaxValues( _PowerGeneratorList[i], emplacementPropertyValuesCache );
			}
			for( int i=0; i<_TurretList.Count; i++ ) {
				UpdateEmplacementMinMaxValues( _TurretList[i], emplacementPropertyValuesCache );
			}
		}
		
		/// <summary>
		/// Only the first and last levels are sampled, so intermediate levels are assumed to lie
		/// between them. For example, turret damage of 10 then 50 and generator damage of 20 then
		/// 30 give a minimum of 10 and a maximum of 50.
		/// </summary>
		private void UpdateEmplacementMinMaxValues( EmplacementDataHandlerBase emplacementDataHandler, List<float> emplacementPropertyValuesCache )
		{
			const float _NoValue = float.PositiveInfinity;
			
			for( int i=0; i<MaxPropertyValues.Count; i++ ) {
				// Fills every slot with the sentinel before each emplacement, so slots that
				// GetPropertyValues leaves unwritten are skipped rather than taken from a previous
				// emplacement.
				emplacementPropertyValuesCache[i] = _NoValue;
			}
			
			for( int i=0; i<2; i++ ) {
				if( 0==i ) {
					emplacementDataHandler.CalcPropertiesForFirstLevel().GetPropertyValues( emplacementPropertyValuesCache );
				} else {
					emplacementDataHandler.CalcPropertiesForLastLevel().GetPropertyValues( emplacementPropertyValuesCache );
				}
				
				for( int j=0; j<MaxPropertyValues.Count; j++ ) {
					// An exact comparison against positive infinity is reliable because the
					// sentinel is assigned directly, not computed.
					if( emplacementPropertyValuesCache[j] != _NoValue ) {
						MaxPropertyValues[j] = Mathf.Max( MaxPropertyValues[j], emplacementPropertyValuesCache[j] );
						MinPropertyValues[j] = Mathf.Min( MinPropertyValues[j], emplacementPropertyValuesCache[j] );
					}
				}
			}
		}
		
		/// <summary>
		/// Base rows come first, followed by the single damage bonus row.
		/// </summary>
		public override IEnumerable<BuildingGUIProperty> GetGUIProperties( int level )
		{
			foreach( var property in base.GetGUIProperties(level) ) {
				yield return property;
			}
			
			var levelData = GetBuildingLevelData( level );
			yield return new BuildingGUIProperty{ _Value=levelData._EmplacementDamageBonus,	_Configuration=_GUIPropertiesConfig._EmplacementDamageBonus };
		}
		
		public override IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties( int level )
		{
			var upgradeProperty = new BuildingUpgradeGUIProperty();
			
			// For level 1 a new row stands in, and its _EmplacementDamageBonus is the float
			// default 0.
			var prevLevelData	= (level == 1) ? new BuildingLevelData() : GetBuildingLevelData( level - 1 );
			var currLevelData	= GetBuildingLevelData( level );
			var maxLevelData	= GetBuildingLevelData( MaxBuildingLevel );

			upgradeProperty._Configuration					= _GUIPropertiesConfig._UpgradeEmplacementDamageBonus;
			upgradeProperty._PreviousLevelBaseValue			= prevLevelData._EmplacementDamageBonus;
			upgradeProperty._CurrentLevelBaseValue			= currLevelData._EmplacementDamageBonus;
			upgradeProperty._MaxLevelBaseValue				= maxLevelData._EmplacementDamageBonus;
			yield return upgradeProperty;
			
			// Base upgrade rows follow the workshop's own row.
			foreach( var property in base.GetUpgradeGUIProperties(level) ) {
				yield return property;
			}
		}
		
		[System.Serializable]
		public new class BuildingLevelData : BuildingLevelDataBase
		{
			[JsonProperty] [SerializeField] [TableEditor.IncrementedNumberColumn]	public	float 	_EmplacementDamageBonus;
		}
		
		[System.Serializable]
		struct GUIPropertiesConfig
		{
			[SerializeField]	public BuildingGUIProperty.Config		_EmplacementDamageBonus;
			[SerializeField]	public BuildingUpgradeGUIProperty.Config	_UpgradeEmplacementDamageBonus;
		}
		
		[SerializeField] private GUIPropertiesConfig						_GUIPropertiesConfig;
	}
}
