/*
 * Serves as the workshop building screen: it gives the shared base screen the workshop's data
 * handler and building object, and keeps one static instance that Get returns.
 */
using UnityEngine;



namespace Our.UI
{
    public class BuildingScreenWorkshop : BuildingScreenBase
    {
		private static BuildingScreenWorkshop _Instance;
		
		protected WorkshopBuildingDataHandler WorkshopBuildingData { get { return GameData.Get().WorkshopBuildingDataHandler; } }
		public override BuildingDataHandlerBase BuildingDataBase { get { return WorkshopBuildingData; } }

		public override MilitaryBaseBuilding MilitaryBaseBuilding { get { return MilitaryBaseBuildingWorkshop.Get(); } }

		public static BuildingScreenWorkshop Get()
		{
			return _Instance;
		}

		private const string TAG = "BuildingScreenWorkshop: ";
		
		/// <summary>
		/// The first instance registers itself. A later one logs an error and returns before
		/// base.Awake, so Get still returns the first.
		/// </summary>
		protected override void Awake()
		{
			if (_Instance == null)
				_Instance = this;
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}
			
			UpdateComponentsWithID();
			
			base.Awake();
		}
		
		private void UpdateComponentsWithID()
		{
		}
		
    }
}
