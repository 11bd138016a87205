/*
 * Binds the 1x3 cover building to GameData's Cover1x3 data handler and keeps the first instance as
 * the singleton behind Get(). It sends the enter and info buttons to the 1x3 cover screen and the
 * shared info screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingCover1x3 : MilitaryBaseBuilding 
	{
		private const string TAG = "MilitaryBaseBuildingCover1x3: ";
		
		// Static singleton property
		private static MilitaryBaseBuildingCover1x3 _Instance;
		
		public override BuildingDataHandlerBase BaseBuildingData
		{
			get
			{
				return GameData.Get().Cover1x3BuildingDataHandler;
			}
		}
		
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <returns>The instance.</returns>
		public static MilitaryBaseBuildingCover1x3 Get()
		{
			// Returns null before any instance has run Awake.
			return _Instance;
		}
		
		protected override void OnEnterButtonClicked()
		{
			BuildingScreenCover1x3.Get().OpenScreen();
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
