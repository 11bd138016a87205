/*
 * Shows how many of a soldier type are healthy and injured, and drives a health animator with the
 * injured count. It registers four UI components under fixed IDs and then fetches each one on
 * every access. While enabled it listens to injury-count changes, to the soldier building's level
 * changes and to hospital healing events, and redraws on each of them. The hospital button closes
 * the current screen and opens the hospital screen, or warns when no hospital is built.
 */
using UnityEngine;

using UnityEngine.UI;

namespace Our.UI
{
	public class SoldierCurrentHealthStatusUI : AdditionalRequiredComponentsWithIDSource
	{
		private const string TAG = "SoldierCurrentHealthStatusUI: ";

		private const string _HealthySoldiersCountComponentID = "healthy_soldiers_count_label";
		private const string _InjuredSoldiersCountComponentID = "injured_soldiers_count_label";
		private const string _HealthIndicatorAnimatorComponentID = "health_indicator_animator";
		private const string _HospitalButtonComponentID = "hospital_button";

		/// <summary>
		/// The name must match the Animator parameter exactly. The hash is computed in Awake and is
		/// NonSerialized, so it is never saved with the config.
		/// </summary>
		[System.Serializable]
		private class HealthIndicatorAnimatorConfig
		{
			// Animator config parameter names are case sensitive and match Animator window parameter names

			/// <summary>
			/// Integer value indicating number of injured soldiers.
			/// </summary>
			[Tooltip("Integer value indicating number of injured soldiers.")]
			public string _InjuredSoldiersCountIntName = "injured_soldiers_count";
            [System.NonSerialized] public int _InjuredSoldiersCountIntNameHash;
		}

		#region Serialized data
		[DefaultSoldierDataHandlerFromScreen(true), SerializeField]
		private SoldierDataHandlerBase _SoldierData;

		[SerializeField]
		private HealthIndicatorAnimatorConfig _HealthIndicatorAnimatorConfig = new HealthIndicatorAnimatorConfig();
		#endregion Serialized data

		#region References
		/// <summary>
		/// _SoldierScreen is non-null only when the screen on this object is a soldier building
		/// screen. That decides how the hospital button closes it.
		/// </summary>
		private BaseUnityUIScreen _Screen = null;
		private SoldierBuildingScreenBase _SoldierScreen = null;

		/// <summary>
		/// These getters query the registry on every access and cache nothing.
		/// </summary>
		private Text HealthySoldierCountLabel
		{
			get { return _ComponentsWithID.GetRegisteredComponent<Text>(_HealthySoldiersCountComponentID); }
		}

		private Text InjuredSoldierCountLabel
		{
			get { return _ComponentsWithID.GetRegisteredComponent<Text>(_InjuredSoldiersCountComponentID); }
		}

		private Animator HealthIndicatorAnimator
		{
			get { return _ComponentsWithID.GetRegisteredComponent<Animator>(_HealthIndicatorAnimatorComponentID); }
		}

		private Button HospitalButton
		{
			get { return _ComponentsWithID.GetRegisteredComponent<Button>(_HospitalButtonComponentID); }
		}
		#endregion References

		#region AdditionalRequiredComponentsWithIDSource (RequiredComponentsWithID implementation)
		/// <summary>
		/// These are the four IDs that the getters above read, so an ID has to be registered here
		/// before its getter can find it.
		/// </summary>
		protected override void OnRegisterComponentsWithID()
		{
			_ComponentsWithID.RegisterComponent<Text>(_HealthySoldiersCountComponentID);
			_ComponentsWithID.RegisterComponent<Text>(_InjuredSoldiersCountComponentID);
			_ComponentsWithID.RegisterComponent<Animator>(_HealthIndicatorAnimatorComponentID);
			_ComponentsWithID.RegisterComponent<Button>(_HospitalButtonComponentID);
		}
		#endregion AdditionalRequiredComponentsWithIDSource (RequiredComponentsWithID implementation)

		protected void Awake()
		{
			base.Awake();

			_Screen = this.GetComponent<BaseUnityUIScreen>();
			_SoldierScreen = _Screen as SoldierBuildingScreenBase;

			// The parameter name is hashed once here, so each redraw sets the integer by hash
			// rather than by string.
			_HealthIndicatorAnimatorConfig._InjuredSoldiersCountIntNameHash 
				= Animator.StringToHash(_HealthIndicatorAnimatorConfig._InjuredSoldiersCountIntName);
		}

		protected void Start()
		{
			HospitalButton.onClick.AddListener(OnHospitalButtonClicked);
		}

		/// <summary>
		/// Each subscription is paired with a removal in OnDisable. The immediate rebuild catches
		/// any changes made while the component was disabled.
		/// </summary>
		protected void OnEnable()
		{
			_SoldierData._OnInjuredSoldiersCountChanged += OnInjuredSoldiersCountChanged;
			_SoldierData.BuildingDataHandler._OnBuildingLevelChanged += OnBuildingLevelChanged;
			GameData.Get().HospitalDataHandler._OnSoldierStartHealing += OnSoldierStartHealing;
			GameData.Get().HospitalDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealing;

			this.RebuildGUI();
		}

		protected void OnDisable()
		{
			_SoldierData._OnInjuredSoldiersCountChanged -= OnInjuredSoldiersCountChanged;
			_SoldierData.BuildingDataHandler._OnBuildingLevelChanged -= OnBuildingLevelChanged;
			GameData.Get().HospitalDataHandler._OnSoldierStartHealing -= OnSoldierStartHealing;
			GameData.Get().HospitalDataHandler._OnSoldierFinishedHealing -= OnSoldierFinishedHealing;
		}

		private void RebuildGUI()
		{
			this.HealthySoldierCountLabel.text = _SoldierData.HealthySoldiers.ToString();
			this.InjuredSoldierCountLabel.text = _SoldierData.InjuredSoldiers.ToString();
			
			// With 3 injured soldiers, the label reads "3" and the animator's integer parameter is
			// set to 3.
			this.HealthIndicatorAnimator.SetInteger(_HealthIndicatorAnimatorConfig._InjuredSoldiersCountIntNameHash, _SoldierData.InjuredSoldiers);
		}

		private void OnHospitalButtonClicked()
		{
			// If a hospital exists, the current screen is closed first: a soldier screen through
			// TryCloseScreen, any other screen directly. The hospital screen then opens when
			// result is true, and result stays true when there is no screen to close.
			if(GameData.Get().HospitalDataHandler.IsBuildingBuilt)
			{
				bool result = true;
				if(_SoldierScreen != null)
				{
					result = _SoldierScreen.TryCloseScreen();
				}
				else if(_Screen != null)
				{
					_Screen.CloseScreen();
				}

				if(result)
				{
					BuildingScreenHospital.Get().OpenScreen();
				}
			}
			else
			{
				MessageBoxScreen.ShowMessage("Hospital is not build!", MessageBoxScreen.MessageIconType.Warning);
			}
		}

		private void OnInjuredSoldiersCountChanged(int newInjuredSoldiersCount)
		{
			this.RebuildGUI();
		}

		private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			this.RebuildGUI();
		}

		/// <summary>
		/// Healing events fire for every soldier type, so only those whose type ID matches this
		/// data cause a redraw.
		/// </summary>
		private void OnSoldierStartHealing(int bedIndex, string soldierGameDataTypeID)
		{
			if(soldierGameDataTypeID == _SoldierData.GameDataTypeID)
				this.RebuildGUI();
		}

		private void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
		{
			if(soldierGameDataTypeID == _SoldierData.GameDataTypeID)
				this.RebuildGUI();
		}
	}
}
