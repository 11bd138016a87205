/*
 * Holds the level table and skill-tree lock for the machine gunner training building, and links
 * the shared building logic to the machine gunner soldier data taken from GameData. The level and
 * upgrade-timer save keys come from that soldier's type ID. Initialize sets up the skill-tree lock
 * before the soldier handler runs its own follow-up setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Our
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MachineGunnerBuildingDataHandler : BuildingDataHandlerBase, ISoldierBuildingDataHandler
    {
        private const string TAG = "MachineGunnerBuildingDataHandler: ";
        public override string GameDataTypeID
        {
            get { return "MachineGunnerBuilding"; }
        }
        public override int MaxBuildingLevel
        {
            // The number of level entries is the maximum level, so level 3 exists only when the
            // list holds three or more entries; the setter resizes the list through SetSize.
            get { return _BuildingLevelData.Count; }
            set { _BuildingLevelData.SetSize(value); }
        }
        public string SoldierGameDataTypeID
        {
            get { return SoldierDataHandler.GameDataTypeID; }
        }
        public SoldierDataHandlerBase SoldierDataHandler
        {
            get { return GameData.Get().MachineGunnerDataHandler; }
        }
        public override string BuildingName
        {
            get { return Localisation.Get().GetString("MACHINE_GUNNER_BUILDING_NAME"); }
        }
        public override string BuildingLevelSaveKey
        {
            // Keyed by the soldier's type ID, not this building's, so the saved level follows
            // whatever ID the machine gunner soldier handler reports.
            get { return SoldierBuildingDataHandlerUtils.GetSoldierBuildingLevelSaveKey(SoldierGameDataTypeID); }
        }
        protected override string BuildingTimerSaveKey
        {
            get { return SoldierBuildingDataHandlerUtils.GetSoldierBuildingUpgradeTimerSaveKey(SoldierGameDataTypeID); }
        }
        public ContentLockDataHandler SkillTreeLockDataHandler { get; private set; }
        private const string _SkillTreeLockSaveKey = "RifflemanBuilding/SkillTreeLock";
        public override void Initialize()
        {
            base.Initialize();
            SkillTreeLockDataHandler = new ContentLockDataHandler();
            SkillTreeLockDataHandler.Initialize(_SkillTreeLockData, this, SoldierDataHandler.SkillTree.GetMinUnlockLevel(), _SkillTreeLockSaveKey);
            // Called last, after base setup and the lock handler exist, so the soldier handler's
            // follow-up work runs after this building's state is in place.
            SoldierDataHandler.InitializeAfterBuilding();
        }
        public override BuildingLevelDataBase GetBuildingLevelDataBase(int level)
        {
            return GetBuildingLevelData(level);
        }
        public BuildingLevelData GetBuildingLevelData(int level)
        {
            // Levels are 1-based: level 1 reads index 0, and level 0 or a level above the list
            // count throws ArgumentOutOfRangeException.
            return _BuildingLevelData[level - 1];
        }
        /// <summary>
        /// With opt-in JSON serialization, this is the one field in this class that Newtonsoft
        /// writes; the lock data below is marked only for Unity.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();
        [SerializeField]
        protected ContentLockData _SkillTreeLockData = new ContentLockData();
        [Serializable]
        public class BuildingLevelData : BuildingLevelDataBase
        {
        }
    }
}
