/*
 * Tracks one soldier type's combat stats, special ability, injured count and skill tree, and keeps
 * them in step with the level of its owning building. The current level is the building level plus
 * a level modifier. UpdateLevelBasedValues rebuilds the cached capacity, properties and special
 * ability whenever that level, the hospital or arsenal bonuses, or an activated skill changes.
 * Stats are built in layers: level row, then level-independent base values, then combined hospital
 * and arsenal modifiers, then skill modifiers. Injured counts are clamped to capacity and saved
 * under a key per GameDataTypeID, and healing is handed to the hospital handler through the
 * unit-creation interface.
 */
using System;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Our.UI;
using Our;
using Our.TableEditor;

namespace Our
{
    /// <summary>
    /// With OptIn serialization, Newtonsoft writes only members marked [JsonProperty]; sprites, the
    /// prefab and the runtime counters are kept by Unity serialization or in memory only.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SoldierDataHandlerBase : GameDataHandlerBase, IGameDataWithSkillTree, IPlayerSpawnableUnit, IUnitCreationDataHandler
    {
        /// <summary>
        /// Prefixed to the level-mismatch error logged in Initialize.
        /// </summary>
        private static readonly String TAG = "SoldierDataHandlerBase: ";

        /// <summary>
        /// Raised by the InjuredSoldiers setter with the clamped new count, and only when that
        /// count actually changes.
        /// </summary>
        public delegate void OnInjuredSoldiersCountChangedDelegate(int newInjuredSoldiersCount);

		public const int _MinSoldierLevel = 1;

		/// <summary>
		/// Format strings filled with GameDataTypeID, so every soldier type gets its own save
		/// entries; a type ID of 7 gives "7/InjuredSoldiers" and "7/Skills".
		/// </summary>
		private const string _InjuredSoldiersBaseSaveKey = "{0}/InjuredSoldiers";
        private const string _SkillSaveKeyPrefixBase = "{0}/Skills";

		/// <summary>
		/// Level-independent values copied into every SoldierProperties by
		/// CalculateSoldierProperties, whatever the level.
		/// </summary>
		[JsonProperty]
		[SerializeField]
		[FormerlySerializedAs("_SoldierBaseStatistics")]
		protected SoldierBasePropertiesData _SoldierBaseProperties = new SoldierBasePropertiesData();

		[SerializeField]
		[JsonProperty]
		public AIData _AIData = new AIData();

		[SerializeField]
		[JsonProperty]
		private BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration _EliteStatusPurchaseCostConfig = new BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration();

        /// <summary>
        /// Registered with the skill tree in OnRegisterSkillLists.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        protected List<SoldierSkillDataHandlerBase> _BaseSoldierSkills = new List<SoldierSkillDataHandlerBase>();

        /// <summary>
        /// Public multicast delegate; subscribers are notified from the InjuredSoldiers setter.
        /// </summary>
        public OnInjuredSoldiersCountChangedDelegate _OnInjuredSoldiersCountChanged;

        /// <summary>
        /// Raised by OnSkillActivated after the cached level values have been rebuilt, so listeners
        /// read values that already include the skill.
        /// </summary>
        public Action<SkillDataHandlerBase> _OnSkillActivatedEvent;

        [SerializeField]
        [FormerlySerializedAs("_SoldierSprite")]
        private Sprite _SoldierProfileSprite;

        [SerializeField]
        private Sprite _SoldierStandardSprite;

        [SerializeField]
        private Sprite _InjuredSoldierSprite;

        [SerializeField]
        private Sprite _InjuredSoldierBigSprite;

        [SerializeField]
        private GameObject _SpawnPrefab;

        /// <summary>
        /// Offset added to the building level to form CurrentLevel; assign it through LevelModifier
        /// so the cached values are rebuilt.
        /// </summary>
        private int _LevelModifier;

        /// <summary>
        /// Cached result of CalculateSoldierProperties(CurrentLevel), refreshed only inside
        /// UpdateLevelBasedValues.
        /// </summary>
        private SoldierProperties _CurrentSoldierProperties;

        [FormerlySerializedAs("_SpecializationGuiData")]
        [SerializeField]
        public InfoPopupGuiDataSoldierSpecialization.SoldierSpecialAbilityData _SpecialAbilityGuiData = new InfoPopupGuiDataSoldierSpecialization.SoldierSpecialAbilityData();

        /// <summary>
        /// Cached special ability for the current level after skill-tree changes; null while the
        /// soldier is not created.
        /// </summary>
        private SpecialAbilityDataBase _CurrentSpecialAbilityData;

        /// <summary>
        /// In-memory injured count, always written through the clamping InjuredSoldiers setter;
        /// persistence is handled by the callers.
        /// </summary>
        private int _InjuredSoldiers;

        private SkillTree _SkillTree = new SkillTree();

        [SerializeField]
        private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _EliteStatusPurchaseConfig = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

        [SerializeField]
        private Sprite _SkillPurchaseBadIcon;

        #region Abstract and Virtual Members

        /// <summary>
        /// Subclasses supply the level table, the owning building and the level limit; Initialize
        /// expects MaxSoldierLevel to match the building's MaxBuildingLevel.
        /// </summary>
        public abstract string SoldierName { get; }
		public abstract BuildingDataHandlerBase BuildingDataHandler { get; }
		public abstract int MaxSoldierLevel { get; set; }

		public abstract SoldierDataHandlerBase.SoldierLevelDataBase GetSoldierLevelDataBase(int level);
		public abstract BuildingUpgradeGUIProperty GetSpecialAbilityUpgradeGUIProperty(int level);

		#endregion

		protected SoldierDataHandlerBase()
			: base()
		{
		}
		
		#region Interface Implementations

		#region IUnitCreationDataHandler

		Sprite IUnitCreationDataHandler.ProfileSprite { get { return SoldierProfileSprite; } }
		Sprite IUnitCreationDataHandler.InjuredSprite { get { return InjuredSoldierSprite; } }

		/// <summary>
		/// Creating a unit here means healing one: it can start only while some injured soldiers
		/// are not already counted as healed by the hospital.
		/// </summary>
		bool IUnitCreationDataHandler.CanStartCreating()
		{
			return (CalcInjuredNotHealedSoldiersCount() > 0);
		}

		/// <summary>
		/// Slot indexes are hospital beds; the hospital decides whether this soldier type can be
		/// healed in that bed.
		/// </summary>
		bool IUnitCreationDataHandler.CanStartCreating(int slotIndex)
		{
		    return GameData.Get().HospitalDataHandler.CanStartHealingSoldier(this, slotIndex);
		}

		void IUnitCreationDataHandler.StartCreating()
		{
		    GameData.Get().HospitalDataHandler.StartHealingSoldier(this);
		}

		void IUnitCreationDataHandler.StartCreating(int slotIndex)
		{
		    GameData.Get().HospitalDataHandler.StartHealingSoldier(this, slotIndex);
		}

		/// <summary>
		/// Returns the hospital's first free bed index as the creation slot.
		/// </summary>
		int IUnitCreationDataHandler.GetFirstFreeSlotIndex()
		{
			return GameData.Get().HospitalDataHandler.GetFirstFreeBedIndex();
		}

		#endregion
		
		#endregion

		#region Base Members

		public Sprite SoldierProfileSprite { get { return _SoldierProfileSprite; } }
		public Sprite SoldierStandardSprite { get { return _SoldierStandardSprite; } }

		public Sprite InjuredSoldierSprite { get { return _InjuredSoldierSprite; } }
		public Sprite InjuredSoldierBigSprite { get { return _InjuredSoldierBigSprite; } }

		public GameObject SpawnPrefab { get { return _SpawnPrefab; } }

		/// <summary>
		/// Null when the building handler does not implement ISoldierBuildingDataHandler.
		/// </summary>
		public ISoldierBuildingDataHandler SoldierBuildingDataHandler { get { return BuildingDataHandler as ISoldierBuildingDataHandler; } }

		/// <summary>
		/// Removes the level-change subscription added in Initialize, so a handler that is
		/// initialized again does not receive each building event twice.
		/// </summary>
		public override void DeInitialize()
		{
			BuildingDataHandler._OnBuildingLevelChanged -= OnBuildingLevelChanged;

			base.DeInitialize();
		}

		/// <summary>
		/// The order matters: the skill tree must exist before level values are computed, because
		/// both property and special-ability calculations read it, and the injured count must be
		/// loaded after SoldierCapacity is set or the clamp would cut it to 0.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			// A mismatch is only logged; initialization goes on using MaxSoldierLevel for the
			// soldier side.
			if (this.MaxSoldierLevel != this.BuildingDataHandler.MaxBuildingLevel)
			{
				Debug.LogError(
					TAG + "{0}: maximal level of building ({1}) and soldier data ({2}) are different!".Format_(
						this.name,
						this.BuildingDataHandler.MaxBuildingLevel,
						this.MaxSoldierLevel
					),
					this
				);
			}

			this.BuildingDataHandler._OnBuildingLevelChanged += this.OnBuildingLevelChanged;
			
			// Loads saved skills and may replay the elite-status callback, before any values
			// depend on the tree.
			this.Initialize_SkillTree();

			this.UpdateLevelBasedValues();

			// Capacity is already set by UpdateLevelBasedValues at this point, so a saved count of
			// 3 with capacity 5 stays 3 instead of being clamped to 0.
			this.Initialize_InjuredSoldiers();
		}

		/// <summary>
		/// Reloads level values and the saved injured count without touching subscriptions or the
		/// skill tree; Initialize must have run first for skill data to be in place.
		/// </summary>
		public virtual void InitializeAfterBuilding()
		{
			this.UpdateLevelBasedValues();

			this.Initialize_InjuredSoldiers();
		}

		/// <summary>
		/// Base first, because it sets SoldierCapacity and can reset InjuredSoldiers; then the stat
		/// cache and the ability cache are rebuilt from the same CurrentLevel.
		/// </summary>
		protected virtual void UpdateLevelBasedValues()
		{
            this.UpdateLevelBasedValues_Base();
            this.UpdateLevelBasedValues_SoldierProperties();
            this.UpdateLevelBasedValues_SpecialAbility();
		}

		#endregion

		#region IPlayerSpawnableUnit

		public Sprite SpawnableUnitIcon { get { return SoldierStandardSprite; } }

		/// <summary>
		/// Available once CurrentLevel reaches 1.
		/// </summary>
		public bool IsSpawnableUnitAvailable { get { return this.IsSoldierCreated; } }

		public int SpawnableUnitCommandsPointCost { get { return this.CurrentSoldierProperties._CommandPointsCost; } }

		public int SpawnableUnitMaxHealthGuiValue { get { return this.CurrentSoldierProperties._Health; } }
		public int SpawnableUnitStrengthGuiValue { get { return this.CurrentSoldierProperties._Damage; } }

		/// <summary>
		/// Only healthy soldiers can be spawned, so injured ones are subtracted from capacity.
		/// </summary>
		public int RemainingUnits { get { return this.HealthySoldiers; } }

		public GameObject GetSpawnableUnitPrefab() { return this.SpawnPrefab; }

		#endregion

		#region Level

		/// <summary>
		/// Setting the modifier rebuilds every cached level value; with building level 3 and
		/// modifier -3 CurrentLevel becomes 0, so the soldier counts as not created, with capacity
		/// 0 and no injured soldiers.
		/// </summary>
		public int LevelModifier
		{
			get { return this._LevelModifier; }
			set
			{
				this._LevelModifier = value;

				this.UpdateLevelBasedValues();
			}
		}

		#endregion

		#region Creation And Level

		/// <summary>
		/// A building level of 0 with no modifier gives CurrentLevel 0, so the soldier is not
		/// created.
		/// </summary>
		public bool IsSoldierCreated { get { return (this.CurrentLevel >= 1); } }
		public int CurrentSoldierBuildingLevel { get { return this.BuildingDataHandler.BuildingLevel; } }
		public int CurrentLevel { get { return (this.BuildingDataHandler.BuildingLevel + this._LevelModifier); } }

		/// <summary>
		/// Taken from the current level row; 0 while the soldier is not created.
		/// </summary>
		public int SoldierCapacity { get; private set; }

		public SoldierLevelDataBase GetSoldierCurrentLevelDataBase()
		{
			return this.GetSoldierLevelDataBase(this.CurrentLevel);
		}

        public SoldierLevelDataBase GetSoldierFirstLevelDataBase()
        {
            return this.GetSoldierLevelDataBase(1);
        }

		public SoldierLevelDataBase GetSoldierMaxLevelDataBase()
		{
			return this.GetSoldierLevelDataBase(this.MaxSoldierLevel);
		}

		/// <summary>
		/// While not created, capacity and the in-memory injured count drop to 0; the saved count
		/// is not overwritten here, so a later Initialize_InjuredSoldiers can restore it once
		/// capacity is positive again.
		/// </summary>
		private void UpdateLevelBasedValues_Base()
		{
			if (this.IsSoldierCreated)
			{
				SoldierLevelDataBase levelData = this.GetSoldierLevelDataBase(this.CurrentLevel);
                this.SoldierCapacity = levelData._SoldierCapacity;
			}
			else
			{
                this.SoldierCapacity = 0;
				this.InjuredSoldiers = 0;
			}
		}

		/// <summary>
		/// Subscribed in Initialize; the building levels passed in are ignored because CurrentLevel
		/// is read again from the building.
		/// </summary>
		private void OnBuildingLevelChanged(
			BuildingDataHandlerBase building,
			int newBuildingLevel,
			int oldBuildingLevel
		)
		{
			this.UpdateLevelBasedValues();
		}

		#endregion

		#region Soldier Properties

		/// <summary>
		/// Reading before creation logs an error but still returns the cached value, which then
		/// holds the below-minimum-level defaults with modifiers applied.
		/// </summary>
		public SoldierProperties CurrentSoldierProperties
		{
            get
            {
                if (!this.IsSoldierCreated)
                {
                    Debug.LogError(
                        "SoldierDataHandlerBase: Accessing soldier properties while soldier wasn't even created!"
                    );
                }

                return this._CurrentSoldierProperties;
            }
            private set { this._CurrentSoldierProperties = value; }
		}

        /// <summary>
        /// Builds a properties object from the level row, overlays the shared base values, then
        /// applies the given modifiers; the skill layer is added by the single-argument overloads.
        /// </summary>
        public SoldierProperties CalculateSoldierProperties(
            int soldierLevel,
            SoldierPropertiesModifiers soldierPropertiesModifiers
        )
        {
            // Virtual factory so subclasses can return a derived SoldierProperties whose
            // SetValuesFromLevelData also fills their own fields.
            SoldierProperties ret = this.CreateSoldierPropertiesInstance();

            // Levels below 1 have no table row and use the fallback values from
            // SetValuesFromLevelData(null).
            if (soldierLevel >= _MinSoldierLevel)
            {
                SoldierLevelDataBase levelData = this.GetSoldierLevelDataBase(soldierLevel);

                ret.SetValuesFromLevelData(levelData);
            }
            else
            {
                ret.SetValuesFromLevelData(null);
            }

			ret._Armor = this._SoldierBaseProperties._Armor;
			ret._MovementSpeed = this._SoldierBaseProperties._MovementSpeed;
			ret._AttackSpeed = this._SoldierBaseProperties._AttackSpeed;
			ret._DamageTakenWhileMoving = this._SoldierBaseProperties._DamageTakenWhileMoving;
            // A Clone of the list is stored instead of the base data's own reference.
            ret._DamageOverDistance = this._SoldierBaseProperties._DamageOverDistance.Clone();

            // Modifiers run after the base values are copied in, so armor, speed and attack-speed
            // modifiers act on those base values.
            soldierPropertiesModifiers.ModifySoldierProperties(ref ret);

            return ret;
        }

        /// <summary>
        /// Two modifier passes: hospital and arsenal bonuses are merged into one set applied inside
        /// the core overload, then skill modifiers are applied in a second pass on that result.
        /// </summary>
        public SoldierDataHandlerBase.SoldierProperties CalculateSoldierProperties(int soldierLevel)
        {
            SoldierPropertiesModifiers soldierPropertiesModifiers = new SoldierPropertiesModifiers();

            this.CombineWithHospitalPropertyModifiers(ref soldierPropertiesModifiers);
            this.CombineWithArsenalPropertyModifiers(ref soldierPropertiesModifiers);

            // For example, a level-row health of 100 and a hospital bonus of 0.2 give a health
            // modifier whose relative value is 1.2 before the skills are applied.
            SoldierProperties ret = this.CalculateSoldierProperties(soldierLevel, soldierPropertiesModifiers);

            SoldierPropertiesModifiers skillPropertiesModifiers = new SoldierPropertiesModifiers();

            this.CombineWithSkillSoldierPropertyModifiers(ref skillPropertiesModifiers);

            skillPropertiesModifiers.ModifySoldierProperties(ref ret);

            return ret;
        }

        /// <summary>
        /// Same layering as the single-argument overload, but always at CurrentLevel, and the skill
        /// layer comes from the skill tree's combination for the given skill handler.
        /// </summary>
        public SoldierDataHandlerBase.SoldierProperties CalculateSoldierPropertiesForSkill(SoldierSkillDataHandlerBase skillDataHandler)
        {
            SoldierPropertiesModifiers soldierPropertiesModifiers = new SoldierPropertiesModifiers();

            this.CombineWithHospitalPropertyModifiers(ref soldierPropertiesModifiers);
            this.CombineWithArsenalPropertyModifiers(ref soldierPropertiesModifiers);

            SoldierProperties ret = this.CalculateSoldierProperties(this.CurrentLevel, soldierPropertiesModifiers);

            SoldierPropertiesModifiers skillPropertiesModifiers = new SoldierPropertiesModifiers();

            this.CombineWithSkillSoldierPropertyModifiers(ref skillPropertiesModifiers, skillDataHandler);

            skillPropertiesModifiers.ModifySoldierProperties(ref ret);

            return ret;
        }

        /// <summary>
        /// The tree's result is cast with 'as', so a result of another modifier type leaves the
        /// reference null, and the ModifySoldierProperties call that follows would then throw.
        /// </summary>
        private void CombineWithSkillSoldierPropertyModifiers(ref SoldierPropertiesModifiers soldierPropertiesModifiers)
        {
            soldierPropertiesModifiers =
                this.SkillTree.CombineSkillPropertyModifiers(soldierPropertiesModifiers) as
                SoldierPropertiesModifiers;
        }

        private void CombineWithSkillSoldierPropertyModifiers(ref SoldierPropertiesModifiers soldierPropertiesModifiers, SkillDataHandlerBase skillDataHandler)
        {
            soldierPropertiesModifiers =
                this.SkillTree.CombineSkillPropertyModifiers(soldierPropertiesModifiers, skillDataHandler) as
                SoldierPropertiesModifiers;
        }


		/// <summary>
		/// Adds the hospital bonus only while the hospital is built and has current properties;
		/// otherwise the modifiers are left unchanged.
		/// </summary>
		private void CombineWithHospitalPropertyModifiers(ref SoldierPropertiesModifiers soldierPropertiesModifiers)
		{
            HospitalBuildingDataHandler hospitalDataHandler = GameData.Get().HospitalDataHandler;
			if (hospitalDataHandler.IsBuildingBuilt
				&& hospitalDataHandler.CurrentHospitalProperties != null)
			{
				SoldierPropertiesModifiers hospitalPropertiesModifier = new SoldierPropertiesModifiers();

				hospitalPropertiesModifier._HealthModifier._AbsoluteValueModifier = 0;
                // A relative value of 1 plus the bonus, so a troop HP bonus of 0.2 gives 1.2 and a
                // bonus of 0 gives 1.0.
                hospitalPropertiesModifier._HealthModifier._RelativeValueModifier =
                    1.0f + hospitalDataHandler.CurrentHospitalProperties._TroopHPBonus;

				soldierPropertiesModifiers.Combine(hospitalPropertiesModifier);
			}
		}

        /// <summary>
        /// Adds the arsenal damage bonus only while the arsenal is built; a damage bonus of 0.15
        /// becomes a relative value of 1.15.
        /// </summary>
        private void CombineWithArsenalPropertyModifiers(ref SoldierPropertiesModifiers soldierPropertiesModifiers)
        {
            ArsenalBuildingDataHandler arsenalDataHandler = GameData.Get().ArsenalBuildingDataHandler;
            if (arsenalDataHandler.IsBuildingBuilt)
            {
                SoldierPropertiesModifiers arsenalPropertiesModifier = new SoldierPropertiesModifiers();

                arsenalPropertiesModifier._DamageModifier._AbsoluteValueModifier = 0;
                arsenalPropertiesModifier._DamageModifier._RelativeValueModifier =
                    1.0f + arsenalDataHandler.CurrentPlayerProperties._TroopDamageBonus;

                soldierPropertiesModifiers.Combine(arsenalPropertiesModifier);
            }
        }

        /// <summary>
        /// Full calculation at the current level, including building and skill bonuses.
        /// </summary>
        public SoldierDataHandlerBase.SoldierProperties CalculateSoldierProperties()
        {
            return this.CalculateSoldierProperties(this.CurrentLevel);
        }

        public SoldierProperties CalculateMaxLevelSoldierProperties()
        {
            return this.CalculateSoldierProperties(this.MaxSoldierLevel);
        }

		/// <summary>
		/// Hospital and arsenal bonuses are read only when properties are calculated, so the cache
		/// must be rebuilt whenever they change.
		/// </summary>
		public void OnHospitalPropertiesUpdated()
		{
			this.UpdateLevelBasedValues();
		}

        public void OnArsenalPropertiesUpdated()
        {
            this.UpdateLevelBasedValues();
        }

        /// <summary>
        /// Override to return a subclass instance; the base returns a plain SoldierProperties.
        /// </summary>
        protected virtual SoldierProperties CreateSoldierPropertiesInstance()
        {
            return new SoldierProperties();
        }

		private void UpdateLevelBasedValues_SoldierProperties()
		{
			this.CurrentSoldierProperties = this.CalculateSoldierProperties(this.CurrentLevel);
		}

		#endregion

		#region Special Ability

		/// <summary>
		/// As with CurrentSoldierProperties, reading before creation logs an error; the value is
		/// then null.
		/// </summary>
		public SpecialAbilityDataBase CurrentSpecialAbilityData
		{
            get
            {
                if (!this.IsSoldierCreated)
                {
                    Debug.LogError(
                        "SoldierDataHandlerBase: Accessing soldier special ability data while soldier wasn't even created!"
                    );
                }

                return this._CurrentSpecialAbilityData;
            }
            private set { this._CurrentSpecialAbilityData = value; }
		}

		/// <summary>
		/// Returns the raw level-row ability without skill-tree modifications.
		/// </summary>
		public SpecialAbilityDataBase GetSpecialAbilityDataForLevel(int level)
		{
			SoldierLevelDataBase soldierLevelData = this.GetSoldierLevelDataBase(level);

			return soldierLevelData.SpecialAbilityDataBase;
		}

		public SpecialAbilityDataBase GetSpecialAbilityDataForMaxLevel()
		{
			return this.GetSpecialAbilityDataForLevel(this.MaxSoldierLevel);
		}

		/// <summary>
		/// The skill tree receives the current level's ability data and returns the version that is
		/// cached.
		/// </summary>
		private void UpdateLevelBasedValues_SpecialAbility()
		{
			if (this.IsSoldierCreated)
			{
                this.CurrentSpecialAbilityData  = this.SkillTree.GetModifiedSpecialAbilityData(
                    this.GetSoldierCurrentLevelDataBase().SpecialAbilityDataBase
                );
			}
			else
			{
				this.CurrentSpecialAbilityData = null;
			}
		}

		#endregion

		#region Injured Soldiers

		/// <summary>
		/// Capacity 5 with 2 injured gives 3 soldiers available to spawn.
		/// </summary>
		public int HealthySoldiers { get { return this.SoldierCapacity - this.InjuredSoldiers; } }
		/// <summary>
		/// The setter clamps to [0, SoldierCapacity] and does not save; callers that must persist
		/// write the same clamped value to the save first.
		/// </summary>
		public int InjuredSoldiers { get { return this._InjuredSoldiers; }
            private set
            {
                // Capacity 4 with a requested value of 6 stores 4, and a value of -1 stores 0.
                value = Mathf.Clamp(value, 0, this.SoldierCapacity);
                if (this._InjuredSoldiers != value)
                {
					this._InjuredSoldiers = value;
					if (this._OnInjuredSoldiersCountChanged != null)
						this._OnInjuredSoldiersCountChanged(this._InjuredSoldiers);
                }
            }
        }

		public void HealSoldier()
		{
			HealSoldiers(1);
		}

		/// <summary>
		/// Saves and then assigns the reduced count; with 3 injured and 5 to heal the result clamps
		/// to 0 instead of going negative.
		/// </summary>
		public void HealSoldiers(int soldiersToHealCount)
		{
            int injuredSoldierCount = Mathf.Clamp(this.InjuredSoldiers - soldiersToHealCount, 0, this.SoldierCapacity);

            GameSaveController.Get().SetInt(this.GetInjuredSoldiersSaveKey(), injuredSoldierCount);

            this.InjuredSoldiers = injuredSoldierCount;
		}

        /// <summary>
        /// Subtracts the soldiers of this type that the hospital counts as healed, floored at 0: 3
        /// injured with 1 healed leaves 2, and 3 injured with 5 healed gives 0.
        /// </summary>
        public int CalcInjuredNotHealedSoldiersCount()
        {
            return Mathf.Max(
                0,
                this.InjuredSoldiers - GameData.Get().HospitalDataHandler.CalcHealedSoldiersOfSoldierGameDataTypeIDCount(this.GameDataTypeID)
            );
        }

        /// <summary>
        /// Adds one injury, saved and clamped; at full capacity (4 of 4) the count stays 4 and no
        /// change event fires.
        /// </summary>
        public void OnSoldierInjured()
        {
            int injuredSoldierCount = Mathf.Clamp(this.InjuredSoldiers + 1, 0, this.SoldierCapacity);

            GameSaveController.Get().SetInt(this.GetInjuredSoldiersSaveKey(), injuredSoldierCount);

            this.InjuredSoldiers = injuredSoldierCount;
        }
        
        /// <summary>
        /// Adds numSoldiers with the same clamp and saving as OnSoldierInjured; a negative number
        /// lowers the count.
        /// </summary>
        public void Debug_InjureSoldiers(int numSoldiers)
        {
            int injuredSoldierCount = Mathf.Clamp(this.InjuredSoldiers + numSoldiers, 0, this.SoldierCapacity);

            GameSaveController.Get().SetInt(this.GetInjuredSoldiersSaveKey(), injuredSoldierCount);

            this.InjuredSoldiers = injuredSoldierCount;
        }

        /// <summary>
        /// A missing save entry gives 0; the loaded value is clamped against the current
        /// SoldierCapacity.
        /// </summary>
        private void Initialize_InjuredSoldiers()
        {
            this.InjuredSoldiers = GameSaveController.Get().GetInt(this.GetInjuredSoldiersSaveKey(), 0);
        }

        private string GetInjuredSoldiersSaveKey()
        {
            return _InjuredSoldiersBaseSaveKey.Format_(this.GameDataTypeID);
        }

		#endregion

		#region Skills

        /// <summary>
        /// The per-type key prefix keeps each soldier type's skills apart in the save.
        /// </summary>
        private void Initialize_SkillTree()
        {
            this.SkillTree.Initialize(this.GetSkillSaveKeyPrefix(), this);

            // An elite status that is already saved is replayed through the same callback used
            // when it is unlocked.
            if (this.SkillTree.EliteStatusUnlocked)
            {
                this.OnUnlockedEliteStatus();
            }
        }

        private string GetSkillSaveKeyPrefix()
        {
            return _SkillSaveKeyPrefixBase.Format_(this.GameDataTypeID);
        }

        #endregion

        #region Skill Tree

        public SkillTree SkillTree { get { return this._SkillTree; } }

		public GamePurchaseManager.PurchaseForHardCurrencyConfiguration EliteStatusPurchaseConfig { get { return this._EliteStatusPurchaseConfig; } }
		public BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration EliteStatusPurchaseCostConfig { get { return this._EliteStatusPurchaseCostConfig; } }

		public Sprite SkillPurchaseBadIcon { get { return this._SkillPurchaseBadIcon; } }

		/// <summary>
		/// Called by the skill tree for registration; subclasses can override to register further
		/// lists.
		/// </summary>
		public virtual void OnRegisterSkillLists()
		{
            this.SkillTree.RegisterSkillList(this._BaseSoldierSkills);
		}

		/// <summary>
		/// Rebuilds the cached values before raising the event, so listeners see the activated
		/// skill already applied.
		/// </summary>
		public virtual void OnSkillActivated(SkillDataHandlerBase activtedSkillData)
		{
			this.UpdateLevelBasedValues();

			if (this._OnSkillActivatedEvent != null)
			{
				this._OnSkillActivatedEvent(activtedSkillData);
			}
		}

		#endregion

        #region Elite Status

        public void OnUnlockedEliteStatus()
        {
        }

        #endregion

        #region Gui

        /// <summary>
        /// Lazy iterator: nothing is calculated until enumeration starts. It yields four entries in
        /// a fixed order, health, damage, capacity and skill count, each with previous, current and
        /// max-level values, all filled into the same upgradeProperty variable.
        /// </summary>
        public IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties(int level)
		{
			BuildingUpgradeUnlockIndicatorsConfiguration unlockIndicatorsConfiguration =
				BuildingUpgradeUnlockIndicatorsConfiguration.Get();

			BuildingUpgradeGUIProperty upgradeProperty = new BuildingUpgradeGUIProperty();

			SoldierProperties currentProperties = this.CalculateSoldierProperties(level);
			SoldierProperties maxProperties = this.CalculateMaxLevelSoldierProperties();

			int currentCapacity = this.GetSoldierLevelDataBase(level)._SoldierCapacity;
			int maxCapacity = this.GetSoldierLevelDataBase(this.MaxSoldierLevel)._SoldierCapacity;

			SoldierProperties previousProperties;
			int previousCapacity;

			// At level 1 there is no previous row, so the previous values are a fresh
			// SoldierProperties (0 health and damage) and a capacity of 0.
			if (level > 1)
			{
				previousProperties = this.CalculateSoldierProperties(level - 1);
				previousCapacity = this.GetSoldierLevelDataBase(level - 1)._SoldierCapacity;
			}
			else
			{
				previousProperties = new SoldierProperties();
				previousCapacity = 0;
			}

			upgradeProperty._Configuration =
				unlockIndicatorsConfiguration._HealthUpgradeConfig;
			upgradeProperty._PreviousLevelBaseValue = previousProperties._Health;
			upgradeProperty._CurrentLevelBaseValue = currentProperties._Health;
			upgradeProperty._MaxLevelBaseValue = maxProperties._Health;

			yield return upgradeProperty;

			upgradeProperty._Configuration =
				unlockIndicatorsConfiguration._DamageUpgradeConfig;
			upgradeProperty._PreviousLevelBaseValue = previousProperties._Damage;
			upgradeProperty._CurrentLevelBaseValue = currentProperties._Damage;
			upgradeProperty._MaxLevelBaseValue = maxProperties._Damage;

			yield return upgradeProperty;

			upgradeProperty._Configuration =
				unlockIndicatorsConfiguration._CapacityUpgradeConfig;
			upgradeProperty._PreviousLevelBaseValue = previousCapacity;
			upgradeProperty._CurrentLevelBaseValue = currentCapacity;
			upgradeProperty._MaxLevelBaseValue = maxCapacity;

			yield return upgradeProperty;

		    upgradeProperty._Configuration =
		        unlockIndicatorsConfiguration._SkillUpgradeConfig;
		    // Skills are counted in pairs, so 3 pairs give 6; at level 1 the previous value is
		    // taken for level 0.
		    upgradeProperty._PreviousLevelBaseValue = this.SkillTree.CalculateSkillPairCountForLevel(level - 1) * 2;
		    upgradeProperty._CurrentLevelBaseValue = this.SkillTree.CalculateSkillPairCountForLevel(level) * 2;
		    upgradeProperty._MaxLevelBaseValue = this.SkillTree.CalculateSkillPairCountForLevel(this.MaxSoldierLevel) * 2;

		    yield return upgradeProperty;
		}

        #endregion



		/// <summary>
		/// One row per soldier level in the table editor; GetSoldierLevelDataBase returns the row
		/// for a level number.
		/// </summary>
		[Serializable]
		[TableEditorRowLevelData]
		public abstract class SoldierLevelDataBase
		{
			[SerializeField]
			[JsonProperty]
            [IncrementedNumberColumn]
            [Tooltip("Soldier capacity on this level - how many soldiers are available for fight.")]
			public int _SoldierCapacity;

			[SerializeField]
			[JsonProperty]
            [IncrementedNumberColumn]
            [Tooltip("Soldier health on this level.")]
			public int _SoldierHealth;

			[SerializeField]
			[JsonProperty]
            [IncrementedNumberColumn]
            [Tooltip("Soldier damage on this level.")]
			public int _SoldierDamage;

			[SerializeField]
			[JsonProperty]
			public int _CommandPointsCost;

            /// <summary>
            /// Copied to SoldierProperties._HealTime; the default for a new row is 10.
            /// </summary>
            [SerializeField]
            [JsonProperty]
            [IncrementedNumberColumn]
            public int _HealTime = 10;

            [SerializeField]
            [ExpandColumn]
            [JsonProperty]
            public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _HealCost = new BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration();


            /// <summary>
            /// Each subclass row exposes its own special ability data for that level.
            /// </summary>
            public abstract SoldierDataHandlerBase.SpecialAbilityDataBase SpecialAbilityDataBase { get; }
		}

        /// <summary>
        /// Copied into every SoldierProperties regardless of level; armor feeds ArmorCoefficient,
        /// where each point removes 0.1.
        /// </summary>
        [Serializable]
        public class SoldierBasePropertiesData
        {
            [SerializeField]
            [Tooltip("Armor value 0 - 10")]
            [JsonProperty]
            public int _Armor = 1;

            [SerializeField]
            [Tooltip("m/s")]
            [JsonProperty]
            public float _MovementSpeed = 2.0f;

            [SerializeField]
            [Tooltip("No gameplay functionality, attack speed is mostly animation-based and there should be only \"low/med/high\" gui label - this is not implemented yet.")]
            [JsonProperty]
            public int _AttackSpeed = 1;

            [SerializeField]
            [JsonProperty]
            public DamageOverDistanceList _DamageOverDistance = new DamageOverDistanceList();

            [SerializeField]
            [JsonProperty]
            [Tooltip("Damage taken, while this soldier is moving. [modifier]")]
            [Range(0.0f, 3.0f)]
            public float _DamageTakenWhileMoving = 1.0f;
        }
		/// <summary>
		/// Min/max pairs for the soldier AI's idle time and retargeting interval, hidden from the
		/// inspector.
		/// </summary>
		[Serializable]
		public class AIData
		{
			[SerializeField]
			[HideInInspector]
			public float _MinTimeInIdleAfterEnteringIdle = 1.0f;

			[SerializeField]
			[HideInInspector]
			public float _MaxTimeInIdleAfterEnteringIdle = 2.0f;

			[SerializeField]
			[HideInInspector]
			public float _MinRetargetingInterval = 3.0f;

			[SerializeField]
			[HideInInspector]
			public float _MaxRetargetingInterval = 4.0f;
		}
        /// <summary>
        /// One modifier per soldier stat; merging and applying are done field by field.
        /// </summary>
        [Serializable]
        public class SoldierPropertiesModifiers
        {
            [SerializeField]
            public GameDataPropertyModifier _HealthModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _DamageModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _ArmorModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _MovevementSpeedModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _AttackSpeedModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _CommandPointsCostModifier = new GameDataPropertyModifier();

            /// <summary>
            /// Merges each modifier with its counterpart in the other set, field by field; how two
            /// modifiers merge is decided by GameDataPropertyModifier.Combine.
            /// </summary>
            public virtual void Combine(SoldierPropertiesModifiers otherSoldierPropertiersModifiers)
            {
                this._HealthModifier.Combine(
                    otherSoldierPropertiersModifiers._HealthModifier
                );

                this._DamageModifier.Combine(
                    otherSoldierPropertiersModifiers._DamageModifier
                );

                this._ArmorModifier.Combine(
                    otherSoldierPropertiersModifiers._ArmorModifier
                );

                this._MovevementSpeedModifier.Combine(
                    otherSoldierPropertiersModifiers._MovevementSpeedModifier
                );

                this._AttackSpeedModifier.Combine(
                    otherSoldierPropertiersModifiers._AttackSpeedModifier
                );

                this._CommandPointsCostModifier.Combine(
                    otherSoldierPropertiersModifiers._CommandPointsCostModifier
                );
            }

            /// <summary>
            /// Applies only health, damage, armor, movement speed, attack speed and command cost;
            /// damage over distance, damage while moving, heal time and heal cost keep their
            /// values.
            /// </summary>
            public virtual void ModifySoldierProperties(ref SoldierProperties properties)
            {
                properties._Health = this._HealthModifier.ModifyValue(properties._Health);
                properties._Damage = this._DamageModifier.ModifyValue(properties._Damage);

                properties._Armor = this._ArmorModifier.ModifyValue(properties._Armor);
                properties._MovementSpeed = this._MovevementSpeedModifier.ModifyValue(properties._MovementSpeed);
                properties._AttackSpeed = this._AttackSpeedModifier.ModifyValue(properties._AttackSpeed);

                properties._CommandPointsCost =
                    this._CommandPointsCostModifier.ModifyValue(properties._CommandPointsCost);
            }
        }

		/// <summary>
		/// Modifier set for special abilities; which of its fields take effect is decided by the
		/// ability data's Modify.
		/// </summary>
		[Serializable]
		public class SpecialAbilityPropertiesModifiers
		{
			[SerializeField]
			public GameDataPropertyModifier _DamageModifier = new GameDataPropertyModifier();

			[SerializeField]
			public GameDataPropertyModifier _SplashDamageModifier = new GameDataPropertyModifier();

			[SerializeField]
			public GameDataPropertyModifier _DurationModifier = new GameDataPropertyModifier();

			[SerializeField]
			public GameDataPropertyModifier _CooldownModifier = new GameDataPropertyModifier();

			[SerializeField]
			public GameDataPropertyModifier _RangeModifier = new GameDataPropertyModifier();

			[SerializeField]
			public GameDataPropertyModifier _DamageReductionModifier = new GameDataPropertyModifier();

			public virtual void Combine(
				SpecialAbilityPropertiesModifiers otherSpecialAbilityPropertiesModifiers
			)
			{
				this._DamageModifier.Combine(
					otherSpecialAbilityPropertiesModifiers._DamageModifier
				);

				this._SplashDamageModifier.Combine(
					otherSpecialAbilityPropertiesModifiers._SplashDamageModifier
				);

				this._DurationModifier.Combine(
					otherSpecialAbilityPropertiesModifiers._DurationModifier
				);

				this._CooldownModifier.Combine(
					otherSpecialAbilityPropertiesModifiers._CooldownModifier
				);

				this._RangeModifier.Combine(
					otherSpecialAbilityPropertiesModifiers._RangeModifier
				);

				this._DamageReductionModifier.Combine(
					otherSpecialAbilityPropertiesModifiers._DamageReductionModifier
				);
			}

			/// <summary>
			/// Hands the modifiers to the data object, so a derived ability type can apply more
			/// than the base range and cooldown.
			/// </summary>
			public virtual void ModifySpecialAbilityProperties(SpecialAbilityDataBase data)
			{
				data.Modify(this);
			}
		}

		/// <summary>
		/// Per-level special ability values; subclasses add fields and extend Modify and Copy.
		/// </summary>
		[Serializable]
		public class SpecialAbilityDataBase
		{
			[SerializeField]
			[JsonProperty]
			[IncrementedNumberColumn]
			public int _Range;
			
			[SerializeField]
			[JsonProperty]
			[IncrementedNumberColumn]
			public float _Cooldown;

			[SerializeField]
			[JsonProperty]
			[IncrementedNumberColumn]
			public int _CommandPointsCost;
			
			#region Range

			/// <summary>
			/// The range is the same on both axes.
			/// </summary>
			public int MaxRangeX	{ get { return this._Range; } }
			public int MaxRangeY	{ get { return this._Range; } }

			#endregion

			/// <summary>
			/// The base applies only the range and cooldown modifiers; damage, splash, duration and
			/// damage-reduction modifiers are left to derived types.
			/// </summary>
			public virtual void Modify(SpecialAbilityPropertiesModifiers modifier)
			{
				this._Range = modifier._RangeModifier.ModifyValue(this._Range);

				this._Cooldown = modifier._CooldownModifier.ModifyValue(this._Cooldown);
			}

			/// <summary>
			/// Returns a new base instance with the three base fields; a derived type must override
			/// this to keep its own fields and runtime type.
			/// </summary>
			public virtual SpecialAbilityDataBase Copy()
			{
				SpecialAbilityDataBase copy = new SpecialAbilityDataBase();

                copy._Range = this._Range;
				copy._Cooldown = this._Cooldown;
				copy._CommandPointsCost = this._CommandPointsCost;

				return copy;
			}
		}

        /// <summary>
        /// Calculated stats for one level, produced by CalculateSoldierProperties and cached as
        /// CurrentSoldierProperties.
        /// </summary>
        public class SoldierProperties
        {
            public int _Health;
            public int _Damage;
            public DamageOverDistanceList _DamageOverDistance;

            public int _Armor;
            public float _MovementSpeed;
            public int _AttackSpeed;
            public float _DamageTakenWhileMoving;
            public int _CommandPointsCost;
            public int _HealTime;
            public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _HealCost;

            /// <summary>
            /// Each armor point removes 0.1, clamped to [0, 1]: armor 3 gives 0.7, armor 10 or more
            /// gives 0, and negative armor gives 1.
            /// </summary>
            public float ArmorCoefficient { get { return Mathf.Clamp01(1.0f - _Armor * 0.1f); } }

            public int MaxRange { get { return this._DamageOverDistance.MaxRange; } }

            /// <summary>
            /// Damage scaled by the list's factor at that distance; with damage 40 and a factor of
            /// 0.5 the result is 20.
            /// </summary>
            public float CalcDamageOverDistance(int distance)
            {
                return this._Damage * this._DamageOverDistance[distance];
            }

            /// <summary>
            /// Copies the level row's values; the heal cost object is shared with the row, not
            /// copied.
            /// </summary>
            public virtual void SetValuesFromLevelData(SoldierLevelDataBase levelData)
            {
                if (levelData != null)
                {
                    _Health = levelData._SoldierHealth;
                    _Damage = levelData._SoldierDamage;
                    _CommandPointsCost = levelData._CommandPointsCost;
                    _HealTime = levelData._HealTime;
                    _HealCost = levelData._HealCost;
                }
                else
                {
                    // Without a level row, health and damage are 0, while command cost and heal
                    // time are set to Int32.MaxValue.
                    _Health = 0;
                    _Damage = 0;
                    _CommandPointsCost = Int32.MaxValue;
                    _HealTime = Int32.MaxValue;
                    _HealCost = null;
                }
            }
        }
    }
}
