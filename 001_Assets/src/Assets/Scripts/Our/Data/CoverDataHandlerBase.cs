/*
 * Defines the shared data model for one kind of cover: per-level stats read from a table of
 * upgrade rows, the derived properties the player currently has, the cover's skill tree, and a
 * saved count of finished covers. The cover's level is the cover building's level plus a level
 * modifier. When the building level, the modifier, the institute bonus or a skill changes,
 * UpdateLevelBasedValues rebuilds the cached CurrentPlayerCoverProperties. That cache is built in
 * two stages: the institute HP bonus is applied to the level row, then skill modifiers are applied
 * to the result. Initialize must run before the properties are read. Cover creation itself is
 * handed off to the cover building handler from GameData.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System;
using System.Collections.Generic;
using Our;
using Our.UI;
using Our.TableEditor;
using Newtonsoft.Json;


namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class CoverDataHandlerBase : GameDataHandlerBase, IGameDataWithSkillTree, IPlayerSpawnableUnit, IUnitCreationDataHandler
	{
		#region Properties

		private const string TAG = "CoverDataHandlerBase: ";

		/// <summary>
		/// Format string for the saved count of finished covers, filled with GameDataTypeID by
		/// GetCreatedCoversCountSaveKey so that each cover type keeps its own counter.
		/// </summary>
		private const string _CreatedCoversCountSaveKeyBase = "{0}/created_covers";

		public delegate void OnCoverLevelChangedDelegate(int newCoverLevel, int oldCoverLevel);

		public delegate void OnCreatedCoversCountChangedDelegate(CoverDataHandlerBase coverDataHandler, int newCoverCount, int oldCoverCount);

		public abstract string CoverName
		{
			get;
		}

		[JsonProperty]
		[SerializeField]
		private BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration _EliteStatusPurchaseCostConfig = new BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration();

		[JsonProperty]
		[SerializeField]
		protected List<CoverSkillDataHandlerBase> _CoverSkillList = new List<CoverSkillDataHandlerBase>();

		[SerializeField]
		private Sprite _CoverSprite;

		[SerializeField]
		private Sprite _CoverProfileSprite;

		[SerializeField]
		private Sprite _CoverBigSprite;

		[SerializeField]
		private Sprite _CoverTypeSprite;

		[SerializeField]
		private GameObject _SpawnPrefab;

		[SerializeField]
		private LocalisedString _CoverSkinDescription = new LocalisedString(string.Empty);

		/// <summary>
		/// Starts as an empty delegate, so InitializeLevel can invoke it without a null check.
		/// </summary>
		public CoverDataHandlerBase.OnCoverLevelChangedDelegate _OnCoverLevelChanged = delegate(int a, int b)
		{
		};

		/// <summary>
		/// Added to the building level in CurrentLevel; setting it through LevelModifier also
		/// recomputes the cached properties.
		/// </summary>
		protected int _LevelModifier;

		/// <summary>
		/// Cached result of CalculateCurrentPlayerCoverProperties, replaced as a whole on every
		/// UpdateLevelData call.
		/// </summary>
		private CoverDataHandlerBase.CoverProperties _CurrentPlayerCoverProperties;

		private SkillTree _SkillTree = new SkillTree();

		[SerializeField]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _EliteStatusPurchaseConfig = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		[SerializeField]
		private Sprite _SkillPurchaseBadIcon;

		public Action<SkillDataHandlerBase> _OnSkillActivatedEvent;

		public CoverDataHandlerBase.OnCreatedCoversCountChangedDelegate _OnCreatedCoversCountChanged;

		public abstract BuildingDataHandlerBase CoverBuildingHandler
		{
			get;
		}

		Sprite IUnitCreationDataHandler.ProfileSprite
		{
			get
			{
				return this.CoverProfileSprite;
			}
		}

		Sprite IUnitCreationDataHandler.InjuredSprite
		{
			get
			{
				return this.CoverSprite;
			}
		}

		/// <summary>
		/// Needs the cover to exist at level 1 or higher and at least one unit of capacity that is
		/// neither finished nor already counted by the cover building for this type.
		/// </summary>
		bool IUnitCreationDataHandler.CanStartCreating()
		{
			return this.IsCoverCreated && this.CalcFreeNotCreatedCoverCapacity() > 0;
		}

		bool IUnitCreationDataHandler.CanStartCreating(int slotIndex)
		{
			return GameData.Get().CoverBuildingDataHandler.CanStartCreatingCover(this, slotIndex);
		}

		void IUnitCreationDataHandler.StartCreating()
		{
			GameData.Get().CoverBuildingDataHandler.CreateCover(this);
		}

		void IUnitCreationDataHandler.StartCreating(int slotIndex)
		{
			GameData.Get().CoverBuildingDataHandler.CreateCover(this, slotIndex);
		}

		int IUnitCreationDataHandler.GetFirstFreeSlotIndex()
		{
			return GameData.Get().CoverBuildingDataHandler.FindFreeSlotForCreatingCover();
		}

		public Sprite CoverSprite
		{
			get
			{
				return this._CoverSprite;
			}
		}

		public Sprite CoverProfileSprite
		{
			get
			{
				return this._CoverProfileSprite;
			}
		}

		public Sprite CoverBigSprite
		{
			get
			{
				return this._CoverBigSprite;
			}
		}

		public Sprite CoverTypeSprite
		{
			get
			{
				return this._CoverTypeSprite;
			}
		}

		public GameObject SpawnPrefab
		{
			get
			{
				return this._SpawnPrefab;
			}
		}

		public LocalisedString CoverSkinDescription
		{
			get
			{
				return this._CoverSkinDescription;
			}
		}

		public override void Initialize()
		{
			// Initialization order matters here. The skill tree is set up before InitializeLevel
			// because the first property calculation combines skill modifiers through SkillTree. A
			// mismatch between MaxLevel and the building's MaxBuildingLevel is only logged and
			// does not stop initialization.
			GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged += new BuildingDataHandlerBase.OnBuildingLevelChangedDelegate(this.OnCoverInstituteBuildingLevelChanged);

			if (this.MaxLevel != this.CoverBuildingHandler.MaxBuildingLevel)
			{
				Debug.LogError(TAG + StringExtensions.Format_("{0}: maximal level of building ({1}) and cover data ({2}) are different!", new object[]
				{
					this.name,
					this.CoverBuildingHandler.MaxBuildingLevel,
					this.MaxLevel
				}), this);
			}

			base.Initialize();
			this.InitializeSkillTree();
			this.InitializeLevel();
		}

		protected virtual void UpdateLevelBasedValues()
		{
			this.UpdateLevelData();
		}

		private void OnCoverInstituteBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			this.UpdateLevelBasedValues();
		}

		public Sprite SpawnableUnitIcon
		{
			get
			{
				return this.CoverSprite;
			}
		}

		public bool IsSpawnableUnitAvailable
		{
			get
			{
				return this.IsCoverCreated;
			}
		}

		public int SpawnableUnitCommandsPointCost
		{
			get
			{
				// Goes through CurrentPlayerCoverProperties, which logs an error when the cover is
				// not created. In that case it returns the int.MaxValue sentinel cost set by
				// CalculateCoverProperties, before modifiers.
				return this.CurrentPlayerCoverProperties._CommandPointsCost;
			}
		}

		public int SpawnableUnitMaxHealthGuiValue
		{
			get
			{
				return Mathf.RoundToInt((float)this.CurrentPlayerCoverProperties._MaxHealth);
			}
		}

		public int SpawnableUnitStrengthGuiValue
		{
			get
			{
				// Covers report no strength value to the UI; this is always 0.
				return 0;
			}
		}

		public int RemainingUnits
		{
			get
			{
				// Returns the saved count of finished covers, not the remaining free capacity.
				return this.GetCreatedCoversCount();
			}
		}

		public GameObject GetSpawnableUnitPrefab()
		{
			return this._SpawnPrefab;
		}

		#endregion

		#region Generic Level Handling

		/// <summary>
		/// One table row per cover level. Level n reads row n - 1, so the row count is MaxLevel.
		/// </summary>
		[Serializable]
		[RowData]
		public class CoverLevelData
		{
			[JsonProperty]
			[SerializeField]
			public int _CommandPointsCost;

			[SerializeField]
			[JsonProperty]
			public int _CoverCapacity;

			[JsonProperty]
			[SerializeField]
			[ExpandColumn]
			public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _CreateCoverCost;

			[SerializeField]
			[JsonProperty]
			public float _MaxHealth = 100f;

			[Tooltip("Armor value 0-10")]
			[JsonProperty]
			[SerializeField]
			public int _Armor = 2;

			[SerializeField]
			[JsonProperty]
			public int _TimeToCreateCover = 10;
		}

		[Serializable]
		public class CoverPropertiesModifiers
		{
			[JsonProperty]
			[SerializeField]
			public GameDataPropertyModifier _MaxHealthModifier = new GameDataPropertyModifier();

			[FormerlySerializedAs("_DamageReductionModifier")]
			[JsonProperty]
			[SerializeField]
			public GameDataPropertyModifier _ArmorModifier = new GameDataPropertyModifier();

			[JsonProperty]
			[SerializeField]
			public GameDataPropertyModifier _CommandPointsCostModifier = new GameDataPropertyModifier();

			[JsonProperty]
			[SerializeField]
			public GameDataPropertyModifier _CoverCapacityModifier = new GameDataPropertyModifier();

			/// <summary>
			/// Merges each of the four modifiers field by field into this instance; the argument is
			/// left unchanged.
			/// </summary>
			public void Combine(CoverDataHandlerBase.CoverPropertiesModifiers otherCoverLevelDataPropertiesModifiers)
			{
				this._MaxHealthModifier.Combine(otherCoverLevelDataPropertiesModifiers._MaxHealthModifier);
				this._ArmorModifier.Combine(otherCoverLevelDataPropertiesModifiers._ArmorModifier);
				this._CommandPointsCostModifier.Combine(otherCoverLevelDataPropertiesModifiers._CommandPointsCostModifier);
				this._CoverCapacityModifier.Combine(otherCoverLevelDataPropertiesModifiers._CoverCapacityModifier);
			}

			/// <summary>
			/// Changes the passed CoverProperties in place and returns that same reference. Callers
			/// can ignore the return value, and some do. _TimeToCreateCoverRaw and _CreateCoverCost
			/// have no modifier and pass through unchanged.
			/// </summary>
			public CoverDataHandlerBase.CoverProperties ModifyCoverProperties(CoverDataHandlerBase.CoverProperties properties)
			{
				properties._MaxHealth = this._MaxHealthModifier.ModifyValue(properties._MaxHealth);
				properties._Armor = this._ArmorModifier.ModifyValue(properties._Armor);
				properties._CommandPointsCost = this._CommandPointsCostModifier.ModifyValue(properties._CommandPointsCost);
				properties._CoverCapacity = this._CoverCapacityModifier.ModifyValue(properties._CoverCapacity);
				return properties;
			}
		}

		/// <summary>
		/// Mutable reference type. Each Calculate call creates a new instance, and the modifier
		/// stages then change it in place.
		/// </summary>
		public class CoverProperties
		{
			public int _MaxHealth;

			public int _Armor;

			public int _CommandPointsCost;

			public int _CoverCapacity;

			public float _TimeToCreateCoverRaw;

			public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _CreateCoverCost;

			/// <summary>
			/// Rounds the float raw time to whole units, for example 10.6 becomes 11.
			/// </summary>
			public int TimeToCreateCover
			{
				get
				{
					return Mathf.RoundToInt(this._TimeToCreateCoverRaw);
				}
			}
		}

		public const int _MinLevel = 1;

		protected abstract string CoverLevelSaveKey
		{
			get;
		}

		protected abstract List<CoverDataHandlerBase.CoverLevelData> CoverUpgradeLevels
		{
			get;
		}

		public int CurrentLevel
		{
			get
			{
				// For example, building level 3 with a modifier of -1 gives level 2. Zero or less
				// means the cover is not created.
				return this.CoverBuildingHandler.BuildingLevel + this._LevelModifier;
			}
		}

		public int MaxLevel
		{
			get
			{
				return this.CoverUpgradeLevels.Count;
			}
			set
			{
				// Resizes the upgrade-row list itself, so it changes the level table that
				// CalculateCoverProperties indexes.
				this.CoverUpgradeLevels.SetSize(value);
			}
		}

		public bool IsCoverCreated
		{
			get
			{
				return this.CurrentLevel >= 1;
			}
		}

		public int LevelModifier
		{
			get
			{
				return this._LevelModifier;
			}
			set
			{
				this._LevelModifier = value;
				// Recomputes right away so the cached properties match the new level.
				this.UpdateLevelBasedValues();
			}
		}

		private void InitializeLevel()
		{
			// Level-based values are also refreshed through the subscription in Initialize, so one
			// building change can trigger UpdateLevelBasedValues through both handlers.
			this.CoverBuildingHandler._OnBuildingLevelChanged += new BuildingDataHandlerBase.OnBuildingLevelChangedDelegate(this.OnCoverBuildingLevelChanged);
			int oldCoverLevel = 1;
			this.UpdateLevelBasedValues();
			// Fires the level-changed event once at startup, with the old level reported as the
			// fixed value 1 whatever the actual starting level is.
			this._OnCoverLevelChanged(this.CurrentLevel, oldCoverLevel);
		}

		private void OnCoverBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			this.UpdateLevelBasedValues();
		}

		#endregion

		#region Player Cover Properties Handling

		public CoverProperties CurrentPlayerCoverProperties
		{
			get
			{
				// The error is only logged. The cached value is still returned, and for an
				// uncreated cover it holds the level-below-1 sentinel values.
				if (!this.IsCoverCreated)
				{
					Debug.LogError("CoverDataHandlerBase: Accessing cover data while the cover is not even created!");
				}
				return this._CurrentPlayerCoverProperties;
			}
			private set
			{
				this._CurrentPlayerCoverProperties = value;
			}
		}

		public float GetMaxHealth
		{
			get
			{
				return (float)this.CurrentPlayerCoverProperties._MaxHealth;
			}
		}

		public float GetArmor
		{
			get
			{
				return (float)this.CurrentPlayerCoverProperties._Armor;
			}
		}

		public float GetArmorCoefficient
		{
			get
			{
				return CoverDataHandlerBase.ComputeArmorCoefficient(this.GetArmor);
			}
		}

		/// <summary>
		/// Compute armor coefficient.
		/// </summary>
		/// <returns>1 if armor is 0 (cover recieves 100% of damage), 0 if armor is 10 or more (cover recieves no damage).</returns>
		public static float ComputeArmorCoefficient(float armor)
		{
			// Armor is capped at 10 and scaled by 0.1. For example, armor 3 gives 0.7 and armor 12
			// gives 0. There is no lower cap, so negative armor gives a coefficient above 1.
			return 1f - Mathf.Min(armor, 10f) * 0.1f;
		}

		public CoverDataHandlerBase.CoverProperties CalculateCoverProperties(CoverDataHandlerBase.CoverPropertiesModifiers propertiesModifiers, int level)
		{
			CoverDataHandlerBase.CoverProperties coverProperties = new CoverDataHandlerBase.CoverProperties();
			// Level must lie between 1 and MaxLevel; a higher level makes the List indexer throw.
			// Row level - 1 is copied field by field and the float health is rounded, so 99.5
			// becomes 100.
			if (level >= 1)
			{
				CoverDataHandlerBase.CoverLevelData coverData = this.CoverUpgradeLevels[level - 1];
				coverProperties._Armor = coverData._Armor;
				coverProperties._MaxHealth = Mathf.RoundToInt(coverData._MaxHealth);
				coverProperties._CommandPointsCost = coverData._CommandPointsCost;
				coverProperties._CoverCapacity = coverData._CoverCapacity;
				coverProperties._TimeToCreateCoverRaw = (float)coverData._TimeToCreateCover;
				coverProperties._CreateCoverCost = coverData._CreateCoverCost;
			}
			else
			{
				// Sentinel for an uncreated cover: no health, armor or capacity, the largest
				// possible command cost and creation time, and no creation cost.
				coverProperties._Armor = 0;
				coverProperties._MaxHealth = 0;
				coverProperties._CommandPointsCost = 2147483647;
				coverProperties._CoverCapacity = 0;
				coverProperties._TimeToCreateCoverRaw = (float)int.MaxValue;
				coverProperties._CreateCoverCost = null;
			}
			// The modifiers are applied in both branches, including to the sentinel values.
			return propertiesModifiers.ModifyCoverProperties(coverProperties);
		}

		public CoverDataHandlerBase.CoverProperties CalculateCoverProperties(CoverDataHandlerBase.CoverPropertiesModifiers propertiesModifiers)
		{
			return this.CalculateCoverProperties(propertiesModifiers, this.CurrentLevel);
		}

		public CoverDataHandlerBase.CoverProperties CalculateCoverProperties(int level)
		{
			// Stage one puts the institute HP bonus into a fresh modifier set and applies it
			// inside CalculateCoverProperties.
			CoverDataHandlerBase.CoverPropertiesModifiers coverPropertiesModifiers = new CoverDataHandlerBase.CoverPropertiesModifiers();
			this.CombineWithCoverInstituteProperties(coverPropertiesModifiers);
			CoverDataHandlerBase.CoverProperties coverProperties = this.CalculateCoverProperties(coverPropertiesModifiers, level);
			// Stage two builds a separate modifier set from the skill tree and applies it to the
			// already modified result. Skill modifiers therefore act on institute-adjusted values,
			// not on the raw row. The return value is dropped because ModifyCoverProperties
			// changes coverProperties in place.
			CoverDataHandlerBase.CoverPropertiesModifiers coverPropertiesModifiers2 = new CoverDataHandlerBase.CoverPropertiesModifiers();
			this.CombineWithSkillCoverPropertyModifiers(ref coverPropertiesModifiers2);
			coverPropertiesModifiers2.ModifyCoverProperties(coverProperties);
			return coverProperties;
		}

		public CoverDataHandlerBase.CoverProperties CalculateMaxCoverProperties()
		{
			return this.CalculateCoverProperties(this.MaxLevel);
		}

		public CoverDataHandlerBase.CoverProperties CalculateCurrentPlayerCoverProperties()
		{
			return this.CalculateCoverProperties(this.CurrentLevel);
		}

		/// <summary>
		/// Same two stages as CalculateCoverProperties(int), at the current level, except that the
		/// skill stage goes through the SkillTree overload that also takes the given skill handler.
		/// </summary>
		public CoverDataHandlerBase.CoverProperties CalculateCurrentPlayerCoverPropertiesWithSkill(CoverSkillDataHandlerBase skillDataHandler)
		{
			CoverDataHandlerBase.CoverPropertiesModifiers coverPropertiesModifiers = new CoverDataHandlerBase.CoverPropertiesModifiers();
			this.CombineWithCoverInstituteProperties(coverPropertiesModifiers);
			CoverDataHandlerBase.CoverProperties coverProperties = this.CalculateCoverProperties(coverPropertiesModifiers);
			CoverDataHandlerBase.CoverPropertiesModifiers coverPropertiesModifiers2 = new CoverDataHandlerBase.CoverPropertiesModifiers();
			this.CombineWithSkillCoverPropertyModifiers(ref coverPropertiesModifiers2, skillDataHandler);
			coverPropertiesModifiers2.ModifyCoverProperties(coverProperties);
			return coverProperties;
		}

		/// <summary>
		/// Lets outside code force the same recomputation that a level change causes.
		/// </summary>
		public void OnCoverFactoryPropertiesUpdated()
		{
			this.UpdateLevelBasedValues();
		}

		private CoverDataHandlerBase.CoverPropertiesModifiers CombineWithCoverInstituteProperties(CoverDataHandlerBase.CoverPropertiesModifiers coverPropertiesModifiers)
		{
			CoverInstituteBuildingDataHandler coverBuildingDataHandler = GameData.Get().CoverBuildingDataHandler;
			// The bonus applies only while the institute building is built. It is a pure relative
			// HP factor of 1 + _CoverHPBonus with no absolute part. The passed object is changed
			// and also returned.
			if (coverBuildingDataHandler.IsBuildingBuilt)
			{
				CoverDataHandlerBase.CoverPropertiesModifiers propertiesModifiers = new CoverDataHandlerBase.CoverPropertiesModifiers();
				propertiesModifiers._MaxHealthModifier._AbsoluteValueModifier = 0;
				propertiesModifiers._MaxHealthModifier._RelativeValueModifier = 1f + coverBuildingDataHandler.CurrentBuildingData._CoverHPBonus;
				coverPropertiesModifiers.Combine(propertiesModifiers);
			}
			return coverPropertiesModifiers;
		}

		private void UpdateLevelData()
		{
			// Single place where the cached player properties are rebuilt. Every trigger (building
			// level, LevelModifier, skill activation, factory update) ends up here through
			// UpdateLevelBasedValues.
			this.CurrentPlayerCoverProperties = this.CalculateCurrentPlayerCoverProperties();
		}

		#endregion

		#region Skill Handling

		public SkillTree SkillTree
		{
			get
			{
				return this._SkillTree;
			}
		}

		public GamePurchaseManager.PurchaseForHardCurrencyConfiguration EliteStatusPurchaseConfig
		{
			get
			{
				return this._EliteStatusPurchaseConfig;
			}
		}

		public BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration EliteStatusPurchaseCostConfig
		{
			get
			{
				return this._EliteStatusPurchaseCostConfig;
			}
		}

		public Sprite SkillPurchaseBadIcon
		{
			get
			{
				return this._SkillPurchaseBadIcon;
			}
		}

		public void CombineWithSkillCoverPropertyModifiers(ref CoverDataHandlerBase.CoverPropertiesModifiers coverPropertyModifiers)
		{
			// Replaces the ref argument with the object SkillTree returns, cast back to
			// CoverPropertiesModifiers.
			coverPropertyModifiers = (this.SkillTree.CombineSkillPropertyModifiers(coverPropertyModifiers) as CoverDataHandlerBase.CoverPropertiesModifiers);
		}

		public void CombineWithSkillCoverPropertyModifiers(ref CoverDataHandlerBase.CoverPropertiesModifiers coverPropertyModifiers, SkillDataHandlerBase skillDataHandler)
		{
			coverPropertyModifiers = (this.SkillTree.CombineSkillPropertyModifiers(coverPropertyModifiers, skillDataHandler) as CoverDataHandlerBase.CoverPropertiesModifiers);
		}

		public virtual void OnRegisterSkillLists()
		{
			// Hands this cover's serialized skill list to the skill tree.
			this.SkillTree.RegisterSkillList(this._CoverSkillList);
		}

		public virtual void OnSkillActivated(SkillDataHandlerBase activtedSkillData)
		{
			// Properties are recomputed before listeners run, so handlers of
			// _OnSkillActivatedEvent read values that already include the new skill.
			this.UpdateLevelBasedValues();
			if (this._OnSkillActivatedEvent != null)
			{
				this._OnSkillActivatedEvent(activtedSkillData);
			}
		}

		public virtual void OnUnlockedEliteStatus()
		{
		}

		private void InitializeSkillTree()
		{
			// The skill tree gets a save prefix of the form "{GameDataTypeID}/cover_skills" and
			// this handler as its owner.
			this.SkillTree.Initialize(this.GetCoverSkillPrefixSaveKey(), this);
		}

		private static string _CoverSkillPrefixSaveKeyBase = "{0}/cover_skills";

		private string GetCoverSkillPrefixSaveKey()
		{
			return CoverDataHandlerBase._CoverSkillPrefixSaveKeyBase.Format_(new object[]
			{
				this.GameDataTypeID
			});
		}

		#endregion

		#region Created Covers Properties

		public int GetCreatedCoversCount()
		{
			// Reads the persisted counter and defaults to 0 when nothing is saved.
			return GameSaveController.Get().GetInt(this.GetCreatedCoversCountSaveKey(), 0);
		}

		public int CalcFreeCoverCapacity()
		{
			// Capacity minus finished covers, floored at 0. For example, capacity 5 with 3
			// finished gives 2, and capacity 2 with 4 finished gives 0.
			return Mathf.Max(0, this.GetCurrentPlayerCreatedCoversCapacity() - this.GetCreatedCoversCount());
		}

		/// <summary>
		/// Calculates how many covers can still be created.
		/// </summary>
		/// <returns>How many non-created covers can be created.</returns>
		public int CalcFreeNotCreatedCoverCapacity()
		{
			// Further subtracts the count the cover building reports for this type ID, floored at
			// 0. For example, free capacity 2 minus 1 reported gives 1.
			return Mathf.Max(0, this.CalcFreeCoverCapacity() - GameData.Get().CoverBuildingDataHandler.CalculateCurrentlyCreatedCoversCount(this.GameDataTypeID));
		}

		public int GetCurrentPlayerCreatedCoversCapacity()
		{
			return this.CurrentPlayerCoverProperties._CoverCapacity;
		}

		public void OnCoverUsed()
		{
			this.ChangeCreatedCoversCount(-1);
		}

		public void ChangeCreatedCoversCount(int delta)
		{
			int oldCoversCount = this.GetCreatedCoversCount();
			// The new count is floored at 0 and saved only when it differs from the old one. For
			// example, count 0 with delta -1 stays 0, and nothing is saved or raised.
			int newCoversCount = Mathf.Max(0, oldCoversCount + delta);
			if (oldCoversCount != newCoversCount)
			{
				// The value is saved first, then this handler's listeners are told, then the
				// building-wide listeners. Both listener groups receive the same old and new
				// values.
				GameSaveController.Get().SetInt(this.GetCreatedCoversCountSaveKey(), newCoversCount);
				if (this._OnCreatedCoversCountChanged != null)
				{
					this._OnCreatedCoversCountChanged(this, newCoversCount, oldCoversCount);
				}
				CoverDataHandlerBase.OnCreatedCoversCountChangedDelegate onCreatedCoversCount = GameData.Get().CoverBuildingDataHandler._OnCreatedCoversCountChanged;
				if (onCreatedCoversCount != null)
				{
					onCreatedCoversCount(this, newCoversCount, oldCoversCount);
				}
			}
		}

		public string GetCreatedCoversCountSaveKey()
		{
			return CoverDataHandlerBase._CreatedCoversCountSaveKeyBase.Format_(new object[]
			{
				this.GameDataTypeID
			});
		}

		#endregion

		#region UI

		/// <summary>
		/// Lazy iterator: nothing below runs until enumeration starts. The iterator yields four
		/// rows: health, armor, capacity and skill count, each comparing the previous level, the
		/// given level and the maximum level.
		/// </summary>
		public IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties(int level)
		{
			BuildingUpgradeUnlockIndicatorsConfiguration uiConfig = BuildingUpgradeUnlockIndicatorsConfiguration.Get();
			// A value type reused for each row, so every yield hands out a copy of its current
			// fields.
			BuildingUpgradeGUIProperty upgradeProperty = default(BuildingUpgradeGUIProperty);
			CoverDataHandlerBase.CoverProperties currentProperties = this.CalculateCoverProperties(level);
			CoverDataHandlerBase.CoverProperties maxProperties = this.CalculateCoverProperties(this.MaxLevel);
			CoverDataHandlerBase.CoverProperties previousProperties;
			// For level 1 or below, the previous level is a blank CoverProperties, so every
			// previous value is 0.
			if (level > 1)
			{
				previousProperties = this.CalculateCoverProperties(level - 1);
			}
			else
			{
				previousProperties = new CoverDataHandlerBase.CoverProperties();
			}
			upgradeProperty._Configuration = uiConfig._HealthUpgradeConfig;
			upgradeProperty._PreviousLevelBaseValue = previousProperties._MaxHealth;
			upgradeProperty._CurrentLevelBaseValue = currentProperties._MaxHealth;
			upgradeProperty._MaxLevelBaseValue = maxProperties._MaxHealth;
			yield return upgradeProperty;

			upgradeProperty._Configuration = uiConfig._ArmorUpgradeConfig;
			upgradeProperty._PreviousLevelBaseValue = previousProperties._Armor;
			upgradeProperty._CurrentLevelBaseValue = currentProperties._Armor;
			upgradeProperty._MaxLevelBaseValue = maxProperties._Armor;
			yield return upgradeProperty;

			upgradeProperty._Configuration = uiConfig._CoverCapacityUpgradeConfig;
			// The capacity row's icon is replaced with this cover's type sprite.
			upgradeProperty._Configuration._Icon = this.CoverTypeSprite;
			upgradeProperty._PreviousLevelBaseValue = previousProperties._CoverCapacity;
			upgradeProperty._CurrentLevelBaseValue = currentProperties._CoverCapacity;
			upgradeProperty._MaxLevelBaseValue = maxProperties._CoverCapacity;
			yield return upgradeProperty;

			upgradeProperty._Configuration = uiConfig._SkillUpgradeConfig;
			// Skill values are skill pair counts doubled; for level 1 the previous value uses
			// level 0.
			upgradeProperty._PreviousLevelBaseValue = this.SkillTree.CalculateSkillPairCountForLevel(level - 1) * 2;
			upgradeProperty._CurrentLevelBaseValue = this.SkillTree.CalculateSkillPairCountForLevel(level) * 2;
			upgradeProperty._MaxLevelBaseValue = this.SkillTree.CalculateSkillPairCountForLevel(this.MaxLevel) * 2;
			yield return upgradeProperty;

			yield break;
		}
		#endregion
	}
}
