/*
 * Connects the engineer building on the base map to GameData's engineer data handler and exposes
 * the first instance through Get(). The enter button opens the engineer screen, and the info
 * button opens the shared building info screen for this building.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingEngineer : MilitaryBaseBuilding
	{
		private const string TAG = "MilitaryBaseBuildingEngineer: ";

		// Static singleton property
		private static MilitaryBaseBuildingEngineer _Instance;

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <returns>The instance.</returns>
		public static MilitaryBaseBuildingEngineer Get()
		{
			return _Instance;
		}

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get
			{
				return GameData.Get().EngineerBuildingDataHandler;
			}
		}

		protected override void OnEnterButtonClicked()
		{
			BuildingScreenEngineer.Get().OpenScreen();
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
				// Returning early keeps a duplicate from running base.Awake(), while the first
				// instance stays registered.
				return;
			}

			base.Awake();
		}
	}
}
