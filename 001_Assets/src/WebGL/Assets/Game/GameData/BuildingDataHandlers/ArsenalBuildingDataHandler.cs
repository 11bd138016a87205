/*
 * Holds the arsenal building's per-level table and its commander ability setup, and keeps the
 * values that depend on the level in step with the building level. Initialize first sets up each
 * commander ability handler from the matching ability data. It records, per property type, the
 * lowest and highest value found at each ability's first and last level, and only then runs the
 * base initialization. When level-based values update, the row for the current level is cached, or
 * cleared if the building is not built, and every soldier handler is notified. Level changes are
 * passed on to every ability handler, and ability upgrade start and finish are re-raised through
 * two public callbacks.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// With opt-in serialization only members marked JsonProperty go to JSON, so the ability
	/// handlers, cached row and min/max lists are left out.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class ArsenalBuildingDataHandler : BuildingDataHandlerBase
	{
		private const string TAG = "ArsenalBuildingDataHandler: ";

		private const string _BuildingLevelSaveKey = "Arsenal/BuildingLevel";
		private const string _UpgradeTimerSaveKey = "Arsenal/UpgradeTimer";

		/// <summary>
		/// One row per building level; level N is at index N-1, and the row count is
		/// MaxBuildingLevel.
		/// </summary>
		[SerializeField][JsonProperty]
		public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();
		
		/// <summary>
		/// Ability tables; each entry is paired with a handler by GameDataID in
		/// Initialize_CommanderAbilities.
		/// </summary>
		[SerializeField][JsonProperty]
		public CommanderAbilitiesData _CommanderAbilitiesData = new CommanderAbilitiesData();
		
		/// <summary>
		/// Row for the current level, set in UpdateLevelBasedValues; null while the building is not
		/// built.
		/// </summary>
		private BuildingLevelData _CurrentPlayerProperties = null;
		/// <summary>
		/// Raised with the handler whose upgrade started; may stay null.
		/// </summary>
		public Action< CommanderAbilityDataHandler > _OnAbilityStartUpgrade;
		public Action< CommanderAbilityDataHandler > _OnAbilityFinishUpgrade;

		/// <summary>
		/// Each handler's CommanderAbilityGameDataID must match an ability data entry, otherwise
		/// that entry is skipped with an error during initialization.
		/// </summary>
		[SerializeField][CommanderAbilitiesHandlersAttribute] CommanderAbilityDataHandlerArrayWrapper _CommanderAbilityDataHandlers =
			new CommanderAbilityDataHandlerArrayWrapper();

		/// <summary>
		/// Per property type minimum over all abilities; seeded with float.MaxValue, so a property
		/// that no ability sets keeps that seed.
		/// </summary>
		List< PropertyIndicatorWithProgressAndValueChange.Value > _MinCommanderPropertyValues =
			new List< PropertyIndicatorWithProgressAndValueChange.Value >();

		/// <summary>
		/// Per property type maximum over all abilities; seeded with 0.
		/// </summary>
		List< PropertyIndicatorWithProgressAndValueChange.Value > _MaxCommanderPropertyValues =
			new List< PropertyIndicatorWithProgressAndValueChange.Value >();
		
		[SerializeField] GUIPropertiesConfig _GUIPropertiesConfig;

		public override string GameDataTypeID
		{
			get { return "ArsenalBuilding"; }
		}
		public override string BuildingName
		{
			get { return Localisation.Get().GetString( "ARSENAL_BUILDING_NAME" ); }
		}

		public override string BuildingLevelSaveKey { get { return _BuildingLevelSaveKey; } }
		protected override string BuildingTimerSaveKey { get { return _UpgradeTimerSaveKey; } }

		/// <summary>
		/// The setter passes the new count to SetSize on the level list, so the level count and the
		/// table size are the same value.
		/// </summary>
		public override int MaxBuildingLevel 
		{ 
			get { return _BuildingLevelData.Count; } 
			set { _BuildingLevelData.SetSize( value ); }
		}
		
		/// <summary>
		/// Levels are 1-based: level 1 reads index 0, and level 0 or a level above the row count
		/// throws from the List indexer.
		/// </summary>
		public BuildingLevelData GetBuildingLevelData( int level )
		{ return _BuildingLevelData[ level - 1 ]; }
		
		public override BuildingLevelDataBase GetBuildingLevelDataBase( int level )
		{ return GetBuildingLevelData( level ); }
		
		public override void DeInitialize()
		{
		   base.DeInitialize();
		}
		
		/// <summary>
		/// Ability handlers and the min/max values are set up before base.Initialize runs.
		/// </summary>
		public override void Initialize()
		{
			Initialize_CommanderAbilities();
			
			base.Initialize();
		}
		
		/// <summary>
		/// Base handling runs first, then each ability handler is told about the new arsenal level.
		/// </summary>
		protected override void OnBuildingLevelChanged()
		{
         base.OnBuildingLevelChanged();

         for( int abilityIndex = 0; abilityIndex < _CommanderAbilityDataHandlers.Count; ++abilityIndex )
            _CommanderAbilityDataHandlers[ abilityIndex ].OnArsenalBuildingLevelChanged();
		}
		
		/// <summary>
		/// The getter logs an error when the building is not built but still returns the cached
		/// value, which is null after an update in that state.
		/// </summary>
		public BuildingLevelData CurrentPlayerProperties
		{
		   get 
		   {
		      if( IsBuildingBuilt == false )
		         Debug.LogError( "ArsenalBuildingDataHandler: Accessing arsenal building data while" +
		            " the building is not even built!" );
		      
		      return _CurrentPlayerProperties;
		   }
		   
		   set { _CurrentPlayerProperties = value; }
		}
		
		/// <summary>
		/// The row is cached before the soldier handlers are notified, so they read the current
		/// level's values.
		/// </summary>
		protected override void UpdateLevelBasedValues()
		{
			base.UpdateLevelBasedValues();

			if( IsBuildingBuilt )
				_CurrentPlayerProperties = GetBuildingLevelData( BuildingLevel );
			else
				_CurrentPlayerProperties = null;

			var gameData = GameData.Get();
			
			for( int index = 0; index < gameData.GetSoldierDataHandlersCount(); ++index )
            	gameData.GetSoldierDataHandler( index ).OnArsenalPropertiesUpdated();
		}
		
		public ArrayWrapperBase< CommanderAbilityDataHandler > CommanderAbilityDataHandlers
		{ get { return _CommanderAbilityDataHandlers; } }
		
		public List< PropertyIndicatorWithProgressAndValueChange.Value > MinCommanderPropertyValues
		{ get { return _MinCommanderPropertyValues; } }
		
		public List< PropertyIndicatorWithProgressAndValueChange.Value > MaxCommanderPropertyValues
		{ get { return _MaxCommanderPropertyValues; } }
		
		public int GetCommanderAbilityHandlerCount() { return _CommanderAbilityDataHandlers.Count; }
		
		/// <summary>
		/// True when at least one handler reports IsAvailable.
		/// </summary>
		public bool ContainsAvailableCommanderAbilities()
		{
			return _CommanderAbilityDataHandlers.Find( abilityDataHandler => abilityDataHandler.IsAvailable ) != null;
		}
		
		public CommanderAbilityDataHandler GetCommanderAbilityHandler( int index )
		{ return _CommanderAbilityDataHandlers[ index ]; }
		
		public CommanderAbilityDataHandler GetCommanderAbilityHandler( string abilityGameDataID )
		{ return _CommanderAbilityDataHandlers.Find( h => h.CommanderAbilityGameDataID == abilityGameDataID ); }
		
		public bool IsCommanderAbilityUpgrading()
		{ return _CommanderAbilityDataHandlers.Find( h => h.IsUpgrading() ) != null; }
		
		/// <summary>
		/// Requires the building to be built and at least one handler able to upgrade now.
		/// </summary>
		public bool CanStartAbilityUpgrade()
		{
			return IsBuildingBuilt && _CommanderAbilityDataHandlers.Find( h => h.CanUpgradeNow() ) != null;
		}
		
		/// <summary>
		/// Matches on the ability's first-level required arsenal level and returns the first
		/// handler found.
		/// </summary>
		public CommanderAbilityDataHandler FindCommanderAbilityHandlerUnlockedOnLevel( int level )
		{
			return _CommanderAbilityDataHandlers.Find( 
				c => c.GetFirstLevelAbilityData()._RequiredArsenalBuildingLevel == level );
		}

		/// <summary>
		/// Min/max example for one property: ability A has 5 at its first level and 20 at its last,
		/// and B has 8 and 12. Min goes MaxValue→5→5→5→5 = 5 and Max goes 0→5→20→20→20 = 20,
		/// assuming Value.Min and Value.Max return the smaller and the larger value.
		/// </summary>
		void Initialize_CommanderAbilities()
		{
			var tempValues = new List< PropertyIndicatorWithProgressAndValueChange.Value >();
			// Scratch buffer with one slot per property type, refilled for each ability.
			tempValues.SetSize( CommanderAbilityDataBase._PropertyTypesCount );

			MinCommanderPropertyValues.SetSize( CommanderAbilityDataBase._PropertyTypesCount );
			MaxCommanderPropertyValues.SetSize( CommanderAbilityDataBase._PropertyTypesCount );
			
			PropertyIndicatorWithProgressAndValueChange.Value value;
			for( int index = 0; index < MaxCommanderPropertyValues.Count; ++index )
			{
				// Value accepts a float assignment, so the loop seeds every slot from plain
				// floats.
				value = 0.0f;
				tempValues[ index ] = value;
				
				value = float.MaxValue;
				MinCommanderPropertyValues[ index ] = value;

				value = 0.0f;
				MaxCommanderPropertyValues[ index ] = value;
			}

			var abilityDataList = _CommanderAbilitiesData.GetAbilityDataList();
			for( int abilityIndex = 0; abilityIndex < abilityDataList.Count; ++abilityIndex )
			{
				var abilityData = abilityDataList[ abilityIndex ];
				
				var abilityDataHandler = _CommanderAbilityDataHandlers
					.Find( h => h.CommanderAbilityGameDataID == abilityData.GameDataID );
				// An ability with no handler adds nothing to the min/max lists.
				if( abilityDataHandler == null )
				{
					Debug.LogError( "Ability handler is not in handler list: {0}!".Format_( abilityData.GameDataID ), this );
					continue;
				}
				
				// The handler must be initialized with its data before its first and last level
				// data are read below.
				abilityDataHandler.Initialize( abilityData );
				
				// Reset to _NoValue for each ability so values left from the previous ability are
				// not counted for this one.
				for( int index = 0; index < MaxCommanderPropertyValues.Count; ++index )
					tempValues[ index ] = PropertyIndicatorWithProgressAndValueChange.Value._NoValue;

				// Pass 0 reads the first level and pass 1 the last; levels in between are never
				// looked at.
				for( int i = 0; i < 2; ++i )
				{
					if( i == 0 )
						abilityDataHandler.GetFirstLevelAbilityData().AbilityProperties.GetPropertyValues( tempValues );
					else
						abilityDataHandler.GetLastLevelAbilityData().AbilityProperties.GetPropertyValues( tempValues );
					
					for( int index = 0; index < MaxCommanderPropertyValues.Count; ++index )
					{
						var newPropertyValue = tempValues[ index ];
						// Unset entries are skipped, so properties an ability lacks do not pull
						// the minimum or maximum toward the seed.
						if( newPropertyValue.IsSet == false )
							continue;

						MinCommanderPropertyValues[ index ] = MinCommanderPropertyValues[ index ].Min( tempValues[ index ] );
						MaxCommanderPropertyValues[ index ] = MaxCommanderPropertyValues[ index ].Max( tempValues[ index ] );
					}
				}
			}
			
             // Listeners are attached only when IsReinitializing is false, so running
             // initialization again does not attach a second set.
             if( IsReinitializing == false )
             {
                _CommanderAbilityDataHandlers.ForEach( abilityHandler =>
                {
                    // The lambda captures abilityHandler so the callback knows which ability
                    // raised it.
                    abilityHandler._OnAbilityStartedUpgrade += () => { OnAbilityStartUpgrade( abilityHandler ); };
                    // Any level change counts as a finished upgrade; newLevel and oldLevel are
                    // ignored.
                    abilityHandler._OnAbilityLevelChanged +=
                            ( newLevel, oldLevel ) => { OnAbilityFinishUpgrade( abilityHandler ); };
                } );
             }
		}
		
		void OnAbilityStartUpgrade( CommanderAbilityDataHandler abilityHandler )
		{
		    if( _OnAbilityStartUpgrade != null )
		        _OnAbilityStartUpgrade( abilityHandler );
		}
		
		void OnAbilityFinishUpgrade( CommanderAbilityDataHandler abilityHandler )
		{
		    if( _OnAbilityFinishUpgrade != null )
		        _OnAbilityFinishUpgrade( abilityHandler );
		}

		/// <summary>
		/// Lazy iterator: the base properties are yielded first, and the level row is looked up
		/// only when enumeration gets past them.
		/// </summary>
		public override IEnumerable< BuildingGUIProperty > GetGUIProperties( int level )
		{
			foreach( var p in base.GetGUIProperties( level ) )
				yield return p;
			
			var levelData = GetBuildingLevelData( level );

			yield return new BuildingGUIProperty( levelData._TroopDamageBonus, _GUIPropertiesConfig._TroopDamageBonus );
		}
		
		public override IEnumerable< BuildingUpgradeGUIProperty > GetUpgradeGUIProperties( int level )
		{
			var upgradeProperty = new BuildingUpgradeGUIProperty();
			
			// Level 1 has no previous row, so a new BuildingLevelData stands in and its
			// _TroopDamageBonus is 0. For level 1 of 5, the entry shows 0, row 0 and row 4.
			BuildingLevelData prevLevelData = level == 1 ? new BuildingLevelData() : GetBuildingLevelData( level - 1 );
			BuildingLevelData currLevelData = GetBuildingLevelData( level );
			BuildingLevelData maxLevelData = GetBuildingLevelData( MaxBuildingLevel );

			upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeTroopDamageBonus;
			upgradeProperty._PreviousLevelBaseValue = prevLevelData._TroopDamageBonus;
			upgradeProperty._CurrentLevelBaseValue = currLevelData._TroopDamageBonus;
			upgradeProperty._MaxLevelBaseValue = maxLevelData._TroopDamageBonus;
			yield return upgradeProperty;

			// Unlike GetGUIProperties, the arsenal entry comes before the base entries here.
			foreach( var p in base.GetUpgradeGUIProperties( level ) )
				yield return p;
		}

		[Serializable]
		public class BuildingLevelData : BuildingLevelDataBase
		{
			/// <summary>
			/// Troop damage bonus for this level, shown in both GUI property lists.
			/// </summary>
			[TableEditor.IncrementedNumberColumn][JsonProperty][SerializeField]
			public float _TroopDamageBonus;

			[JsonProperty][SerializeField]
			public int _MaxAbilityTypesInBattle;
		}
		
		[Serializable]
		public class CommanderAbilitiesData
		{
			[JsonProperty][TableEditor.RowDataContainer][SerializeField]
			public CommanderAbilityDataExplosiveBarrage _ExplosiveBarrage;
			
			[JsonProperty][TableEditor.RowDataContainer][SerializeField]
			public CommanderAbilityDataSabotage _Sabotage;
			
			[JsonProperty][TableEditor.RowDataContainer][SerializeField]
			public CommanderAbilityDataFieldRepairs _FieldRepairs;

			/// <summary>
			/// A new list is built on each call in a fixed order: ExplosiveBarrage, Sabotage,
			/// FieldRepairs.
			/// </summary>
			public List< CommanderAbilityDataBase > GetAbilityDataList()
			{
				var abilityDataList = new List< CommanderAbilityDataBase >();
				abilityDataList.Add( _ExplosiveBarrage );
				abilityDataList.Add( _Sabotage );
				abilityDataList.Add( _FieldRepairs );
				return abilityDataList;
			}
		}
		
		[Serializable]
		class CommanderAbilityDataHandlerArrayWrapper : ArrayWrapperBase< CommanderAbilityDataHandler > {}

		/// <summary>
		/// Display configs for the troop damage bonus entries in the two GUI property lists.
		/// </summary>
		[Serializable]
		struct GUIPropertiesConfig
		{
			[SerializeField] public BuildingGUIProperty.Config _TroopDamageBonus;
			[SerializeField] public BuildingUpgradeGUIProperty.Config _UpgradeTroopDamageBonus;
		}
	}
}
