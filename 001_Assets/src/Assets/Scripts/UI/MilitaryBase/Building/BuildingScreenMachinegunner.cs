/*
 * Machinegunner variant of the soldier building screen. It supplies the base screen with the
 * machine gunner data handler from GameData and the machinegunner building singleton, and
 * publishes itself through a static Get. The remaining overrides forward to the base unchanged.
 */
using UnityEngine;
namespace Our.UI
{
	public class BuildingScreenMachinegunner : SoldierBuildingScreenBase
	{
		private const string TAG = "BuildingScreenMachinegunner: ";
		private static BuildingScreenMachinegunner _Instance;
		public override SoldierDataHandlerBase SoldierData
		{
			get
			{
				return GameData.Get().MachineGunnerDataHandler;
			}
		}
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get
			{
				return MilitaryBaseBuildingMachinegunner.Get();
			}
		}
		public static BuildingScreenMachinegunner Get()
		{
			return BuildingScreenMachinegunner._Instance;
		}
		protected override void OnRegisterComponentsWithID()
		{
			base.OnRegisterComponentsWithID();
		}
		protected override void RebuildGUI()
		{
			base.RebuildGUI();
		}
		protected override void Awake()
		{
			// Only the first instance registers itself for Get. A duplicate logs the error with
			// its GameObject name and skips base.Awake entirely.
			if (BuildingScreenMachinegunner._Instance == null)
			{
				BuildingScreenMachinegunner._Instance = this;
			}
			else
			{
				Debug.LogError("BuildingScreenMachinegunner: Instance already exists on GameObject: " + base.gameObject.name);
				return;
			}
			base.Awake();
		}
	}
}
