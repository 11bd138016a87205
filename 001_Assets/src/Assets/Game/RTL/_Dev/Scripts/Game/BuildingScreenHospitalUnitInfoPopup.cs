/*
 * A popup that shows one soldier using the same indicator component as the hospital rows. Open
 * sets the soldier data and opens the popup only if it is not already opened or opening, so
 * calling it while the popup is showing just switches the soldier. The close button is wired to
 * ClosePopup in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(BuildingScreenHospitalSoldierIndicator))]
	public class BuildingScreenHospitalUnitInfoPopup : PopupScreenComponentBase
	{
		//--------------------------------------------------------------
		//	Variables
		//--------------------------------------------------------------
		private const string TAG = "BuildingScreenHospitalUnitInfoPopup: ";
		
		private Button _CloseButton = null;
		private BuildingScreenHospitalSoldierIndicator _SoldierIndicator = null;
		
		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _CloseButtonComponentID = "close_button";
		
		
		//--------------------------------------------------------------
		//	Protected methods
		//--------------------------------------------------------------
		protected void UpdateComponentsWithID()
		{
			_CloseButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CloseButtonComponentID);
		}
		
		
		//--------------------------------------------------------------
		//	Public methods
		//--------------------------------------------------------------
		public void Open(SoldierDataHandlerBase soldierDataHandler)
		{
			// The data is set before opening, so the indicator has the soldier's data when the
			// popup appears.
			_SoldierIndicator.SetData(soldierDataHandler);
			
			if (!IsOpenedOrOpening)
				OpenPopup();
		}


		//--------------------------------------------------------------
		//	mono behaviours
		//--------------------------------------------------------------
		protected void Awake()
		{
			base.Awake();

			UpdateComponentsWithID();

			// RequireComponent puts the indicator on this object, so this normally finds the
			// existing one.
			_SoldierIndicator = gameObject.GetOrAddComponent<BuildingScreenHospitalSoldierIndicator>();

			_CloseButton.onClick.AddListener(ClosePopup);
		}
	}
}
