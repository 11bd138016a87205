/*
 * Binds the shared base building behaviour to the vault data from GameData and opens the shared
 * info screen on info. It has no enter screen of its own and hides the enter button instead. Get
 * returns the first instance that ran Awake.
 */
using UnityEngine;
using Our.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingVault : MilitaryBaseBuilding
	{		
		private const string TAG = "MilitaryBaseBuildingVault: ";
		private static MilitaryBaseBuildingVault _Instance;
		
		public static MilitaryBaseBuildingVault Get()
		{
			return _Instance;
		}

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get 
			{
				return GameData.Get().VaultBuildingDataHandler;
			}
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

		protected override void ActivateAndPrepareBuildingUI()
		{
			base.ActivateAndPrepareBuildingUI();
			// This runs after the base call, so the hidden button is the state left once the
			// building UI is prepared.
			SetBuildingActionsUIGameObjectActive("button_enter", false);
		}
	}
}
