/*
 * Binds the shared base building behaviour to the machine gunner data from GameData. The enter
 * button opens the machine gunner screen and the info button opens the shared info screen. Get
 * returns the first instance that ran Awake.
 */
using UnityEngine;
using Our.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingMachinegunner : MilitaryBaseBuilding
	{
		private const string TAG = "MilitaryBaseBuildingMachinegunner: ";
		private static MilitaryBaseBuildingMachinegunner _Instance;
		
		public static MilitaryBaseBuildingMachinegunner Get()
		{
			return _Instance;
		}

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get 
			{
				return GameData.Get().MachineGunnerBuildingDataHandler;
			}
		}
		
		protected override void OnEnterButtonClicked()
		{
			BuildingScreenMachinegunner.Get().OpenScreen();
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
				// A later duplicate stops here, so base.Awake never runs for it.
				return;
			}

			base.Awake();
		}
	}
}
