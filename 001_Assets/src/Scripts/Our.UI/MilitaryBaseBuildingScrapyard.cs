/*
 * Binds the shared base building behaviour to the scrapyard data from GameData. The enter button
 * opens the scrapyard screen and the info button opens the shared info screen. Get returns the
 * first instance that ran Awake.
 */
using UnityEngine;
using Our.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingScrapyard : MilitaryBaseBuilding
	{
		private const string TAG = "MilitaryBaseBuildingScrapyard: ";
		private static MilitaryBaseBuildingScrapyard _Instance;
		
		public static MilitaryBaseBuildingScrapyard Get()
		{
			return _Instance;
		}

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get 
			{
				// The handler is read from GameData on every access, never cached here.
				return GameData.Get().ScrapyardDataHandler;
			}
		}
		
		protected override void OnEnterButtonClicked()
		{
			BuildingScreenScrapyard.Get().OpenScreen();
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
