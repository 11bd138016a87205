/*
 * Maps a building data handler to its scene building. The vault handler goes straight to the vault
 * building's static getter; any other handler is resolved through the building screen found for
 * that data.
 */
using UnityEngine;

namespace Our.UI
{
	public static class MilitaryBaseBuildingHelpers
	{
        #region Fields

        private const string TAG = "MilitaryBaseBuildingHelpers: ";

        #endregion

		#region Methods

        /// <summary>
        /// Finds the MilitaryBaseBuilding for the BuildingDataHandlerBase.
        /// </summary>
        /// <returns>MilitaryBaseBuilding for the building data handler.</returns>
        /// <param name="buildingDataHandler">Building data handler to find the MilitaryBaseBuilding for it.</param>
        public static MilitaryBaseBuilding FindBuilding(BuildingDataHandlerBase buildingDataHandler)
        {
            MilitaryBaseBuilding relatedBuilding;
            // The vault is checked by type first and skips the screen lookup altogether.
            if (buildingDataHandler is VaultBuildingDataHandler)
            {
                relatedBuilding = MilitaryBaseBuildingVault.Get();
            }
            else
            {
                BuildingScreenBase buildingScreen = BuildingScreenBase.FindBuildingScreenForData(buildingDataHandler);
                // With no matching screen, the lookup logs the data type ID and returns null, so
                // callers must handle a null building.
                if (buildingScreen == null)
                {
                    Debug.LogError (TAG + "There is no screen for building {0}!".Format_(buildingDataHandler.GameDataTypeID));
                    relatedBuilding = null;
                }
                else
                {
                    relatedBuilding = buildingScreen.MilitaryBaseBuilding;
                }
            }
            return relatedBuilding;
        }

		#endregion
	}
}
