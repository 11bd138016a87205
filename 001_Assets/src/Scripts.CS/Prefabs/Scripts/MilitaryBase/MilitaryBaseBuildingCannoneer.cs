/*
 * Binds the cannoneer building to GameData's cannoneer data handler and registers the first
 * instance as the singleton behind Get(). It routes the enter and info buttons to the cannoneer
 * screen and the shared info screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingCannoneer : MilitaryBaseBuilding 
	{
		private const string TAG = "MilitaryBaseBuildingCannoneer: ";

		// Static singleton property
		private static MilitaryBaseBuildingCannoneer _Instance;
		
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <returns>The instance.</returns>
		public static MilitaryBaseBuildingCannoneer Get()
		{
			return _Instance;
		}

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get
			{
				// Read from GameData on every access rather than cached, so it always follows the
				// handler GameData currently holds.
				return GameData.Get().CannoneerBuildingDataHandler;
			}
		}

		protected override void OnEnterButtonClicked()
		{
			BuildingScreenCannoneer.Get().OpenScreen();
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
				return;
			}
			
			base.Awake();
		}
	}
}
