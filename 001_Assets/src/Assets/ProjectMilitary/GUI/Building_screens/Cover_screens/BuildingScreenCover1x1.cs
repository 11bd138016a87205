/*
 * Ties the shared cover screen logic to the 1x1 cover by returning the 1x1 building singleton and
 * the 1x1 building and cover data handlers from GameData, and keeps one static instance for Get.
 */
using UnityEngine;

namespace Our.UI {
  public class BuildingScreenCover1x1 : BuildingScreenCoverBase
  {
		private const string TAG = "BuildingScreenCover1x1: ";

		override public MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingCover1x1.Get(); }
		}

		public override BuildingDataHandlerBase BuildingDataBase
		{
			get { return GameData.Get().Cover1x1BuildingDataHandler; }
		}

	public override CoverDataHandlerBase CoverDataHandler
	{
		get
		{ return GameData.Get().Cover1x1DataHandler;}
	}

		private static BuildingScreenCover1x1 _Instance = null;

		public static BuildingScreenCover1x1 Get() { return _Instance; }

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
