/*
 * Medic variant of the soldier building screen. It points the base screen at the medic data
 * handler in GameData and at the medic military base building, and keeps one static instance for
 * Get. The GUI overrides add nothing beyond the base calls.
 */
using UnityEngine;
namespace Our.UI
{
	public class BuildingScreenMedic : SoldierBuildingScreenBase
	{
		private const string TAG = "BuildingScreenMedic: ";
		private static BuildingScreenMedic _Instance;
		public override SoldierDataHandlerBase SoldierData
		{
			get
			{
				return GameData.Get().MedicDataHandler;
			}
		}
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get
			{
				return MilitaryBaseBuildingMedic.Get();
			}
		}
		public static BuildingScreenMedic Get()
		{
			return BuildingScreenMedic._Instance;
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
			// The first Medic screen to wake is kept for Get. Any later one logs an error and
			// exits before base.Awake runs.
			if (BuildingScreenMedic._Instance == null)
			{
				BuildingScreenMedic._Instance = this;
			}
			else
			{
				Debug.LogError("BuildingScreenMedic: Instance already exists on GameObject: " + base.gameObject.name);
				return;
			}
			base.Awake();
		}
	}
}
