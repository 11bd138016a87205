/*
 * Builds save keys for a cover's building level and upgrade timer by passing the cover's type ID
 * to Format_ with a {0}-slot template ending in /BuildingLevel or /BuildingUpgradeTimer.
 */
using UnityEngine;

namespace Our
{
	public static class CoverBuildingDataHandlerUtils
	{
		private const string TAG = "CoverBuildingDataHandlerUtils: ";
		private const string _CoverData_BuildingLevel = "{0}/BuildingLevel";
		private const string _CoverData_BuildingTimer = "{0}/BuildingUpgradeTimer";

		public static string GetCoverBuildingLevelSaveKey(string coverGameDataTypeID) 
		{
			return _CoverData_BuildingLevel.Format_(coverGameDataTypeID);
		}

		public static string GetCoverBuildingUpgradeTimerSaveKey(string coverGameDataTypeID) 
		{
			return _CoverData_BuildingTimer.Format_(coverGameDataTypeID);
		}
	}
}
