/*
 * Ties the shared cover screen logic to the 1x3 cover by returning the 1x3 building singleton and
 * the 1x3 building and cover data handlers from GameData, and keeps one static instance for Get.
 */
using UnityEngine;

namespace Our.UI {
  public class BuildingScreenCover1x3 : BuildingScreenCoverBase
  {
		private const string TAG = "BuildingScreenCover1x3: ";

		override public MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingCover1x3.Get(); }
		}

		public override BuildingDataHandlerBase BuildingDataBase
		{
			get { return GameData.Get().Cover1x3BuildingDataHandler; }
		}

	public override CoverDataHandlerBase CoverDataHandler
	{
		get
		{ return GameData.Get().Cover1x3DataHandler;}
	}

		private static BuildingScreenCover1x3 _Instance = null;

		public static BuildingScreenCover1x3 Get() { return _Instance; }

		protected override void Awake()
		{
			// The first instance to wake becomes the singleton. A later one logs an error and
			// returns before base.Awake, so it is never added to the cover screen list and its
			// components and buttons are never wired.
			if (_Instance == null)
				_Instance = this;
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: "+gameObject.name);
				return;
			}
			base.Awake();
		}
	}
}
