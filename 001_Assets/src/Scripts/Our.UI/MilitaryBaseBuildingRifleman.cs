/*
 * Binds the shared base building behaviour to the rifleman data from GameData. The enter button
 * opens the rifleman screen and the info button opens the shared info screen. Get returns the
 * first instance that ran Awake.
 */
using UnityEngine;
using Our.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingRifleman : MilitaryBaseBuilding
	{
		private const string TAG = "MilitaryBaseBuildingRifleman: ";
		private static MilitaryBaseBuildingRifleman _Instance;
		
		public static MilitaryBaseBuildingRifleman Get()
		{
			return _Instance;
		}

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get 
			{
				return GameData.Get().RiflemanBuildingDataHandler;
			}
		}
		
		protected override void OnEnterButtonClicked()
		{
			BuildingScreenRiffleman.Get().OpenScreen();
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
				// A duplicate returns before base.Awake, so Get keeps pointing at the first
				// instance.
				return;
			}

			base.Awake();
		}
	}
}
