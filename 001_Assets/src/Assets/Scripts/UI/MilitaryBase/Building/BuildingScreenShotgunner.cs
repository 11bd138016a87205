/*
 * Shotgunner variant of the soldier building screen. It gives the base screen the shotgunner data
 * handler from GameData and the shotgunner military base building, and exposes its single instance
 * via a static Get. Its GUI overrides do no more than call the base.
 */
using UnityEngine;
namespace Our.UI
{
	public class BuildingScreenShotgunner : SoldierBuildingScreenBase
	{
		private const string TAG = "BuildingScreenShotgunner: ";
		private static BuildingScreenShotgunner _Instance;
		public override SoldierDataHandlerBase SoldierData
		{
			get
			{
				return GameData.Get().ShotgunnerDataHandler;
			}
		}
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get
			{
				return MilitaryBaseBuildingShotgunner.Get();
			}
		}
		public static BuildingScreenShotgunner Get()
		{
			return BuildingScreenShotgunner._Instance;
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
			// The first instance to wake is stored for Get. Later instances log an error naming
			// their GameObject and return without running base.Awake.
			if (BuildingScreenShotgunner._Instance == null)
			{
				BuildingScreenShotgunner._Instance = this;
			}
			else
			{
				Debug.LogError("BuildingScreenShotgunner: Instance already exists on GameObject: " + base.gameObject.name);
				return;
			}
			base.Awake();
		}
	}
}
