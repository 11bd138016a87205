using System;
using System.Collections.Generic;
using Our.TableEditor;
using UnityEngine;
using UnityEngine.Serialization;
using Newtonsoft.Json;

namespace Our
{
	/// <summary>
	/// Implementations for every emplacement must inherit this base implementation.
	/// It manages all common data values of emplacements.
	/// </summary>
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public abstract class EmplacementDataHandlerBase : GameDataHandlerBase, IExperienceSource
	{
		private const string TAG = @"EmplacementDataHandlerBase: ";

		/// <summary>
		/// The keys embed GameDataTypeID. Changing either format orphans existing saves.
		/// </summary>
		private const string _CurrentLevelSaveKeyBase = "Emplacement/{0}/Level";
		private const string _UpgradeTimerSaveKeyBase = "Emplacement/{0}/UpgradeTimer";

		public const int _MinEmplacementLevel = 1;

		/// <summary>
		/// Prefab asset to instantiate when this emplacement spawns during game session.
		/// </summary>
		[UnityEngine.SerializeField]
		private GameObject _SpawnPrefab = null;

		/// <summary>
		/// Section for accessing Emplacement information at every of its levels. 
		/// </summary>
		[UnityEngine.SerializeField]
		private LevelSprites _LevelIcons = null;

		[UnityEngine.SerializeField]
		private LevelSprites _LevelBigImages = null;

		#region EmplacementDataHandlerBaseDelegates

		public delegate void OnEmplacementLevelChangedDelegate( int newLevel, int oldLevel );

		public OnEmplacementLevelChangedDelegate _OnEmplacementLevelChanged;

		public delegate void OnEmplacementStartedUpgradeDelegate();

		public OnEmplacementStartedUpgradeDelegate _OnEmplacementStartedUpgrade;
		#endregion

		public abstract string EmplacementName { get; }

		public abstract string EmplacementDescription { get; }

		/// <summary>
		/// Maximum emplacement level of this emplacement.
		/// </summary>
		public abstract int MaxEmplacementLevel { get; }

		public abstract EmplacementLevelDataBase GetEmplacementLevelData( int level );

		public abstract EmplacementPropertiesBase GetEmplacementProperties( int level );

		/// <summary>
		/// Contains current player's emplacement properties. Is always up-to-date with current emplacement level.
		/// And in combination with workshop affected properties.
		/// </summary>
		public abstract EmplacementPropertiesBase PlayersEmplacementProperties { get; protected set; }

		/// <summary>
		/// Creates an object instance of emplacement properties.
		/// Use this method only to store emplacement properties, don't put any calculations in this method.
		/// E.g. each emplacement has different properties, they are also named differently, but implementations
		/// always must call their own "EmplacementPropertiesBase" inherited object. Also, those objects are different for every emplacement,
		/// so we can reuse them for constructing properties for certain level in "CalcPropertiesForLevel" method.
		/// </summary>
		/// <returns></returns>
		protected abstract EmplacementPropertiesBase CreateEmplacementPropertiesInstance();

		/// <summary>
		/// Keep in mind that even though for each emplacement implementation might has different amount of
		/// modifier properties, and thus returned object is different - they must always be a derived object from the "EmplacementPropertyModifiersBase".
		/// </summary>
		/// <returns></returns>
		protected abstract EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance();

		protected abstract void ModifyDamageProperty( EmplacementPropertiesBase emplacementProperties, float damageModifier );

		[UnityEngine.SerializeField]
		private bool _IsAvailableInWorkshopBuilding = true;

		private GameDataTimer _UpgradeTimer = new GameDataTimer();

		protected EmplacementDataHandlerBase() { }

		#region emplacement properties (members & initialization)

		// number of all emplacement properties
		public static readonly int _PropertyTypesCount = Enum.GetValues( typeof(PropertyType) ).Length;

		/// <summary>
		/// Property type which is used for identifying certain property in program.
		/// </summary>
		public enum PropertyType
		{
			/// <summary>
			/// Values double as indices into the values list in GetPropertyValues.
			/// _PropertyTypesCount counts the members, so the values must stay contiguous from 0.
			/// </summary>
			Health = 0, Damage = 1, Range = 2, Power = 3, CommandPoints = 4, ProjectileTravelSpeed = 5,
			DamageTickDuration = 6, Duration = 7, SpeedModificator = 8, RetargetingIntervalSeconds = 9,
			SplashDamageCoefficient = 10,
		}
		#endregion emplacement properties (members & initialization)

		#region IExperienceSource implementation
		OnExperienceSourceChangedDelegate IExperienceSource.OnExperienceSourceChanged { get; set; }

		/// <summary>
		/// Gets currently acquired XP from all its levels until current level.
		/// </summary>
		/// <returns></returns>
		int IExperienceSource.CalcCurrentExperience()
		{
			int currentExp = 0;

			// Sums the XP of levels 1 through CurrentLevel inclusive, modifier included. If levels
			// 1 to 3 provide 10, 20 and 30, level 3 yields 60. Level 0 yields 0.
			for (int iLevel = 1;iLevel <= CurrentLevel;iLevel++) currentExp += GetEmplacementLevelData( iLevel )._ProvidedExperience;

			return currentExp;
		}
		#endregion IExperienceSource implementation

		/// <summary>
		/// Read only property for accessing prefab instance to be spawned in game.
		/// </summary>
		public GameObject SpawnPrefab
		{
			get { return _SpawnPrefab; }
		}

		public Sprite Icon { get; private set; }

		public Sprite BigImage { get; private set; }

		public bool IsAvailableInWorkshopBuilding { get { return _IsAvailableInWorkshopBuilding; } }

		public int GetCurrentWorkshopBuildingLevel()
		{
			return GameData.Get().WorkshopBuildingDataHandler.BuildingLevel;
		}

		#region IDataHandler implementation
		/// <summary>
		/// Make sure all operations are properly closed.
		/// </summary>
		public override void DeInitialize()
		{
			base.DeInitialize();

			// clear out possible references to internal methods
			this._UpgradeTimer._OnReachZero = null;
			// A fresh timer means the next Initialize loads the saved state into an empty
			// instance.
			this._UpgradeTimer = new GameDataTimer();
		}

		public override void Initialize()
		{
			base.Initialize();

			// Order matters: the saved level must be loaded before UpdateLevelBasedValues derives
			// icons and properties from it.
			this.CheckDataValues();
			this.Initialize_Level();
			this.UpdateLevelBasedValues();
		}
		#endregion IDataHandler implementation

		#region helper methods

		/// <summary>
		/// Finds icon corresponding to given level.
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		public Sprite FindIconForLevel( int level )
		{
			return _LevelIcons.FindSpriteForLevel( level );
		}

		public Sprite FindBigImageForLevel( int level )
		{
			return this._LevelBigImages.FindSpriteForLevel( level );
		}

		protected void UpdateLevelBasedValues()
		{
			this.Icon = this.FindIconForLevel( this.CurrentLevel );
			this.BigImage = this.FindBigImageForLevel( this.CurrentLevel );
			this.UpdateLevelBasedValues_Properties();
		}

		#endregion helper methods

		#region level section methods

		/// <summary>
		/// Reads add LevelModifier to the stored level, but writes go only to _CurrentLevel. With
		/// stored level 2 and modifier 1, every level-based lookup uses 3. Only _CurrentLevel is
		/// saved, so the modifier is never persisted.
		/// </summary>
		public int CurrentLevel { get { return this._CurrentLevel + this.LevelModifier; } private set { this._CurrentLevel = value; } }
		protected int _CurrentLevel;

		/// <summary>
		/// Used for simulating emplacement level. So we can calculate all methods data based on this modifier.
		/// e.g. current level 2, level modifier = 1 => all level based data are as if level was 3.
		/// </summary>
		public int LevelModifier { get { return this._LevelModifier; } set { this._LevelModifier = value; this.UpdateLevelBasedValues(); } }
		protected int _LevelModifier;

		public bool IsEmplacementCreated { get { return this.CurrentLevel >= _MinEmplacementLevel; } }

		public bool IsAtMaxLevel { get { return this.CurrentLevel >= this.MaxEmplacementLevel; } }

		public IRemainingTime UpgradeTimer { get { return this._UpgradeTimer; } }

		/// <summary>
		/// Returns level data for first emplacement level.
		/// </summary>
		/// <returns></returns>
		public EmplacementLevelDataBase GetFirstLevelEmplacementData()
		{
			return this.GetEmplacementLevelData( _MinEmplacementLevel );
		}

		/// <summary>
		/// Returns level data for current emplacement level.
		/// </summary>
		/// <returns></returns>
		public EmplacementLevelDataBase GetCurrentLevelEmplacementData()
		{
			return this.GetEmplacementLevelData( this.CurrentLevel );
		}

		/// <summary>
		/// Returns level data for next emplacement level.
		/// </summary>
		/// <returns></returns>
		public EmplacementLevelDataBase GetNextLevelEmplacementData()
		{
			return this.GetEmplacementLevelData( this.CurrentLevel + 1 );
		}

		#region update methods

		/// <summary>
		/// Returns true if this emplacement type is currently being upgraded, otherwise false.
		/// </summary>
		/// <returns></returns>
		public bool IsUpgrading()
		{
			return this._UpgradeTimer.IsTimerRunning();
		}

		/// <summary>
		/// Returns if player can upgrade this emplacement.
		/// </summary>
		/// <returns></returns>
		public bool CanUpgrade()
		{
			bool isEmplacementUpgrading = this.IsUpgrading();
			bool canUpgrade = !isEmplacementUpgrading;
			if ( !canUpgrade ) return false;

			bool isAtMaxLevel = this.IsAtMaxLevel;
			canUpgrade = !isAtMaxLevel;
			if ( !canUpgrade ) return false;

			// Only reached after the max-level check, so CurrentLevel + 1 never exceeds
			// MaxEmplacementLevel here.
			int requiredArsenalBuildingLevel = this.GetNextLevelEmplacementData()._RequiredWorkshopBuildingLevel;
			bool isNextLevelUnlocked = requiredArsenalBuildingLevel <= this.GetCurrentWorkshopBuildingLevel();
			canUpgrade = isNextLevelUnlocked;
			return canUpgrade;
		}

		/// <summary>
		/// Returns if player can upgrade this emplacement right now.
		/// That means there are no other emplacements upgrading (constraint is set by the game).
		/// </summary>
		/// <returns></returns>
		public bool CanUpgradeNow()
		{
			bool baseCanUpgrade = this.CanUpgrade();
			if ( !baseCanUpgrade ) return false;
			// Only one emplacement may upgrade at a time across the whole workshop.
			bool canUpgrade = !GameData.Get().WorkshopBuildingDataHandler.IsEmplacementUpgrading();
			return canUpgrade;
		}

		public bool Upgrade()
		{
			if ( this.CanUpgradeNow() )
			{
				// it doesn't matter whether current building is built or not - just take calculated upgrade cost
				GamePurchaseManager.Get().PurchaseForSoftCurrency(
					GameData.Get().WorkshopBuildingDataHandler._UpgradeEmplacementPurchaseConfig,
					this.GetNextLevelEmplacementData()._UpgradeCost,
					this.ExecuteUpgrade );

				// True only means the purchase was requested. The timer starts later, in
				// ExecuteUpgrade.
				return true;
			}
			return false;
		}

		private void CheckDataValues()
		{
			// first level emplacement upgrades are done automatically
			EmplacementLevelDataBase emplacementLevelUpgradeData = this.GetEmplacementLevelData( _MinEmplacementLevel );

			if ( this.IsAvailableInWorkshopBuilding )
			{
				// detect misconfiguration
				if ( emplacementLevelUpgradeData._UpgradeCost._SoftCurrencyCost._Coins > 0
					|| emplacementLevelUpgradeData._UpgradeCost._SoftCurrencyCost._Resources > 0
					|| emplacementLevelUpgradeData._UpgradeTime > 0 )
				{
					Debug.LogError( "Level " + _MinEmplacementLevel + " upgrade cost for " + this.GameDataTypeID + " emplacement is set to non-zero value! First level emplacement upgrades are automatic and free by design." );
				}
			}
		}

		/// <summary>
		/// Starts the upgrade of emplacement to next level.
		/// </summary>
		/// <returns></returns>
		private bool ExecuteUpgrade()
		{
			// This is a purchase callback, so the checks are repeated here. The state may have
			// changed since Upgrade was called. The result is handed back to the purchase manager.
			bool canUpgradeNow = this.CanUpgradeNow();

			if ( canUpgradeNow )
			{
				this._UpgradeTimer.StartTimer(
					this.GetEmplacementLevelData( this.CurrentLevel + 1 )._UpgradeTime );
				// Saved at once so the running upgrade is restored by Initialize_Level after a
				// restart.
				this._UpgradeTimer.Save( GameSaveController.Get(), this.GetUpgradeTimerSaveKey() );

				if ( this._OnEmplacementStartedUpgrade != null ) this._OnEmplacementStartedUpgrade();
			}

			return canUpgradeNow;
		}

		/// <summary>
		/// Returns if the upgrade timer can be shortcut by paying certain amount of hard currency.
		/// </summary>
		public bool CanInstantFinishUpgrade()
		{
			// Requiring remaining time above zero means instant finish is never offered for an
			// already elapsed timer.
			return this.IsUpgrading() && this._UpgradeTimer.CalcRemainingSeconds() > 0;
		}

		/// <summary>
		/// Returns amount of hard currency needed for instant finish of current upgrade timer.
		/// </summary>
		/// <returns></returns>
		public int CalcInstantFinishUpgradeCostHC()
		{
			// Stays 0 whenever instant finish is not possible. Otherwise the price comes from the
			// seconds remaining at the moment of the call.
			int instantFinishUpgradeCostHC = 0;

			if ( this.CanInstantFinishUpgrade() )
			{
				instantFinishUpgradeCostHC = GameData.Get().PlayerDataHandler.CalcTimeToHardCurrency( this._UpgradeTimer.CalcRemainingSeconds() );
			}

			return instantFinishUpgradeCostHC;
		}

		/// <summary>
		/// Just upgrades to next level regardless of remaining time or being upgrade (why not e.g. admin cheat command or starting loadout).
		/// </summary>
		public void ForceInstantUpgrade()
		{
			// Skips cost and timer, but still needs CanUpgrade: no running upgrade, not at max
			// level, workshop level high enough. Other emplacements upgrading do not block it.
			if ( this.CanUpgrade() ) this.IncreaseEmplacementLevel();
		}

		public void InstantFinishUpgrade()
		{
			if ( this.CanInstantFinishUpgrade() )
			{
				GamePurchaseManager.Get().PurchaseForHardCurrency(
					GameData.Get().WorkshopBuildingDataHandler._InstantEmplacementUpgradePurchaseConfig,
					new BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration( this.CalcInstantFinishUpgradeCostHC() ),
					this.ExecuteInstantFinishUpgrade );
			}
		}

		private bool ExecuteInstantFinishUpgrade()
		{
			// Re-checked in the callback, because the timer may have reached zero while the
			// purchase was pending.
			bool isEmplacementUpgrading = this.CanInstantFinishUpgrade();

			if ( isEmplacementUpgrading )
			{
				// The level is not raised here. IncreaseEmplacementLevel is only called from
				// OnUpgradeTimerFinished and ForceInstantUpgrade.
				this._UpgradeTimer.FastForwardTimerToNow();
				this._UpgradeTimer.Save( GameSaveController.Get(), this.GetUpgradeTimerSaveKey() );
			}

			return isEmplacementUpgrading;
		}

		/// <summary>
		/// Returns if emplacement is locked (must be unlocked by building total level).
		/// </summary>
		/// <returns></returns>
		public bool IsLocked()
		{
			// Only a never-created emplacement, at level 0, can be locked. Once created, it is
			// never reported as locked, whatever the workshop level.
			return this.CurrentLevel == 0
				&& this.GetEmplacementLevelData( _MinEmplacementLevel )._RequiredWorkshopBuildingLevel > this.GetCurrentWorkshopBuildingLevel();
		}

		/// <summary>
		/// Returns the related workshop building level when emplacement is unlocked.
		/// </summary>
		/// <returns></returns>
		public int GetUnlockLevel()
		{
			// At max level there is no next level, so the current level's requirement is returned
			// instead.
			return ( !this.IsAtMaxLevel ? this.GetNextLevelEmplacementData() : this.GetCurrentLevelEmplacementData() )._RequiredWorkshopBuildingLevel;
		}

		#endregion update methods

		#region level save helper methods
		/// <summary>
		/// Loads saved level for the emplacement.
		/// </summary>
		protected void Initialize_Level()
		{
			// A missing key yields 0, which means not created, since IsEmplacementCreated needs at
			// least level 1.
			this.CurrentLevel = GameSaveController.Get().GetInt( this.GetCurrentLevelSaveKey(), 0 );
			this._UpgradeTimer.Load( GameSaveController.Get(), this.GetUpgradeTimerSaveKey() );
			// Subscribed with += on every Initialize. DeInitialize clears the handler and replaces
			// the timer, so a later Initialize subscribes only once.
			this._UpgradeTimer._OnReachZero += this.OnUpgradeTimerFinished;
		}

		private void OnUpgradeTimerFinished( GameDataTimer timer )
		{
			// The level only rises when the timer reports the operation can finish. The timer is
			// stopped and saved before the level changes.
			if ( this._UpgradeTimer.CanFinishTimedOperation )
			{
				this._UpgradeTimer.StopTimer();
				this._UpgradeTimer.Save( GameSaveController.Get(), this.GetUpgradeTimerSaveKey() );
				this.IncreaseEmplacementLevel();
			}
		}

		/// <summary>
		/// Increases emplacement level.
		/// </summary>
		private void IncreaseEmplacementLevel()
		{
			// Every path into this method can hit the cap. When at max, it logs and leaves both
			// level and save untouched.
			if ( this.IsAtMaxLevel )
			{
				Debug.LogWarning( TAG + "Can't upgrade emplacement, already at maximum level.");
				return;
			}

			int oldEmplacementLevel = this.CurrentLevel;
			int newEmplacementLevel = this.CurrentLevel + 1;

			// Increments the raw field rather than CurrentLevel, so the modifier is not baked into
			// the saved level. The old and new levels reported to listeners still include the
			// modifier.
			this._CurrentLevel = this._CurrentLevel + 1;
			GameSaveController.Get().SetInt( this.GetCurrentLevelSaveKey(), this._CurrentLevel );

			this.UpdateLevelBasedValues();
			// Runs after UpdateLevelBasedValues, so experience listeners and level-change
			// listeners see the new icon and properties.
			this.ExperienceSourceChanged();

			if ( this._OnEmplacementLevelChanged != null ) this._OnEmplacementLevelChanged( newEmplacementLevel, oldEmplacementLevel );
		}

		public string GetCurrentLevelSaveKey()
		{
			return _CurrentLevelSaveKeyBase.Format_( this.GameDataTypeID );
		}

		private string GetUpgradeTimerSaveKey()
		{
			return _UpgradeTimerSaveKeyBase.Format_( this.GameDataTypeID );
		}

		#endregion level save helper methods

		#endregion level section methods

		/// <summary>
		/// Calculates emplacement properties.
		/// Emplacement properties are customized and updated by emplacement's PropertyModifiers.
		/// Emplacement PropertyModifiers are combined from emplacement level properties (levelModifier).
		/// That means: for example player has bought player property "x2 emplacement health",
		/// now player properties object (GameData.Get().PlayerDataHandler.CurrentPlayerProperties.PlayerEmplacementsModifiers)
		/// is continuously updated from workshop data (WorkshopBuildingDataHandler.OnAssemblyLineLevelDataUpdate)
		/// which provides given property for configured levels in emplacement level data.
		/// And calculated instance is finally returned by this method.
		/// So properties calculation chain:
		/// WorkshopBuildingDataHandler ->
		/// GameData.Get().PlayerDataHandler.CurrentPlayerProperties.PlayerEmplacementsModifiers ->
		/// EmplacementProperties (return from CalcPropertiesForLevel)
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		public EmplacementPropertiesBase CalcPropertiesForLevel( int level )
		{
			EmplacementPropertiesBase properties = this.CreateEmplacementPropertiesInstance();
			// _Level keeps the requested level, so level 0 reports 0 even though its values come
			// from level 1 after the clamp below.
			properties._Level = level;

			// we want to include impact of base level data required by upgrades, etc. 
			level = Mathf.Max( level, _MinEmplacementLevel );

			// level base emplacement properties
			EmplacementLevelDataBase levelData = this.GetEmplacementLevelData( level );
			UpdateEmplacementProperties( levelData, properties );

			// complex emplacement properties (properties + player game session based modifiers)
			EmplacementPropertyModifiersBase globalModifier = this.CreateEmplacementPropertyModifiersInstance();
			// The subclass fills the fresh modifier first, and only then is it applied. The base
			// hook does nothing, so the level values stay unmodified unless it is overridden.
			this.CombineEmplacementPropertiesModifiers( globalModifier );
			globalModifier.ModifyEmplacementProperties( properties );

			WorkshopBuildingDataHandler workshopDataHandler = GameData.Get().WorkshopBuildingDataHandler;
			if ( workshopDataHandler.IsBuildingBuilt )
			{
				// The multiplier is 1 plus the bonus, so a 0.25 bonus scales damage by 1.25. It
				// only applies while the workshop is built, and after the health modifier above.
				this.ModifyDamageProperty( properties, 1.0f + workshopDataHandler.CurrentPlayerProperties._EmplacementDamageBonus );
			}

			return properties;
		}

		public EmplacementPropertiesBase CalcPropertiesForFirstLevel()
		{
			return this.CalcPropertiesForLevel( _MinEmplacementLevel );
		}

		public EmplacementPropertiesBase CalcPropertiesForNextLevel()
		{
			return this.CalcPropertiesForLevel( this.CurrentLevel + 1 );
		}

		public EmplacementPropertiesBase CalcPropertiesForLastLevel()
		{
			return this.CalcPropertiesForLevel( this.MaxEmplacementLevel );
		}

		/// <summary>
		/// This method is called when the player updates its properties in assembly line.
		/// Then PlayersEmplacementProperties is automatically called and updated.
		/// </summary>
		public void OnWorkshopPropertiesUpdated()
		{
			this.UpdateLevelBasedValues();
		}

		protected void UpdateLevelBasedValues_Properties()
		{
			// Recomputed from CurrentLevel, so any change to LevelModifier or the stored level is
			// reflected on the next update.
			this.PlayersEmplacementProperties = this.CalcPropertiesForLevel( this.CurrentLevel );
		}

		/// <summary>
		// Update all current player properties to emplacementPropertyModifiersBase.
		// Those properties are general for all emplacements which are available in workshop.
		/// </summary>
		/// <param name="emplacementPropertyModifiersBase"></param>
		protected virtual void CombineEmplacementPropertiesModifiers( EmplacementPropertyModifiersBase emplacementPropertyModifiersBase )
		{
		}

		/// <summary>
		/// Update all level based properties.
		/// </summary>
		/// <param name="propertiesBase"></param>
		protected virtual void UpdateEmplacementProperties( EmplacementLevelDataBase currentLevelDataBase,
			EmplacementPropertiesBase propertiesBase )
		{
			propertiesBase._Health = currentLevelDataBase._Health;
			propertiesBase._CommandPointsCost = currentLevelDataBase._CommandPointsCost;
		}

		#region emplacement data members

		/// <summary>
		/// Class containing level based emplacement related data.
		/// </summary>
		[Serializable]
		[TableEditorRowLevelData]
		public class EmplacementLevelDataBase
		{
			/// <summary>
			/// The former name lets assets saved under the old field name still load.
			/// </summary>
			[UnityEngine.SerializeField]
			[FormerlySerializedAs( "_RequiredArsenalBuildingLevel" )]
			[IncrementedNumberColumn]
			[JsonProperty]
			public int _RequiredWorkshopBuildingLevel = 0;

			[JsonProperty]
			[UnityEngine.SerializeField]
			[IncrementedNumberColumn]
			public int _UpgradeTime = 0;

			[UnityEngine.SerializeField]
			[IncrementedNumberColumn]
			public int _ProvidedExperience = 0;

			[UnityEngine.SerializeField]
			[IncrementedNumberColumn]
			[JsonProperty]
			public int _Health = 0;

			[JsonProperty]
			[UnityEngine.SerializeField]
			[IncrementedNumberColumn]
			[FormerlySerializedAs( "_CommandPoints" )]
			public int _CommandPointsCost = 0;

			[JsonProperty]
			[ExpandColumn]
			[UnityEngine.SerializeField]
			public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _UpgradeCost = new BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration();
		}

		/// <summary>
		/// Contains emplacement modifiers which affects emplacement properties.
		/// </summary>
		[Serializable]
		public class EmplacementPropertyModifiersBase
		{
			[JsonProperty]
			[UnityEngine.SerializeField]
			public GameDataPropertyModifier _HealthModifier = new GameDataPropertyModifier();

			/// <summary>
			/// Combines this emplacement property modifier with another one.
			/// You will then get result of the two modifiers combined.
			/// </summary>
			/// <param name="otherPropertiesModifiersBase"></param>
			public virtual void Combine( EmplacementPropertyModifiersBase otherPropertiesModifiersBase )
			{
				// Merges the other modifier into this instance in place. The argument is left
				// unchanged.
				this._HealthModifier.Combine( otherPropertiesModifiersBase._HealthModifier );
			}

			/// <summary>
			/// Takes passed properties and applies modifications based on this modifiers.
			/// </summary>
			/// <param name="properties"></param>
			public virtual void ModifyEmplacementProperties( EmplacementPropertiesBase properties )
			{
				properties._Health = this._HealthModifier.ModifyValue( properties._Health );
			}
		}

		/// <summary>
		/// Contains values for particular level of emplacement. Not level based modifiers!
		/// </summary>
		public class EmplacementPropertiesBase
		{
			public int _Level;
			public int _Health;
			public int _CommandPointsCost;

			public virtual void GetPropertyValues( List<float> values )
			{
				// The list must already hold at least _PropertyTypesCount entries, since the
				// indexer does not grow it. Slots not written here keep their previous values.
				values[(int)PropertyType.Health] = this._Health;
				values[(int)PropertyType.CommandPoints] = this._CommandPointsCost;
			}
		}
		#endregion emplacement data members
	}
}
