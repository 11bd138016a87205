/*
 * Binds the shared base building behaviour to the workshop data and opens the workshop screen on
 * enter and the shared info screen on info. After each workshop upgrade finishes, it walks every
 * data handler in GameData. Each emplacement handler whose emplacement is not yet created is then
 * pushed through an instant upgrade.
 */
using UnityEngine;
using Our.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingWorkshop : MilitaryBaseBuilding
	{
		private const string TAG = "MilitaryBaseBuildingWorkshop: ";
		private static MilitaryBaseBuildingWorkshop _Instance;
		
		public static MilitaryBaseBuildingWorkshop Get()
		{
			return _Instance;
		}

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get 
			{
				return GameData.Get().WorkshopBuildingDataHandler;
			}
		}

		protected override void OnUpgradeFinished()
		{
			base.OnUpgradeFinished();

			// Runs after the base upgrade handling, so the workshop's own finish steps are done
			// before any emplacement is touched.
			UpgradeEmplacementsToMinimalLevel();
		}

		protected void UpgradeEmplacementsToMinimalLevel()
		{
			foreach(GameDataHandlerBase baseData in GameData.Get().AllDataHandlers.Values)
			{
				// Handlers of other kinds give null from this cast and are skipped.
				EmplacementDataHandlerBase emplacementBaseData = baseData as EmplacementDataHandlerBase;
				if(emplacementBaseData != null)
				{
					if(!emplacementBaseData.IsEmplacementCreated)
					{
						emplacementBaseData.ForceInstantUpgrade();
					}
				}
			}
		}

		protected override void OnEnterButtonClicked()
		{
			BuildingScreenWorkshop.Get().OpenScreen();
		}

		protected override void OnInfoButtonClicked()
		{
			MilitaryBaseBuildingInfoScreen.Get().OpenScreen(this, this.BaseBuildingData);
		}

		protected override void Awake()
		{
			if(_Instance == null)
			{	
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}
	}
}
