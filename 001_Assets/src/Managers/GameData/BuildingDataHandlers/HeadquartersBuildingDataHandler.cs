/*
 * Holds the headquarters level table, read from JSON, and turns it into the player's current
 * limits and into values for the building screens. UpdateLevelBasedValues copies the unit type
 * cap, currency storage and command points of the current level into CurrentPlayerProperties,
 * using level 1 while the building is unbuilt. The two GUI methods read the same table by 1-based
 * level and pair each value with a display config set in the Unity inspector. The save keys are
 * fixed strings rather than derived from another handler.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Our
{
    [JsonObject(MemberSerialization.OptIn)]
    public class HeadquartersBuildingDataHandler : BuildingDataHandlerBase
    {
        #region Fields

        private const string TAG = "HeadquartersBuildingDataHandler: ";

        private const string _BuildingLevelSaveKey = "Headquarters/BuildingLevel";
        private const string _UpgradeTimerSaveKey = "Headquarters/UpgradeTimer";

        [SerializeField, JsonProperty]
        public List<BuildingLevelData> _BuildingLevelData;

        /// <summary>
        /// Unity serializes this field, but it has no JsonProperty, so the display configs come
        /// from the inspector and not from the JSON table.
        /// </summary>
        [SerializeField]
        private GUIPropertiesConfig _GUIPropertiesConfig;
        #endregion

        #region IGameDataHandler implementation

        public override string GameDataTypeID
        {
            get { return "HeadquartersBuilding"; }
        }

        #endregion

        #region IBuildingData impementation

        public override int MaxBuildingLevel
        {
            get { return _BuildingLevelData.Count; }
            set { _BuildingLevelData.SetSize(value); }
        }

        #endregion

        #region BuildingDataHandlerBase implementation

        public override string BuildingName
        {
            get { return Localisation.Get().GetString("HEADQUARTERS_BUILDING_NAME"); }
        }

        public override string BuildingLevelSaveKey
        {
            get { return _BuildingLevelSaveKey; }
        }

        protected override string BuildingTimerSaveKey
        {
            get { return _UpgradeTimerSaveKey; }
        }
        
        #endregion
        
        #region public methods
        
        /// <summary>
        /// Creates both members up front, so MaxBuildingLevel and the level lookups work on an
        /// empty list instead of a null one before any data is loaded.
        /// </summary>
        public HeadquartersBuildingDataHandler()
        {
            _GUIPropertiesConfig = new GUIPropertiesConfig();

            _BuildingLevelData = new List<BuildingLevelData>();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override BuildingLevelDataBase GetBuildingLevelDataBase(int level)
        {
            return GetBuildingLevelData(level);
        }

        #endregion
        
        #region Public methods
        
        public BuildingLevelData GetBuildingLevelData(int level)
        {
            // Level 0 means the headquarters is not yet built. The error is logged, but the
            // indexing below still runs and throws for that level.
            if (level <= 0)
            {
                Debug.LogError(TAG + "Headquarters is not built yet! Use correct GameSave data.");
            }
            return _BuildingLevelData[level - 1];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Stays null until UpdateLevelBasedValues first runs, so reading
        /// CurrentPlayerCommandPoints before then throws.
        /// </summary>
        public HeadquarterProperties CurrentPlayerProperties { get; private set; }

        public int CurrentPlayerCommandPoints { get { return CurrentPlayerProperties._CommandPoints; } }

        #endregion

        #region public methods

        public int CalculateCommandPointsForLevel(int level)
        {
            return GetBuildingLevelData(level)._CommandPoints;
        }

        #endregion

        #region Protected methods

        protected override void UpdateLevelBasedValues()
        {
            base.UpdateLevelBasedValues();
            // Falls back to level 1 while unbuilt, so the player gets level-1 limits before the
            // first build. Each call creates a new object instead of updating the old one.
            BuildingLevelData levelData = GetBuildingLevelData(IsBuildingBuilt ? BuildingLevel : 1);

            CurrentPlayerProperties = new HeadquarterProperties();
            CurrentPlayerProperties._MaxUnitTypesInBattle = levelData._MaxUnitTypesInBattle;
            CurrentPlayerProperties._SoftCurrencyStorage = levelData._SoftCurrencyStorage;
            CurrentPlayerProperties._CommandPoints = levelData._CommandPoints;
        }

        /// <summary>
        /// This is a lazy iterator. The base entries come first, and the level lookup only happens
        /// once enumeration gets past them. The three entries after them are coin storage, scrap
        /// storage (the _Resources field) and command points.
        /// </summary>
        public override IEnumerable<BuildingGUIProperty> GetGUIProperties(int level)
        {
            foreach (BuildingGUIProperty property in base.GetGUIProperties(level))
            {
                yield return property;
            }

            BuildingLevelData levelData = GetBuildingLevelData(level);
            yield return new BuildingGUIProperty(levelData._SoftCurrencyStorage._Coins, _GUIPropertiesConfig._StorageCapacityCoins);
            yield return new BuildingGUIProperty(levelData._SoftCurrencyStorage._Resources, _GUIPropertiesConfig._StorageCapacityScraps);
            yield return new BuildingGUIProperty(levelData._CommandPoints, _GUIPropertiesConfig._CommandPoints);
        }

        public override IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties(int level)
        {
            BuildingUpgradeGUIProperty upgradeProperty = new BuildingUpgradeGUIProperty();
            // Level 1 has no previous level, so a default-constructed entry is used, with zero
            // command points and a fresh SoftCurrency. For level 3 of 5, the previous, current and
            // max values read entries 1, 2 and 4.
            BuildingLevelData prevLevelData = (level == 1) ? new BuildingLevelData() : GetBuildingLevelData(level - 1);
            BuildingLevelData currLevelData = GetBuildingLevelData(level);
            BuildingLevelData maxLevelData = GetBuildingLevelData(MaxBuildingLevel);

            // The same upgradeProperty variable is refilled and yielded three times: coins, then
            // scraps, then command points. Unlike in GetGUIProperties, the base entries come after
            // these.
            upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeStorageCapacityCoins;
            upgradeProperty._PreviousLevelBaseValue = prevLevelData._SoftCurrencyStorage._Coins;
            upgradeProperty._CurrentLevelBaseValue = currLevelData._SoftCurrencyStorage._Coins;
            upgradeProperty._MaxLevelBaseValue = maxLevelData._SoftCurrencyStorage._Coins;
            yield return upgradeProperty;

            upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeStorageCapacityScraps;
            upgradeProperty._PreviousLevelBaseValue = prevLevelData._SoftCurrencyStorage._Resources;
            upgradeProperty._CurrentLevelBaseValue = currLevelData._SoftCurrencyStorage._Resources;
            upgradeProperty._MaxLevelBaseValue = maxLevelData._SoftCurrencyStorage._Resources;
            yield return upgradeProperty;

            upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeCommandPoints;
            upgradeProperty._PreviousLevelBaseValue = prevLevelData._CommandPoints;
            upgradeProperty._CurrentLevelBaseValue = currLevelData._CommandPoints;
            upgradeProperty._MaxLevelBaseValue = maxLevelData._CommandPoints;
            yield return upgradeProperty;

            foreach (BuildingUpgradeGUIProperty property in base.GetUpgradeGUIProperties(level))
            {
                yield return property;
            }
        }

        #endregion

        #region Public classes
        
        [System.Serializable]
        public class BuildingLevelData : BuildingLevelDataBase
        {
            [SerializeField, JsonProperty]
            public int _MaxUnitTypesInBattle;

            [SerializeField, JsonProperty, TableEditor.ExpandColumn]
            public SoftCurrency _SoftCurrencyStorage = new SoftCurrency();

            [SerializeField, JsonProperty, TableEditor.IncrementedNumberColumn]
            public int _CommandPoints;
        }

        /// <summary>
        /// A plain snapshot with no serialization attributes, rebuilt from the level table rather
        /// than saved.
        /// </summary>
        public class HeadquarterProperties
        {
            public int _MaxUnitTypesInBattle;
            public SoftCurrency _SoftCurrencyStorage;
            public int _CommandPoints;
        }

        #endregion

        #region Structs

        /// <summary>
        /// Private and filled only through Unity serialization. The constructor's new value leaves
        /// every config at its default unless Unity's serialized data fills it.
        /// </summary>
        [System.Serializable]
        private struct GUIPropertiesConfig
        {
            [SerializeField]
            public BuildingGUIProperty.Config _StorageCapacityCoins;

            [SerializeField]
            public BuildingGUIProperty.Config _StorageCapacityScraps;

            [SerializeField]
            public BuildingGUIProperty.Config _CommandPoints;

            [SerializeField]
            public BuildingUpgradeGUIProperty.Config _UpgradeStorageCapacityCoins;

            [SerializeField]
            public BuildingUpgradeGUIProperty.Config _UpgradeStorageCapacityScraps;

            [SerializeField]
            public BuildingUpgradeGUIProperty.Config _UpgradeCommandPoints;
        }

        #endregion
    }
}
