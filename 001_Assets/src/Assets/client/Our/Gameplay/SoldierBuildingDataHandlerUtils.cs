/*
 * Builds per-soldier save keys for a building's level and its upgrade timer. Each method fills the
 * {0} placeholder of a fixed template with the soldier's game-data type ID, so every soldier type
 * gets its own keys.
 */
namespace Our
{
    public static class SoldierBuildingDataHandlerUtils
    {
        private const string TAG = "SoldierBuildingDataHandlerUtils: ";
        
        private const string _SoldierData_BuildingLevel = "{0}/BuildingLevel";
        private const string _SoldierData_BuildingTimer = "{0}/BuildingUpgradeTimer";
        
        public static string GetSoldierBuildingLevelSaveKey(string soldierGameDataTypeID)
        {
            return _SoldierData_BuildingLevel.Format_(soldierGameDataTypeID);
        }
        
        public static string GetSoldierBuildingUpgradeTimerSaveKey(string soldierGameDataTypeID)
        {
            return _SoldierData_BuildingTimer.Format_(soldierGameDataTypeID);
        }
    }
}
