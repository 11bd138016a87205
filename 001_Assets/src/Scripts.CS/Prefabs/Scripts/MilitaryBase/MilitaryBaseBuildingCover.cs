/*
 * Binds the cover building to GameData's cover data handler, keeps the first instance as the
 * singleton behind Get(), and routes the enter and info buttons to the cover screen and the shared
 * info screen. It also mirrors the factory boost on the building's boost visual: Start applies the
 * current boost state and subscribes to later changes, and OnDestroy removes those subscriptions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingCover : MilitaryBaseBuilding 
	{
		private const string TAG = "MilitaryBaseBuildingCover: ";
		
		// Static singleton property
		private static MilitaryBaseBuildingCover _Instance;
		
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <returns>The instance.</returns>
		public static MilitaryBaseBuildingCover Get()
		{
			return _Instance;
		}

		// Typed access to the cover data handler, so we avoid casting every time
		protected CoverInstituteBuildingDataHandler BuildingData
		{
			get
			{
				return GameData.Get().CoverBuildingDataHandler;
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
			BuildingScreenCover.Get().OpenScreen();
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
			base.Start();
			
			// Catches a boost that was already running before this building subscribed, since the
			// events below report only later changes.
			if (BuildingData.FactoryBoost.IsBoostActive())
				OnBuildingBoostActivated();
			
			BuildingData.FactoryBoost._OnBoostActivated += OnBuildingBoostActivated;
			BuildingData.FactoryBoost._OnBoostDeactivated += OnBuildingBoostDeactivated;
		}
		
		protected override void OnDestroy()
		{
			// Removes the same method groups added in Start before the base class runs its own
			// teardown.
			BuildingData.FactoryBoost._OnBoostActivated -= OnBuildingBoostActivated;
			BuildingData.FactoryBoost._OnBoostDeactivated -= OnBuildingBoostDeactivated;
			
			base.OnDestroy();
		}

		#endregion
	}
}
