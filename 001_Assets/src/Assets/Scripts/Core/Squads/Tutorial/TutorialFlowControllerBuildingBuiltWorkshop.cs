/*
 * Workshop variant of the built-building tutorial; it starts once the workshop data handler
 * reports the building as built.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
	public class TutorialFlowControllerBuildingBuiltWorkshop : TutorialFlowControllerBuildingBuilt
	{
		protected override string BuildingName { get { return "workshop"; } }
		
		protected override bool IsBuildingBuilt()
		{
			return GameData.Get().WorkshopBuildingDataHandler.IsBuildingBuilt;
		}
	}
}
