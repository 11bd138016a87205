/*
 * One entry in the hospital's unit list. It pairs a BuildingScreenHospitalSoldierIndicator with a
 * drag starter for unit creation. Initialize passes the soldier data to the indicator, hooks its
 * click and pressure delegates, names the object after the soldier type and sets up the drag
 * starter and the tutorial button IDs. For a created soldier, a click heals one soldier and a
 * pressure touch starts healing all of them. For an uncreated soldier, either action opens the
 * military base building info screen and hides the hospital screen until that screen closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(DynamicScreenComponent))]
	[RequireComponent(typeof(BuildingScreenHospitalSoldierIndicator))]
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class BuildingScreenHospitalUnitInfoIndicator : ScreenComponentBase
	{
		private const string TAG = "BuildingScreenHospitalUnitInfoIndicator: ";
        private const bool CheckForErrors = true;


		private UnitCreationStartByDrag _UnitCreationStartByDrag = null;

		private BuildingScreenHospitalSoldierIndicator _SoldierIndicator = null;


		[RequiredComponentID(typeof(UnitCreationStartByDrag), true)]
		[SerializeField]
		protected string _UnitCreationStartByDragComponentID = "unit_creation_start_by_drag";

		
		//--------------------------------------------------------------
		//	Private methods
		//--------------------------------------------------------------
		private void UpdateComponentsWithID()
		{
			_UnitCreationStartByDrag = NewComponentsWithID.GetRegisteredComponent<UnitCreationStartByDrag>(_UnitCreationStartByDragComponentID);
		}
		
		
		//--------------------------------------------------------------
		//	Properties
		//--------------------------------------------------------------
		public SoldierDataHandlerBase SoldierData
		{
			// Valid only after Initialize has assigned _SoldierIndicator.
			get { return _SoldierIndicator.SoldierData; }
		}
		
		
		//--------------------------------------------------------------
		//	Public methods
		//--------------------------------------------------------------
		public void Initialize(
			SoldierDataHandlerBase soldierDataHandler,
			UnitCreationStartByDragIndicatorParent unitCreationStartByDragIndicatorParent)
		{
			if (_SoldierIndicator == null)
				_SoldierIndicator = gameObject.GetOrAddComponent<BuildingScreenHospitalSoldierIndicator>();

			_SoldierIndicator.SetData(soldierDataHandler);
			// Removing before adding means repeated Initialize calls, which happen on each
			// UpdateIndicatorInstances, leave exactly one handler attached.
			_SoldierIndicator._OnSoldierButtonClicked -= OnSoldierButtonClicked;
			_SoldierIndicator._OnSoldierButtonClicked += OnSoldierButtonClicked;
            
            _SoldierIndicator._OnSoldierButtonPressureTouchBegin -= OnSoldierButtonPressureTouchBegin;
            _SoldierIndicator._OnSoldierButtonPressureTouchBegin += OnSoldierButtonPressureTouchBegin;
            
			// The object is renamed before UpdateTutorialImportantButton, which builds its IDs
			// from parent object names.
			gameObject.name = soldierDataHandler.GameDataTypeID;
			_UnitCreationStartByDrag.Initialize(soldierDataHandler, unitCreationStartByDragIndicatorParent);
			_SoldierIndicator.UpdateTutorialImportantButton();
		}

        private void OnSoldierButtonPressureTouchBegin(SoldierDataHandlerBase soldierData)
        {
            if (soldierData.IsSoldierCreated)
            {
                GameData gameData = GameData.Get();
                gameData.HospitalDataHandler.StartHealingAllSoldiers(soldierData);
            }
            else
            {
                // The pressure doesn't work unless the unit is created, but the user might still believe so (because of the arrow pointing to the 
                // injured wounded of the uncreated soldier).
                OnSoldierButtonClicked(soldierData);
            }
        }
        
        private void OnSoldierButtonClicked(SoldierDataHandlerBase soldierData)
		{
			if (soldierData.IsSoldierCreated)
			{
				GameData gameData = GameData.Get();
				gameData.HospitalDataHandler.StartHealingSoldier(soldierData);
			}
			else
			{
                MilitaryBaseBuildingInfoScreen unitInfoScreen = MilitaryBaseBuildingInfoScreen.Get();
                BuildingScreenHospital buildingScreenHospital = BuildingScreenHospital.Get();
            
				// Uses the indicator's current data, which is the same soldier the indicator
				// passed in as soldierData.
				unitInfoScreen.OpenScreen(SoldierData);

				if (buildingScreenHospital.IsOpenedOrOpening)
				{
					// This one-shot handler reopens the hospital screen when the info screen
					// closes; it is attached before the hospital screen is closed.
					unitInfoScreen._OnScreenClosingOneShot += buildingScreenHospital.OpenScreen;
					buildingScreenHospital.CloseScreen();
				}
			}
		}

		
		//--------------------------------------------------------------
		//	mono behaviours
		//--------------------------------------------------------------
		protected void Awake()
		{
			// Resolves the drag starter that Initialize uses.
			UpdateComponentsWithID();

			base.Awake();
        }
    }
}
