/*
 * Rifleman variant of the soldier building screen. It feeds the base screen the rifleman data
 * handler from GameData and the rifleman building singleton, and makes itself reachable through a
 * static Get. The overridden hooks just call the base versions.
 */
using UnityEngine;
namespace Our.UI
{
	public class BuildingScreenRiffleman : SoldierBuildingScreenBase
	{
		private const string TAG = "BuildingScreenRiffleman: ";
		private static BuildingScreenRiffleman _Instance;
		public override SoldierDataHandlerBase SoldierData
		{
			get
			{
				return GameData.Get().RiflemanDataHandler;
			}
		}
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get
			{
				return MilitaryBaseBuildingRifleman.Get();
			}
		}
		public static BuildingScreenRiffleman Get()
		{
			return BuildingScreenRiffleman._Instance;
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
			// The first instance claims the static slot. A second one logs an error and returns
			// early, so it never reaches base.Awake.
			if (BuildingScreenRiffleman._Instance == null)
			{
				BuildingScreenRiffleman._Instance = this;
			}
			else
			{
				Debug.LogError("BuildingScreenRiffleman: Instance already exists on GameObject: " + base.gameObject.name);
				return;
			}
			base.Awake();
		}
	}
}
