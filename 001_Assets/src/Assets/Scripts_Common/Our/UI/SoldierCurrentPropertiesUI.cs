/*
 * Displays a soldier's current health, damage, armor, movement speed, range and command-point
 * cost, each next to a button that opens an info popup for that property. Awake fetches a label
 * and a button for each of the six properties from the component registry, and Start wires every
 * button to its popup data. While the screen is visible, the panel listens to skill activations
 * and to level changes of the soldier's own building, the hospital and the arsenal. It redraws all
 * six values on any of them and once more each time the screen becomes visible.
 */
using UnityEngine;

using UnityEngine.UI;

namespace Our.UI
{
	public class SoldierCurrentPropertiesUI : ScreenComponentBase
	{
		private const string TAG = "SoldierCurrentPropertiesUI: ";

		private const bool CheckForErrors = true;

		#region Serialized data
		[DefaultSoldierDataHandlerFromScreen(true), SerializeField] private SoldierDataHandlerBase _SoldierData;
		[RequiredComponentID(typeof(Text), true), SerializeField] private string _HealthValueLabelComponentID = "health_value_label";
		[RequiredComponentID(typeof(Button), true), SerializeField] private string _HealthButtonComponentID = "health_button";
		[RequiredComponentID(typeof(Text), true), SerializeField] private string _DamageValueLabelComponentID = "damage_value_label";
		[RequiredComponentID(typeof(Button), true), SerializeField] private string _DamageButtonComponentID = "damage_button";
		[RequiredComponentID(typeof(Text), true), SerializeField] private string _ArmorValueLabelComponentID = "armor_value_label";
		[RequiredComponentID(typeof(Button), true), SerializeField] private string _ArmorButtonComponentID = "armor_button";
		[RequiredComponentID(typeof(Text), true), SerializeField] private string _MovementSpeedValueLabelComponentID = "movement_speed_value_label";
		[RequiredComponentID(typeof(Button), true), SerializeField] private string _MovementSpeedButtonComponentID = "movement_speed_button";
		[RequiredComponentID(typeof(Text), true), SerializeField] private string _RangeValueLabelComponentID = "range_value_label";
		[RequiredComponentID(typeof(Button), true), SerializeField] private string _RangeButtonComponentID = "range_button";
		[RequiredComponentID(typeof(Text), true), SerializeField] private string _CommandPointsValueLabelComponentID = "command_points_value_label";
		[RequiredComponentID(typeof(Button), true), SerializeField] private string _CommandPointsButtonComponentID = "command_points_button";
		#endregion Serialized data

		/// <summary>
		/// Each property has a value label and a button, filled in Awake by UpdateComponentsWithID.
		/// The buttons are wired in Start.
		/// </summary>
		private Text _HealthValueLabel = null;
		private Button _HealthButton = null;
		
		private Text _DamageValueLabel = null;
		private Button _DamageButton = null;
		
		private Text _ArmorValueLabel = null;
		private Button _ArmorButton = null;
		
		private Text _MovementSpeedValueLabel = null;
		private Button _MovementSpeedButton = null;
		
		private Text _RangeValueLabel = null;
		private Button _RangeButton = null;
		
		private Text _CommandPointsValueLabel = null;
		private Button _CommandPointsButton = null;

		/// <summary>
		/// Every property ID here is looked up unconditionally, unlike the optional elements on the
		/// soldier building screen.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			_HealthValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HealthValueLabelComponentID);
			_HealthButton = NewComponentsWithID.GetRegisteredComponent<Button>(_HealthButtonComponentID);

			_DamageValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_DamageValueLabelComponentID);
			_DamageButton = NewComponentsWithID.GetRegisteredComponent<Button>(_DamageButtonComponentID);

			_ArmorValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ArmorValueLabelComponentID);
			_ArmorButton = NewComponentsWithID.GetRegisteredComponent<Button>(_ArmorButtonComponentID);

			_MovementSpeedValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MovementSpeedValueLabelComponentID);
			_MovementSpeedButton = NewComponentsWithID.GetRegisteredComponent<Button>(_MovementSpeedButtonComponentID);

			_RangeValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_RangeValueLabelComponentID);
			_RangeButton = NewComponentsWithID.GetRegisteredComponent<Button>(_RangeButtonComponentID);

			_CommandPointsValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CommandPointsValueLabelComponentID);
			_CommandPointsButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CommandPointsButtonComponentID);
		}

		protected void Awake()
		{
			this.UpdateComponentsWithID();

			base.Awake();
		}

		protected void Start()
		{
			base.Start();

			// The popup configuration is fetched once. Each lambda captures it together with its
			// own button, so the popup for a property is anchored to the button that was clicked.
			SoldierInfoPopupConfiguration popupConfig = SoldierInfoPopupConfiguration.Get();

			_HealthButton.onClick.AddListener(() => OnProperyButtonClicked(popupConfig._Health, _HealthButton));
			_DamageButton.onClick.AddListener(() => OnProperyButtonClicked(popupConfig._Damage, _DamageButton));
			_ArmorButton.onClick.AddListener(() => OnProperyButtonClicked(popupConfig._Armor, _ArmorButton));
			_MovementSpeedButton.onClick.AddListener(() => OnProperyButtonClicked(popupConfig._MovementSpeed, _MovementSpeedButton));
			_RangeButton.onClick.AddListener(() => OnProperyButtonClicked(popupConfig._Range, _RangeButton));
			_CommandPointsButton.onClick.AddListener(() => OnProperyButtonClicked(popupConfig._CommandPoints, _CommandPointsButton));
		}
	
		/// <summary>
		/// Subscriptions live only while the screen is visible and are removed in
		/// OnScreenBecameInvisible. The rebuild here picks up changes that happened while the
		/// screen was hidden.
		/// </summary>
		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();

			_SoldierData.SkillTree._OnSkillActivated += OnSoldierSkillActivated;
			_SoldierData.BuildingDataHandler._OnBuildingLevelChanged += OnBuildingLevelChanged;
			GameData.Get().HospitalDataHandler._OnBuildingLevelChanged += OnHospitalBuildingLevelChanged;
			GameData.Get().ArsenalBuildingDataHandler._OnBuildingLevelChanged += OnArsenalBuildingLevelChanged;

			this.RebuildGUI();
		}
		
		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();

			_SoldierData.SkillTree._OnSkillActivated -= OnSoldierSkillActivated;
			_SoldierData.BuildingDataHandler._OnBuildingLevelChanged -= OnBuildingLevelChanged;
			GameData.Get().HospitalDataHandler._OnBuildingLevelChanged -= OnHospitalBuildingLevelChanged;
			GameData.Get().ArsenalBuildingDataHandler._OnBuildingLevelChanged -= OnArsenalBuildingLevelChanged;
		}

		/// <summary>
		/// All values come from CurrentSoldierProperties. Range shows the maximum range of the
		/// damage-over-distance data rather than a separate field.
		/// </summary>
		private void RebuildGUI()
		{
			SoldierDataHandlerBase.SoldierProperties soldierProperties = _SoldierData.CurrentSoldierProperties;

			System.Int32 currentHealth = _SoldierData.CurrentSoldierProperties._Health;
			System.Int32 currentDamage = _SoldierData.CurrentSoldierProperties._Damage;

			_HealthValueLabel.text = currentHealth.ToString();
			_DamageValueLabel.text = currentDamage.ToString();
			_ArmorValueLabel.text = soldierProperties._Armor.ToString();
			// The pattern "{0:0.#}" keeps at most one decimal place under .NET formatting, so 2.5
			// reads "2.5" and 2.0 reads "2".
			_MovementSpeedValueLabel.text = "{0:0.#}".Format_(soldierProperties._MovementSpeed);
			_RangeValueLabel.text = soldierProperties._DamageOverDistance.MaxRange.ToString();
			_CommandPointsValueLabel.text = soldierProperties._CommandPointsCost.ToString();
		}

		private void OnProperyButtonClicked(InfoPopupGuiDataSoldierProperty.SoldierPropertyData propertyData, Button insigatorButton)
		{
			// The clicked button's RectTransform is passed along with the property data, which
			// places the popup at that button.
			InfoPopupManager.Get().OpenInfoPopupScreen(propertyData, insigatorButton.transform.GetRectTransform());
		}

		/// <summary>
		/// The building-level handlers and the skill handler below all redraw the whole panel and
		/// ignore their arguments, so any such change refreshes all six values.
		/// </summary>
		private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			this.RebuildGUI();
		}

		private void OnHospitalBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			this.RebuildGUI();
		}

		private void OnArsenalBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			this.RebuildGUI();
		}

		private void OnSoldierSkillActivated(SkillDataHandlerBase activatedSkillData)
		{
			this.RebuildGUI();
		}
	}
}
