/*
 * Binds the hospital building to GameData's hospital data handler, keeps the first instance as the
 * singleton behind Get(), and routes the enter and info buttons to the hospital screen and the
 * shared info screen. It also reflects the healing boost on the building's boost visual. Start
 * applies the current boost state and subscribes to later activations and deactivations, and
 * OnDestroy removes those subscriptions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingHospital : MilitaryBaseBuilding 
	{
		private const string TAG = "MilitaryBaseBuildingHospital: ";
		
		// Static singleton property
		private static MilitaryBaseBuildingHospital _Instance;
		
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <returns>The instance.</returns>
		public static MilitaryBaseBuildingHospital Get()
		{
			return _Instance;
		}

		// Typed access to the hospital data handler, so we avoid casting every time
		protected HospitalBuildingDataHandler BuildingData
		{
			get
			{
				return GameData.Get().HospitalDataHandler;
			}
		}

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get
			{
				return BuildingData;
			}
		}

		protected override void OnEnterButtonClicked()
		{
			BuildingScreenHospital.Get().OpenScreen();
		}

		protected override void OnInfoButtonClicked()
		{
			MilitaryBaseBuildingInfoScreen.Get().OpenScreen(this, BaseBuildingData);
		}
		
		protected override void Awake()
		{
			if (_Instance == null)
				_Instance = this;
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}
			
			base.Awake();
		}

		#region MonoBehaviour

		protected override void Start()
		{
			// Runs the base class's Start first, so its setup is done before the current healing
			// boost state is applied.
			base.Start();
			
			// Shows the boost visual for a boost that began before subscription, which the events
			// alone would miss.
			if (BuildingData.HealingBoost.IsBoostActive())
				OnBuildingBoostActivated();
			
			BuildingData.HealingBoost._OnBoostActivated += OnBuildingBoostActivated;
			BuildingData.HealingBoost._OnBoostDeactivated += OnBuildingBoostDeactivated;
		}
		
		protected override void OnDestroy()
		{
			// Unsubscribes the handlers added in Start before the base teardown runs.
			BuildingData.HealingBoost._OnBoostActivated -= OnBuildingBoostActivated;
			BuildingData.HealingBoost._OnBoostDeactivated -= OnBuildingBoostDeactivated;
			
			base.OnDestroy();
		}

		#endregion
	}
}
