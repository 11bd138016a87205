/*
 * Shows the scrapyard building screen, adding a capacity label to the base building screen that
 * reads available and total scout counts from the game's scrapyard data handler. The label is
 * filled on every GUI rebuild. It is filled again whenever the data handler reports changed scout
 * counts, a subscription held only while the screen is visible. The first instance to wake becomes
 * the static instance that Get returns.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Our.UI
{
	public class BuildingScreenScrapyard : BuildingScreenBase
	{
		const string TAG = "BuildingScreenScrapyard: ";

		const string _CapacityValueLabelComponentID = "capacity_value_label";

		/// <summary>
		/// Set by the first Awake; a later instance logs an error and returns before base.Awake
		/// runs.
		/// </summary>
		static BuildingScreenScrapyard _Instance;


		public ScrapyardBuildingDataHandler ScrapyardBuildingDataHandler { get { return GameData.Get().ScrapyardDataHandler; } }

		public override BuildingDataHandlerBase BuildingDataBase { get { return ScrapyardBuildingDataHandler; } }
		public override MilitaryBaseBuilding MilitaryBaseBuilding { get { return MilitaryBaseBuildingScrapyard.Get(); } }


		Text CapacityValueLabel { get { return _ComponentsWithID.GetRegisteredComponent<Text>(_CapacityValueLabelComponentID); } }


		public static BuildingScreenScrapyard Get()
		{
			return _Instance;
		}


		protected override void OnRegisterComponentsWithID()
		{
			base.OnRegisterComponentsWithID();
			
			_ComponentsWithID.RegisterComponent<Text>(_CapacityValueLabelComponentID);
		}

		protected override void RebuildGUI()
		{
			base.RebuildGUI();
			
			UpdateBuildingCapacityGUI();
		}

		protected void UpdateBuildingCapacityGUI()
		{
			int availableScoutsCount = ScrapyardBuildingDataHandler.AvailableScoutsCount;
			int allScoutsCount = ScrapyardBuildingDataHandler.AllScoutsCount;

			// Both counts go to the localised template as format arguments; for example, 3 of 5
			// scouts free passes 3 and then 5.
			CapacityValueLabel.text = Localisation.Get().GetString("SCRAPYARD_BUILDING_CAPACITY_VALUE", availableScoutsCount, allScoutsCount);
		}

		protected override void OnBecameVisible()
		{
			base.OnBecameVisible();

			// Paired with the removal in OnBecameInvisible, so a hidden screen stops receiving
			// scout count updates.
			ScrapyardBuildingDataHandler._OnScoutCountsChanged += OnScoutCountsChanged;
		}

		protected override void OnBecameInvisible()
		{
			base.OnBecameInvisible();

			ScrapyardBuildingDataHandler._OnScoutCountsChanged -= OnScoutCountsChanged;
		}

		protected override void Awake()
		{
			if(_Instance == null)
				_Instance = this;
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		protected void Start()
		{
			base.Start();
		}

		void OnScoutCountsChanged(int availableScoutsCount, int allScoutsCount)
		{
			UpdateBuildingCapacityGUI();
		}
	}
}
