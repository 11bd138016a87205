/*
 * Engineer variant of the soldier building screen. It hands the shared base screen the engineer
 * data handler from GameData and the engineer military base building, and exposes itself through a
 * static Get. Its two GUI overrides only forward to the base class.
 */
using UnityEngine;
namespace Our.UI
{
	public class BuildingScreenEngineer : SoldierBuildingScreenBase
	{
		private const string TAG = "BuildingScreenEngineer: ";
		private static BuildingScreenEngineer _Instance;
		public override SoldierDataHandlerBase SoldierData
		{
			get
			{
				return GameData.Get().EngineerDataHandler;
			}
		}
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get
			{
				return MilitaryBaseBuildingEngineer.Get();
			}
		}
		public static BuildingScreenEngineer Get()
		{
			return BuildingScreenEngineer._Instance;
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
			// The first instance to wake becomes the one Get returns. A later instance logs an
			// error and returns before base.Awake, so the base setup never runs for it.
			if (BuildingScreenEngineer._Instance == null)
			{
				BuildingScreenEngineer._Instance = this;
			}
			else
			{
				Debug.LogError("BuildingScreenEngineer: Instance already exists on GameObject: " + base.gameObject.name);
				return;
			}
			base.Awake();
		}
	}
}
