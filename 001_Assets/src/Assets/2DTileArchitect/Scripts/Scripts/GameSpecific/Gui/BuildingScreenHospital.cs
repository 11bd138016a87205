/*
 * Hospital building screen kept as one static instance, with its building data and map building
 * taken from the game-wide hospital handlers; it adds actions to start healing a soldier or to
 * switch to that soldier's own screen.
 */
using UnityEngine;

namespace Our.UI
{
public class BuildingScreenHospital : BuildingScreenBase
{
    private const string TAG = "BuildingScreenHospital: ";

    private static BuildingScreenHospital _Instance;

    #region - Properties

    protected HospitalBuildingDataHandler HospitalBuildingData { get { return GameData.Get().HospitalDataHandler; } }

    public override BuildingDataHandlerBase BuildingDataBase { get { return HospitalBuildingData; }}
    public override MilitaryBaseBuilding MilitaryBaseBuilding { get { return MilitaryBaseBuildingHospital.Get(); } }

    #endregion

    public static BuildingScreenHospital Get()
    {
        return _Instance;
    }

    protected override void Awake()
    {
        // The first instance to wake becomes the one Get returns; any later one logs an error and
        // returns before base.Awake, so the base setup never runs for it.
        if (_Instance == null)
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

    protected override void Start()
    {
        base.Start();
    }

    protected void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void RebuildGUI()
    {
        base.RebuildGUI();
    }

    private void OnHealSoldierButtonClicked(SoldierDataHandlerBase soldierData)
    {
        // Without a free bed a localized warning is shown and healing is not started.
        if (!HospitalBuildingData.IsAvailableBedForSoldier())
        {
            MessageBoxScreen.ShowMessage(
                Localisation.Get().GetString("HOSPITAL_NO_AVAILABLE_PLACE_FOR_INJURED_SOLDIER"),
                MessageBoxScreen.MessageIconType.Warning);
            return;
        }


        HospitalBuildingData.StartHealingSoldier(soldierData.GameDataTypeID);
    }


    private void OnOpenSoldierScreenButtonClicked(SoldierDataHandlerBase soldierData)
    {
        SoldierBuildingScreenBase soldierScreen = SoldierBuildingScreenBase.GetSoldierBuildingScreen(soldierData);
        // When no soldier screen matches, nothing happens; otherwise this screen closes before the
        // soldier screen opens.
        if (soldierScreen != null)
        {
            CloseScreen();
            soldierScreen.OpenScreen();
        }
    }


}

}
