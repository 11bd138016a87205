/*
 * Binds the shared base building behaviour to the shotgunner data from GameData. The enter button
 * opens the shotgunner screen and the info button opens the shared info screen. Get returns the
 * first instance that ran Awake.
 */
using UnityEngine;
using Our.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingShotgunner : MilitaryBaseBuilding
	{
		private const string TAG = "MilitaryBaseBuildingShotgunner: ";
		private static MilitaryBaseBuildingShotgunner _Instance;
		
		public static MilitaryBaseBuildingShotgunner Get()
		{
			// Null until some instance has run Awake.
			return _Instance;
		}

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get 
			{
				return GameData.Get().ShotgunnerBuildingDataHandler;
			}
		}
		
		protected override void OnEnterButtonClicked()
		{
			BuildingScreenShotgunner.Get().OpenScreen();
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
