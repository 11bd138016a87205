/*
 * Describes the engineer building: its per-level table, which is loaded from JSON, and its link to
 * the engineer soldier data. The level and upgrade-timer save keys are built from the soldier
 * data's type ID. Initialize sets up a content lock for the skill tree before letting the soldier
 * data finish its own setup.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Our
{
    [JsonObject(MemberSerialization.OptIn)]
    public class EngineerBuildingDataHandler : BuildingDataHandlerBase, ISoldierBuildingDataHandler
    {
        #region Fields

        private const string TAG = "EngineerBuildingDataHandler: ";
        
        private const string _SkillTreeLockSaveKey = "RifflemanBuilding/SkillTreeLock";

        [SerializeField, JsonProperty]
        public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();

        /// <summary>
        /// Unity serializes this field, but with opt-in JSON and no JsonProperty, Newtonsoft leaves
        /// it out of the JSON level table.
        /// </summary>
        [SerializeField]
        protected ContentLockData _SkillTreeLockData = new ContentLockData();
        #endregion

        #region IGameDataHandler implementation

        public override string GameDataTypeID
        {
            get { return "EngineerBuilding"; }
        }

        #endregion

        #region IBuildingData impementation

        public override int MaxBuildingLevel
        {
            get { return _BuildingLevelData.Count; }
            set { _BuildingLevelData.SetSize(value); }
        }

        #endregion

        #region ISoldierBuildingDataHandler implementation

        public string SoldierGameDataTypeID
        {
            get { return SoldierDataHandler.GameDataTypeID; }
        }

        /// <summary>
        /// Looked up from the GameData singleton on every access rather than stored, so it returns
        /// whichever engineer handler GameData holds at that moment.
        /// </summary>
        public SoldierDataHandlerBase SoldierDataHandler
        {
            get { return GameData.Get().EngineerDataHandler; }
        }

        #endregion

        #region BuildingDataHandlerBase implementation

        public override string BuildingName
        {
            get { return Localisation.Get().GetString("ENGINEER_BUILDING_NAME"); }
        }

        public override string BuildingLevelSaveKey
        {
            get { return SoldierBuildingDataHandlerUtils.GetSoldierBuildingLevelSaveKey(SoldierGameDataTypeID); }
        }

        protected override string BuildingTimerSaveKey
        {
            get { return SoldierBuildingDataHandlerUtils.GetSoldierBuildingUpgradeTimerSaveKey(SoldierGameDataTypeID); }
        }
        
        #endregion
        
        #region Properties

        public ContentLockDataHandler SkillTreeLockDataHandler { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Order matters here. The base is initialized first. The lock handler is then built from
        /// the serialized lock data, the lowest unlock level found in the soldier's skill tree, and
        /// its save key. InitializeAfterBuilding runs last, once both are in place.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            SkillTreeLockDataHandler = new ContentLockDataHandler();
            SkillTreeLockDataHandler.Initialize(_SkillTreeLockData, this, SoldierDataHandler.SkillTree.GetMinUnlockLevel(), _SkillTreeLockSaveKey);
            SoldierDataHandler.InitializeAfterBuilding();
        }

        public override BuildingLevelDataBase GetBuildingLevelDataBase(int level)
        {
            return GetBuildingLevelData(level);
        }

        /// <summary>
        /// Levels are 1-based, so level 1 reads entry 0. Level 0, or a level above
        /// MaxBuildingLevel, throws from the list indexer.
        /// </summary>
        public BuildingLevelData GetBuildingLevelData(int level)
        {
            return _BuildingLevelData[level - 1];
        }

        #endregion

        #region Public classes

        [System.Serializable]
        public class BuildingLevelData : BuildingLevelDataBase
        {
        }

        #endregion
    }
}
