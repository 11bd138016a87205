/*
 * Binds the shared base building behaviour to the medic data from GameData. The enter button opens
 * the medic screen and the info button opens the shared info screen. Get returns the first
 * instance that ran Awake.
 */
using UnityEngine;
using Our.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingMedic : MilitaryBaseBuilding
	{
		private const string TAG = "MilitaryBaseBuildingMedic: ";
		private static MilitaryBaseBuildingMedic _Instance;
				
		public static MilitaryBaseBuildingMedic Get()
		{
			return _Instance;
		}

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get
			{
				return GameData.Get().MedicBuildingDataHandler;
			}
		}
		
		protected override void OnEnterButtonClicked()
		{
			BuildingScreenMedic.Get().OpenScreen();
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
				// Returning here skips base.Awake for a duplicate instance.
				return;
			}

			base.Awake();
		}
	}
}
