/*
 * Connects the headquarters building on the base map to GameData's headquarters data handler and
 * keeps the first instance as the singleton behind Get(). The enter button opens the headquarters
 * screen, and the info button opens the shared info screen with this building and its data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingHeadquarters : MilitaryBaseBuilding 
	{
		private const string TAG = "MilitaryBaseBuildingHeadquarters: ";

		// Static singleton property
		private static MilitaryBaseBuildingHeadquarters _Instance;
		
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <returns>The instance.</returns>
		public static MilitaryBaseBuildingHeadquarters Get()
		{
			return _Instance;
		}

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get
			{
				return GameData.Get().HeadquartersBuildingDataHandler;
			}
		}

		protected override void OnEnterButtonClicked()
		{
			BuildingScreenHeadquarters.Get().OpenScreen();
		}

		protected override void OnInfoButtonClicked()
		{
			MilitaryBaseBuildingInfoScreen.Get().OpenScreen(this, BaseBuildingData);
		}

		protected override void Awake()
		{
			if (_Instance == null)
				_Instance = this;
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				// A duplicate logs an error and returns, so base.Awake() runs only for the
				// registered instance.
				return;
			}
			
			base.Awake();
		}
	}
}
